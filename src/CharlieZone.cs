/*
 * Runs a sequence of child CharlieSet groups: entering the trigger enables the current set,
 * leaving disables it again, and each OnCharlieSetFinished message moves on to the next set.
 * Related Cover objects are registered with the zone in Awake and released once the last set
 * finishes. After that the component disables itself and ignores further trigger messages.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharlieZone : MonoBehaviour {
	
	int currentSet = 0;
	PlayerMovement heroMovement;
	
	public Cover[] relateCoverObjects;
	
	List<CharlieSet> charlieSets = new List<CharlieSet>();
	public string actionMessage = "Action";
	
	public float additionalMessageTime;
	public bool waitForPopupBeforeSpawn = true;
	bool displayAcitonMessage = true;
	InfoMessage infoMessage;
	
	void Awake(){	
		
		for (int i = 0; i < relateCoverObjects.Length; ++i){
			relateCoverObjects[i].AddZone();
		}
		
		CharlieSet[] foundSets = GetComponentsInChildren<CharlieSet>();
		if (foundSets != null && foundSets.Length > 0){
			charlieSets.AddRange(foundSets);
			// Sets run in name order; when two distinct sets share a name, the comparison comes
			// from Random.Range(-1, 1), so their order is not fixed.
			charlieSets.Sort(delegate(CharlieSet set1, CharlieSet set2)
			{
	    		int results = set1.name.CompareTo(set2.name);
				if (results == 0 && set1 != set2){
	    			return Random.Range(-1, 1);
				}
				return results;
			});
			for (int i = 0; i < charlieSets.Count; ++i){
				CharlieSet set = charlieSets[i];
				if (set != null){
					// All sets start disabled, so nothing appears until the player enters the
					// trigger.
					set.DisableCharlies(false);
				}
			}
		}
		
		GameObject uiManager = GameObject.FindWithTag("UIManager");
		if (uiManager != null){
			infoMessage = uiManager.GetComponentsInChildren<InfoMessage>(true)[0];
		}
	}
	
	void OnCharlieSetFinished(){
		currentSet++;
		if (currentSet < charlieSets.Count){
			EnableCurrentSet();
		} else {
			if (relateCoverObjects != null){
				for (int i = 0; i < relateCoverObjects.Length; ++i){
					relateCoverObjects[i].RemoveZone();
				}
			}
			enabled = false;
		}
	}
	
	void OnCharlieTriggerEnter(){
		
		if (!enabled){ return; }
		
		if (currentSet < charlieSets.Count){
			float messageDelay = 0.0f;
			if (displayAcitonMessage && actionMessage != string.Empty){
				messageDelay = infoMessage.Display(actionMessage, true, additionalMessageTime, true);
				// The action message is shown only on the first entry; later entries enable the
				// set without it.
				displayAcitonMessage = false;
			}
			
			if (waitForPopupBeforeSpawn){
				Invoke("EnableCurrentSet", messageDelay);
			} else {
				EnableCurrentSet();
			}
		}
	}
	
	void EnableCurrentSet(){
		charlieSets[currentSet].EnableCharlies();
	}

	void OnCharlieTriggerExit(){
		
		if (!enabled){ return; }
		
		if (currentSet < charlieSets.Count){
			CancelInvoke("EnableCurrentSet");
			charlieSets[currentSet].DisableCharlies(true);
		}
	}
	
}
