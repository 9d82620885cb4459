/*
 * Plays the end of a level on the EndOfLevelScene fixture. The hero running into the chopper
 * starts the take-off, stops shooting, the combo and the timer, and hangs the hero model from the
 * chopper's attach point. With the tally on, the score is shown and saved, and the next level is
 * unlocked. Without the tally, the next scene loads.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>J07: the hero reaches the chopper; the tally saves the score and unlocks the next level, or the next level loads.</summary>
public class J07_EndOfLevelTests : EndOfLevelScene
{
	/// <summary>
	/// Reads the number a FastDigits display shows from the index of the enabled renderer in each
	/// digit, with the last digit most significant; a digit with none enabled counts as 0 through
	/// Max(0, -1). Example: indices 4, 5, 2 at positions 0, 1, 2 give (2 × 10 + 5) × 10 + 4 = 254.
	/// </summary>
	static int Shown(FastDigits digits)
	{
		int value = 0;
		for (int p = digits.digits.Length - 1; p >= 0; p--)
			value = value * 10 + System.Math.Max(0, System.Array.FindIndex(digits.digits[p].digits, t => t.renderer.enabled));
		return value;
	}

	static bool Saved(string file) { return File.Exists(Path.Combine(Application.persistentDataPath, file)); }

	[Fact]
	public void J07_EndOfLevel_ChopperTakesOffAndTallySavesScore()
	{
		StartLevel();
		hero.rigidbody.velocity = new Vector3(5f, 0f, 0f);
		Host.Run(1f);
		Assert.True(chopper.animation.IsPlaying("TakeOff"));
		Assert.False(hero.GetComponent<PlayerShooting>().enabled);
		Assert.False(combo.ComboGoing);
		float stoppedAt = timer.time;
		Host.Run(0.5f);
		Assert.Equal(stoppedAt, timer.time);
		Assert.Equal(254, score.Count);
		Assert.Same(chopper.transform.Find("HeroAttatchPoint"), model.transform.parent);
		Assert.Equal(chopper.transform.position + new Vector3(0f, 3f, 0f), model.transform.position);
		// Nothing is written before the tally appears.
		Assert.False(Saved("savedata.file"));

		Host.Run(5f);
		Assert.Equal(254, Shown(tally.totalScoreGUI));
		Assert.Equal("254", tally.highscoreGUI.text);
		Assert.Equal("Jungle", tally.chapterNameGUI.text);
		Assert.Equal(254, Progress.GetHighscore(2));
		Assert.True(Progress.LevelUnlocked(3));
		Assert.False(Progress.LevelUnlocked(4));
		// A score of 254 lights two medal renderers.
		Assert.Equal(2, System.Array.FindAll(tally.medalDisplay.medalRenderers, r => r.enabled).Length);
		Assert.True(Saved("savedata.file") && Saved("unlocked.file"));
		Assert.Equal(UIElement.UIElementState.Normal, tally.enableElements[0].State);
	}

	[Fact]
	public void J07_EndOfLevel_WithoutTallyNextLevelLoads()
	{
		showTally = false;
		StartLevel();
		var root = GameObject.FindWithTag("SceneTransferData");
		hero.rigidbody.velocity = new Vector3(5f, 0f, 0f);
		Host.Run(3.5f);
		// Level 2 was being played, so the next scene is index 3.
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal(1, root.GetComponent<PersistRecorder>().retained);
		Assert.Equal(2, root.GetComponent<PersistRecorder>().persisted);
		Assert.True(Progress.LevelUnlocked(3));
		Assert.True(Saved("unlocked.file"));

		// A chopper with no take-off clip ends the level at once.
		chopper.GetComponent<ChopperReached>().chopperTakeOffAnimation = null;
		hero.rigidbody.velocity = new Vector3(5f, 0f, 0f);
		Host.Run(3f);
		// Without the clip there is no take-off wait, so the next scene, 4, loads within the run.
		Assert.Equal(4, Application.loadedLevel);
	}
}
