using UnityEngine;

// this should be attached to some sort of trigger
public class LevelData : MonoBehaviour 
{
    // the scene to launch
    private int sceneIndex;

	public string displayName;

    // the thresholds for different medals
    // 6000, 10000, 15000 for e.g
    public int[] medalAwardValues;

    public AudioClip themeMusicLoop;
    public AudioClip ambientSound;

    // will this level be take straight from track music to silence at the end
    public float musicPlayTime = -1.0f;

    public string tallyScreenHeadingTop = string.Empty;
    public string tallyScreenHeadingBottom = string.Empty;


    public bool fadeOnStartIfDefaultTrackPlaying = true;

    // is this level unlocked yet?
    public bool unlocked;

    // game kit
    private string scoreLeaderboardID = string.Empty;


    public int SceneIndex
    {
        get { return sceneIndex; }
        set { sceneIndex = value; }
    }

    public string ScoreLeaderboardID
    {
        get { return scoreLeaderboardID; }
        set { scoreLeaderboardID = value; }
    }

    public void Initialise()
    {
        // Zero is treated as unset and replaced by int.MaxValue, an index no scene has.
        if (sceneIndex == 0)
        {
            sceneIndex = int.MaxValue;
        }

        if (displayName == string.Empty)
        {
            displayName = "Placeholder";
        }

        if (medalAwardValues == null)
        {
            medalAwardValues = new int[] { 0, 499, 999 };
        }

        // Every level starts locked; unlocking is left to whoever calls this.
        unlocked = false;
    }
}
