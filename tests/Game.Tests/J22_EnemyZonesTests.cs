using UnityEngine;
using Xunit;

public class J22_EnemyZonesTests : EnemyScene
{
	public J22_EnemyZonesTests() : base(true) { }

	Cover cover;
	CharlieZone zone;

	/// <summary>A zone entered at x 3 whose sets (one Charlie each) hold the cover at x 6.</summary>
	GameObject[] Scene(params string[] sets)
	{
		var zoneObject = Zone(3f);
		var coverObject = Inactive("Cover");
		coverObject.transform.position = new Vector3(6, 1, 0);
		var box = coverObject.AddComponent<BoxCollider>();
		box.size = new Vector3(0.5f, 2, 2);
		box.isTrigger = true;
		cover = coverObject.AddComponent<Cover>();
		cover.coverAnimations = HeroScene.Set(coverObject, HeroScene.Model, "Cover");
		zone = zoneObject.GetComponent<CharlieZone>();
		zone.relateCoverObjects = new[] { cover };
		var charlies = new GameObject[sets.Length];
		for (int i = 0; i < sets.Length; i++)
			charlies[i] = Charlie("Charlie" + sets[i], Set(zoneObject, sets[i]), new Vector3(10 + i, 1, 5), new float[0]);
		coverObject.active = true;
		zoneObject.SetActiveRecursively(true);
		return charlies;
	}

	[Fact]
	public void J22_EnemyZones_EnteringSpawnsTheSetsInTurnAndTheLastReleasesTheCover()
	{
		var charlies = Scene("Set1", "Set2");
		var movement = hero.GetComponent<PlayerMovement>();
		Assert.False(charlies[0].activeSelf);
		Host.Run(2.5f);
		Assert.True(charlies[0].activeSelf);
		Assert.Equal(0, charlies[0].layer);
		Assert.False(charlies[1].activeSelf);
		Assert.Equal(PlayerMovement.MovementState.Cover, movement.State);

		Shoot(charlies[0]);
		Host.Run(0.1f);
		Assert.True(charlies[1].activeSelf);
		Assert.True(charlies[1].animation.IsPlaying("Spawn"));
		Host.Run(0.5f);
		Assert.True(charlies[1].animation.IsPlaying("PopOut"));
		Host.Run(1f);
		Assert.True(charlies[1].animation.IsPlaying("Idle"));
		Assert.Equal(PlayerMovement.MovementState.Cover, movement.State);

		Shoot(charlies[1]);
		Host.Run(0.5f);
		Assert.Equal(LayerMask.NameToLayer("Disabled"), cover.gameObject.layer);
		Assert.Equal(PlayerMovement.MovementState.Run, movement.State);
		Assert.True(hero.transform.position.x > 7f);
	}

	[Fact]
	public void CharlieSpawner_ClonesTheEnemyWithItsSettingsInItsPlaceAndItsHatAddsDanger()
	{
		var prefab = Charlie("CharliePrefab", prefabs.transform, Vector3.zero, new float[0]);
		prefab.active = true;
		var group = Inactive("Enemies");
		var spawner = Inactive("Spawner", group.transform);
		spawner.transform.position = new Vector3(10, 1, 5);
		spawner.AddComponent<CharlieSpawner>().charliePrefab = prefab;
		spawner.AddComponent<CharlieShooting>().dangerShotPercentage = 0.2f;
		spawner.AddComponent<CharlieHatActivator>().extraHatDangerShotPercentage = 0.5f;
		var animation = spawner.AddComponent<CharlieAnimation>();
		animation.spawnAnimation = new AnimationClip("Rise", 0.4f);
		animation.spawnDelay = 0.3f;
		group.SetActiveRecursively(true);

		Assert.Null(GameObject.Find("Spawner"));
		Transform clone = group.transform.Find("CharliePrefab(Clone)");
		Assert.Equal(new Vector3(10, 1, 5), clone.position);
		Assert.False(clone.gameObject.activeSelf);
		Assert.Equal(0.7f, clone.GetComponent<CharlieShooting>().dangerShotPercentage, 3);
		Assert.Equal(0.3f, clone.GetComponent<CharlieAnimation>().spawnDelay);
		Assert.NotNull(clone.Find("Hat"));
	}
}
