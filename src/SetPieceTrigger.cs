using UnityEngine;

[ExecuteInEditMode]
public class SetPieceTrigger : MonoBehaviour {
	public GameObject[] setPieces;
	public bool activeInEditMode = false;
	public bool disableOnTrigger = true;
	private bool triggered;
	
	/// <summary>
	/// Set pieces start inactive in every scene and are shown only when the trigger is entered.
	/// </summary>
	private void Awake(){
		for( int i = 0; i < setPieces.Length; i++ ){
			setPieces[i].SetActiveRecursively( false );
		}
	}
	
	private void OnTriggerEnter(){
		if( enabled ){
			for( int i = 0; i < setPieces.Length; i++ ){
				GameObject value = setPieces[i];
				value.SetActiveRecursively( true );
				// The engine runs Start on the first activation; on later ones Start is sent by hand
				// so their setup runs again at that moment.
				if( triggered ){
					value.SendMessage( "Start", SendMessageOptions.DontRequireReceiver );
				}
			}
			triggered = true;
			// With disableOnTrigger the pieces are activated only once.
			enabled = !disableOnTrigger;
		}
	}
	
	private void Update(){
		// In the editor, outside play mode, pieces show or hide with activeInEditMode.
		if( Application.isEditor && !Application.isPlaying ){
			for( int i = 0; i < setPieces.Length; i++ ){
				setPieces[i].SetActiveRecursively( activeInEditMode );
			}
		}
	}
}
