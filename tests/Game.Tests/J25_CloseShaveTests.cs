using UnityEngine;
using Xunit;

/// <summary>
/// Checks the close-shave award: a danger bullet passing over the hero gives nothing at first, and
/// gives one CloseShave in the bin right after a two-finger tap. A third bullet 0.4 s later adds no
/// second award.
/// </summary>
public class J25_CloseShaveTests : GameTest
{
	// A danger bullet: its near-miss trigger is a child of the bullet on the danger layer.
	static void BulletAt(Vector3 position)
	{
		var bullet = HeroScene.Make("Bullet");
		bullet.layer = LayerMask.NameToLayer("EnemyBullets");
		HeroScene.Make("NearMiss", bullet.transform).AddComponent<SphereCollider>().isTrigger = true;
		bullet.transform.position = position;
		bullet.SetActiveRecursively(true);
	}

	static void TwoFingerTap()
	{
		// Both fingers begin in the same frame; no Ended phase is sent, and touches are simply
		// cleared.
		Host.SetTouches(new Touch { fingerId = 0, position = new Vector2(100f, 600f), phase = TouchPhase.Began },
			new Touch { fingerId = 1, position = new Vector2(200f, 600f), phase = TouchPhase.Began });
		Host.Frame();
		Host.SetTouches();
	}

	[Fact]
	public void CloseShaveAward_ABulletPassingJustAfterTheHeroBecameUnhittableGivesTheAward()
	{
		HeroScene.World();
		HeroScene.Ground(new Vector3(0f, -0.5f, 0f), new Vector3(400f, 1f, 10f));
		var hero = HeroScene.Hero(new Vector3(0f, 1.05f, 0f));
		var award = hero.AddComponent<CloseShaveAward>();
		award.closeShaveAward = HeroScene.Prefab("CloseShave");
		award.dangerBulletLayer = LayerMask.GetMask("EnemyBullets");
		hero.active = true;
		Host.Run(0.5f);
		BulletAt(hero.transform.position);
		Host.Run(0.1f);
		// An empty bin means no award yet.
		Assert.Equal(0, HeroScene.Bin.transform.childCount);

		TwoFingerTap();
		BulletAt(hero.transform.position);
		Host.Run(0.1f);
		Assert.Equal("CloseShave(Clone)", HeroScene.Bin.transform.GetChild(0).name);
		Host.Run(0.3f);
		BulletAt(hero.transform.position);
		Host.Run(0.1f);
		// Still one child: the third bullet added nothing.
		Assert.Equal(1, HeroScene.Bin.transform.childCount);
	}
}
