/*
 * DeathRecorder counts the kill and respawn messages an object receives. The tests build
 * single-collider bodies with Health and apply hits as OnShot messages. They check the three death
 * options after a fixed delay, the Invincible toggle, and regeneration timed from the last hit.
 */
using UnityEngine;
using Xunit;

/// <summary>Records the death messages an object receives.</summary>
public class DeathRecorder : MonoBehaviour
{
	public int kills, respawns;
	/// <summary>
	/// Unity calls these by name when the matching message is sent to the object. Each call adds
	/// one to its counter.
	/// </summary>
	void OnKill(bool gameOver) { kills++; }
	void OnRespawnLate() { respawns++; }
}

/// <summary>J20: damage and death.</summary>
public class J20_DamageAndDeathTests : GameTest
{
	/// <summary>
	/// The default health of 1 makes one hit fatal. deathDelayAddition of 0.5 holds the death
	/// option back half a second, so a check at 0.4 s sees the body untouched and one at 0.6 s sees
	/// the outcome.
	/// </summary>
	static Health Body(string name, Health.DeathOptions option, int health = 1)
	{
		var go = Inactive(name);
		go.AddComponent<BoxCollider>();
		go.AddComponent<Shootable>();
		go.AddComponent<DeathRecorder>();
		var h = go.AddComponent<Health>();
		h.startingHealth = h.maxHealth = health;
		h.deathOption = option;
		h.deathDelayAddition = 0.5f;
		go.active = true;
		return h;
	}

	// A bullet hit, as a bullet hands it to the collider it meets.
	static void Shoot(Health body, int damage = 1)
	{
		body.SendMessage("OnShot", new Shootable.OnShotParameters { damage = damage });
	}

	[Fact]
	public void J20_DeathOptions_DeactivateDestroyRespawnAfterDelayAndListenersHearIt()
	{
		var listener = Inactive("Listener");
		var heard = listener.AddComponent<DeathRecorder>();
		listener.active = true;
		var deactivated = Body("Deactivated", Health.DeathOptions.Deactivate);
		// The kill listener hears the death as well as the dying body itself, so both counters
		// read 1.
		deactivated.killListeners = new[] { listener };
		var destroyed = Body("Destroyed", Health.DeathOptions.Destroy);
		var respawned = Body("Respawned", Health.DeathOptions.Respawn);
		Shoot(deactivated);
		Shoot(destroyed);
		Shoot(respawned);
		Host.Run(0.4f);
		Assert.Equal(1, heard.kills);
		Assert.Equal(1, deactivated.GetComponent<DeathRecorder>().kills);
		Assert.True(deactivated.gameObject.active);
		Assert.True(destroyed != null);
		Host.Run(0.2f);
		Assert.False(deactivated.gameObject.active);
		// Unity's overloaded == reports a destroyed object as null even though the C# reference
		// still exists.
		Assert.True(destroyed == null);
		Assert.True(respawned.gameObject.active);
		// The respawned body is active again and has received exactly one OnRespawnLate.
		Assert.Equal(1, respawned.GetComponent<DeathRecorder>().respawns);
	}

	[Fact]
	public void J20_Health_InvincibleTakesNoDamage()
	{
		var body = Body("Body", Health.DeathOptions.Nothing, 3);
		// While this is on, the hit is ignored and health stays at 3. Turning it off lets the next
		// hit through, bringing health to 2.
		body.SendMessage("Invincible", true);
		Shoot(body);
		Assert.Equal(3f, body.HealthPoints);
		body.SendMessage("Invincible", false);
		// This scene has no accuracy counter.
		body.GetComponent<Shootable>().countTowardsAccuracy = true;
		Shoot(body);
		Assert.Equal(2f, body.HealthPoints);
	}

	[Fact]
	public void J20_Health_RegeneratesAfterDelayFromTheLastHit()
	{
		var body = Body("Body", Health.DeathOptions.Nothing, 5);
		body.regenerateHealth = true;
		body.regenerationDelay = 2f;
		body.useRegenerationRate = true;
		body.regenerationRate = 2f;
		// Health goes from 5 to 3 at 0 s and to 1 at 1.5 s. The 2 s delay counts from the last
		// hit, so regeneration starts at 3.5 s. At 3.4 s health is still 1. At 4.4 s it has gained
		// about 2 at rate 2. By 6.4 s it is back at the maximum of 5.
		Shoot(body, 2);
		Host.Run(1.5f);
		Shoot(body, 2);
		Host.Run(1.9f);
		Assert.Equal(1f, body.HealthPoints);
		Host.Run(1f);
		Assert.InRange(body.HealthPoints, 2f, 3f);
		Host.Run(2f);
		Assert.InRange(body.HealthPoints, 5f, 5.1f);
		// Killed soon after a hit, it stays dead.
		Shoot(body, 2);
		// These 5 damage take it from 5 to 0 at once, and it does not come back during the 2.5 s
		// that follow.
		Shoot(body, 3);
		Host.Run(2.5f);
		Assert.False(body.Alive());
	}
}
