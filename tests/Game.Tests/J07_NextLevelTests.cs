using UnityEngine;
using Xunit;

/// <summary>J07 rules: where MissionControl goes next from the end screen's buttons.</summary>
public class J07_NextLevelTests : EndOfLevelScene
{
	MissionControl Mission { get { return ui.GetComponent<MissionControl>(); } }

	// A button on the end screen sends its message to the UI managers; the scene then loads.
	void Press(string message)
	{
		ui.SendMessage(message);
		Host.Frame();
		Host.Frame();
	}

	[Fact]
	public void J07_NextLevel_ByNameNextIndexBaseCampAtLastRetryAndBaseCamp()
	{
		StartLevel();
		Press("StartTransitionToNextLevel");
		Assert.Equal("Jungle2", Application.loadedLevelName);
		Mission.nextLevel = "Jungle1";
		Press("StartTransitionToNextLevel");
		Assert.Equal(2, Application.loadedLevel);
		Mission.nextLevel = "Jungle3";
		Press("StartTransitionToNextLevel");
		Assert.Equal(4, Application.loadedLevel);
		var before = ui;
		Press("StartTransitionToCurrentLevel");
		Assert.Equal(4, Application.loadedLevel);
		Assert.NotSame(before, ui);
		Press("StartTransitionToNextLevel");
		Assert.Equal("BaseCamp", Application.loadedLevelName);
		Application.LoadLevel(3);
		Host.Frame();
		Press("StartTransitionToBaseCamp");
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void J07_NextLevel_WithoutNextLevelShowsLevelSelect()
	{
		StartLevel();
		// The tally's own MissionControl, its next level left unset: the level select menu replaces the tally.
		var mission = tally.gameObject.AddComponent<MissionControl>();
		mission.levelSelect = ui.transform.Find("LevelSelect").GetComponent<UIMenu>();
		mission.nextLevel = null;
		ui.GetComponent<ShowMenu>().Show();
		Host.Frame();
		tally.SendMessage("LaunchNextLevel");
		Host.Run(1f);
		Assert.True(mission.levelSelect.gameObject.active);
		Assert.False(tally.gameObject.active);
		Assert.Equal(2, Application.loadedLevel);
	}
}
