/*
 * Drives the HUD score and combo counters through kill awards. The constructor builds a
 * ScoreCounter and a ComboCounter with StatCounter text fields, SlideOnOff sliders and named
 * clips. It also builds a two-slot FastDigits multiplier display whose slots each hold ten
 * TextMeshes, then activates everything. Tests spawn enemies through Enemy, whose CharlieAwards
 * receives prefabs carrying ScoreOnStart values, and damage them by SendMessage. They then read
 * the combo state, the score and the award names left in the bin.
 */
using UnityEngine;
using Xunit;

public class J25_ComboScoreTests : GameTest
{
	ScoreCounter score;
	ComboCounter combo;
	/// <summary>
	/// Slot 0 shows the units digit. With multiplier 2, slot 0 shows its "2" mesh while slot 1
	/// shows not even its "0", so a one-digit value leaves the second slot blank.
	/// </summary>
	FastDigit[] slots = new FastDigit[2];
	GameObject bin;

	public J25_ComboScoreTests()
	{
		bin = Inactive("Bin", null, "DynamicBin");
		var hud = Inactive("Score", null, "ScoreCounter");
		score = hud.AddComponent<ScoreCounter>();
		score.scoreCounter = Counter("Total", hud.transform);
		score.hudDisplayScoreCounter = Counter("Display", hud.transform);
		score.slideOnOff = Slider(hud);
		var c = Inactive("Combo", null, "ComboCounter");
		combo = c.AddComponent<ComboCounter>();
		combo.slideOnOff = Slider(c);
		combo.comboCounter = Counter("Hits", c.transform);
		combo.multiplyCounter = Counter("Multiplier", c.transform);
		var node = Inactive("Node", c.transform);
		combo.animationNode = node.AddComponent<Animation>();
		Inactive("Bar", node.transform).AddComponent<MeshRenderer>();
		combo.comboHitsGainAnimation = Clip(combo.animationNode, "HitsGain", 0.2f);
		combo.comboMultiGainAnimation = Clip(combo.animationNode, "MultiGain", 0.2f);
		combo.comboTimeoutAnimation = Clip(combo.animationNode, "Timeout", 2f);
		combo.killComboAnimation = Clip(combo.animationNode, "Kill", 0.2f);
		var digits = Inactive("Digits", c.transform);
		combo.multiplierCount = digits.AddComponent<FastDigits>();
		for (int s = 0; s < 2; s++)
		{
			slots[s] = Inactive("Slot" + s, digits.transform).AddComponent<FastDigit>();
			slots[s].digits = new TextMesh[10];
			for (int d = 0; d < 10; d++)
			{
				var mesh = Inactive(d.ToString(), slots[s].transform);
				mesh.AddComponent<MeshRenderer>();
				slots[s].digits[d] = mesh.AddComponent<TextMesh>();
			}
		}
		combo.multiplierCount.digits = slots;
		bin.active = true;
		hud.SetActiveRecursively(true);
		c.SetActiveRecursively(true);
	}

	/// <summary>
	/// The clip is registered under its own name so the Animation can play it and report it by that
	/// name.
	/// </summary>
	static AnimationClip Clip(Animation anim, string name, float length)
	{
		var clip = new AnimationClip(name, length);
		anim.AddClip(clip, name);
		return clip;
	}

	static SlideOnOff Slider(GameObject go)
	{
		var slide = go.AddComponent<SlideOnOff>();
		var anim = go.AddComponent<Animation>();
		slide.slideOn = Clip(anim, "SlideOn", 0.25f);
		slide.slideOff = Clip(anim, "SlideOff", 0.25f);
		return slide;
	}

	static StatCounter Counter(string name, Transform parent)
	{
		var go = Inactive(name, parent);
		go.AddComponent<TextMesh>();
		return go.AddComponent<StatCounter>();
	}

	/// <summary>
	/// A clone of this prefab adds hits and multiplier to the combo and its points straight to the
	/// score, as the first test shows: 100 points at once, and the rest when the combo ends.
	/// </summary>
	static GameObject Award(string name, int hits, int multiplier, int points = 0)
	{
		var award = new GameObject(name);
		award.transform.parent = Inactive("Prefabs").transform;
		var s = award.AddComponent<ScoreOnStart>();
		s.comboHitsAddition = hits;
		s.comboMultiplierAddition = multiplier;
		s.scoreAddition = points;
		return award;
	}

	static CharlieAwards Enemy(float x, GameObject rapid, GameObject overKill = null, GameObject chain = null, GameObject multi = null)
	{
		var enemy = Inactive("Charlie", null, "Charlie");
		enemy.AddComponent<Health>().deathOption = Health.DeathOptions.Nothing;
		var body = Inactive("Body", enemy.transform);
		body.AddComponent<Rigidbody>().isKinematic = true;
		body.transform.position = new Vector3(x, 0, 0);
		var awards = enemy.AddComponent<CharlieAwards>();
		awards.rapidKill = rapid;
		awards.overKillAward = overKill;
		awards.chainKillMessages = new[] { chain };
		// The UnityEngine.Object-to-bool conversion turns a null multi into an empty array.
		// chainKillMessages, by contrast, always has one element even when chain is null.
		awards.multiKillMessages = multi ? new[] { multi } : new GameObject[0];
		enemy.SetActiveRecursively(true);
		return awards;
	}

	static void Shoot(Component enemy, int damage)
	{
		enemy.SendMessage("DamageHealth", new Health.OnDamagedParameters { damage = damage });
	}

