/*
 * Checks grenades, explosions and missiles in a hand-built level. BuildLevel makes the bin, the
 * combo counter and an inactive parent for prefabs. ExplosionPrefab and GrenadePrefab hang their
 * objects under that parent, so BuildLevel must run before them. Target makes a damageable box
 * that stays in the scene at zero health. Each test then sets off a blast and reads health values,
 * body velocities and object states at timed points.
 */
using UnityEngine;
using Xunit;

/// <summary>J19: grenades, rockets and explosions.</summary>
public class J19_GrenadesTests : GameTest
{
	/// <summary>
	/// BuildLevel assigns this. Because the parent is never activated, prefabs kept under it stay
	/// inactive and do not run on their own.
	/// </summary>
	protected Transform prefabs;

	protected void BuildLevel()
	{
		// The tags are how scene code finds these objects. The first test looks up the bin by its
		// DynamicBin tag.
		Inactive("Bin", null, "DynamicBin").active = true;
		Inactive("Combo", null, "ComboCounter").active = true;
		prefabs = Inactive("Prefabs").transform;
	}

	protected GameObject ExplosionPrefab(int damage = 2)
	{
		var go = new GameObject("Explosion");
		go.transform.parent = prefabs;
		var explosion = go.AddComponent<Explosion>();
		explosion.explosionRadius = 5f;
		explosion.definateExplosionRadius = 1f;
		explosion.damage = damage;
		explosion.explosionForce = 10f;
		// As a layer mask, -1 has every bit set, so the blast considers all layers.
		explosion.hitLayers = -1;
		return go;
	}

	protected static Health Target(string name, Vector3 at, int health = 3, float damageDelay = 0f)
	{
		var go = Inactive(name);
		go.transform.position = at;
		go.AddComponent<BoxCollider>();
		go.AddComponent<Shootable>().explosionDamageDelay = damageDelay;
		var h = go.AddComponent<Health>();
		// Starting and maximum health match. With the Nothing option a killed target is left where
		// it is, so its HealthPoints can still be read.
		h.startingHealth = h.maxHealth = health;
		h.deathOption = Health.DeathOptions.Nothing;
		go.active = true;
		return h;
	}

	GameObject GrenadePrefab(GameObject explosion, float fuse, bool onImpact)
	{
		var go = new GameObject("Grenade");
		go.transform.parent = prefabs;
		go.AddComponent<Rigidbody>();
		go.AddComponent<SphereCollider>().radius = 0.1f;
		var grenade = go.AddComponent<Grenade>();
		grenade.fuseTime = fuse;
		grenade.explosionEffect = explosion;
		grenade.explodeOnImpact = onImpact;
		// Impact detonation happens only against the Ground layer's bit.
		grenade.explodeOnImpactLayers = 1 << LayerMask.NameToLayer("Ground");
		return go;
	}

