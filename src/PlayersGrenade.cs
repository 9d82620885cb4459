/*
 * Runs a press, drag and release grenade throw from the first touch. SpawnGrenade puts a shell in
 * the release hand and starts the Throw clip, and ThrowPrepared freezes it after prepareThrowTime.
 * A touch that begins while Idle shows the trajectory line and moves to ThrowPrepared; later
 * unprocessed touches re-aim, and an Ended touch throws. ThrowGrenade resumes the clip and fires
 * the shell, and when the clip ends GrenadeThrowOver and SwapBackToGun hand control back to
 * PlayerShooting.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayersGrenade : MonoBehaviour {
	
	public Camera cam;
	public BallisticShellParameters grenade;
	
	Transform grenadeReleaseNode;
	public float prepareThrowTime = 0.2f;
	public string grenadeReleaseNodeName = "Wrist_Left";
	
	public PlayerAnimation playerAnimation;
	public int maxDistance = int.MaxValue;
	public LayerMask ShootableLayers;
	
	
	public enum GrenadeThrowState{
		Idle,
		ThrowPrepared,
		Throwing
	}
	
	GrenadeThrowState state = GrenadeThrowState.Idle;
	
	private Ray throwRay;
	
	public AudioClip grenadePrepSound;
	public AudioClip grenadeThrowSound;
	private Transform dynamicBin;
	
	void Awake(){
		grenadeReleaseNode = transform.FindChildRecursive(grenadeReleaseNodeName);
		
		if(cam==null){
			cam = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
			if(cam==null){
				Debug.LogError(GetType()+".Start() There is no camera set");
			}
		}
		
		if(playerAnimation==null){
			playerAnimation = gameObject.GetComponent<PlayerAnimation>();
		}
		
		dynamicBin = GameObject.FindWithTag("DynamicBin").transform;
	}
	
	void CalculateNadeTarget(Vector3 screenPoint){
		// Sphere-casts with radius 0.1 from the touch; on a miss, the target is maxDistance along
		// the ray, which with the int.MaxValue default is very far.
		Ray inputRay = cam.ScreenPointToRay(screenPoint);
		
		RaycastHit hitInfo;
		if(Physics.SphereCast(inputRay, .1f, out hitInfo, maxDistance, ShootableLayers.value)){
			grenade.worldTarget = hitInfo.point;
		}else{
			grenade.worldTarget = inputRay.origin+inputRay.direction.normalized*maxDistance;
		}
	}
	
	void ReleaseGrenade(){
		gameObject.SendMessage("OnReleaseGrenade", SendMessageOptions.DontRequireReceiver);
		grenade.FireShell(dynamicBin);
		if(audio!=null && grenadeThrowSound!=null){
			audio.PlayOneShot(grenadeThrowSound);
		}
	}
	
	void ThrowPrepared(){
		// Freezes the throw pose by setting speed 0, unless ThrowGrenade has already moved the
		// state to Throwing.
		if(state == GrenadeThrowState.ThrowPrepared ||
		   state == GrenadeThrowState.Idle){
			playerAnimation.SetAnimationSpeed(PlayerAnimation.PlayerAnimationType.Throw, 0.0f);
		}
	}
	
	public bool IsHoldingGrenade(){
		return (grenade.ShellInstance != null);
	}
	
	void ThrowGrenade(){
		state = GrenadeThrowState.Throwing;
		ReleaseGrenade();
		// Restarts from the freeze point, so both calls scheduled with timeLeft run as the clip
		// ends.
		playerAnimation.SetAnimationTime(PlayerAnimation.PlayerAnimationType.Throw, prepareThrowTime);
		playerAnimation.SetAnimationSpeed(PlayerAnimation.PlayerAnimationType.Throw, 1.0f);
		float timeLeft = playerAnimation.GetAnimationPlayTimeLeft(PlayerAnimation.PlayerAnimationType.Throw);
		Invoke("GrenadeThrowOver", timeLeft);
		Invoke("SwapBackToGun", timeLeft);
	}
	
	void GrenadeThrowOver(){
		state = GrenadeThrowState.Idle;
		gameObject.SendMessage("OnGrenadeThrowOver", SendMessageOptions.DontRequireReceiver);
	}
	
	void Update () {
				
		List<InputData> inputData = InputManager.inputData;
		
		if(grenade!=null){
			grenade.Update();
		}
				
		if(inputData.Count > 0){
			InputData input = inputData[0];
			
			
			// Accepts a fresh press while Idle, or any unprocessed touch phase once a throw is
			// under way.
			if(	(!input.processed && input.phase == TouchPhase.Began && state == GrenadeThrowState.Idle)
				||
				(state != GrenadeThrowState.Idle && !input.processed)
				){
				
				CalculateNadeTarget(input.position);
				
				if(state == GrenadeThrowState.ThrowPrepared){
					// dragging
				}else if(state == GrenadeThrowState.Idle){
					grenade.SpawnTrajectoryLine(grenadeReleaseNode);
					state = GrenadeThrowState.ThrowPrepared;
					gameObject.SendMessage("OnGrenadePrepareThrow", SendMessageOptions.DontRequireReceiver);
					
					if(audio!=null && grenadePrepSound!=null){
						audio.PlayOneShot(grenadePrepSound);
					}
				}
				
				if(input.phase == TouchPhase.Ended
					&&	(state == GrenadeThrowState.ThrowPrepared)){
					ThrowGrenade();
				}
			}
		}
	}
		
	public void SpawnGrenade(){
		// Cancels a pending swap so a newly spawned grenade is not put away by an earlier throw's
		// timer.
		if(IsInvoking("SwapBackToGun")){
			CancelInvoke("SwapBackToGun");
		}
		grenade.SpawnShell(grenadeReleaseNode);
		
		playerAnimation.PlayAnimation(PlayerAnimation.PlayerAnimationType.Throw, false);
		playerAnimation.SetAnimationSpeed(PlayerAnimation.PlayerAnimationType.Throw, 1.0f);
		Invoke("ThrowPrepared", prepareThrowTime);
	}
	
	void OnEnable(){
		state = GrenadeThrowState.Idle;
	}
	
	void OnKill(){
		enabled = false;
	}
	
	void OnPlayerMovementStateChange(PlayerMovement.MovementState state){
		SwapBackToGun();
	}
	
	/// <summary>
	/// Disables this component, re-enables PlayerShooting, shows its gun and destroys any shell
	/// still held; it also runs on every movement state change.
	/// </summary>
	void SwapBackToGun(){
		enabled=false;
		PlayerShooting shooting = GetComponent<PlayerShooting>();
		shooting.enabled = true;
		shooting.ShowGun();
		grenade.DestroyShell();
	}
	
	
}
