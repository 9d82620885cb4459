// Stands in for the Game Center plug-in's event hub: the events its binding raises for sign-in, score reports
// and score look-ups. Here GameCenterBinding raises them at once, inside the call that causes them.
using System;
using System.Collections.Generic;

public static class GameCenterManager
{
	public static event Action playerAuthenticated;
	public static event Action<string> playerFailedToAuthenticate;
	public static event Action playerLoggedOut;
	public static event Action<string> reportScoreFinished;
	public static event Action<string> reportScoreFailed;
	public static event Action<List<GameCenterScore>> scoresForPlayerIdLoaded;
	public static event Action<string> retrieveScoresForPlayerIdFailed;

	internal static void PlayerAuthenticated() { if(playerAuthenticated != null) playerAuthenticated(); }
	internal static void PlayerLoggedOut() { if(playerLoggedOut != null) playerLoggedOut(); }
	internal static void PlayerFailedToAuthenticate(string error) { if(playerFailedToAuthenticate != null) playerFailedToAuthenticate(error); }
	internal static void ReportScoreFinished(string category) { if(reportScoreFinished != null) reportScoreFinished(category); }
	internal static void ReportScoreFailed(string category) { if(reportScoreFailed != null) reportScoreFailed(category); }
	internal static void ScoresForPlayerIdLoaded(List<GameCenterScore> scores) { if(scoresForPlayerIdLoaded != null) scoresForPlayerIdLoaded(scores); }
	internal static void RetrieveScoresForPlayerIdFailed(string error) { if(retrieveScoresForPlayerIdFailed != null) retrieveScoresForPlayerIdFailed(error); }
}
