using UnityEngine;

/// <summary>
/// Spawns a chain reaction award when a chain-reaction explosion will destroy this barrel.
/// </summary>
public class BarrelAwards : MonoBehaviour {
	public GameObject chainReaction;

	public Vector3 awardSpawnOffset;

	private Transform rigidbodyNode = null;
    private Health health = null;
    private Transform dynamicBin = null;

    private void Awake() {
        dynamicBin = GameObject.FindWithTag("DynamicBin").transform;
		// Awards are placed at the child rigidbody, which moves away from this transform as the
		// barrel is knocked about.
		rigidbodyNode = GetComponentInChildren<Rigidbody>().transform;
        health = GetComponent<Health>();
	}
	
	// Spawn the chain reaction award when a chain reaction explosion deals lethal damage.
	private void DelayedDamageHealth(Health.OnDamagedParameters parameters)
	{
		// Health is checked before the damage is applied, so HealthPoints <= damage means this hit
		// is the lethal one; Alive stops a second award.
		if( health.Alive() && 
            parameters.chainReaction && 
		    parameters.damageType == Health.DamageType.Explosion && 
			health.HealthPoints <= parameters.damage) {
			SpawnAward(chainReaction, rigidbodyNode.position + awardSpawnOffset);
		}
	}

    // Pooled instantiate a game object as a child of the dynamic bin at world position.
    private void SpawnAward(GameObject message, Vector3 worldPosition)
    {
        GameObject instance = ObjectPoolManager.InstantiatePooled(message,
                                                                     worldPosition,
                                                                     Quaternion.identity);
        instance.transform.parent = dynamicBin;
    }
}
