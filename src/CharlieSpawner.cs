/*
 * Turns a placeholder object into a live Charlie. In Awake it copies the tuning values from the
 * spawner's own CharlieShooting, CharlieHatActivator, CharlieAnimation and first child DropGun
 * onto the matching components of charliePrefab. It then instantiates the prefab at the spawner's
 * position and rotation, under the same parent. The clone picks up those values because they are
 * written to the prefab before Instantiate copies it. After activating the clone's hat, it
 * deactivates and immediately destroys the spawner.
 */
using UnityEngine;

public class CharlieSpawner : MonoBehaviour {
	
	public GameObject charliePrefab;
	
	void Awake(){

		CharlieShooting spawnerShooting = GetComponent<CharlieShooting>();
		CharlieHatActivator spawnerHatActivator = GetComponent<CharlieHatActivator>();
		CharlieAnimation spawnerAnimation = GetComponent<CharlieAnimation>();
		DropGun spawnerDropGun = GetComponentInChildren<DropGun>();
		
		CharlieShooting prefabShooting = charliePrefab.GetComponent<CharlieShooting>();
		CharlieHatActivator prefabHatActivator = charliePrefab.GetComponent<CharlieHatActivator>();
		CharlieAnimation prefabAnimation = charliePrefab.GetComponent<CharlieAnimation>();
		// Passing true includes inactive children, so drop-gun nodes that start disabled still
		// receive the settings.
		DropGun[] prefabDropGuns = charliePrefab.GetComponentsInChildren<DropGun>(true);
		
		prefabShooting.dangerShotPercentage = spawnerShooting.dangerShotPercentage;
		
		prefabHatActivator.extraHatDangerShotPercentage = spawnerHatActivator.extraHatDangerShotPercentage;
		prefabHatActivator.hasHat = spawnerHatActivator.hasHat;
		prefabHatActivator.addExtraDanger = spawnerHatActivator.addExtraDanger; 
		
		prefabAnimation.activated = spawnerAnimation.activated;
		prefabAnimation.deactivateAfterPopout = spawnerAnimation.deactivateAfterPopout;
		prefabAnimation.despawnAnimation = spawnerAnimation.despawnAnimation;
		prefabAnimation.disableBeforeSpawn = spawnerAnimation.disableBeforeSpawn;
		prefabAnimation.idleAnimation = spawnerAnimation.idleAnimation;
		prefabAnimation.imediatelyVisible = spawnerAnimation.imediatelyVisible;
		prefabAnimation.maxWait = spawnerAnimation.maxWait;
		prefabAnimation.minWait = spawnerAnimation.minWait;
		prefabAnimation.randomSpawnDelay = spawnerAnimation.randomSpawnDelay;
		prefabAnimation.shootAnimation = spawnerAnimation.shootAnimation;
		prefabAnimation.spawnAnimation = spawnerAnimation.spawnAnimation;
		prefabAnimation.spawnDelay = spawnerAnimation.spawnDelay;
		prefabAnimation.stopAnimationsOnDespawn = spawnerAnimation.stopAnimationsOnDespawn;
		prefabAnimation.stopSpawn = spawnerAnimation.stopSpawn;
		
		// Every DropGun on the prefab gets the same values, all taken from the single DropGun
		// found on the spawner.
		if (prefabDropGuns != null){
			for (int i = 0; i < prefabDropGuns.Length; ++i){
				prefabDropGuns[i].definateWeaponPickup = spawnerDropGun.definateWeaponPickup;
				prefabDropGuns[i].dropChance = spawnerDropGun.dropChance;
				prefabDropGuns[i].dropOffset = spawnerDropGun.dropOffset;
				prefabDropGuns[i].dropDelay = spawnerDropGun.dropDelay;
				prefabDropGuns[i].dropMachineGuns = spawnerDropGun.dropMachineGuns;
				prefabDropGuns[i].dropShotguns = spawnerDropGun.dropShotguns;
				prefabDropGuns[i].dropBazookas = spawnerDropGun.dropBazookas;
			}
		}
		
		//clone the object
		GameObject clone = Instantiate(charliePrefab, transform.position, transform.rotation) as GameObject;
		//set the parent
		clone.transform.parent = transform.parent;
		
		CharlieHatActivator cloneHatActivator = clone.GetComponent<CharlieHatActivator>();
		// ActivateHat runs on the clone only after the hasHat and extra-danger values have been
		// copied in.
		cloneHatActivator.ActivateHat();
		
		//deactivate the spawner
		gameObject.SetActiveRecursively(false);
		//remove it.
		DestroyImmediate(gameObject);
	}
}
