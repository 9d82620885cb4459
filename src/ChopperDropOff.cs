using UnityEngine;
using System.Collections;

/// <summary>
/// Holds the hero and camera on the chopper until the drop-off event, then gives control back and
/// flies away; instantDropOff skips the ride.
/// </summary>
public class ChopperDropOff : MonoBehaviour {
		
	Transform heroModelAttachNode;
	public string cameraAttachNodeName = "CameraAttachNode";
	public string heroModelAttachNodeName = "HeroAttatchPoint";
	Transform heroModelNode;
	Transform heroModelDefaultParent;
	Transform heroNode;
	Transform cameraAttachNode;
	Transform cameraNode;
	Transform cameraParentNode;
	FollowXYZ cameraFollowYNode;
	
	PlayerMovement heroMovement;
	PlayerShooting heroShooting;
	
	UIMenuManager uiMenuManager;
	public string hudMenuName = "HUD";
	UIMenu hudMenu;
	
	ComboCounter comboCounter;

	public AnimationClip chopperFlyAwayAnimation;
	
	public bool instantDropOff = false;
	
	public UIElementEnabler runEnabler;
	public UIElementEnabler actionEnabler;
	
	void TakeOffAnimationEvent(){
	}
	
	void Awake(){
		cameraAttachNode = transform.FindChildRecursive(cameraAttachNodeName);
		heroModelAttachNode = transform.FindChildRecursive(heroModelAttachNodeName);
		//find the scripts/nodes that we'll need to mess with
		if (heroMovement == null){
			heroMovement = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>();
			heroMovement.enabled = false;
		}
		if (heroShooting == null){
			heroShooting = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerShooting>();
			heroShooting.enabled = false;
		}
		if (heroNode == null){
			heroNode = GameObject.FindGameObjectWithTag("Player").transform;
		}
		if (heroModelNode == null){
			heroModelNode = GameObject.FindGameObjectWithTag("HeroModel").transform;
			heroModelDefaultParent = heroModelNode.parent;
		}
		if (cameraNode == null){
			cameraNode = Camera.mainCamera.transform.parent;
		}
		if (cameraParentNode == null){
			cameraParentNode = GameObject.FindGameObjectWithTag("CameraParent").transform;
		}
		if (cameraFollowYNode == null){
			cameraFollowYNode = GameObject.FindGameObjectWithTag("CameraFollowPlayer").GetComponent<FollowXYZ>();
		}
		
		if (actionEnabler != null){
			actionEnabler.Disable();
		}
		
		if (runEnabler != null){
			runEnabler.Disable();
		}
		
		if (uiMenuManager == null){
			uiMenuManager = GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIMenuManager>();
			hudMenu = uiMenuManager.transform.FindChildRecursive(hudMenuName).GetComponent<UIMenu>();
			// Pops the menu stack with no target so no menu, including the HUD, shows during the
			// ride.
			uiMenuManager.ShowMenu(string.Empty, UIMenuManager.StackOptions.Pop);
		}
		
		if(comboCounter == null) {
			comboCounter = GameObject.FindWithTag("ComboCounter").GetComponent<ComboCounter>();
		}
	}
	
	public void Start(){
		comboCounter.Reset();
		if (instantDropOff){
			InstantDropOff();
		} else {
			//parent the hero model and camera to the chopper attach points
			heroModelNode.parent = heroModelAttachNode;
			heroModelNode.localPosition = Vector3.zero;
			heroModelNode.localRotation = Quaternion.identity;
			// The camera rig rides on the chopper attach point, zeroed so it matches that node
			// exactly.
			cameraNode.parent = cameraAttachNode;
			cameraNode.localPosition = Vector3.zero;
			cameraNode.localRotation = Quaternion.identity;
		}
	}
	
	void OnChopperDropOff(){
		Debug.Log("Drop off hero!");
		StartCoroutine(DropOffHero());
	}
	
	IEnumerator DropOffHero(){
		//parent the hero model and camera to their default locations
		heroModelNode.parent = heroModelDefaultParent;
		// Reparent first so the blend to zero moves toward the default parent's origin over 0.2
		// seconds.
		StartCoroutine(heroModelNode.BlendNodeToTargetLocal(Vector3.zero, Quaternion.identity, 0.2f));
		cameraNode.parent = cameraParentNode;
		StartCoroutine(cameraNode.BlendNodeToTargetLocal(Vector3.zero, Quaternion.identity, 0.2f));
		
		heroMovement.enabled = true;
		heroShooting.enabled = true;
		//set the intial movement state to run so we don't get a pop up.
		heroMovement.ChangeState(PlayerMovement.MovementState.Run);
		
		//show the HUD
		uiMenuManager.TransitionToMenu(hudMenu, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Pop);

		//delay a quick bit to give the Hero time to find the gun
		yield return new WaitForSeconds(0.5f);
		//animate the chopper 
		animation.CrossFade(chopperFlyAwayAnimation.name);
		//wait for the animation to finish
		yield return new WaitForSeconds(animation[chopperFlyAwayAnimation.name].length);
		
		//deactivate the chopper
		gameObject.SetActiveRecursively(false);
	}
	
	void InstantDropOff(){
		
		animation.Stop();
		
		// The chopper is hidden before the hero scripts are enabled and respawn messages are sent.
		gameObject.SetActiveRecursively(false);
		heroMovement.enabled = true;
		heroShooting.enabled = true;
		
		//give unit owned script a chance to reset after scripts are enabled
		heroNode.gameObject.SendMessage("OnRespawn");
		heroNode.gameObject.SendMessage("OnRespawnLate");
		
		//show the HUD
		uiMenuManager.TransitionToMenu(hudMenu, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Pop);
	}
}