	[Fact]
	public void J19_Grenades_FuseExplosionDamagesInRangeNotBehindBlockerAndPushesBodies()
	{
		BuildLevel();
		// The blocker stands between the blast and Hidden.
		var wall = Inactive("Wall");
		wall.transform.position = new Vector3(10f, 0f, -2f);
		wall.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.2f);
		wall.AddComponent<ExplosionBlocker>();
		wall.active = true;
		// A plain wall just behind Near, built first, does not shield it.
		var back = Inactive("Back");
		back.transform.position = new Vector3(10f, 0f, 3.95f);
		back.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.2f);
		back.active = true;
		// Near is 3 from the landing point (10,0,0), inside the 5 radius. Hidden is also 3 away
		// but behind the blocker at z -2. Far is 7 away, outside the radius. The crate at x 13
		// sits on the +x side of the blast.
		var near = Target("Near", new Vector3(10f, 0f, 3f));
		var hidden = Target("Hidden", new Vector3(10f, 0f, -3f));
		var far = Target("Far", new Vector3(17f, 0f, 0f));
		var crate = Inactive("Crate");
		crate.transform.position = new Vector3(13f, 0f, 0f);
		crate.AddComponent<BoxCollider>();
		var body = crate.AddComponent<Rigidbody>();
		body.useGravity = false;
		crate.active = true;

		// Thrown from the origin to land at (10,0,0) in one second, where the fuse runs out.
		var shell = new BallisticShellParameters { shell = GrenadePrefab(ExplosionPrefab(), 1f, false), flightTime = 1f };
		var hand = Inactive("Hand");
		hand.active = true;
		shell.FireShellInstant(new Vector3(10f, 0f, 0f), hand.transform, GameObject.FindWithTag("DynamicBin").transform);
		Host.Run(0.9f);
		Assert.Equal(3f, near.HealthPoints);
		Host.Run(0.2f);
		// The fuse ran out between 0.9 s and 1.1 s, and Near lost the blast's 2 damage.
		Assert.Equal(1f, near.HealthPoints);
		Assert.Equal(3f, hidden.HealthPoints);
		Assert.Equal(3f, far.HealthPoints);
		// An extra frame lets the explosion force reach the crate's velocity.
		Host.Frame();
		Assert.True(body.velocity.x > 0f);
	}

	[Fact]
	public void J19_Grenades_ImpactOnGroundExplodesBeforeFuse()
	{
		BuildLevel();
		var ground = Inactive("Ground");
		ground.layer = LayerMask.NameToLayer("Ground");
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		ground.AddComponent<BoxCollider>().size = new Vector3(20f, 1f, 20f);
		ground.active = true;
		var near = Target("Near", new Vector3(2f, 0.5f, 0f));
		// A 5 s fuse would still be running after one second. Only the impact with the ground
		// explains the blast, the pooled grenade being deactivated, and Near, 2 units away,
		// dropping to 1.
		var grenade = ObjectPoolManager.InstantiatePooled(GrenadePrefab(ExplosionPrefab(), 5f, true), new Vector3(0f, 2f, 0f), Quaternion.identity);
		grenade.SendMessage("OnFire");
		Host.Run(1f);
		Assert.False(grenade.activeSelf);
		Assert.Equal(1f, near.HealthPoints);
	}

	[Fact]
	public void J19_Explosions_DeathChainsADelayedExplosion()
	{
		BuildLevel();
		// The barrel has 1 health and stands 3 from the first blast, so it dies at once and spawns
		// its own 1-damage explosion as its death effect.
		var barrel = Target("Barrel", new Vector3(3f, 0f, 0f), 1);
		barrel.deathEffect = ExplosionPrefab(1);
		// Out of the first blast's reach, inside the barrel's; its chained damage comes late.
		var next = Target("Next", new Vector3(7f, 0f, 0f), 3, 0.5f);
		ObjectPoolManager.InstantiatePooled(ExplosionPrefab(), Vector3.zero, Quaternion.identity);
		Host.Frame();
		Assert.False(barrel.Alive());
		Assert.Equal(3f, next.HealthPoints);
		// The 0.5 s explosion damage delay has passed, so the barrel's 1 damage has landed.
		Host.Run(0.6f);
		Assert.Equal(2f, next.HealthPoints);
	}

	[Fact]
	public void J19_Rockets_PooledMissileChangesLayerOnEachFlight()
	{
		var missile = Inactive("Missile");
		// changeToLayer is a bit mask. 1 << 9 stands for layer 9, which is what the layer check
		// expects.
		missile.AddComponent<MissileLayerChanger>().changeToLayer = 1 << 9;
		for (int i = 0; i < 2; i++)
		{
			// The layer reads 0 again on the second pass, so each activation restarts the change
			// from the original layer.
			missile.active = true;
			Host.Run(0.2f);
			Assert.Equal(0, missile.layer);
			Host.Run(0.2f);
			Assert.Equal(9, missile.layer);
			missile.active = false;
		}
	}
}
