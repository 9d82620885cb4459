using UnityEngine;

//This script is here in a pinch because I don't know the Script Execution Order doesn't affect scene specific UI (e.g UIMenuManager)
public class SetVolumeTogglesState : MonoBehaviour {
	public UIToggle[] musicMuteToggles;
	public UIToggle[] soundMuteToggles;
	
	void Start(){
		UpdateToggleStates();
	}
	
	/// <summary>
	/// Toggles are only set when the key is stored; without a key they keep their scene defaults.
	/// QuietlySetToggleState is used for music and for all sound alike.
	/// </summary>
	void UpdateToggleStates(){
		//Set music mute state
		if( PlayerPrefs.HasKey ( AudioConstants.playerPrefsMuteMusicID ) ) {
			for( int i = 0; i < musicMuteToggles.Length; i++ ){
				UIToggle toggle = musicMuteToggles[i];			
				toggle.QuietlySetToggleState( PlayerPrefs.GetInt(AudioConstants.playerPrefsMuteMusicID) );
			}
		}
		
		//Set sound mute state
		if( PlayerPrefs.HasKey ( AudioConstants.playerPrefsMuteAllSoundID ) ) {
			for( int i = 0; i < soundMuteToggles.Length; i++ ){
				UIToggle toggle = soundMuteToggles[i];
				toggle.QuietlySetToggleState( PlayerPrefs.GetInt(AudioConstants.playerPrefsMuteAllSoundID) );		
			}
		}		

	}
}
