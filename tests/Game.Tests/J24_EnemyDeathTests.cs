using UnityEngine;
using Xunit;

/// <summary>
/// Tests enemy deaths. Shooting a Charlie's hat sends it flying, shows an award and counts a hat
/// while he lives; killing him counts a body, switches his layer, throws him up, slows time and
/// turns the temporary focus until both reset. A tank's death leaves wreck pieces flying up in the
/// bin, and a bike follows its rider until he dies, then stays put and falls.
/// </summary>
public class J24_EnemyDeathTests : EnemyScene
{
	[Fact]
	public void J24_EnemyDeath_HatFliesOffThenTheBodyCountsSlowsTimeAndDrawsTheCamera()
	{
		Hero();
		var charlie = Charlie("Charlie", null, new Vector3(6, 0, 0), new float[0]);
		charlie.GetComponent<CharlieAnimation>().activated = false;
		var health = charlie.GetComponent<Health>();
		// With 2 health he is still alive after the hat shot, and the next shot kills him.
		health.startingHealth = 2;
		var body = health.rigidbodyNode = charlie.AddComponent<Rigidbody>();
		body.isKinematic = true;
		var death = charlie.GetComponent<CharlieDeath>();
		// The same rigidbody goes to both Health and CharlieDeath.
		death.rigidbodyNode = body;
		death.upForce = 5;
		death.dramaticDeath = true;
		var hat = charlie.transform.Find("Hat").GetComponent<CharlieHatShot>();
		// The hat's velocity is drawn from this range, hence the check that y is at least 4.
		hat.randomVelocityMin = new Vector3(1, 4, 0);
		hat.randomVelocityMax = new Vector3(2, 5, 0);
		charlie.SetActiveRecursively(true);
		Host.Frame();

		Shoot(hat.gameObject);
		Assert.Equal(1, hats.Count);
		Assert.True(hat.rigidbody.velocity.y >= 4);
		Assert.True(GameObject.Find("HatAward(Clone)").activeSelf);
		Assert.True(health.Alive());

		Shoot(charlie);
		Assert.Equal(1, bodies.Count);
		Assert.Equal(LayerMask.NameToLayer("DeadCharlie"), charlie.layer);
		Assert.False(body.isKinematic);
		Transform focus = GameObject.FindWithTag("TempFocus").transform;
		Host.Run(0.1f);
		// With upForce 5 the body is still rising faster than 3 after 0.1 s, and time is slowed.
		Assert.True(body.velocity.y > 3f);
		Assert.True(Time.timeScale < 1f);
		Assert.NotEqual(Quaternion.identity, focus.localRotation);
		Host.Run(3f);
		// Three seconds on, time scale and focus rotation are back to normal.
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(Quaternion.identity, focus.localRotation);
	}

	static GameObject Node(string name, Transform parent)
	{
		var go = Inactive(name, parent);
		go.AddComponent<Rigidbody>().isKinematic = true;
		return go;
	}

	[Fact]
	public void TankDeath_LeavesItsWreckFlyingUpAndCountsABody()
	{
		var tank = Inactive("Tank", null, "Charlie");
		tank.transform.position = new Vector3(5, 0, 0);
		tank.AddComponent<BoxCollider>();
		tank.AddComponent<Shootable>();
		var wreck = tank.AddComponent<CharlieTankDeath>();
		// The chained assignment sets both name fields to "Body" and names the node the same.
		Node(wreck.tankBodyName = wreck.tankBodyRigidbodyName = "Body", tank.transform);
		Node(wreck.tankTurretName = wreck.explostionPositionNodeName = "Turret", tank.transform);
		wreck.bodyDeathEffect = Prefab("WreckBody");
		wreck.turretDeathEffect = Prefab("WreckTurret");
		wreck.bodyDeathEffect.AddComponent<Rigidbody>();
		wreck.turretDeathEffect.AddComponent<Rigidbody>();
		wreck.explosionEffect = Prefab("Explosion");
		tank.AddComponent<Health>();
		tank.SetActiveRecursively(true);

		Shoot(tank);
		Host.Run(0.05f);
		// Within 0.05 s the tank is inactive, one body is counted, and the wreck clones in the bin
		// move up faster than 12 and 14.
		Assert.False(tank.activeSelf);
		Assert.Equal(1, bodies.Count);
		Assert.True(bin.transform.Find("WreckBody(Clone)").rigidbody.velocity.y > 12);
		Assert.True(bin.transform.Find("WreckTurret(Clone)").rigidbody.velocity.y > 14);
		Assert.NotNull(bin.transform.Find("Explosion(Clone)"));
	}

	[Fact]
	public void BikeRider_TheBikeFollowsItsRiderAndFallsWhenHeDies()
	{
		Hero();
		var rider = Charlie("Rider", null, new Vector3(4, 1, 0), new float[0]);
		rider.GetComponent<CharlieAnimation>().activated = false;
		var bike = Inactive("Bike");
		bike.transform.position = new Vector3(4, 0, 0);
		var follow = bike.AddComponent<FollowXYZ>();
		follow.followObject = rider.transform;
		var turn = bike.AddComponent<FollowRotationXYZ>();
		turn.followObject = rider.transform;
		var bikeRider = bike.AddComponent<BikeRider>();
		bikeRider.rider = rider;
		bikeRider.followPosition = follow;
		bikeRider.followRotation = turn;
		bikeRider.disableBehaviours = new MonoBehaviour[] { follow, turn };
		(bikeRider.rigidbodyNode = bike.AddComponent<Rigidbody>()).isKinematic = true;
		bike.AddComponent<BikeDeath>().disableBehaviours = new MonoBehaviour[] { rider.GetComponent<CharlieShooting>() };
		rider.SetActiveRecursively(true);
		bike.active = true;
		Host.Frame();

		rider.transform.position = new Vector3(3, 1, 0);
		Host.Run(0.1f);
		// While the rider lives, the bike follows him to x 3.
		Assert.Equal(3f, bike.transform.position.x, 2);
		Shoot(rider);
		// His death switches off both follow components and his shooting.
		Assert.False(follow.enabled || turn.enabled || rider.GetComponent<CharlieShooting>().enabled);
		rider.transform.position = new Vector3(2, 1, 0);
		Host.Run(0.5f);
		// The bike stays at x 3 though the rider moves to 2, and drops below y -0.5.
		Assert.Equal(3f, bike.transform.position.x, 2);
		Assert.True(bike.transform.position.y < -0.5f);
	}
}
