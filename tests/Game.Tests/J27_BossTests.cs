/*
 * Tests a two-phase boss that is driven by events on its main animation clip. The constructor
 * builds an inactive set holding the boss, with a turret and a body as the kill goals, and gives
 * the body a crash landing. Each test then enables the set and steps time with Host.Run.
 * StartPhase events at 0.5s and 2s pass the phase index. A frozen phase holds the main clip's time
 * until its goal dies, and the body's death lets the end loop play.
 */
using UnityEngine;
using Xunit;

public class J27_BossTests : GameTest
{
	CharlieSet set;
	MultiPhaseBossController boss;
	Animation anim;
	/// <summary>
	/// xUnit builds a new class instance for each test, so every test starts with a fresh clip and
	/// adds its own events to it.
	/// </summary>
	AnimationClip main = new AnimationClip("Main", 4f);
	Health turret, body;
	Transform landing;

	public J27_BossTests()
	{
		var setGo = Inactive("BossSet");
		set = setGo.AddComponent<CharlieSet>();
		var b = Inactive("Boss", setGo.transform);
		anim = b.AddComponent<Animation>();
		boss = b.AddComponent<MultiPhaseBossController>();
		boss.mainAnimation = main;
		boss.endLoopingAnimation = new AnimationClip("EndLoop", 1f) { wrapMode = WrapMode.Loop };
		turret = Goal("Turret", b.transform);
		body = Goal("Body", null);
		// The body is created without a parent and parented afterwards. It then follows the boss's
		// position and rotation through the two follow components.
		body.transform.parent = b.transform;
		body.gameObject.AddComponent<FollowXYZ>().followObject = b.transform;
		body.gameObject.AddComponent<FollowRotationXYZ>().followObject = b.transform;
		var crash = body.gameObject.AddComponent<FinalBossBodyDeath>();
		crash.rotorAnimationNode = body.gameObject.AddComponent<Animation>();
		crash.rotorStopAnimation = new AnimationClip("RotorStop", 1f);
		crash.rotorAnimationNode.AddClip(crash.rotorStopAnimation, "RotorStop");
		landing = new GameObject("Landing").transform;
		landing.position = new Vector3(10, -5, 0);
		crash.crashLandingPosition = landing;
		// Array order matters because the intParameter of each StartPhase event indexes this
		// array: 0 is the turret and 1 is the body.
		boss.phases = new[] { Phase(b, turret), Phase(b, body) };
		Event(0.5f, "StartPhase", 0);
		Event(2f, "StartPhase", 1);
		setGo.SetActiveRecursively(true);
	}

	static Health Goal(string name, Transform parent)
	{
		var go = Inactive(name, parent);
		var health = go.AddComponent<Health>();
		health.deathOption = Health.DeathOptions.Nothing;
		return health;
	}

	static BossPhase Phase(GameObject boss, Health goal)
	{
		var phase = Inactive("Phase", boss.transform).AddComponent<BossPhase>();
		phase.phaseKillGoals = new[] { goal };
		return phase;
	}

	void Event(float time, string name, int phase)
	{
		main.AddEvent(new AnimationEvent { functionName = name, time = time, intParameter = phase });
	}

	static void Kill(Health h)
	{
		h.SendMessage("DamageHealth", new Health.OnDamagedParameters { damage = 1 });
	}

	float MainTime { get { return anim["Main"].time; } }

	[Fact]
	public void J27_Bosses_PhasesFreezeTheMainClipUntilTheirGoalsDieThenTheBodyCrashesAndTheEndLoopPlays()
	{
		Assert.False(boss.gameObject.activeSelf);
		set.EnableCharlies();
		Host.Run(1.5f);
		// Phase 0 starts at 0.5s and freezes the clip, so after 1.5s of run time the clip still
		// reads 0.5.
		Assert.Equal(0.5f, MainTime, 1);
		Assert.True(boss.phases[0].IsPhaseActive());

		Kill(turret);
		Host.Run(2f);
		// Once the turret dies, the clip runs on from 0.5 and stops again at 2, where phase 1
		// starts, not at 0.5 + 2 = 2.5.
		Assert.Equal(2f, MainTime, 1);
		Assert.False(boss.phases[0].IsPhaseActive());
		Assert.True(boss.phases[1].IsPhaseActive());

		Kill(body);
		Host.Run(1f);
		Assert.Null(body.transform.parent);
		Assert.True(crash(body).rotorAnimationNode.IsPlaying("RotorStop"));
		Assert.True(MainTime > 2.5f && !anim.IsPlaying("EndLoop"));
		// The clip reads about 3 here, and 2.5s more passes the 4s main clip's end, so the end
		// loop is expected to take over.
		Host.Run(2.5f);
		Assert.Equal(landing.position, body.transform.position);
		Assert.True(anim.IsPlaying("EndLoop"));
	}

	static FinalBossBodyDeath crash(Health h) { return h.GetComponent<FinalBossBodyDeath>(); }

	[Fact]
	public void BossPhases_EndPhaseEndsTheCurrentPhaseAndDisableHidesTheWholeSet()
	{
		Event(1f, "EndPhase", 0);
		Event(1.5f, "Disable", 0);
		// With freezing off, the clip runs through phase 0 and reaches EndPhase at 1s and Disable
		// at 1.5s.
		boss.phases[0].freezeProgress = false;
		set.EnableCharlies();
		Host.Run(0.8f);
		Assert.True(boss.phases[0].IsPhaseActive());
		Host.Run(0.5f);
		Assert.False(boss.phases[0].IsPhaseActive());
		Assert.True(set.gameObject.activeSelf);
		Host.Run(0.5f);
		Assert.False(set.gameObject.activeSelf);
	}
}
