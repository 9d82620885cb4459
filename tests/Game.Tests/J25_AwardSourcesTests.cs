/*
 * Checks which award prefabs three award components spawn, and when they do. Clones are counted by
 * the "(Clone)" suffix that Instantiate gives them. Each test builds targets through Target, wires
 * in prefabs that sit under a "Prefabs" object, and activates the targets. It then drives them
 * with SendMessage and Host frame steps. The constructor switches on the "DynamicBin"-tagged
 * object, and the chicken test reads its children in spawn order.
 */
using UnityEngine;
using Xunit;

public class J25_AwardSourcesTests : GameTest
{
	GameObject bin;

	public J25_AwardSourcesTests()
	{
		bin = Inactive("Bin", null, "DynamicBin");
		bin.active = true;
	}

	/// <summary>
	/// The prefab is parented under "Prefabs" and keeps its plain name, so Count never counts it;
	/// only copies named name + "(Clone)" are counted.
	/// </summary>
	static GameObject Prefab(string name)
	{
		var go = new GameObject(name);
		go.transform.parent = Inactive("Prefabs").transform;
		return go;
	}

	/// <summary>
	/// Every Transform in the scene is scanned, so a spawned copy is counted wherever it ends up
	/// parented, not only inside the bin.
	/// </summary>
	static int Count(string name)
	{
		int n = 0;
		foreach (var t in Object.FindObjectsOfType<Transform>()) if (t.name == name + "(Clone)") n++;
		return n;
	}

	static Health Target(string name)
	{
		var go = Inactive(name);
		var health = go.AddComponent<Health>();
		health.deathOption = Health.DeathOptions.Nothing;
		// The kinematic child body holds its place without falling. The chicken test positions
		// this child, and the award appears at its position plus awardSpawnOffset: (0,0,0) + up
		// gives the (0,1,0) asserted below.
		Inactive("Body", go.transform).AddComponent<Rigidbody>().isKinematic = true;
		return health;
	}

	[Fact]
	public void BarrelAwards_OnlyAChainedExplosionThatWillDestroyTheBarrelGivesTheAward()
	{
		var award = Prefab("ChainReaction");
		Health plain = Target("Barrel1"), chained = Target("Barrel2");
		foreach (var barrel in new[] { plain, chained })
		{
			barrel.gameObject.AddComponent<Shootable>().explosionDamageDelay = 0.3f;
			barrel.gameObject.AddComponent<BarrelAwards>().chainReaction = award;
			barrel.gameObject.SetActiveRecursively(true);
		}
		// An explosion without chainReaction kills the barrel at once, and no ChainReaction copy
		// is expected from it.
		plain.SendMessage("OnShot", new Shootable.OnShotParameters { damageType = Health.DamageType.Explosion });
		Assert.False(plain.Alive());
		chained.SendMessage("OnShot", new Shootable.OnShotParameters { damageType = Health.DamageType.Explosion, chainReaction = true });
		// The chained barrel spawns its award by the next frame while still alive. With
		// explosionDamageDelay 0.3 it is dead by 0.4 s, and the count stays at 1, so the delayed
		// death adds no second award.
		Host.Frame();
		Assert.Equal(1, Count("ChainReaction"));
		Assert.True(chained.Alive());
		Host.Run(0.4f);
		Assert.False(chained.Alive());
		Assert.Equal(1, Count("ChainReaction"));
	}

	[Fact]
	public void MultiHitCallout_HitsOnTheBodyAfterTheKillCallOutEachThresholdOnce()
	{
		var enemy = Target("Charlie");
		var callout = enemy.gameObject.AddComponent<MultiHitCallout>();
		callout.awardMessages = new[]
		{
			new MultiHitCallout.MultiHitAwardMessage { awardMessage = Prefab("Double"), hitThreshold = 2 },
			new MultiHitCallout.MultiHitAwardMessage { awardMessage = Prefab("Quad"), hitThreshold = 4 },
		};
		enemy.gameObject.SetActiveRecursively(true);
		Host.Frame();
		// These three hits land within one frame and call out nothing. The five hits that follow,
		// one per frame, reach thresholds 2 and 4 and yield exactly one copy of each.
		for (int i = 0; i < 3; i++) enemy.SendMessage("DamageHealth", new Health.OnDamagedParameters { damage = 1 });
		Assert.Equal(0, Count("Double"));
		for (int i = 0; i < 5; i++)
		{
			Host.Frame();
			enemy.SendMessage("DamageHealth", new Health.OnDamagedParameters { damage = 1 });
		}
		Assert.Equal(new[] { 1, 1 }, new[] { Count("Double"), Count("Quad") });
	}

	[Fact]
	public void J25_ChickenAwards_ABulletOverkillABlastOverkillThenAChainedKillEachCallOut()
	{
		GameObject over = Prefab("OverKill"), blast = Prefab("BlastKill"), chain = Prefab("Chain"), chain2 = Prefab("Chain2");
		var chickens = new Health[3];
		for (int i = 0; i < 3; i++)
		{
			chickens[i] = Target("Chicken");
			chickens[i].transform.GetChild(0).position = new Vector3(2 * i, 0, 0);
			chickens[i].gameObject.AddComponent<Shootable>();
			var awards = chickens[i].gameObject.AddComponent<ChickenAwards>();
			awards.awardSpawnOffset = Vector3.up;
			awards.overKillAward = over;
			awards.explosionKillAward = blast;
			awards.chainKillMessages = new[] { chain, chain2 };
			chickens[i].gameObject.SetActiveRecursively(true);
		}
		Host.Frame();
		// Chicken 0 takes 3 bullet damage, chicken 1 takes 3 explosion damage and chicken 2 takes
		// 1 bullet damage, each half a second apart. The expected call-outs are OverKill,
		// BlastKill, then the second chain message, Chain2.
		var kinds = new[] { Health.DamageType.Bullet, Health.DamageType.Explosion, Health.DamageType.Bullet };
		for (int i = 0; i < 3; i++)
		{
			chickens[i].SendMessage("OnShot", new Shootable.OnShotParameters { damage = i < 2 ? 3 : 1, damageType = kinds[i] });
			Host.Run(0.5f);
		}
		var names = new string[bin.transform.childCount];
		for (int i = 0; i < names.Length; i++) names[i] = bin.transform.GetChild(i).name;
		Assert.Equal(new[] { "OverKill(Clone)", "BlastKill(Clone)", "Chain2(Clone)" }, names);
		Assert.Equal(new Vector3(0, 1, 0), bin.transform.GetChild(0).position);

		// A chicken with no chain messages killed in the chain calls out nothing.
		var plain = Target("Chicken");
		plain.gameObject.AddComponent<Shootable>();
		plain.gameObject.AddComponent<ChickenAwards>();
		plain.gameObject.SetActiveRecursively(true);
		plain.SendMessage("OnShot", new Shootable.OnShotParameters { damage = 1 });
		Host.Frame();
		// The bin still holds only the three earlier call-outs, and the log shows that the unwired
		// ChickenAwards raised no exception.
		Assert.Equal(3, bin.transform.childCount);
		Assert.DoesNotContain(Host.Log, l => l.Contains("Exception"));
	}
}
