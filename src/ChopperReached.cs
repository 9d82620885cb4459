/*
 * Ends a level when the hero reaches the chopper. Awake gathers the hero, camera, UI, timer,
 * combo, score, music and saved-data components by tag. When OnChopperTriggerEnter is called, the
 * hero and camera rig are reparented onto this object's attach nodes and blended into place,
 * scoring and shooting stop, and the music changes. After the take-off clip has played, EndLevel
 * either shows the tally screen or saves progress and starts the move to the next level.
 */
using UnityEngine;

public class ChopperReached : MonoBehaviour
{
	private Transform heroAttachNode;
	private Transform heroNode;
	private PlayerAnimation heroAnimation;
	private PlayerShooting heroShooting;
	public AnimationClip chopperTakeOffAnimation;
	
	public string cameraAttachNodeName = "CameraAttachNode";
	private Transform cameraAttachNode;
	private Transform cameraNode;
	
	
	//Tally Screen Items
	private Timer levelTimer;
	private ComboCounter comboCounter;
	private UIMenuManager menuManager;
	private MusicController musicController;
	public AudioClip endLevelTune;
	public AudioClip endChapterMusic;
	private ShowMenu showMenu;
	private PersistantLevelDataManager levelData;
	private PersistantDataSingleton persistantData;
	
	
	
	public string heroModelAttachNodeName = "HeroAttatchPoint";
	public float blendToAttachPointTime = 0.2f;
	public bool showTallyScreen = true; //sets wether/not to show tally screen at end level

	private EndScreenSceneTransition sceneTransition;
	
	private ScoreCounter scoreCounter;

	void Awake(){
		
		// Both attach nodes are looked up by name among this object's descendants, so the names
		// set in the inspector must match child objects.
		cameraAttachNode = transform.FindChildRecursive(cameraAttachNodeName);
		heroAttachNode = transform.FindChildRecursive(heroModelAttachNodeName);
				
		if(heroAnimation == null){
			// Each tag lookup assumes the tagged object exists, because GetComponent is called on
			// the result straight away.
			GameObject hero = GameObject.FindGameObjectWithTag("Player");
			heroAnimation = hero.GetComponent<PlayerAnimation>();
			heroShooting = hero.GetComponent<PlayerShooting>();
		}
		if(heroNode == null){
			heroNode = GameObject.FindGameObjectWithTag("HeroModel").transform;
		}
		if(cameraNode == null){
			// The camera's parent is the node that gets moved, so the camera keeps its offset
			// inside that rig.
			cameraNode = Camera.mainCamera.transform.parent;
		}
		
		GameObject menuManagerObj = GameObject.FindWithTag("UIManager");
		// The menu, tally and transition components come from one UIManager object, and they stay
		// null if that object is absent.
		if(menuManager == null && menuManagerObj != null){
			menuManager = menuManagerObj.GetComponent<UIMenuManager>();
			showMenu = menuManagerObj.GetComponent<ShowMenu>();
			sceneTransition = menuManagerObj.GetComponent<EndScreenSceneTransition>();
		}
		
		if(levelTimer == null){
			levelTimer = GameObject.FindWithTag("Timer").GetComponent<Timer>();
		}
		if(comboCounter == null){
			comboCounter = GameObject.FindWithTag("ComboCounter").GetComponent<ComboCounter>();
		}
		if(scoreCounter == null){
			scoreCounter = GameObject.FindWithTag("ScoreCounter").GetComponent<ScoreCounter>();
		}
		if(levelData == null){
			// Level data and persistent data are two components on the same SceneTransferData
			// object.
			levelData = GameObject.FindWithTag("SceneTransferData").GetComponent<PersistantLevelDataManager>();
		}
		if(persistantData == null){
			persistantData = GameObject.FindWithTag("SceneTransferData").GetComponent<PersistantDataSingleton>();
		}
		
		if(musicController == null){
			musicController = GameObject.FindWithTag("MusicController").GetComponent<MusicController>();
		}
	}

	void OnChopperTriggerEnter (){
		
		// Reparenting comes first, so blending to a local position of zero with no rotation brings
		// each node exactly onto its attach point over blendToAttachPointTime, 0.2 seconds by
		// default.
		heroNode.parent = heroAttachNode;
		cameraNode.parent = cameraAttachNode;
		heroAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.Special, false);
		StartCoroutine(BlendPosition.BlendNodeToTargetLocal(heroNode,Vector3.zero,Quaternion.identity,blendToAttachPointTime));
		StartCoroutine(BlendPosition.BlendNodeToTargetLocal(cameraNode,Vector3.zero,Quaternion.identity,blendToAttachPointTime));
		if(chopperTakeOffAnimation != null){
			animation.CrossFade(chopperTakeOffAnimation.name);
		}
		levelTimer.StopTimer();
		comboCounter.FinishCombo();
		
		menuManager.TransitionToMenu(string.Empty,UIMenuManager.TransitionType.Forward,UIMenuManager.StackOptions.Clear);
		if(endLevelTune != null){
			musicController.StopAndPlayOneShot(endLevelTune, 2f);
		}
		// Application.loadedLevel is the current scene's build index, checked against the
		// chapter's last level.
		if(endChapterMusic != null && levelData.IsLastLevelOfChapter(Application.loadedLevel)){
			musicController.CutToNewTrackEndOfLoop(endChapterMusic,true);
			musicController.AutoStartDefaultTrack(false);
		}
		
		heroShooting.enabled = false;
		heroShooting.CancelInvoke();//Stop Auto firing
		// EndLevel runs once the take-off clip's full length has played, so the tally screen or
		// the level change waits for the chopper to leave; without a clip it runs at once.
		Invoke("EndLevel", chopperTakeOffAnimation != null ? animation[chopperTakeOffAnimation.name].length : 0f);
	}
	
	void EndLevel(){
		Debug.Log("End Level Function");
		// With the tally screen on, saving and moving on are left to that screen.
		if(showTallyScreen){
			showMenu.Show();
		}else{
			Debug.Log("Starting transition to next level");
			// Data is kept and the level unlocked and saved before the scene transition starts.
			persistantData.RetainData();
			levelData.UnlockLevel(Application.loadedLevel);
			levelData.SendMessage("SaveLevelData");
			sceneTransition.StartTransitionToNextLevel();
		}
	}

}
