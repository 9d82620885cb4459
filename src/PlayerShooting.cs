/*
 * Turns the first touch each frame into aiming, firing and reloading for the held gun. Update
 * checks activation, health, whether the gun is on screen and whether a blocking clip is playing.
 * Aim then sets yaw and pitch targets and schedules AimOver, while ShootRays resolves each shot
 * ray against the layers and either applies the hit through ShootInstantRay or queues it for
 * ShootBallistic. AimOver, AutoReload and ReloadCurrentGun are chained through Invoke and
 * coroutines, and InitialiseGun cancels both before swapping guns. Yaw and pitch targets in 0..1
 * drive the normalized time of two frozen aim clips, with 0.5 as the centre.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerShooting : MonoBehaviour {
	
	public float bulletRadiusCharlie=0.5f;
	/// <summary>
	/// Copied from bulletRadiusCharlie in Initialise; ShootRays multiplies it by the gun's
	/// autoAimMultiplier for the first ray's sphere cast.
	/// </summary>
	private float platformCorrectedBulletRadius = 0.5f;
	public float autoAimRadiusIPadModifier = 0.5f;
	public float autoAimRadiusPCModifier = 0.5f;
	public float secondaryBulletRadiusCharlie=0.5f;
	public float bulletForce = 15.0f;
	public float upForce = 10.0f;
	public Vector3 shotOffset = new Vector3(0.0f, 20.0f, 0.0f);
	
	public float jumpBlockTime = 0.2f;
	public Camera cam;
	public bool useStartingGun=true;
	public float aimTime = 0.5f;
	public LayerMask playerShootableLayers;
	public LayerMask charlieLayers;
	public LayerMask dangerBulletLayers;
	public string gunAttachNodeName = "Wrist_Right";
	public string muzzleFlashMaterialRendererName = "Hip";
	public GameObject startingGun;
	public GameObject defaultGun;
	public string infoMessageReloadText = "Reload";
	public string infoMessageOutOfAmmoText = "Ammo Out";
	public bool activated = true;
	public bool autoReload = false;
	public bool overrideAimTimeWithAnimationLength = false;
	public float timeLastTriggerPulled = 0.0f;
	public PlayerAnimation playerAnimation;
	public AnimationClip recoilDetailAnimation;
	public Animation recoilAnimationNode;
	public AnimationClip aimRotationAnimation;
	public AnimationClip aimRotationPitchAnimation;
	private float pitchVelocity = 0.0f;
	private float yawVelocity = 0.0f;
	/// <summary>
	/// Update eases the aim clips' normalized time toward these targets; Aim offsets them from 0.5
	/// by the touch-to-gun viewport difference.
	/// </summary>
	private float pitchTarget = 0.5f;
	private float yawTarget = 0.5f;
	public float aimBlendTime = 0.1f;
	public AnimationClip[] blockingAnimation;
	
	/// <summary>
	/// Each Ballistic hit enqueues one point and one Invoke of ShootBallistic, so dequeues pair
	/// with hits in the order they were found.
	/// </summary>
	private Queue<Vector3> ballisticTargets = new Queue<Vector3>();
	
	private bool jumpingPenalty = false;
	private bool jumping = false;
	
	/// <summary>
	/// Incremented in AimOver, so every shot within one aim burst passes the same id to
	/// Shootable.OnShot and Rocket.Launch.
	/// </summary>
	private int sprayID = 0;
	
	private InfoMessage infoMessage;
	Renderer muzzleFlashMaterialRenderer;
	
	Transform gunAttachNode;
	Transform GunAttachNode{
		get{ return gunAttachNode; }
		set{ gunAttachNode = value; }
	}
	
	bool reloading=false;
	ComboCounter comboCounter;
	AccuracyCounter accuracyCounter;
	PlayerGun currentGun;
	Health health;
	bool pauseReload=false;
	GameObject dynamicBin;
	bool initialised = false;
	GameObject currentGunPrefab;
	
	public PlayerGun CurrentGun{
		get {
			return currentGun;
		}
	}
	
	public GameObject CurrentGunPrefab{
		get {
			return currentGunPrefab;
		}
	}
	
	// returns true if point is on screen
	bool IsOnScreen()
	{
		// Tests the gun attach node, not the root; a viewport z below zero means the node is
		// behind the camera.
		Vector3 viewPortPoint = cam.WorldToViewportPoint(gunAttachNode.position);
		if (
			viewPortPoint.x < 0
			||
			viewPortPoint.x > 1
			||
			viewPortPoint.y < 0
			||
			viewPortPoint.y > 1
			||
			viewPortPoint.z < 0
			)
		{
			return false;
		}
		return true;
	}
	
	public void SetActivated(bool activated){
		this.activated = activated;
	}
	
	public void HideGun(){
		currentGun.gameObject.SetActiveRecursively(false);
	}
	
	public void ShowGun(){
		currentGun.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Puts a pooled instance of the prefab under the attach node. Pending auto-reloads and all
	/// coroutines, a running ReloadCurrentGun included, are stopped and reloading is cleared, so a
	/// swap cannot leave firing blocked. The old gun's hidden state carries over to the new one.
	/// </summary>
	public void InitialiseGun(GameObject newGun){
		bool wasHiddenBeforeSwitch = false;
		
		if(currentGun != null){
			// Read before the old gun goes back to the pool, because its active flag is needed
			// after it is gone.
			wasHiddenBeforeSwitch = !currentGun.gameObject.active;
			ObjectPoolManager.DestroyPooled(currentGun.gameObject);
		}
		reloading=false;
		CancelInvoke("AutoReload");
		StopAllCoroutines();
		
		currentGunPrefab = newGun;
		GameObject gunObj = ObjectPoolManager.InstantiatePooled(newGun, GunAttachNode.position, GunAttachNode.rotation);
		currentGun = gunObj.GetComponent<PlayerGun>();
		currentGun.SetFlashMaterial(muzzleFlashMaterialRenderer.material);
		gunObj.transform.parent = GunAttachNode;
		currentGun.ResetGunAmmo();
		if(wasHiddenBeforeSwitch)
			HideGun();
	}
	
	
	void Awake(){
		Initialise();
	}
	
	/// <summary>
	/// The initialised flag lets other code call this before Awake without the lookups running
	/// twice. GunAttachNode must be set before InitialiseGun parents the gun to it; the root
	/// transform is the fallback.
	/// </summary>
	public void Initialise(){
		if(initialised)
			return;
		initialised = true;
		
		muzzleFlashMaterialRenderer = transform.FindChildRecursive(muzzleFlashMaterialRendererName).renderer;
		
		GunAttachNode = transform.FindChildRecursive(gunAttachNodeName);
		if(gunAttachNode==null){
			Debug.LogWarning(GetType()+".Initialise(): gun attach node "+ gunAttachNodeName +" cannot be found.");
			GunAttachNode = transform;
		}
		
		if(currentGun == null && useStartingGun){
			InitialiseGun(startingGun);
		}
		
		if(cam==null){
			cam = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
			if(cam==null){
				Debug.LogError(GetType()+".Initialise() There is no camera set");
			}
		}
		
		if(comboCounter==null){
			GameObject obj = GameObject.FindWithTag("ComboCounter");
			if(obj!=null){
				comboCounter = obj.GetComponent<ComboCounter>();
			}
		}
		
		GameObject accCount = GameObject.FindWithTag("AccuracyCounter");
		if(accCount!=null){
			accuracyCounter = accCount.GetComponent<AccuracyCounter>();
		}
		
		if(playerAnimation==null){
			playerAnimation = gameObject.GetComponent<PlayerAnimation>();
		}
		
		if(health==null){
			health = gameObject.GetComponent<Health>();
		}
		
		GameObject uiManager = GameObject.FindWithTag("UIManager");
		if(uiManager!=null){
			// Takes the first InfoMessage under the UI manager, inactive ones included.
			infoMessage = uiManager.GetComponentsInChildren<InfoMessage>(true)[0];
		}
		
		dynamicBin = GameObject.FindWithTag("DynamicBin");
		
		platformCorrectedBulletRadius = bulletRadiusCharlie;
	}
	
	/// <summary>
	/// Spawns the screen hit effect under dynamicBin and reports point, direction, damage and spray
	/// id through OnShot. It pushes a non-kinematic rigidbody along the shot and away from gravity
	/// only when the Shootable allows bullet force.
	/// </summary>
	void ShootInstantRay(RaycastHit hitInfo, Ray ray, Shootable shootable){
		Vector3 shotDir = ray.direction;
		if( shootable == null )
			return;
		
		if(shootable.screenHitEffect!=null){
			GameObject mark = ObjectPoolManager.InstantiatePooled(shootable.screenHitEffect, hitInfo.point, Quaternion.identity);
			mark.transform.parent = dynamicBin.transform;
		}
		
		
		Shootable.OnShotParameters par = new Shootable.OnShotParameters();
		par.point = hitInfo.point;
		par.direction = shotDir;
		par.damage = currentGun.damage;
		par.countAccuracy = true;
		par.sprayID = sprayID;
		shootable.OnShot(par);
		
		//shot rigidbodies
		if(hitInfo.rigidbody!=null && !hitInfo.rigidbody.isKinematic && shootable.useBulletForce){
			hitInfo.rigidbody.AddForceAtPosition(shotDir*bulletForce, hitInfo.point, ForceMode.Impulse);
			// For default downward gravity and upForce 10, the impulse is (0, 10, 0).
			hitInfo.rigidbody.AddForce(Physics.gravity.normalized*-upForce, ForceMode.Impulse);
		}
	}
	
	void ShootBallistic(){
		GameObject go = ObjectPoolManager.InstantiatePooled(
			currentGun.projectile,
			currentGun.MuzzleFlashNode.position,
			Quaternion.identity
			);
		Rocket rocket = go.GetComponent<Rocket>();
		// Runs from Invoke, once per ray hit, and takes the targets in the order they were queued.
		rocket.Launch(ballisticTargets.Dequeue(), sprayID);
	}
	
	/// <summary>
	/// Resolves each ray to one target. A danger-layer hit wins when the gun can shoot danger
	/// bullets; otherwise a sphere cast on charlieLayers is preferred over a plain raycast on
	/// playerShootableLayers. Pickups are collected instead of fired at. Once a ray fires, later
	/// rays use secondaryBulletRadiusCharlie, and recoil and the gun's Fire run once if any ray
	/// fired.
	/// </summary>
	void ShootRays(Ray[] shotRays){
		bool fired=false;
		float bulletRadius = platformCorrectedBulletRadius*currentGun.autoAimMultiplier;
		foreach(Ray ray in shotRays){
			// Every ray counts as a shot for accuracy, hit or not.
			accuracyCounter.AddShot();
			RaycastHit straightHit;
			RaycastHit dangerHit;

			bool gotDanger = Physics.Raycast(ray, out dangerHit, Mathf.Infinity, dangerBulletLayers.value);

			bool hitShootable = false;
			RaycastHit shootableHit = new RaycastHit();

			Vector3 hitPoint = Vector3.zero;
			if( gotDanger && currentGun.canShootDangerBullets ){
				hitShootable = gotDanger;
				shootableHit = dangerHit;
				if( hitShootable )
					hitPoint = ray.origin + ray.direction.normalized*dangerHit.distance;
			}else{
				RaycastHit[] charlieHits = Physics.SphereCastAll(ray, bulletRadius, Mathf.Infinity, charlieLayers.value);
				bool gotStraight = Physics.Raycast(ray, out straightHit, Mathf.Infinity, playerShootableLayers.value);

				hitShootable = charlieHits.Length>0;
				if(!hitShootable){
					hitShootable = gotStraight;
					shootableHit = straightHit;
					if( hitShootable )
						hitPoint = ray.origin + ray.direction.normalized*shootableHit.distance;
				}else{
					shootableHit = charlieHits[0];

					// Picks the sphere-cast hit most in line with the ray: |dot|-1 is 0 for a
					// point straight ahead and -0.5 for one 60 degrees off, so the larger value
					// wins.
					float bestDot = float.MinValue;
					foreach(RaycastHit hit in charlieHits){
						float dot = Mathf.Abs(Vector3.Dot( (hit.point-ray.origin).normalized, ray.direction.normalized ))-1;
						if(dot > bestDot){
							bestDot = dot;
							shootableHit = hit;
						}
					}

					Ray directRay = new Ray( ray.origin, (shootableHit.point-ray.origin).normalized );

					RaycastHit shootableBackCheck;
					// A raycast straight at the chosen hit checks whether anything on the
					// shootable layers is in the way.
					bool gotBackCheck = Physics.Raycast(directRay, out shootableBackCheck, Mathf.Infinity, playerShootableLayers.value);

					// With no back-check hit, the point sits one radius past the sphere hit, for
					// example 10 + 0.5 = 10.5 along the original ray.
					float dist = shootableHit.distance+bulletRadius;
					if(gotBackCheck)
						dist=shootableBackCheck.distance;

					hitPoint = ray.origin + ray.direction.normalized*dist;


					if(gotBackCheck){
						// If a different collider blocks the direct line, the target falls back to
						// a plain raycast along the original ray, which may find nothing.
						if(shootableBackCheck.collider != shootableHit.collider)
							hitShootable = Physics.Raycast(ray, out shootableHit, Mathf.Infinity, playerShootableLayers.value);
					}
				}
			}
			
			if(!hitShootable)
				continue;

			Shootable shootable = shootableHit.collider.gameObject.GetComponent<Shootable>();
			if(shootable == null)
				continue;
			
			if( shootable.pickUpItem != null){
				Debug.Log("Pickup Touched");
				shootable.pickUpItem.PickedUp();
			}else{
				fired = true;
				
				switch(currentGun.projectileType){
				case PlayerGun.ProjectileType.InstantRay:
					ShootInstantRay(shootableHit, ray, shootable);
					break;
				case PlayerGun.ProjectileType.Ballistic:
					ballisticTargets.Enqueue(hitPoint);
					// Each Invoke consumes one queued point when it runs.
					Invoke("ShootBallistic", 0.01f);
					break;
				}
				// Every ray after the first one that fires gets the secondary auto-aim radius.
				bulletRadius = secondaryBulletRadiusCharlie * currentGun.autoAimMultiplier;
			}
		}
		
		if(fired){
			//fire effects
			currentGun.Invoke("Fire", 0.0f);
			
			recoilAnimationNode.Stop(recoilDetailAnimation.name);
			
			recoilAnimationNode.Play(recoilDetailAnimation.name);
		}
		
	}
	
	void Start(){
		// Both aim clips play at speed 0, so normalizedTime acts as a pose slider. They start
		// centred at 0.5, and the pitch clip blends at half weight.
		recoilAnimationNode.Play(aimRotationAnimation.name);
		recoilAnimationNode.Play(aimRotationPitchAnimation.name);
		
		recoilAnimationNode[aimRotationAnimation.name].speed=0;
		recoilAnimationNode[aimRotationPitchAnimation.name].speed=0;
		recoilAnimationNode[aimRotationAnimation.name].normalizedTime=0.5f;
		recoilAnimationNode[aimRotationPitchAnimation.name].normalizedTime=0.5f;
		pitchTarget = 0.5f;
		yawTarget = 0.5f;
		
		recoilAnimationNode[aimRotationAnimation.name].weight=1.0f;
		recoilAnimationNode[aimRotationPitchAnimation.name].weight=0.5f;
	}
	
	/// <summary>
	/// If an aim or an auto-reload is pending, this ends the aim, cancels both and recentres. It
	/// also sets pauseReload so that OnBlockingAnimationEnd resumes the reload.
	/// </summary>
	void OnBlockingAnimationStart(){
		if( IsInvoking("AutoReload") || IsInvoking("AimOver") ){
			if( IsInvoking("AimOver") ){
				gameObject.SendMessage("OnAimOver");
			}
			CancelInvoke("AimOver");
			CancelInvoke("AutoReload");
			pauseReload=true;
			yawTarget=0.5f;
			pitchTarget=0.5f;
		}
	}
	
	void OnBlockingAnimationEnd(){
		// The reload resumes as an automatic one, unless a new aim has been armed since.
		if(pauseReload && !IsInvoking("AimOver")){
			StartCoroutine(ReloadCurrentGun(true));
			pauseReload=false;
		}
	}
	
	/// <summary>
	/// Ends an aim burst and schedules AutoReload. The delay is the fade length, plus reloadDelay
	/// when the gun still has ammo, plus coolDownTime scaled by WarmUpValue when
	/// reloadAfterCoolDown is set. For example, fade 0.2, delay 1, warm-up 0.5 and cooldown 2 give
	/// 2.2 seconds, while an empty gun waits only 0.2.
	/// </summary>
	void AimOver(){
		sprayID++;
		pitchTarget = 0.5f;
		yawTarget = 0.5f;
		CancelInvoke("AimOver");
		
		gameObject.SendMessage("OnAimOver");
		
		if(!playerAnimation.Blocking){
			playerAnimation.CrossFadeAnimation( PlayerAnimation.PlayerAnimationType.Idle, true );
		}
		
		float timeUntilAutoReload = playerAnimation.defaultFadeLength;

		if(!currentGun.NeedsReload){
			timeUntilAutoReload += currentGun.reloadDelay;
			if(currentGun.reloadAfterCoolDown){
				timeUntilAutoReload += currentGun.WarmUpValue * currentGun.coolDownTime;
			}
		}
		Invoke("AutoReload", timeUntilAutoReload);
	}
	
	void AutoReload(){
		if(autoReload){
			StartCoroutine(ReloadCurrentGun(true));
		}
	}
	
	/// <summary>
	/// Runs only if the gun can reload. A manual reload sets reloading, which blocks firing in
	/// Update, and waits for cooldown when reloadAfterCoolDown is set; an automatic reload skips
	/// both. An exhausted gun is first replaced by defaultGun, so Reload applies to the new gun.
	/// </summary>
	IEnumerator ReloadCurrentGun(bool automaticReload){
		CancelInvoke("AutoReload");
		if(currentGun.CanReload){
			reloading = !automaticReload;
			
			while(!automaticReload && currentGun.Warm && currentGun.reloadAfterCoolDown){
				// must wait for cooldown time
				yield return null;
			}
			
			// At zero or less total ammo, the default gun is equipped and its display name is
			// queued instead of the reload prompt.
			if(currentGun.TotalAmmoLeft<=0){
				InitialiseGun(defaultGun);
				
				if(infoMessage!=null){
					infoMessage.QueueDisplay(currentGun.displayName, false);
					infoMessage.HideMessage(infoMessageOutOfAmmoText);
				}
			}else{
				if(infoMessage!=null){
					infoMessage.HideMessage(infoMessageReloadText);
				}
			}

			currentGun.Reload();
			
			float reloadTime = playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.Reload, false);
			// Firing unblocks after half the reload clip; a long reload plays the clip again and
			// waits its full length.
			yield return new WaitForSeconds(reloadTime*0.5f);

			if(currentGun.longReload){
				yield return null;
				reloadTime = 
				playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.Reload, false);
				yield return new WaitForSeconds(reloadTime);
			}
			
			reloading=false;
		}
	}
	
	bool PlayerWantsToShoot(InputData input){
		// Only touches that are unprocessed and have begun, moved or stayed still count; ended or
		// cancelled touches do not.
		return !input.processed
			&&
				(input.phase == TouchPhase.Began
			||
			 input.phase == TouchPhase.Moved
			||
			 input.phase == TouchPhase.Stationary
			 );
	}


	/// <summary>
	/// Aim targets are the touch position minus the gun position in viewport space, plus 0.5: a
	/// touch at x 0.8 with the gun at 0.5 gives yawTarget 0.8. OnAim is sent only when no aim was
	/// already pending, and AimOver is rescheduled, so continuous firing keeps the aim alive.
	/// </summary>
	void Aim(Vector3 aimAtScreenLocation){
		CancelInvoke("AutoReload");
		Vector3 screenPos = cam.ScreenToViewportPoint(aimAtScreenLocation);
		Vector3 gunPos = cam.WorldToViewportPoint(gunAttachNode.position);
		yawTarget = screenPos.x-gunPos.x+0.5f;
		pitchTarget = screenPos.y-gunPos.y+0.5f;
		
		float aimOverTime = aimTime;
		float aimBlendTime = 0.0f;
		
		if(jumping){
			if(playerAnimation.CurrentAnimation != PlayerAnimation.PlayerAnimationType.JumpShoot)
				playerAnimation.PlayAnimation(PlayerAnimation.PlayerAnimationType.JumpShoot,true,true);
		}else{
			if(playerAnimation.CurrentAnimation != PlayerAnimation.PlayerAnimationType.Aim)
				playerAnimation.PlayAnimation(PlayerAnimation.PlayerAnimationType.Aim,true,false);
		}
		if(overrideAimTimeWithAnimationLength){
			// The local aimBlendTime is 0 here, so the override makes the branch below snap the
			// pose and use a 1 second aim.
			aimOverTime = aimBlendTime;
		}
		
		if(IsInvoking("AimOver")){
			CancelInvoke("AimOver");
		}else{
			gameObject.SendMessage("OnAim");
		}
		
		// A non-positive time sets both aim clips to their targets at once and falls back to a 1
		// second aim.
		if(aimOverTime <= 0){
			recoilAnimationNode[aimRotationAnimation.name].normalizedTime = yawTarget;
			recoilAnimationNode[aimRotationPitchAnimation.name].normalizedTime = pitchTarget;
			aimOverTime = 1.0f;
		}
		Invoke("AimOver", aimOverTime);
	}
	
	/// <summary>
	/// Resets ammo and the aim pose, sampling it so the pose shows while the component is disabled.
	/// It cancels any pending aim and reload and stays disabled until OnRespawnAnimationOver.
	/// </summary>
	void OnKill(){
		if(currentGun!=null){
			currentGun.ResetGunAmmo();
		}
		yawTarget = 0.5f;
		pitchTarget = 0.5f;
		recoilAnimationNode[aimRotationAnimation.name].normalizedTime = yawTarget;
		recoilAnimationNode[aimRotationPitchAnimation.name].normalizedTime = pitchTarget;
		recoilAnimationNode.Sample();
		CancelInvoke("AutoReload");
		CancelInvoke("AimOver");
		enabled = false;
		useStartingGun=true;
	}
	
	public void OnRespawn(){
		if(currentGun!=null){
			currentGun.ResetGunAmmo();
		}
	}
	
	void OnRespawnAnimationOver(){
		enabled = true;
		// Calling AimOver here restores idle and restarts the auto-reload timer.
		AimOver();
	}
	
	bool IsPlayingAhootBlockingAnimation(){
		for(int i = 0; i < blockingAnimation.Length; ++i){
			// A blocking clip is detected by comparing it with the default clip of the animation
			// node.
			if(playerAnimation.animationNode.clip == blockingAnimation[i])
				return true;
		}
		return false;
	}
	
	void Update () {
		// Only the first touch is read. The reload prompt is shown each frame the gun is empty.
		// Holding the trigger aims and fires; with no usable touch and an empty gun, AimOver runs
		// and a manual reload starts.
		if(!activated || !health.Alive() || !IsOnScreen() || IsPlayingAhootBlockingAnimation() ){
			return;
		}
		
		List<InputData> inputData = InputManager.inputData;

		bool shouldReload = currentGun.NeedsReload;
		if(shouldReload && infoMessage!=null){
			string reloadText = infoMessageReloadText;
			if(currentGun.TotalAmmoLeft <= 0)
				reloadText = infoMessageOutOfAmmoText;
            infoMessage.Display(reloadText, false, false);
		}
		
		// Firing is blocked while a manual reload runs or for jumpBlockTime after a jump.
		if(inputData.Count >= 1 && !reloading && !jumpingPenalty){
			InputData inputPoint = inputData[0];
			
			if(currentGun.ShouldFire(inputPoint)){
				Aim( inputPoint.position );
				currentGun.WarmUp();
				timeLastTriggerPulled = Time.time;
				
				if(currentGun.CanFire(inputPoint)){
					if(currentGun.NeedsReload){
						currentGun.FireEmpty();
					}else{
						// shotOffset is added in screen pixels before the gun builds its rays.
						ShootRays( currentGun.GetShotRays( inputPoint.position + shotOffset, cam));
					}
				}
				
				shouldReload=false;
			}
			
		}else if(shouldReload && !reloading){
			// restart timer on AimOver
			AimOver();
			
			StartCoroutine( ReloadCurrentGun(false) );
		}
		
		// Both aim clips ease toward their targets over aimBlendTime each frame, even when the
		// trigger is not held.
		recoilAnimationNode[aimRotationAnimation.name].normalizedTime = 
			Mathf.SmoothDamp(
			recoilAnimationNode[aimRotationAnimation.name].normalizedTime, 
			yawTarget, ref yawVelocity, aimBlendTime);
		
		recoilAnimationNode[aimRotationPitchAnimation.name].normalizedTime = 
			Mathf.SmoothDamp(
			recoilAnimationNode[aimRotationPitchAnimation.name].normalizedTime, 
			pitchTarget, ref pitchVelocity, aimBlendTime);
	}
	
	void OnDisable(){
		yawTarget = 0.5f;
		pitchTarget = 0.5f;
		
		// The null check covers disabling after the animation component is gone.
		if(recoilAnimationNode!=null){
			recoilAnimationNode[aimRotationAnimation.name].normalizedTime = yawTarget;
			recoilAnimationNode[aimRotationPitchAnimation.name].normalizedTime = pitchTarget;
		}
	}
	
	void OnJump(){
		// Blocks firing for jumpBlockTime and makes Aim use JumpShoot until OnGrounded clears
		// jumping.
		jumpingPenalty = true;
		jumping=true;
		Invoke("JumpPenaltyOver", jumpBlockTime);
		
	}
	
	void JumpPenaltyOver(){
		jumpingPenalty = false;
	}
	
	void OnGrounded(){
		jumping = false;
	}
}
