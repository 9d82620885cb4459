/*
 * Chooses and spawns a kill award for each chicken. Per-instance state picks an overkill,
 * explosion or chain-kill award, while static fields shared by all instances count kills within
 * one frame and the time between kills. LateUpdate spawns either one multi-kill message or the
 * instance's best award, then clears the per-frame tally.
 */
using UnityEngine;

public class ChickenAwards : MonoBehaviour {
	
	Transform rigidbodyNode;
	
	Health health;
	public Vector3 awardSpawnOffset;
	Transform dynamicBin;
	
	Health.DamageType damageTypeOnKill;
	
	public GameObject overKillAward;
	public GameObject explosionKillAward;
	public int excessiveDamageThreshold = 2;
	
	int killedFrame;
	
	public GameObject[] multiKillMessages;
	/// <summary>
	/// These are static, so kills from all chickens in the same frame add into one count and one
	/// position sum.
	/// </summary>
	static int multiKillCount = 0;
	static Vector3 positionTally = Vector3.zero; 
	static bool multikillAwarded = false;
	
	public GameObject[] chainKillMessages;
	static float lastKillTime = 0.0f;
	static int chainedKills = 0;
	public float chainKillTimeOut = 1.0f;
	
	GameObject bestAward;
	
	void Awake(){
		dynamicBin = GameObject.FindWithTag("DynamicBin").transform;
		rigidbodyNode = GetComponentInChildren<Rigidbody>().transform;
		health = GetComponent<Health>();
	}
	
	void OnDamaged(Health.OnDamagedParameters parameters){ 
		
		if(parameters.killed) {
			killedFrame = Time.frameCount;
			damageTypeOnKill = parameters.damageType;
		}
		//OverKill
		OverKill();
	}
	
	void OverKill(){
		// The award applies only to damage in the killing frame that left health at or below minus
		// the threshold, for example -2 or lower with the default of 2.
		if (killedFrame == Time.frameCount && health.HealthPoints <= -excessiveDamageThreshold
					&& bestAward == null){
			if(damageTypeOnKill == Health.DamageType.Bullet) {
				bestAward = overKillAward;
			} else {
				bestAward = explosionKillAward;
			}
		}		
	}
	
	void OnKill(){
		
		ChainKill();
		
		multiKillCount++;
		positionTally += rigidbodyNode.position;
		lastKillTime = Time.time;
	}
	
	void ChainKill(){
		
		if (lastKillTime + chainKillTimeOut > Time.time){
			//Yippie! one more kill before the chain was broken
			chainedKills++;
			//only pick the award, if the best award isn't already taken
			if (bestAward == null && chainKillMessages != null && chainKillMessages.Length > 0){
				// The second kill inside the timeout gives chainedKills 1 and index 0; longer
				// chains stay on the last message.
				int ChainMessageIndex = chainedKills - 1;				
				ChainMessageIndex = Mathf.Clamp(ChainMessageIndex, 0, chainKillMessages.Length - 1);
				bestAward = chainKillMessages[ChainMessageIndex];
			}		
		} else {
			chainedKills = 0;
		}
	}
	
	void Update(){
		multikillAwarded = false;
	}
	
	void SpawnAward(GameObject message, Vector3 worldPosition){
		GameObject prefabClone = ObjectPoolManager.InstantiatePooled(message, worldPosition, Quaternion.identity);
		prefabClone.transform.parent = dynamicBin;		
	}
	
	void LateUpdate(){
		//Multikill
		if (multiKillCount > 1 && multiKillMessages != null && multiKillMessages.Length > 0){
			int messageIndex = multiKillCount - 2;
			messageIndex = Mathf.Clamp(messageIndex, 0, multiKillMessages.Length - 1);
			SpawnAward(multiKillMessages[messageIndex], positionTally / multiKillCount + awardSpawnOffset);
			multikillAwarded = true;
		} else if (bestAward != null && !multikillAwarded){
			SpawnAward(bestAward, rigidbodyNode.position + awardSpawnOffset);
		}
		multiKillCount = 0;
		positionTally = Vector3.zero;
		bestAward = null;
	}
}
