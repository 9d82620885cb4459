/*
 * Forwards this renderer's visibility callbacks to target as messages of the same name.
 */
using UnityEngine;

public class SendOnVisibleMessages : MonoBehaviour {
	public GameObject target;
	
	private void OnBecameVisible(){
		target.SendMessage( "OnBecameVisible" );
	}
	
	private void OnBecameInvisible(){
		target.SendMessage( "OnBecameInvisible" );
	}
}
