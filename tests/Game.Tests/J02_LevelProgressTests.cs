using System.IO;
using UnityEngine;
using Xunit;

/// <summary>J02: level progress (scores, unlocks, medals, popups shown) is saved and read back at the next start.</summary>
public class J02_LevelProgressTests : GameTest
{

	// The persistent root as the game holds it: the manager with its LevelData children, the popup data and
	// the listener that sends OnAuthenticationChanged when it is enabled.
	static GameObject Root()
	{
		var root = Inactive("PersistantData", null, "SceneTransferData");
		for (int i = 0; i < 20; i++)
		{
			var level = Inactive("Level" + i.ToString("D2"), root.transform);
			level.AddComponent<LevelData>().medalAwardValues = new[] { 100, 200, 300 };
			level.active = true;
		}
		root.AddComponent<PersistantLevelDataManager>();
		root.AddComponent<PersistentShowOncePopupData>();
		root.AddComponent<PersistantGameCenterListener>();
		root.active = true;
		return root;
	}

	// Level 3 finished with 250 points, as the tally screen and chopper do it, and a help popup shown.
	static PersistantLevelDataManager FinishLevel3(GameObject root)
	{
		var manager = root.GetComponent<PersistantLevelDataManager>();
		manager.SetHighscore(3, 250);
		manager.UnlockLevel(3);
		root.GetComponent<PersistentShowOncePopupData>().MarkPopupAsShown("CoverHelp");
		root.SendMessage("SaveLevelData");
		Object.DestroyImmediate(root);
		return manager;
	}

	[Fact]
	public void J02_LevelProgress_IsReadBackByTheNextStart()
	{
		FinishLevel3(Root());
		var root = Root();
		var manager = root.GetComponent<PersistantLevelDataManager>();
		Assert.Equal(250, manager.GetHighscore(3));
		Assert.Equal(2, manager.GetMedalEarnedCount(3));
		Assert.True(manager.LevelUnlocked(4));
		Assert.False(manager.LevelUnlocked(5));
		var popups = root.GetComponent<PersistentShowOncePopupData>();
		Assert.True(popups.HasShownPopup("CoverHelp"));
		Assert.False(popups.HasShownPopup("GrenadeHelp"));
	}

	[Fact]
	public void J02_LevelProgress_AlteredFileIsRefusedAndDefaultsStay()
	{
		var saved = FinishLevel3(Root());
		foreach (var name in new[] { saved.saveFileNamePostFix, saved.unlockedFileName })
		{
			var path = Path.Combine(Application.persistentDataPath, name);
			var bytes = File.ReadAllBytes(path);
			bytes[bytes.Length - 1] ^= 1;
			File.WriteAllBytes(path, bytes);
		}
		var manager = Root().GetComponent<PersistantLevelDataManager>();
		Assert.Equal(0, manager.GetHighscore(3));
		Assert.Equal(0, manager.GetMedalEarnedCount(3));
		Assert.False(manager.LevelUnlocked(4));
	}

	[Fact]
	public void J02_LevelProgress_IsKeptPerPlayer()
	{
		GameCenterBinding.SignInForTest("player-a");
		FinishLevel3(Root());
		GameCenterBinding.SignInForTest("player-b");
		var root = Root();
		Assert.Equal(0, root.GetComponent<PersistantLevelDataManager>().GetHighscore(3));
		Object.DestroyImmediate(root);
		GameCenterBinding.SignInForTest("player-a");
		Assert.Equal(250, Root().GetComponent<PersistantLevelDataManager>().GetHighscore(3));
	}
}
