/*
 * PlayerPrefs key names for the saved audio mute and volume settings.
 */
using UnityEngine;

public class AudioConstants
{
	public const string playerPrefsMuteMusicID = "MuteMusic";
	public const string playerPrefsMuteAllSoundID = "MuteAllSound";
	public const string playerPrefsVolumeID = "Volume";
}
