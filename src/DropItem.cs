using UnityEngine;

public class DropItem : MonoBehaviour  {		
	public GameObject[] dropObjects;
	public bool dropOnDeath;					// Do you want to drop something on death
	public bool dropOnRescued;
	public float dropChance = 1;				// Chance of dropping the item
	public float dropDelay;
	public Vector3 dropOffset = Vector3.zero;	// Offset, so you can modify the dropping position in the prefab's inspector easily
	
	private GameObject dynamicBin;		// Keeps our scene tidy by putting dropped loot in an empty called dynamicBin
	
	
	// Use this for initialization
	void Awake () {
		dynamicBin = GameObject.FindWithTag("DynamicBin");
	}


	// Events
	void OnKill() {
		if(dropOnDeath){
			// Invoke looks the method up by name, so renaming Drop silently stops delayed drops.
			Invoke("Drop",dropDelay);
		}
	}
	
	void OnRescued() {
		if(dropOnRescued){
			Invoke("Drop",dropDelay);
		}
	}
	
	public virtual void Drop() {
		if(dropObjects==null || dropObjects.Length == 0){ return; }
		// Random.value can equal 1, so a chance of 1 always drops; the explicit zero check keeps 0
		// from dropping when the roll is exactly 0.
		if(Random.value > dropChance || dropChance==0){ return; }
		int randomIndex = Random.Range(0,dropObjects.Length);
		// Random.Range with int bounds excludes the maximum, so the index already lies in
		// 0..Length-1; the clamp only restates that range.
		randomIndex = Mathf.Clamp(randomIndex,0,dropObjects.Length-1);
		Drop(dropObjects[randomIndex]);
	}
	
	protected void Drop ( GameObject dropObject ) {
		if(dropObject == null){ Debug.LogWarning(gameObject.name+" "+GetType().Name+".OnKill(): Trying to drop null object."); return; }
		
		GameObject droppedItem = ObjectPoolManager.InstantiatePooled(dropObject, transform.position + dropOffset, transform.rotation);
		
		// Without a DynamicBin-tagged object the item stays at the scene root.
		if(dynamicBin!=null){
			droppedItem.transform.parent = dynamicBin.transform;
		}
	}
}
