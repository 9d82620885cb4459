using UnityEngine;

[ExecuteInEditMode]
/// <summary>
/// A modified version of Unity's Follow.js script: http://www.unifycommunity.com/wiki/index.php?title=FollowZ
/// Makes a target transform follow an object on the selected axes.
/// </summary>
public class FollowXYZ : MonoBehaviour {
	public Transform target;
	public Transform followObject;
	public string followObjectTag;
	public string followObjectName;
	public Transform searchRoot;
	public bool smoothFollow;
	public float smoothingWeight;
	public bool executeInEditMode;
	public bool attachOnAwake;
	public bool attachOnStart;
	public bool debugFollowXYZ;
	public enum FollowWhen {Update, FixedUpdate, LateUpdate, LateFixedUpdate};
	
	public bool x = true;
	public bool y = true;
	public bool z = true;
	public bool useOffset = true;
	public bool executeInGameMode = true;
	private Vector3 targetPosition = Vector3.zero;
	private Vector3 velocity = Vector3.zero;
	private int lateFixedUpdate = 0;
	private Vector3 offset;
	public Vector3 Offset{
		get{return this.offset;}
		set{this.offset = value;}
	}
	public FollowWhen followWhen = FollowWhen.FixedUpdate;
	
	//resets the position of this follower, looks a lot nicer when switching targets
	public void ResetPosition(bool setx, bool sety, bool setz){
		// The caller's axis and smoothing settings are saved so one hard snap can run on the
		// chosen axes and then everything is put back as it was.
		bool tempSmoothFollow = this.smoothFollow;
		bool tempX = this.x;
		bool tempY = this.y;
		bool tempZ = this.z;
		this.x = setx;
		this.y = sety;
		this.z = setz;
		this.smoothFollow = false;
		// Smoothing is off for this call, so the target lands exactly on the followed position
		// plus any offset.
		Follow();
		this.smoothFollow = tempSmoothFollow;
		this.x = tempX;
		this.y = tempY;
		this.z = tempZ;
	}
	
	//if should use offset or keep object in middle of screen
	public void UseOffset(bool useOffset){
		this.useOffset = useOffset;
	}
	
	//set the smoothness value
	public void SmoothFollowWeight(float followWeight){
		smoothingWeight = followWeight;
	}
	
	//use smooth follow or not
	public void SmoothFollow(bool follow){
		smoothFollow = follow;
	}
	
	//set axis to follow
	public void FollowX(bool follow){
		x = follow;
	}
	
	//set axis to follow
	public void FollowY(bool follow){
		y = follow;
	}
	
	//set axis to follow
	public void DontFollowY(){
		FollowY(false);
	}
	
	//set axis to follow
	public void FollowZ(bool follow){
		z = follow;
	}
	
	//set all axis to follow  
	public void Follow(bool followX, bool followY, bool followZ){
		x = followX;
		y = followY;
		z = followZ;
	}
	
	//find the object to follow by tag or name and optionally attach to it
	private void Awake(){
		if(target == null) target = transform;
		// FindGameObjectWithTag throws for a tag that is not defined and gives null when no object
		// has it, which leaves followObject empty for the name lookup.
		if(followObjectTag != string.Empty && followObject == null){
			try  {        
				GameObject go = GameObject.FindGameObjectWithTag(followObjectTag);
				if (go!=null) followObject = go.transform;
			}
			catch (UnityEngine.UnityException){
				Debug.LogError(GetType().Name + ".Start(): followObjectTag " + followObjectTag + " does not exist.");
			}
      	}
		if(followObjectName != string.Empty && followObject == null){
			if(searchRoot != null){
				// The name lookup runs only if the tag lookup found nothing, so a tag match always
				// wins over a name match.
				followObject = searchRoot.FindChildRecursive(followObjectName);
			}else{
				GameObject go = GameObject.Find(followObjectName);
				if (go!=null) followObject = go.transform;
			}
		}	
		if(debugFollowXYZ){
			//the tags or names do not match
			if(followObject != null && followObject.gameObject.tag != followObjectTag && followObject.name != followObjectName){
				Debug.LogWarning(GetType().Name + ".Start(): followObjectTag or followObjectName do not match " + followObject.name + ".");
			}
		}
		
		//if we start in game mode and an object to follow does exist, become the child of the followObject and disable ourself
		//why disable ourself, think of projectiles which have a script attached which follows out position until we fire the
		//projectile, after that we become a child of an empty in the world so we stay at the same position
		if(Application.isPlaying && followObject!=null && attachOnAwake){
			SendMessage("OnFollowXYZAttach", SendMessageOptions.DontRequireReceiver);			
			target.parent = followObject;
			enabled = false;
		}
	}
			
