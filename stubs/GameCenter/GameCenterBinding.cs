// Stands in for the Game Center plug-in's binding, a sign-in and leaderboard service. Nothing is reached over
// a network: Game Center is unavailable and nobody is signed in until a test calls SignInForTest. Reported
// scores are kept per leaderboard (each player's best) and ranked among each other; leaderboard views are
// recorded in shownLeaderboards. Results come back at once through GameCenterManager's events.
using System;
using System.Collections.Generic;

public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime }

public static class GameCenterBinding
{
	/// <summary>The leaderboard views asked for: the time scope, then the category when one was given.</summary>
	public static readonly List<string> shownLeaderboards = new List<string>();

	static string signedInPlayer;
	static bool failReports;
	static readonly Dictionary<string, Dictionary<string, GameCenterScore>> leaderboards = new Dictionary<string, Dictionary<string, GameCenterScore>>();

	/// <summary>A player signs in on the device (null: signs out): Game Center becomes available with them
	/// authenticated, and the plug-in raises playerAuthenticated (playerLoggedOut).</summary>
	public static void SignInForTest(string playerId)
	{
		bool wasSignedIn = signedInPlayer != null;
		signedInPlayer = playerId;
		if(playerId != null) GameCenterManager.PlayerAuthenticated();
		else if(wasSignedIn) GameCenterManager.PlayerLoggedOut();
	}

	/// <summary>While set, every score report fails (as with no network).</summary>
	public static void FailReportsForTest(bool fail) { failReports = fail; }

	/// <summary>Back to the start: unavailable, nobody signed in, no scores, no views.</summary>
	public static void ResetForTest()
	{
		signedInPlayer = null;
		failReports = false;
		leaderboards.Clear();
		shownLeaderboards.Clear();
	}

	public static bool isGameCenterAvailable() { return signedInPlayer != null; }
	public static bool isPlayerAuthenticated() { return signedInPlayer != null; }
	public static string playerIdentifier() { return signedInPlayer; }

	public static void authenticateLocalPlayer()
	{
		if(signedInPlayer != null)
		{
			GameCenterManager.PlayerAuthenticated();
		}
		else
		{
			GameCenterManager.PlayerFailedToAuthenticate("No player signed in to Game Center.");
		}
	}

	public static void reportScore(long score, string leaderboardId)
	{
		if(signedInPlayer == null || failReports)
		{
			GameCenterManager.ReportScoreFailed(leaderboardId);
			return;
		}
		if(!leaderboards.ContainsKey(leaderboardId))
		{
			leaderboards[leaderboardId] = new Dictionary<string, GameCenterScore>();
		}
		Dictionary<string, GameCenterScore> board = leaderboards[leaderboardId];
		if(!board.ContainsKey(signedInPlayer) || board[signedInPlayer].value < score)
		{
			GameCenterScore entry = new GameCenterScore();
			entry.category = leaderboardId;
			entry.value = (int)score;
			entry.date = DateTime.Now;
			board[signedInPlayer] = entry;
		}
		GameCenterManager.ReportScoreFinished(leaderboardId);
	}

	/// <summary>Raises scoresForPlayerIdLoaded with the player's score on that leaderboard (none if never reported).</summary>
	public static void retrieveScoresForPlayerId(string playerId, string leaderboardId)
	{
		if(signedInPlayer == null)
		{
			GameCenterManager.RetrieveScoresForPlayerIdFailed("No player signed in to Game Center.");
			return;
		}
		List<GameCenterScore> scores = new List<GameCenterScore>();
		Dictionary<string, GameCenterScore> board;
		if(leaderboards.TryGetValue(leaderboardId, out board) && board.ContainsKey(playerId))
		{
			GameCenterScore own = board[playerId];
			GameCenterScore result = new GameCenterScore();
			result.category = own.category;
			result.value = own.value;
			result.date = own.date;
			result.rank = 1;
			foreach(GameCenterScore other in board.Values)
			{
				if(other.value > own.value)
				{
					result.rank++;
				}
			}
			scores.Add(result);
		}
		GameCenterManager.ScoresForPlayerIdLoaded(scores);
	}

	public static void showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope timeScope)
	{
		shownLeaderboards.Add(timeScope.ToString());
	}

	public static void showLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope timeScope, string category)
	{
		shownLeaderboards.Add(timeScope + " " + category);
	}
}
