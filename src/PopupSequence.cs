/*
 * Shows popups one after another through a shared spawner. Each next spawn waits until the current
 * popup has been seen active on a layer other than Disabled, and then becomes missing, inactive or
 * moved to that layer. StartSequence schedules the first spawn and the start callback after
 * sequenceStartDelay. Spawning past the last entry fires onSequenceFinished and disables the
 * component.
 */
using UnityEngine;

public class PopupSequence : MonoBehaviour {
	
	public GameObject[] popupSequence;
	public string[] spawnNodes;
	public ShowOncePopupSpawner popupSpawner;
	public float sequenceStartDelay;
	public InvokerComponent onSequenceFinished;
	public InvokerComponent onSequenceStart;
	
	int nextIndex = 0;
	GameObject currentPopup;
	bool curremtPopupBeenActive = false;
	int disabledLayer;
	
	void Awake(){
		disabledLayer = LayerMask.NameToLayer("Disabled");
	}
	
	void StartSequence () {
		nextIndex = 0;
		Invoke("SpawnNext", sequenceStartDelay);
		Invoke("SequenceStarted", sequenceStartDelay);
	}
	
	void SequenceStarted(){
		if(onSequenceStart!=null){
			onSequenceStart.Fire();
		}
	}
	
	void SpawnNext(){
		sequenceStarted = true;
		if(nextIndex < popupSequence.Length){
			// spawnNodes is read at the same index, so it needs at least as many entries as
			// popupSequence.
			popupSpawner.SetSpawnTransform(spawnNodes[nextIndex]);
			popupSpawner.SetPopupPrefab(popupSequence[nextIndex]);
			currentPopup = popupSpawner.Spawn();
			curremtPopupBeenActive = false;
		}else{
			if(onSequenceFinished!=null){
				onSequenceFinished.Fire();
			}
			enabled = false;
		}
		nextIndex ++;
	}
	
	void Update(){		
		
		if(!sequenceStarted){
			return;
		}
	
		if(currentPopup!=null
		   &&	currentPopup.active
		   &&	currentPopup.layer!=disabledLayer){
			curremtPopupBeenActive = true;
		}
		
		if(curremtPopupBeenActive){
			
		   if(currentPopup==null
		   	|| ! currentPopup.active
		   		|| currentPopup.layer == disabledLayer){
				SpawnNext();
			}
		}
	}
	
	public bool sequenceStarted = false;
}
