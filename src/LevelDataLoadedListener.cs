/*
 * Registers this GameObject with the PersistantLevelDataManager found on the
 * SceneTransferData-tagged object. It copies the manager's levelDataLoadedListeners array, appends
 * this object and writes the longer array back.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelDataLoadedListener : MonoBehaviour 
{
	// Add ourself to PersistantLevelDataManager list, with no loading
	void Awake () 
	{
        GameObject manager = GameObject.FindWithTag("SceneTransferData");
        PersistantLevelDataManager levelDataManager = manager.GetComponent<PersistantLevelDataManager>();

        List<GameObject> listeners = new List<GameObject>();

        GameObject[] listenersInManager = levelDataManager.levelDataLoadedListeners;
        
        // A null or empty array counts as no listeners. Duplicates are not checked, so a second
        // Awake on the same object adds it twice.
        if (listenersInManager != null && listenersInManager.Length > 0)
        {
            listeners.AddRange(listenersInManager);
        }

        listeners.Add(this.gameObject);

        levelDataManager.levelDataLoadedListeners = listeners.ToArray();
	}
}
