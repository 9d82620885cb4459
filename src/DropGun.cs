using UnityEngine;
using System.Collections.Generic;

public class DropGun : DropItem
{
    private PlayerShooting playerShooting;
    public GameObject definateWeaponPickup;
    public GameObject[] dropMachineGuns;
    public GameObject[] dropShotguns;
    public GameObject[] dropBazookas;
	private List<GameObject> filteredDropObjects = new List<GameObject>(6);
	private List<GameObject> scratchObjects = new List<GameObject>(3);
	private List<GameObject> scratchObjects2 = new List<GameObject>(3);
	private PersistantLevelDataManager levelData;
	
    void Awake()
    {
        playerShooting = GameObject.FindWithTag("Player").GetComponent<PlayerShooting>();
		
		GameObject go = GameObject.FindWithTag("SceneTransferData");
		levelData = go.GetComponent<PersistantLevelDataManager>();
    }

	void AddWeaponFromList( ref List<GameObject> finalList , GameObject[] weaponList , int currentLevel , GameObject playerCurrentGunPrefab ) {
		
		//Clear work lists
		scratchObjects.Clear();
		scratchObjects2.Clear();

		//Read all data into work lists
		scratchObjects.AddRange(weaponList);
		// The loop walks this second copy, so removing locked weapons from scratchObjects never
		// shifts the indices being iterated.
		scratchObjects2.AddRange(weaponList);
		
		//Filter unlocked data into other work list
		for( int i = 0; i < scratchObjects2.Count; i ++ ) {
			GameObject go1 = scratchObjects2[i];
			int req = go1.GetComponent<PickupGun>().UnlockScene;
			if( levelData.LevelUnlocked( req ) == false ) { 
				scratchObjects.Remove(go1);
			}
		}
				
		//Can't add the player's current weapon choice if it is level max.
		if( playerCurrentGunPrefab != null ) {
			// The last unlocked entry is the category's top weapon; holding it skips the whole
			// category instead of offering a different one.
			if( (scratchObjects.Contains(playerCurrentGunPrefab))  && ( scratchObjects.IndexOf(playerCurrentGunPrefab) == scratchObjects.Count-1) ) { 
				return;
			}
		}
		
		//Add the right weapond based on level from the final work list
		if( scratchObjects.Count > 0 ) {
			//insure the level is valid
			GameObject desWep = scratchObjects[Mathf.Min(currentLevel,scratchObjects.Count - 1)];
    		// With level 4 and two unlocked weapons, the index above clamps to 1, the highest
    		// unlocked one.
    		finalList.Add(desWep);
		}
		
	}
	
    public override void Drop()
    {
        // Random.value can return exactly 0, so the zero check keeps a dropChance of 0 from ever
        // dropping.
        if (Random.value > dropChance || dropChance == 0)
        {
            return;
        }

        int currentLevel = playerShooting.CurrentGun.level;
		GameObject playerCurrentGunPrefab = playerShooting.CurrentGun.pickUp;

		filteredDropObjects.Clear();

        //Select for matching pickup if it is enabled
		if((definateWeaponPickup != null) && (definateWeaponPickup != playerCurrentGunPrefab))
        {
            // The set pickup only drops when it differs from the held gun; otherwise the category
            // lists are used.
            filteredDropObjects.Add(definateWeaponPickup);
        }
        else
        {
			//Insert weapons into filteredDropobjects from whatever lists there are
  			AddWeaponFromList( ref filteredDropObjects, dropMachineGuns , currentLevel, playerCurrentGunPrefab);                      
 			AddWeaponFromList( ref filteredDropObjects, dropShotguns     , currentLevel, playerCurrentGunPrefab);                  
 			AddWeaponFromList( ref filteredDropObjects, dropBazookas     , currentLevel, playerCurrentGunPrefab);                  
        }

		//Only drop if there is an element to drop.
		if( filteredDropObjects.Count <= 0 ) {
			return;
		}

		//Select a drop from the available ones
        int index = Random.Range(0, filteredDropObjects.Count);

        index = Mathf.Clamp(index, 0, filteredDropObjects.Count - 1);


        Drop(filteredDropObjects[index]);
    }
}
