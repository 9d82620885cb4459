/*
 * In Start, this finds the UIManager-tagged object, calls Initialise on its UIMenuManager, then
 * transitions forward to defaultMenuName with the Pop stack option.
 */
using UnityEngine;

public class SceneSpecificSetup : MonoBehaviour {
	public string defaultMenuName;
	
	private void Start(){
		UIMenuManager uiMenuManager = GameObject.FindWithTag("UIManager").GetComponent<UIMenuManager>();
		uiMenuManager.Initialise();
		
		Debug.Log( uiMenuManager );
		uiMenuManager.TransitionToMenu( defaultMenuName, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Pop );
	}
}
