using UnityEngine;
using Xunit;

public class J23_EnemyFireTests : EnemyScene
{
	CharlieShooting shooting;

	GameObject Scene(float dangerChance)
	{
		Hero();
		var zone = Zone();
		var charlie = Charlie("Charlie", Set(zone, "Set1"), new Vector3(8, 0, 0), new[] { 0.2f });
		shooting = charlie.GetComponent<CharlieShooting>();
		shooting.dangerShotPercentage = dangerChance;
		charlie.GetComponent<CharlieHatActivator>().hasHat = false;
		zone.SetActiveRecursively(true);
		MoveHero(0);
		return charlie;
	}

	GameObject Active(string name)
	{
		foreach (Transform t in bin.transform)
			if (t.name.StartsWith(name) && t.gameObject.activeSelf) return t.gameObject;
		return null;
	}

	[Fact]
	public void J23_EnemyFire_PrepareShotWarnsThenABulletFromThePoolHitsTheHero()
	{
		Scene(1f);
		// Message 0.5 s, spawn clip 0.5 s, the pop-out's PrepareShot at 0.2 s: the warning shows.
		Host.Run(1.25f);
		Transform warning = shooting.dangerEffectSpawn.Find("Danger(Clone)");
		Assert.True(warning.gameObject.activeSelf);
		// Half a second later the danger bullet leaves with the warning following it.
		Host.Run(0.6f);
		GameObject bullet = Active("DangerBullet");
		Assert.NotNull(bullet);
		Assert.Equal(bin.transform, warning.parent);
		Assert.Equal(5f, heroHealth.HealthPoints);
		// It flies 0.7 s and hits; the warning goes back to the pool with it.
		Host.Run(0.75f);
		Assert.Equal(4f, heroHealth.HealthPoints);
		Assert.False(bullet.activeSelf);
		Assert.False(warning.gameObject.activeSelf);
		Assert.NotNull(Active("DangerBulletHit"));
	}
}
