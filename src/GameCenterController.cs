using UnityEngine;

public class GameCenterController : MonoBehaviour 
{
	// The reference to the level manager, so we can lookup leaderboard ID for the level.
	private PersistantLevelDataManager levelData;
	
	void Awake()
	{
        // Instantly authenticate if we are on a platform that supports Game Center.
		if(GameCenterBinding.isGameCenterAvailable()) {
			// Authentication is started at startup so leaderboards are usually ready when a button
			// is pressed.
			GameCenterBinding.authenticateLocalPlayer();
		}
        
        // We don't want to destroy game center controller for simplicity.
        DontDestroyOnLoad(gameObject);
        
        // The level data must be on the same object; it is only used for the per-level board.
        levelData = GetComponent<PersistantLevelDataManager>();
	}
	
	// Enter playtime leaderboards for all time.
	private void ViewGameCenterLeaderboards()
	{
		if (GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()) {
			GameCenterBinding.showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope.AllTime);
		}
		else if (GameCenterBinding.isGameCenterAvailable()) {
			GameCenterBinding.authenticateLocalPlayer();
		}
		else {
			Debug.LogWarning("GameCenter does not work. please play on a game center supported platform and log in.");
		}
	}
	
	// Enter the score leaderboard of the current level.
	// NOTE: simple leader board needs to be registered to game center before hand.
	private void ViewGameCenterLeaderboardsForLevel()
	{
		if (GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()) {
			string levelScoreLeaderboardID = levelData.GetScoreLeaderboardID(Application.loadedLevel);
			// An empty ID means the level has no board, and the press does nothing.
			if (levelScoreLeaderboardID != string.Empty) {
				GameCenterBinding.showLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope.AllTime,
					levelScoreLeaderboardID);
			}
		}
		else if (GameCenterBinding.isGameCenterAvailable()) {
			GameCenterBinding.authenticateLocalPlayer();
		}
		else {
			Debug.LogWarning("GameCenter does not work. please play on a game center supported platform and log in.");
		}
	}
}
