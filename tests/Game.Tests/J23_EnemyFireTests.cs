/*
 * Checks how a Charlie fires at the hero from a zone, using the EnemyScene helpers. Scene builds
 * the hero with 10 health and one Charlie at x 8 that pops out at 0.2 s. The danger-shot chance
 * and an optional setup step are applied before the zone wakes. Active finds the first active
 * object in the bin whose name starts with a prefix. The tests trace the danger warning, the
 * pooled bullet, spray bursts and shots against a flying bullet.
 */
using UnityEngine;
using Xunit;

public class J23_EnemyFireTests : EnemyScene
{
	CharlieShooting shooting;

	GameObject Scene(float dangerChance, System.Action<GameObject> setup = null)
	{
		Hero(10);
		var zone = Zone();
		var charlie = Charlie("Charlie", Set(zone, "Set1"), new Vector3(8, 0, 0), new[] { 0.2f });
		shooting = charlie.GetComponent<CharlieShooting>();
		shooting.dangerShotPercentage = dangerChance;
		charlie.GetComponent<CharlieHatActivator>().hasHat = false;
		// Setup runs while the zone is still inactive, so its changes are in place before the
		// Charlie starts.
		if (setup != null) setup(charlie);
		zone.SetActiveRecursively(true);
		MoveHero(0);
		return charlie;
	}

	GameObject Active(string name)
	{
		// Only active children count, so pooled objects that have been returned are skipped.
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
		// Once the bullet leaves, the warning has moved from its spawn point into the bin.
		Assert.Equal(bin.transform, warning.parent);
		Assert.Equal(10f, heroHealth.HealthPoints);
		// It flies 0.7 s and hits; the warning goes back to the pool with it.
		Host.Run(0.75f);
		Assert.Equal(9f, heroHealth.HealthPoints);
		Assert.False(bullet.activeSelf);
		Assert.False(warning.gameObject.activeSelf);
		Assert.NotNull(Active("DangerBulletHit"));
	}

	[Fact]
	public void SpraySize_OnePrepareShotFiresTheWholeSprayInBursts()
	{
		Scene(0f, c => {
			// The fixed waits and spray sizes make the number of hits by each check time the same
			// on every run.
			c.GetComponent<CharlieAnimation>().minWait = c.GetComponent<CharlieAnimation>().maxWait = 10f;
			shooting.minBulletsPerSpray = shooting.maxBulletsPerSpray = 3;
			shooting.bulletsPerBurst = 2;
			shooting.bulletsPerSecond = 2;
		});
		// The event comes at 1.2 s; shots 0.5 s after it, then every 0.5 s; each flies 0.7 s.
		Host.Run(2.5f);
		Assert.Equal(8f, heroHealth.HealthPoints);
		Assert.True(shooting.IsShooting());
		Host.Run(1.5f);
		Assert.Equal(4f, heroHealth.HealthPoints);
	}

	[Fact]
	public void DangerWarning_CutShortByTheHeroLeaving_IsReturnedAndTheNextSprayWarnsAgain()
	{
		Scene(1f);
		Host.Run(1.25f);
		Transform warning = shooting.dangerEffectSpawn.Find("Danger(Clone)");
		// Moving the hero to x -5 cuts the warning short. It is deactivated and no bullet is
		// fired.
		MoveHero(-5);
		Host.Run(1f);
		Assert.False(warning.gameObject.activeSelf);
		Assert.Null(Active("DangerBullet"));
		MoveHero(0);
		Host.Run(1f);
		Assert.True(warning.gameObject.activeSelf);
		// Back at x 0 the next spray reuses the same warning object, reactivated at its spawn
		// point.
		Assert.Equal(shooting.dangerEffectSpawn, warning.parent);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ShotBullet_ExplodesOrIsDeflectedAndMissesTheHero(bool explode)
	{
		Scene(1f, c => {
			var bullet = shooting.dangerBulletPrefab.GetComponent<CharlieBullet>();
			bullet.explodeOnShot = explode;
			bullet.deflectable = true;
		});
		Host.Run(1.85f);
		GameObject flying = Active("DangerBullet");
		Shoot(flying);
		Assert.Equal(explode, Active("DangerBulletHit") != null);
		// An exploding bullet leaves a hit effect and is gone. A deflected one stays active and is
		// sent upward at 4 or more. Either way the hero keeps all 10 health.
		Assert.Equal(!explode, flying.activeSelf);
		if (!explode) Assert.True(flying.rigidbody.velocity.y >= 4f);
		Host.Run(0.75f);
		Assert.Equal(10f, heroHealth.HealthPoints);
	}
}
