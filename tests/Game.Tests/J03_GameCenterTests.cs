/*
 * Checks that chapter scores submitted through the level data manager reach a Game Center
 * leaderboard and come back as a rank string. GameCenterBinding's test hooks sign players in and
 * out and make reports fail. Each test signs in before building the root, because the root's Game
 * Center sign-in runs when it wakes. The rank reads "NOT RANKED" while the player has no score on
 * the board, "OFFLINE" with nobody signed in, and the position otherwise. Failed reports stay
 * queued under their player, are saved on focus loss and go out with the next report that
 * succeeds.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>J03: chapter scores go to Game Center and their rank comes back; failed reports wait for a later session.</summary>
public class J03_GameCenterTests : GameTest
{
	// The persistent root as the game holds it: Game Center sign-in at wake, the level data, the score
	// reporter and the listener that tells both who is signed in.
	static PersistantLevelDataManager Root()
	{
		// The root is built inactive and switched on at the end, so every component is in place
		// before any of them wakes.
		var root = Inactive("PersistantData", null, "SceneTransferData");
		for (int i = 0; i < 20; i++)
		{
			// The D2 format gives two-digit names, so 3 becomes "Level03" and the last is
			// "Level19".
			var level = Inactive("Level" + i.ToString("D2"), root.transform);
			level.AddComponent<LevelData>();
			level.active = true;
		}
		root.AddComponent<GameCenterController>();
		var manager = root.AddComponent<PersistantLevelDataManager>();
		root.AddComponent<ScoreReporter>();
		root.AddComponent<PersistantGameCenterListener>();
		root.active = true;
		return manager;
	}

	// Level 3 of chapter 0 finished, as the tally screen reports it.
	static void FinishLevel3(PersistantLevelDataManager manager, int score)
	{
		manager.SetHighscore(3, score);
		manager.UnlockLevel(3);
		// Submitting comes after the highscore and unlock, so the report follows the score just
		// set.
		manager.SubmitOnlineScore(3);
	}

	static string Rank(PersistantLevelDataManager manager)
	{
		string text;
		// Only the text from the out parameter is used; the method's return value is ignored.
		manager.GetChapterRankForLevel(3, out text);
		return text;
	}

	/// <summary>
	/// The rival's 900 is on chapter_000 before the player signs in, so the player's 500 ranks
	/// second under it.
	/// </summary>
	[Fact]
	public void J03_GameCenter_ReportedChapterScoreComesBackAsRank()
	{
		GameCenterBinding.SignInForTest("rival");
		GameCenterBinding.reportScore(900, "chapter_000");
		GameCenterBinding.SignInForTest("player");
		var manager = Root();
		Assert.Equal("NOT RANKED", Rank(manager));
		FinishLevel3(manager, 500);
		Assert.Equal("2", Rank(manager));
		Assert.Equal(500, manager.GetChapterScoreForLevel(3));
	}

	[Fact]
	public void J03_GameCenter_NotSignedInShowsOffline()
	{
		var manager = Root();
		FinishLevel3(manager, 500);
		Assert.Equal("OFFLINE", Rank(manager));
	}

	[Fact]
	public void J03_GameCenter_FailedReportIsSavedOnFocusLossAndSentNextSession()
	{
		GameCenterBinding.SignInForTest("player");
		GameCenterBinding.FailReportsForTest(true);
		var manager = Root();
		FinishLevel3(manager, 500);
		Assert.Equal("NOT RANKED", Rank(manager));
		// Losing focus saves the queued report, and destroying the root ends the session.
		Host.Focus(false);
		UnityEngine.Object.DestroyImmediate(manager.gameObject);

		GameCenterBinding.FailReportsForTest(false);
		manager = Root();
		// Finishing with 0 still yields a chapter score of 500, because the report saved in the
		// last session is sent in this one.
		FinishLevel3(manager, 0);
		Assert.Equal(500, manager.GetChapterScoreForLevel(3));
		Assert.Equal("1", Rank(manager));
	}

	[Fact]
	public void J03_GameCenter_ListenerFollowsSignInAndSignOut()
	{
		// The player's progress from an earlier session, saved under their name.
		GameCenterBinding.SignInForTest("player");
		var manager = Root();
		FinishLevel3(manager, 500);
		manager.SendMessage("SaveLevelData");
		UnityEngine.Object.DestroyImmediate(manager.gameObject);

		GameCenterBinding.SignInForTest(null);
		manager = Root();
		Assert.Equal(0, manager.GetHighscore(3));
		// Signing in again while the root lives makes the listener load the player's saved
		// progress, and signing out at the end clears it back to zero.
		GameCenterBinding.SignInForTest("player");
		Assert.Equal(500, manager.GetHighscore(3));
		Assert.Equal("1", Rank(manager));
		GameCenterBinding.SignInForTest(null);
		Assert.Equal(0, manager.GetHighscore(3));
		Assert.Equal("OFFLINE", Rank(manager));
	}

	[Fact]
	public void J03_GameCenter_FailedReportIsRetriedWithTheNextReport()
	{
		GameCenterBinding.SignInForTest("player");
		GameCenterBinding.FailReportsForTest(true);
		var manager = Root();
		FinishLevel3(manager, 500);
		GameCenterBinding.FailReportsForTest(false);
		// Level 18 is in chapter 1: its reports go first, then the failed chapter 0 one.
		manager.SetHighscore(18, 100);
		manager.SubmitOnlineScore(18);
		Assert.Equal(500, manager.GetChapterScoreForLevel(3));
		Assert.Equal("1", Rank(manager));
	}

	[Fact]
	public void J03_GameCenter_QueuedReportsStayWithTheirPlayer()
	{
		GameCenterBinding.SignInForTest("player");
		GameCenterBinding.FailReportsForTest(true);
		var manager = Root();
		FinishLevel3(manager, 500);
		GameCenterBinding.FailReportsForTest(false);
		// The rival's submit does not carry the player's queued report, so chapter 0 has no score
		// under the rival; the player's 500 arrives only after they sign back in.
		GameCenterBinding.SignInForTest("rival");
		manager.SetHighscore(18, 100);
		manager.SubmitOnlineScore(18);
		Assert.Equal("NOT RANKED", Rank(manager));
		GameCenterBinding.SignInForTest("player");
		FinishLevel3(manager, 0);
		Assert.Equal(500, manager.GetChapterScoreForLevel(3));
	}

	[Fact]
	public void J03_GameCenter_LeaderboardButtonShowsTheBoards()
	{
		GameCenterBinding.SignInForTest("player");
		var controller = Root().GetComponent<GameCenterController>();
		J05_TouchUITests.UIScene();
		var go = J05_TouchUITests.Element("Leaderboards", 0f);
		// One tap fires both listeners: the first shows all boards ("AllTime"), the second the
		// board of the current level's chapter ("AllTime chapter_000").
		go.AddComponent<UIButton>().onTappedEvent.listeners = new[] {
			J05_TouchUITests.Listen(controller, "ViewGameCenterLeaderboards"),
			J05_TouchUITests.Listen(controller, "ViewGameCenterLeaderboardsForLevel") };
		go.active = true;
		// One frame lets the button wake before the tap.
		Host.Frame();
		J05_TouchUITests.Tap();
		Assert.Equal(new[] { "AllTime", "AllTime chapter_000" }, GameCenterBinding.shownLeaderboards);
	}
}
