using UnityEngine;

[ExecuteInEditMode]
/// <summary>
/// A modified version of Unity's Follow.js script: http://www.unifycommunity.com/wiki/index.php?title=FollowZ
/// Makes a target transform follow the average position of an array of objects.
/// </summary>
public class FollowXYZs : MonoBehaviour {
	/// <summary>
	/// Follows the average position of the group's remaining objects, with an optional
	/// offset and a box relative to the target's parent.
	/// </summary>
	public Transform target;
	public GameObject[] followObjects;
	public string followObjectTag;
	public string followObjectName;
	public bool smoothFollow;
	public float smoothingWeight;
	public bool executeInEditMode;
	public bool useMinMax;
	public bool debugFollowXYZ;
	public enum FollowWhen {Update, FixedUpdate, LateUpdate};

	public bool x = true;
	public bool y = true;
	public bool z = true;
	public bool useOffset = true;
	public bool executeInGameMode = true;
	private Vector3 offset;
	public Vector3 Offset{
		get{return this.offset;}
		set{this.offset = value;}
	}
	public Vector3 minVector = Vector3.zero, maxVector = Vector3.zero;
	public FollowWhen followWhen = FollowWhen.FixedUpdate;
	
	//resets the position of this follower to prevent jittering when first targetted
	public void ResetPosition(bool setx, bool sety, bool setz){
		bool tempSmoothFollow = this.smoothFollow;
		bool tempX = this.x;
		bool tempY = this.y;
		bool tempZ = this.z;
		this.x = setx;
		this.y = sety;
		this.z = setz;
		this.smoothFollow = false;
		Follow();
		this.smoothFollow = tempSmoothFollow;
		this.x = tempX;
		this.y = tempY;
		this.z = tempZ;
	}
	
	//if we should use the offset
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
	public void FollowZ(bool follow){
		z = follow;
	}
	
	//set all axis to follow  
	public void Follow(bool followX, bool followY, bool followZ){
		x = followX;
		y = followY;
		z = followZ;
	}
	
	//find the objects to follow by tag
	private void Awake(){
		//if we have no object to execute the script on, execute it on ourself
		if(target == null) target = transform;
		// The tag search is skipped when objects are already set in the inspector, so a filled
		// array is never replaced.
		if(followObjectTag != string.Empty && (followObjects == null || followObjects.Length == 0)){
			try  {	
				followObjects = GameObject.FindGameObjectsWithTag(followObjectTag);
			}
			catch (UnityEngine.UnityException){
				Debug.LogError(GetType().Name + ".Awake(): followObjectTag " + followObjectTag + " does not exist.");
			}
      	}
		if(debugFollowXYZ){
			//it is ok to only specify tags or names but not both
			if(followObjects != null){
				for(int i = 0; i < followObjects.Length; i++){
					GameObject go = followObjects[i];
					if(go.gameObject.tag != followObjectTag && go.name != followObjectName){
						Debug.LogWarning(GetType().Name + ".Awake(): followObjectTag or followObjectName do not match " + go.name + ".");
					}
				}
			}
		}
	}
	//calculate the offset to the average position at the start of the game
	private void Start(){
		//disable the script if we should not execute in game play mode, this could be useful for a script which should only be used in edit mode to set up 
		//complex animations, once used we do not want to run the script in game mode for performance reasons
		if(!executeInGameMode && Application.isPlaying){
			enabled = false;
		} 
		
		if(followObjects == null || followObjects.Length == 0){
			return;
		}
		// The offset is taken from the group's centre at start, so the target keeps this gap while
		// the group moves.
		offset = target.position - GetAveragePosition();
		smoothingWeight = Mathf.Clamp(smoothingWeight, 0, 1);
		
		Update();
	}
	
	//get average position of the array of game objects to follow
	public Vector3 GetAveragePosition(){
		// An empty or null array gives zero rather than dividing by a zero length.
		if(followObjects == null || followObjects.Length == 0){
			return Vector3.zero;
		}
		Vector3 averagePosition = Vector3.zero;
		int count = 0;
		for(int i = 0; i < followObjects.Length; i++){
			GameObject go = followObjects[i];
			if(go != null) { averagePosition += go.transform.position; count++; }
		}
		return count == 0 ? Vector3.zero : averagePosition / count;
	}
		
	//update position in fixed time, this makes your script be in sync with the physics update
	private void FixedUpdate(){
		if(followWhen != FollowWhen.FixedUpdate) return;
		if (!executeInGameMode || !Application.isPlaying) return;
		Follow();
    }
	
	//the actual follow function
	private void Follow(){
		if(followObjects == null || followObjects.Length == 0){
			return;
		}
		
		// Starting from the current position leaves the axes that are not followed where they are.
		Vector3 targetPosition = target.position;
		Vector3 averagePosition = GetAveragePosition();
		if(x){
			float newX = averagePosition.x;
			if(useOffset) newX += offset.x;
			targetPosition.x = newX;	
		}
		
		if(y){
			float newY = averagePosition.y;
			if(useOffset) newY += offset.y;
			targetPosition.y = newY;	
		}
		
		if(z){
			float newZ = averagePosition.z;
			if(useOffset) newZ += offset.z;
			targetPosition.z = newZ;	
		}
		//clamp the position relative to the target's parent
		if(useMinMax){
			Vector3 parentPosition = Vector3.zero;
			if(target.parent != null) parentPosition = target.parent.position;
			// Limits are offsets from the parent's world position, or from the world origin
			// without a parent; e.g. parent x 10 with min -2 and max 3 keeps x in 8..13.
			targetPosition.x = Mathf.Clamp(targetPosition.x, parentPosition.x + minVector.x, parentPosition.x + maxVector.x);
			targetPosition.y = Mathf.Clamp(targetPosition.y, parentPosition.y + minVector.y, parentPosition.y + maxVector.y);
			targetPosition.z = Mathf.Clamp(targetPosition.z, parentPosition.z + minVector.z, parentPosition.z + maxVector.z);
		}
		if(smoothFollow){
			// Moves a fixed fraction of the way each call: weight 0.25 covers a quarter of the
			// remaining gap, 1 snaps and 0 freezes.
			targetPosition = target.position + ((targetPosition - target.position) * smoothingWeight);
		}
		target.position = targetPosition;		
	}
	
	//update if not in physics mode
	private void Update(){	
		if(executeInEditMode && !Application.isPlaying){
			//if a target is empty, make us the follower				
			if(target == null) target = transform;
			//if we have a tag, but no objects, we search for them in update, because we might spawn objects into the scene that we would like to follow
			//once they appear, think of projectiles which appear as prefabs into the scene and need to follow the player until the first one gets shot.
			if(followObjectTag != string.Empty && (followObjects == null || followObjects.Length == 0)){
				try{
					followObjects = GameObject.FindGameObjectsWithTag(followObjectTag);
				}catch(UnityEngine.UnityException){
					Debug.LogError(GetType().Name + ".Update(): followObjectTag " + followObjectTag + " does not exist.");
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
		if(executeInGameMode == false || followWhen != FollowWhen.LateUpdate) return;
		if(executeInEditMode == false && Application.isPlaying == false) return;
		Follow();
    }
}
