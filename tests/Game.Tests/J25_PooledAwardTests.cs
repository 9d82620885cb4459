using UnityEngine;
using Xunit;

/// <summary>
/// Checks that a pooled award scores each time it is spawned. The HUD's ScoreCounter shows two
/// StatCounters. The award scores 250 on Start and recycles after 1 s. Each enemy spawns it on
/// death through SpawnObject, and the second kill reuses the same instance, bringing the score to
/// 500.
/// </summary>
public class J25_PooledAwardTests : GameTest
{
	static StatCounter Counter(string name, Transform parent)
	{
		var go = Inactive(name, parent);
		go.AddComponent<TextMesh>();
		return go.AddComponent<StatCounter>();
	}

	static GameObject Enemy(string name, GameObject award)
	{
		var enemy = Inactive(name);
		var spawn = enemy.AddComponent<SpawnObject>();
		spawn.spawnOn = SpawnObject.SpawnOn.Death;
		spawn.spawnObject = award;
		enemy.active = true;
		return enemy;
	}

	[Fact]
	public void J25_Awards_AnAwardTakenFromThePoolAgainScoresAgain()
	{
		var hud = Inactive("Score", null, "ScoreCounter");
		var score = hud.AddComponent<ScoreCounter>();
		score.scoreCounter = Counter("Total", hud.transform);
		score.hudDisplayScoreCounter = Counter("Display", hud.transform);
		hud.AddComponent<Animation>();
		score.slideOnOff = hud.AddComponent<SlideOnOff>();
		score.slideOnOff.slideOn = new AnimationClip { name = "SlideOn" };
		// The HUD goes active only once wired.
		hud.SetActiveRecursively(true);
		var bin = Inactive("Bin", null, "DynamicBin");
		bin.active = true;

		// The award prefab: scores on Start, then goes back to the pool after a second.
		var award = new GameObject("Award");
		// Its parent is inactive, so the award stays inactive in the hierarchy.
		award.transform.parent = Inactive("Prefabs").transform;
		award.AddComponent<ScoreOnStart>().scoreAddition = 250;
		var recycle = award.AddComponent<RecycleAfter>();
		recycle.onTimeout = true;
		recycle.timeout = 1f;

		// Sent as a message; one frame later the award has scored 250.
		Enemy("Enemy1", award).SendMessage("OnKill");
		Host.Frame();
		Assert.Equal(250, score.scoreCounter.Count);
		Host.Run(1.5f);
		// After 1.5 s, past the 1 s timeout, the spawned award is the bin's first child and
		// inactive.
		GameObject spawned = bin.transform.GetChild(0).gameObject;
		Assert.False(spawned.activeSelf);

		Enemy("Enemy2", award).SendMessage("OnKill");
		Host.Frame();
		Assert.True(spawned.activeSelf);
		// The bin still has one child, the same reactivated instance, and the total is 250 + 250 =
		// 500.
		Assert.Equal(1, bin.transform.childCount);
		Assert.Equal(500, score.scoreCounter.Count);
		Assert.Equal("500", score.scoreCounter.GetComponent<TextMesh>().text);
		Host.Run(1.5f);
		Assert.False(spawned.activeSelf);
	}
}
