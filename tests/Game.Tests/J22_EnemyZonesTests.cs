/*
 * Tests enemy zones: a cover at x 6 that holds the hero while the zones' Charlie sets are fought
 * one set after another, and releases him once the last set is dead. Scene builds the cover and
 * one zone per string array, with one Charlie per set name, and returns the Charlies in build
 * order. Further tests check that CharlieSpawner clones its prefab with the spawner's settings and
 * that a cover shared by two zones waits for both.
 */
using UnityEngine;
using Xunit;

public class J22_EnemyZonesTests : EnemyScene
{
	public J22_EnemyZonesTests() : base(true) { }

	Cover cover;
	/// <summary>
	/// Ends up holding the last zone built.
	/// </summary>
	CharlieZone zone;

	/// <summary>Zones over x 2 to 8 whose sets (one Charlie each) hold the cover at x 6.</summary>
	GameObject[] Scene(params string[][] zones)
	{
		var coverObject = Inactive("Cover");
		coverObject.transform.position = new Vector3(6, 1, 0);
		var box = coverObject.AddComponent<BoxCollider>();
		box.size = new Vector3(0.5f, 2, 2);
		box.isTrigger = true;
		cover = coverObject.AddComponent<Cover>();
		cover.coverAnimations = HeroScene.Set(coverObject, HeroScene.Model, "Cover");
		coverObject.active = true;
		var charlies = new System.Collections.Generic.List<GameObject>();
		foreach (string[] sets in zones)
		{
			var zoneObject = Zone(5f, 6f);
			zone = zoneObject.GetComponent<CharlieZone>();
			zone.relateCoverObjects = new[] { cover };
			foreach (string set in sets)
				charlies.Add(Charlie("Charlie" + set, Set(zoneObject, set), new Vector3(10 + charlies.Count, 1, 5), new float[0]));
			// A zone is activated only after all its sets are added.
			zoneObject.SetActiveRecursively(true);
		}
		return charlies.ToArray();
	}

	[Fact]
	public void J22_EnemyZones_EnteringSpawnsTheSetsInTurnAndTheLastReleasesTheCover()
	{
		var charlies = Scene(new[] { "Set1", "Set2" });
		var movement = hero.GetComponent<PlayerMovement>();
		Assert.False(charlies[0].activeSelf);
		Host.Run(2.5f);
		Assert.True(charlies[0].activeSelf);
		// After 2.5 s the first set is active on layer 0, the second is still hidden, and the hero
		// is in cover.
		Assert.Equal(0, charlies[0].layer);
		Assert.False(charlies[1].activeSelf);
		Assert.Equal(PlayerMovement.MovementState.Cover, movement.State);

		Shoot(charlies[0]);
		Host.Run(0.1f);
		// Killing the first set brings the second in, through Spawn, then PopOut, then Idle; the
		// hero stays in cover.
		Assert.True(charlies[1].activeSelf);
		Assert.True(charlies[1].animation.IsPlaying("Spawn"));
		Host.Run(0.5f);
		Assert.True(charlies[1].animation.IsPlaying("PopOut"));
		Host.Run(1f);
		Assert.True(charlies[1].animation.IsPlaying("Idle"));
		Assert.Equal(PlayerMovement.MovementState.Cover, movement.State);

		Shoot(charlies[1]);
		Host.Run(0.5f);
		// Killing the last set moves the cover onto the Disabled layer, and the hero runs past x
		// 7.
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

		// The spawner object is gone and a clone of the prefab sits under the group, inactive, at
		// the spawner's position.
		Assert.Null(GameObject.Find("Spawner"));
		Transform clone = group.transform.Find("CharliePrefab(Clone)");
		Assert.Equal(new Vector3(10, 1, 5), clone.position);
		Assert.False(clone.gameObject.activeSelf);
		// The danger is 0.2 from the shooting plus 0.5 from the hat activator, 0.7, compared to 3
		// decimals.
		Assert.Equal(0.7f, clone.GetComponent<CharlieShooting>().dangerShotPercentage, 3);
		Assert.Equal(0.3f, clone.GetComponent<CharlieAnimation>().spawnDelay);
		Assert.NotNull(clone.Find("Hat"));
	}

	[Fact]
	public void SetProgression_SetsRunInNameOrderAndACoverHeldByTwoZonesWaitsForBoth()
	{
		// charlies[0] is CharlieSetB and charlies[1] is CharlieSetA in zone 1; charlies[2] is
		// CharlieSet1 in zone 2.
		var charlies = Scene(new[] { "SetB", "SetA" }, new[] { "Set1" });
		var movement = hero.GetComponent<PlayerMovement>();
		// Charlie, then set, then zone, hence parent.parent.
		var zone1 = charlies[0].transform.parent.parent.GetComponent<CharlieZone>();
		Host.Run(2.5f);
		// SetA runs first despite being listed second, and zone 2's Set1 is active too.
		Assert.Equal(new[] { false, true, true }, System.Array.ConvertAll(charlies, c => c.activeSelf));

		Shoot(charlies[1]);
		Host.Run(0.1f);
		Assert.True(charlies[0].activeSelf);
		Shoot(charlies[0]);
		Host.Run(0.5f);
		// Zone 1 is finished and disabled, but the hero stays in cover because zone 2 still holds
		// it.
		Assert.False(zone1.enabled);
		Assert.Equal(PlayerMovement.MovementState.Cover, movement.State);

		Shoot(charlies[2]);
		Host.Run(0.1f);
		Assert.Equal(PlayerMovement.MovementState.Run, movement.State);
	}
}