	//calculate the offset at the start of the game or attach to the followed object
	private void Start(){		
		//disable the script if we should not execute in game play mode, this could be useful for a script which should only be used in edit mode to set up 
		//complex animations, once used we do not want to run the script in game mode for performance reasons
		if(!executeInGameMode && Application.isPlaying){
			enabled = false;
		} 
		
		// Without a followed object there is no offset to measure, so the script stays enabled but
		// Follow returns at once.
		if(followObject == null){
			return;
		}
		//if we should attach the follow target on start, this will make the script obsolete after attachment, this is useful for projectiles or weapon target fading
		//you could do the whole world space fading trick with a solid material with opacity mask and just switch to a vertex lit shader on attachment :)
		if(Application.isPlaying && attachOnStart){			
			target.parent = followObject;
			if(!useOffset){
				target.localPosition = Vector3.zero;
				target.localRotation = Quaternion.identity;
			}
			enabled = false;
		}else{		
			// The first snapshot covers the axes that are never followed, which otherwise would
			// stay at zero in targetPosition.
			targetPosition = target.position;					
			CalculateOffset();
			// SmoothDamp takes this as its smooth time in seconds, so clamping limits the lag to
			// at most one second.
			smoothingWeight = Mathf.Clamp(smoothingWeight, 0, 1);
	
			// Called directly so the target is placed in the same frame instead of waiting for the
			// first update tick.
			Update();
		}
	}
	/// <summary>
	/// Measured in world space; e.g. target at (5,2,0) and followed object at (3,0,0) keep a
	/// (2,2,0) gap.
	/// </summary>
	public void CalculateOffset(){			
		offset = target.position - followObject.position;		
    }
	
	//update position in fixed time, if you want to fix some jitter on fast moving objects, switch to late fixed, this makes
	//your script be in sync with the physics update
	private void FixedUpdate(){
		// Counted before the mode check, so LateFixedUpdate mode knows how many physics steps ran
		// since the last frame.
		lateFixedUpdate++;
		if(followWhen != FollowWhen.FixedUpdate) return;
		if (!executeInGameMode || !Application.isPlaying) return;
		Follow();
    }
	
	//the actual follow function
	private void Follow(){
		if(followObject == null || target == null){
			return;
		}		
	  	if(x){
			float newX = followObject.position.x;
			if(useOffset) newX += offset.x;
			targetPosition.x = newX;	
		}
		if(y) 	{
			float newY;
			newY = followObject.position.y;
			if(useOffset) newY += offset.y;
			targetPosition.y = newY;		
		}
		if(z){
			float newZ;
			newZ = followObject.position.z;
			if(useOffset) newZ += offset.z;
			targetPosition.z = newZ;
		}		

		Vector3 newPosition = targetPosition;
		if(smoothFollow){
			newPosition = Vector3.SmoothDamp(target.position, targetPosition, ref velocity, smoothingWeight);
		}else{
			// Without smoothing the target jumps, so SmoothDamp starts from rest when smoothing is
			// turned on again.
			velocity = Vector3.zero;
		}
		target.position = newPosition;
	}
	
	//update if not in physics mode
	private void Update(){		
		// In the editor the followed object is looked up every frame so objects spawned or renamed
		// later are still picked up.
		if(executeInEditMode && !Application.isPlaying){
			//if a target is empty, make us the follower				
			if(target == null) target = transform;
			//if we have an object name or tag, but no object, we search for it in update, because we might spawn objects into the scene that we would like to follow
			//once they appear, think of projectiles which appear as prefabs into the scene and need to follow the player until the first one gets shot.
			if(followObjectTag != string.Empty && followObject == null){
				try{
					GameObject go = GameObject.FindGameObjectWithTag(followObjectTag);
					if (go!=null) followObject = go.transform;
				}catch(UnityEngine.UnityException){
					Debug.LogError(GetType().Name + ".Start(): followObjectTag " + followObjectTag + " does not exist.");
				}	
			}
			if(followObjectName != string.Empty && followObject == null){
				if(searchRoot != null){
					followObject = searchRoot.FindChildRecursive(followObjectName);
				}else{
					GameObject go = GameObject.Find(followObjectName);
					if (go!=null) followObject = go.transform;
				}
			}
		}else{			
			//in game mode, only follow here when the update mode is Update
			if(executeInGameMode == false || Application.isPlaying == false || followWhen != FollowWhen.Update) return;
		}		

		if(executeInEditMode == false && Application.isPlaying == false) return;
		
		Follow();		
    }
	
	//update if not in physics mode
	private void LateUpdate(){		
		if(executeInGameMode == false || (followWhen != FollowWhen.LateUpdate && followWhen != FollowWhen.LateFixedUpdate)) return;
		if(executeInEditMode == false && Application.isPlaying == false) return;
		
		//do as many follows which have been missed in fixed update because of a too low fixed update frequency
		if(followWhen  == FollowWhen.LateFixedUpdate){
			// If two physics steps ran this frame, Follow runs twice; after the first run the
			// target already sits on the goal, so extra runs change nothing.
			for(int i = 0; i < lateFixedUpdate; i++){
				Follow();	
			}
			// The counter goes back to zero so the missed steps are not replayed again next frame.
			lateFixedUpdate = 0;
		}else{
			Follow();	
		}
    }
}