	/// <summary>
	/// A digit mesh counts as shown when its layer is anything other than "Disabled".
	/// </summary>
	bool Shows(int slot, int digit)
	{
		return slots[slot].digits[digit].gameObject.layer != LayerMask.NameToLayer("Disabled");
	}

	[Fact]
	public void J25_Awards_AKillAwardFeedsTheComboWhichTimesOutIntoTheScore()
	{
		// The award adds 3 hits, multiplier 2 and 100 points. The score reads 100 at once and 106
		// after the timeout, that is 100 + 3 × 2.
		Shoot(Enemy(0, Award("RapidKill", 3, 2, 100)), 1);
		Host.Frame();
		Host.Frame();
		Assert.True(combo.ComboGoing);
		Assert.Equal(3, combo.ComboCount);
		Assert.True(Shows(0, 2) && !Shows(0, 0) && !Shows(1, 0));
		Assert.Equal(100, score.scoreCounter.Count);

		Host.Run(1f);
		Assert.True(combo.ComboGoing);
		// The combo is still alive at 1 s and over by 2.5 s, and its payout lands in both the
		// total and the HUD text.
		Host.Run(1.5f);
		Assert.False(combo.ComboGoing);
		Assert.Equal(106, score.scoreCounter.Count);
		Assert.Equal("106", score.hudDisplayScoreCounter.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void AwardRanking_OverKillBeatsRapidKillAChainBeatsBothAndAMultiKillBeatsAll()
	{
		GameObject rapid = Award("Rapid", 1, 1), over = Award("Over", 1, 2), chain = Award("Chain", 1, 3), multi = Award("Multi", 1, 1);
		// Worked case: the first kill with damage 3 gives Over, so overkill outranks rapid kill.
		// The second kill a frame later gives Chain. The two enemies at x 2 and 6, killed in the
		// same frame 1.2 s on, give a single Multi at their midpoint, (4,0,0).
		Shoot(Enemy(0, rapid, over, chain, multi), 3);
		Host.Frame();
		Shoot(Enemy(0, rapid, over, chain, multi), 3);
		Host.Frame();
		var a = Enemy(2, rapid, over, chain, multi);
		var b = Enemy(6, rapid, over, chain, multi);
		Host.Run(1.2f);
		Shoot(a, 1);
		Shoot(b, 1);
		Host.Frame();
		Assert.Equal(new[] { "Over(Clone)", "Chain(Clone)", "Multi(Clone)" }, Names());
		Assert.Equal(new Vector3(4, 0, 0), bin.transform.GetChild(2).position);
	}

	string[] Names()
	{
		var names = new string[bin.transform.childCount];
		for (int i = 0; i < names.Length; i++) names[i] = bin.transform.GetChild(i).name;
		return names;
	}

	[Fact]
	public void ComboActivation_HitsBelowTheActivationCountScoreNothingUntilTheCountIsReached()
	{
		GameObject hit = Award("Hit", 1, 0);
		Shoot(Enemy(0, hit), 1);
		Host.Frame();
		Shoot(Enemy(0, hit), 1);
		// Two single hits never reach the activation count. After 2 s the score is still 0 and the
		// combo count is reset. Three hits reach the count and pay 3 once the combo times out.
		Host.Run(2f);
		Assert.Equal(0, score.scoreCounter.Count);
		// Timed out short of the count, the combo is lost.
		Assert.False(combo.ComboGoing);
		Assert.Equal(0, combo.ComboCount);

		for (int i = 0; i < 3; i++)
		{
			Shoot(Enemy(0, hit), 1);
			Host.Frame();
		}
		Host.Run(2f);
		Assert.Equal(3, score.scoreCounter.Count);
		Assert.False(combo.ComboGoing);

		// A number display without digit slots takes its count all the same.
		var bare = Inactive("Bare").AddComponent<FastDigits>();
		bare.gameObject.active = true;
		bare.Count = 7;
		Assert.Equal(7, bare.Count);
	}

	[Fact]
	public void CalloutPlacement_AnAwardSitsOnTheLineFromTheCameraAtADistanceSetByItsDepth()
	{
		var cam = Inactive("Camera", null, "MainCamera");
		cam.transform.position = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>();
		cam.active = true;
		var award = Award("Callout", 1, 1);
		award.AddComponent<CalloutPlacement>();
		var look = new GameObject("Look");
		look.transform.parent = award.transform;
		look.AddComponent<LookAtXYZ>().followObjectTag = "MainCamera";
		var enemy = Enemy(9, award);
		enemy.transform.position = new Vector3(0, 0, 35);
		Shoot(enemy, 1);
		Host.Frame();
		Host.Frame();
		// The body sits at (9,0,35) because it keeps its local offset when the enemy moves. From
		// the camera at z -10 the offset is (9,0,45). The callout lands 50 units out on that ray,
		// so x/z = 9/45 = 0.2.
		Vector3 placed = bin.transform.GetChild(0).position - cam.transform.position;
		Assert.Equal(50f, placed.magnitude, 3);
		Assert.Equal(0.2f, placed.x / placed.z, 3);

		// A callout with nothing to follow stays where it is.
		var loose = Inactive("Loose");
		loose.AddComponent<CalloutPlacement>();
		Inactive("Look", loose.transform).AddComponent<LookAtXYZ>();
		loose.SetActiveRecursively(true);
		Host.Frame();
		// A CalloutPlacement whose LookAtXYZ has no follow tag set must get through a frame
		// without logging an exception.
		Assert.DoesNotContain(Host.Log, l => l.Contains("Exception"));
	}
}
