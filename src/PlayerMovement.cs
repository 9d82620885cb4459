/*
 * Drives a rigidbody player through three movement states: running, sitting in cover, and a
 * kinematic Static state. Input in Update and messages such as OnCoverEnter, Run and Jump only set
 * request flags (willJump, willRun, hitCover). FixedUpdate reads those flags, switches state
 * through ChangeState and then clears them. Horizontal speed comes from speedCurve or stopCurve,
 * evaluated against the time spent in the current state, and ChangeState resets that time. A
 * ground-contact counter plus a short grace window decide whether a jump is allowed, and the spawn
 * and respawn messages move the player and record checkpoints.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
public class PlayerMovement : MonoBehaviour {
	public enum MovementState : int {
		Cover,
		Run,
		Static
	}
	
	public LayerMask coverLayer = -1;

	public AnimationCurve stopCurve;
	public AnimationCurve speedCurve;
	public float jumpVelocity;
	public AudioClip jumpSound;
	public float jumpPitch = 1f;
	public AnimationClip[] jumpBlockingAnimations;
	public AudioClip coverSound;
	
	public Transform charlieAimNode;

	public PlayerAnimation playerAnimation;

	public PlayerAnimationSet runAnimations;
	PlayerAnimationSet coverAnimations;
	
	[HideInInspector]
	public UnityEvent stateChanged = new UnityEvent("State Changed Event", true, typeof(MovementState));
	
	public float coverBoredAnimationTime = 5f;
	float coverBoredActivateTime;
	
	MovementState state = MovementState.Run;
	public MovementState State {
		get { return state; }
	}
	
	PersistantCheckpoint persistantCheckpoint;

	public Vector3 spawnLocation;
	
	FollowXYZ cameraFollow;
	AnimationPlayer cameraMovement;
	public AnimationClip cameraDefaultPosition;
	
	Health health;
	
	Vector3 charlieAimNodeOffset = Vector3.zero;
	Vector3 lastCharlieAimNodePosition = Vector3.zero;
	
	float runTime;
	float coverTime;
	/// <summary>
	/// Counts overlapping ground contacts, raised by OnGroundEnter and lowered by OnGroundExit, so
	/// standing across two colliders stays grounded until both are left.
	/// </summary>
	int grounded;
	bool hitCover;
	bool willJump;
	bool willRun;
	bool tempDeath;
	float speedModifier = 1f;
	
	Cover currentCover;
	
	float airTime;
	bool jumped;

	UIElementEnabler uiEnablerZone;
	float uiEnablerZoneTime;
	public float actionButtonHelpThreshold = 5f;
	bool showingUIEnablerHelp;
	
	void Awake(){
		charlieAimNodeOffset = charlieAimNode.position-transform.position;
		lastCharlieAimNodePosition = charlieAimNode.position;

		spawnLocation = transform.position;
		
		persistantCheckpoint = GameObject.FindWithTag("SceneTransferData").GetComponent<PersistantCheckpoint>();

		if(playerAnimation == null) playerAnimation = gameObject.GetComponent<PlayerAnimation>();
		if(health == null) health = gameObject.GetComponent<Health>();
		
		cameraFollow = GameObject.FindWithTag("CameraFollowPlayer").GetComponent<FollowXYZ>();
		cameraMovement = GameObject.FindWithTag("CameraMovement").GetComponent<AnimationPlayer>();
	}

	public void Start () {
		rigidbody.sleepVelocity = 0f;
 		rigidbody.sleepAngularVelocity = 0f;
	}
	
	public bool CanJump() {
		// A jump is allowed while touching ground, or within 0.1 s of leaving it if no jump was
		// made; leaving a ledge at t=10.00 still allows a jump at 10.08 but not at 10.12.
		return grounded>0 || (Time.time - airTime < 0.1f && !jumped);
	}
	
	public void ChangeState(MovementState newState) {
		state = newState;
		
		switch(newState) {
		case MovementState.Cover:
			playerAnimation.SetStateAnimations( coverAnimations );
			playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.Idle, true);
			
			rigidbody.isKinematic = false;

			// runTime still holds the length of the run that just ended, because it is zeroed only
			// below, so the cover sound plays only after more than 3 s of running.
			if(runTime > 3f)
				audio.PlayOneShot(coverSound);
			
			// Mathf.Max keeps a bored time that is already later instead of pulling it earlier.
			coverBoredActivateTime = Mathf.Max( coverBoredActivateTime, Time.time + coverBoredAnimationTime );
			break;
		case MovementState.Run:
			playerAnimation.SetStateAnimations( runAnimations );
			playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.Idle, true);
			
			rigidbody.isKinematic = false;
			
			break;
		case MovementState.Static:
			rigidbody.isKinematic = true;
			break;
		}
		
		// Zeroing the timers restarts the speed or stop curve from its start in the new state.
		runTime = 0;
		coverTime = 0;
		hitCover = false;
		
		stateChanged.Fire(newState);
	}
	
	void Update(){
		bool mobile = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
		
		if(mobile)
		{
			List<InputData> data = InputManager.inputData;
			
			int unprocessed = 0;
			for(int i=0; i<data.Count; i++)
				if(!data[i].processed)
					unprocessed++;
			
			// On mobile, two or more unprocessed touches count as one gesture; all of them are
			// then marked processed so the same touches do not trigger again next frame.
			if(unprocessed >= 2)
			{
				if(uiEnablerZone != null)
					uiEnablerZone.GestureTrigger();
				else
					Jump();

				for(int i=0; i<data.Count; i++)
						data[i].processed = true;
			}
		}
		else if(Input.GetMouseButtonDown(1))
		{
			if(uiEnablerZone != null)
				uiEnablerZone.GestureTrigger();
			else
				Jump();
		}
		
		if(state == MovementState.Cover && !tempDeath)
		{
			if( InputManager.inputData.Count > 0 )
				coverBoredActivateTime = Mathf.Max( coverBoredActivateTime, Time.time + coverBoredAnimationTime );
			// Once the bored clip starts, the next one is scheduled after the clip length plus the
			// idle wait; with a 5 s wait and a 2 s clip, a time of 19.9 becomes 26.9.
			if(coverBoredActivateTime < Time.time) {
				float animationPlayedTime = playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.CoverBored, false);
				coverBoredActivateTime += animationPlayedTime + coverBoredAnimationTime;
			}
		}
		
		if(uiEnablerZone != null)
		{
			// Standing still inside an enabler zone builds up time until the help shows, and the
			// early return skips the reset below.
			if(rigidbody.velocity.magnitude < 0.1f)
			{
				uiEnablerZoneTime += Time.deltaTime;
				
				if(uiEnablerZoneTime > actionButtonHelpThreshold && !showingUIEnablerHelp)
				{
					showingUIEnablerHelp = true;
					uiEnablerZone.ShowHelp();
				}
				
				return;
			}
		}

		// Moving resets the idle timer, so help needs a full threshold of unbroken stillness to
		// appear or reappear.
		uiEnablerZoneTime = 0;
		if(uiEnablerZone != null && showingUIEnablerHelp)
		{
			showingUIEnablerHelp = false;
			uiEnablerZone.HideHelp();
		}
	}
	
	void FixedUpdate(){
		Vector3 newCharlieAimPosition = charlieAimNode.position;
		
		// The aim node follows the body's height only while grounded; in the air its y is held at
		// the last value, so jumps do not move it vertically.
		if(grounded > 0) {
			newCharlieAimPosition.y = transform.position.y + charlieAimNodeOffset.y;
		}
		else
			newCharlieAimPosition.y = lastCharlieAimNodePosition.y;
		
		charlieAimNode.position = newCharlieAimPosition;
		
		lastCharlieAimNodePosition = newCharlieAimPosition;
		
		// Wakeup the rigidbody each frame inorder to avoid the rigidbody sleeping during high exterior velocity such as being shot.
		rigidbody.WakeUp();
		
		switch(state) {
		case MovementState.Cover:
			if(willRun) ChangeState(MovementState.Run);
			break;
		case MovementState.Run:
			// jumped stays true until the next first ground contact, so the airborne grace window
			// in CanJump cannot give a second jump.
			if(CanJump() && willJump) {
				Vector3 velocity = rigidbody.velocity;
				velocity.y = jumpVelocity;
				rigidbody.velocity = velocity;
				if(audio != null && jumpSound != null && !jumped) {
					audio.pitch = jumpPitch;
					audio.PlayOneShot(jumpSound);
				}

				playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.Jump, false);
				
				SendMessage("OnJump", SendMessageOptions.DontRequireReceiver);
				jumped = true;
			}

			if(hitCover) {
				hitCover = false;
				ChangeState(MovementState.Cover);
			}
			break;
		}
		
		switch(state){
		case MovementState.Cover:
			coverTime += Time.deltaTime;
			break;
		case MovementState.Run:
			runTime += Time.deltaTime;
			break;
		}
		
		// Requests are consumed once per physics step and cleared even when the current state
		// ignores them, such as a jump requested while in cover.
		willJump = false;
		willRun = false;
		
		Vector3 newVelocity = rigidbody.velocity;
		
		// Update the velocity in the direction of travel

		switch(state) {
		case MovementState.Cover:
			// speedModifier scales both curves, and OnKill sets it to 0 to stop horizontal motion.
			newVelocity.x = stopCurve.Evaluate(coverTime) * speedModifier;
			break;
		case MovementState.Run:
			newVelocity.x = speedCurve.Evaluate(runTime) * speedModifier;
			break;
		case MovementState.Static:
			break;
		}
		
		// Only x is replaced, so the vertical velocity from gravity or a jump is kept.
		if(state != MovementState.Static 
			&& !rigidbody.isKinematic )
			rigidbody.velocity = newVelocity;	
	}
	
	/// <summary>
	/// Freezes the player as kinematic and teleports it to spawnLocation; OnRespawnAnimationOver
	/// later hands control back by switching to Run.
	/// </summary>
	public void OnRespawn() {
		ChangeState(MovementState.Static);
		hitCover = false;
		tempDeath = false;
		speedModifier = 1f;
		
		gameObject.transform.position = spawnLocation;
		
        cameraFollow.UseOffset(true);
        cameraFollow.ResetPosition(true, true, false);

        cameraMovement.StopAnimations();
        cameraMovement.PlayAnimation(cameraDefaultPosition);
	}
	
    void OnRespawnAnimationOver() {
        ChangeState(MovementState.Run);
    }
    
	void OnSpawnEnter(Spawn.SpawnParameters spawnParameters){
		// With usePlayerPosition, the respawn point is wherever the player stood on entering the
		// spawn.
		if(spawnParameters.usePlayerPosition) {
			spawnLocation = transform.position;
		}
		else {
			spawnLocation = spawnParameters.spawnLocation.position;
		}
		
		// Transient checkpoints change only the local respawn point, while the other types are
		// also written to the persistent checkpoint.
		if(spawnParameters.checkpointType != Spawn.CheckpointType.Transient) {
			persistantCheckpoint.SetCheckpointLocation(spawnLocation, spawnParameters.dayNightLightingAnimation);
			persistantCheckpoint.SetCheckpointType(spawnParameters.checkpointType);
		}
	}

	void OnCoverDisabled(Cover cover) {
		if(currentCover != cover)
		{
			Debug.LogWarning("Current Cove is not the same as the cover that was just disabled. This shouldn't happen.");
		}
		
		currentCover = null;
		Run();
	}
	
	void OnCoverEnter(Cover cover) {
		// FixedUpdate acts on hitCover only while running.
		hitCover = true;
		
		if(willRun)
			Debug.LogWarning(GetType().Name + ".OnCoverEnter(): willRun is active at the same time as hitCover, bad things may happen.");
		
		currentCover = cover;
		coverAnimations = cover.coverAnimations;
	}
	
	void OnSpeedModifierEnter(SpeedModifier modifier) {
		speedModifier = modifier.speedModifier;
	}
	
	void OnGroundEnter(GameObject ground) {
		// OnGrounded fires only on the change from no contacts to one.
		if(grounded <= 0) {
			SendMessage("OnGrounded", SendMessageOptions.DontRequireReceiver);
			jumped = false;
		}
		
		grounded += 1;
	}
	
	void OnGroundExit(GameObject ground) {
		grounded -= 1;
		
		// Starts the grace window when contact is lost; if an earlier window is still open, it is
		// kept rather than restarted.
		if(!CanJump())
			airTime = Time.time;
	}
	
	void OnChopperTriggerEnter(){
		ChangeState(MovementState.Static);
	}
	
	void Jump(){
		if(!enabled) return;
		// Extra presses before the next physics step are ignored.
		if(willJump) return;
		if(!AliveAndAble()) return;
		
		if(PlayingJumpBlockAnimation())
			return;
		
		willJump = true;
	}

	bool PlayingJumpBlockAnimation() {
		// The jump is refused while any listed clip is enabled on the animation node.
		for(int i = 0; i < jumpBlockingAnimations.Length; i++)
			if(playerAnimation.animationNode[jumpBlockingAnimations[i].name].enabled)
				return true;
		
		return false;
	}
	
	public void Run(){
		if(!enabled) return;
		if(!AliveAndAble()) return;
		willRun = true;
		// Clearing hitCover stops a pending cover entry from overriding the run request.
		hitCover = false;
	}
	
	bool AliveAndAble() {
		return health.Alive() && !tempDeath;
	}
	
	void OnKill(){
		// Stops horizontal motion and blocks Jump and Run until OnRespawn clears tempDeath.
		speedModifier = 0f;
		tempDeath = true;
	}
	
	public void OnUIEnablerZoneEnter(UIElementEnabler enabler)
	{
		if(uiEnablerZone != null)
		{
			Debug.LogError("PlayerMovement.OnUIEnablerZoneExit(): Enabler overlap");
		}
		
		uiEnablerZoneTime = 0f;
		uiEnablerZone = enabler;
	}
	
	public void OnUIEnablerZoneExit(UIElementEnabler enabler)
	{
		// Only the matching zone clears the current one, so an exit arriving out of order leaves
		// the active zone set.
		if(uiEnablerZone == enabler)
		{
			uiEnablerZoneTime = 0f;
			uiEnablerZone = null;
		}
		else
		{
			Debug.LogError("PlayerMovement.OnUIEnablerZoneExit(): Enabler mismatch");
		}
	}
}
