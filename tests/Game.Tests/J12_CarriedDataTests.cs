/*
 * Carries the hero's gun, armour and the chopper ladder's animation time from one level into the
 * next. Play builds gun, helmet and vest prefabs under a Prefabs root that survives loads. It then
 * registers Level as the builder for three scenes, builds scene 0's root directly, loads level 1
 * and runs 1.5 s. Level 1's hero starts with the shotgun and optional gear, and level 2's hero
 * with a bare pistol. LeaveByChopper retains the root's data before launching the next level. The
 * tests expect level 2 to show level 1's gear only after a retain, and a retry to give back level
 * 2's own gear.
 */
using UnityEngine;
using Xunit;

/// <summary>J12: the hero's gun and armour and the chopper ladder's clip time go on into the next level.</summary>
public class J12_CarriedDataTests : GameTest
{
	Transform prefabs;
	/// <summary>
	/// One clip instance per test, shared by every load's persist component and ladder, so the
	/// saved time and the played time refer to the same clip.
	/// </summary>
	readonly AnimationClip sway = new AnimationClip("LadderSway", 10f);
	GameObject pistol, shotgun, helmet;
	PlayerKevlar vest;
	/// <summary>
	/// Set by Play before the first load, and read by Level on every load.
	/// </summary>
	bool armoured, vested;

	static GameObject Prefab(string name, Transform prefabs)
	{
		var go = new GameObject(name);
		go.transform.parent = prefabs;
		return go;
	}

	GameObject Gun(string name)
	{
		var flash = Prefab(name + "Flash", prefabs);
		// Each gun has its own flash prefab with a 0.1 s clip, and a light clip registered on the
		// gun under the name Light.
		flash.AddComponent<Animation>().clip = new AnimationClip("Flash", 0.1f);
		var gun = Prefab(name, prefabs);
		Prefab("MuzzleFlash_Locator", gun.transform);
		var playerGun = gun.AddComponent<PlayerGun>();
		playerGun.muzzleFlashEffect = flash;
		playerGun.muzzleFlashLightAnimation = new AnimationClip("Light", 0.1f);
		gun.AddComponent<Animation>().AddClip(playerGun.muzzleFlashLightAnimation, "Light");
		return gun;
	}

	// The persistent root, the camera, the UI's mission control, the hero and the chopper ladder.
	void Level(int index)
	{
		var root = Inactive("PersistantData", null, "SceneTransferData");
		root.AddComponent<PersistantDataSingleton>();
		// The root's kevlar slot holds a PlayerKevlar on the root itself.
		root.AddComponent<PersistantHeroData>().kevlar = root.AddComponent<PlayerKevlar>();
		root.AddComponent<PersistChopperLadderAnimationTime>().ladderAnimation = sway;
		root.active = true;
		// Scene 0, Menu, gets only the persistent root.
		if (index == 0) return;
		var cam = Inactive("Camera", null, "MainCamera");
		cam.AddComponent<Camera>();
		cam.active = true;
		var ui = Inactive("UIManagers", null, "UIManager");
		ui.AddComponent<MissionControl>();
		var info = Inactive("InfoMessage", ui.transform);
		info.AddComponent<MeshRenderer>();
		info.AddComponent<InfoMessage>().textObject = info.AddComponent<TextMesh>();
		ui.SetActiveRecursively(true);

		// Level 1's hero starts with the shotgun (and armour when asked for), level 2's with a bare pistol.
		var hero = Inactive("Hero", null, "Player");
		// The tests expect starting health 3 with helmet and vest, 2 with the helmet only, and 1
		// with neither, against a maximum of 3.
		hero.AddComponent<Health>().maxHealth = 3;
		Inactive("Hip", hero.transform).AddComponent<MeshRenderer>();
		Inactive("Wrist_Right", hero.transform);
		Inactive("Head", hero.transform);
		var aim = hero.AddComponent<Animation>();
		var shooting = hero.AddComponent<PlayerShooting>();
		shooting.activated = false;
		// Every index other than 1, including 2, gets the pistol.
		shooting.startingGun = index == 1 ? shotgun : pistol;
		shooting.recoilAnimationNode = aim;
		shooting.aimRotationAnimation = new AnimationClip("AimYaw", 1f);
		shooting.aimRotationPitchAnimation = new AnimationClip("AimPitch", 1f);
		aim.AddClip(shooting.aimRotationAnimation, "AimYaw");
		aim.AddClip(shooting.aimRotationPitchAnimation, "AimPitch");
		hero.AddComponent<PlayerKevlar>();
		var armour = hero.AddComponent<PlayerArmourController>();
		armour.helmetAttachNodeName = "Head";
		if (index == 1 && armoured) armour.startingHelmet = helmet;
		// Armour is offered only in level 1; level 2's hero can wear it only if it was carried
		// over.
		if (index == 1 && vested) armour.startingKevlar = vest;
		hero.SetActiveRecursively(true);

		var ladder = Inactive("Ladder", null, "ChopperLadderAnimation");
		ladder.AddComponent<Animation>().clip = sway;
		ladder.active = true;
	}

	void Play(bool armoured, bool vested)
	{
		this.armoured = armoured;
		this.vested = vested;
		prefabs = Inactive("Prefabs").transform;
		// DontDestroyOnLoad keeps the prefabs alive across loads, so the references held in fields
		// stay valid in later scenes.
		Object.DontDestroyOnLoad(prefabs);
		pistol = Gun("Pistol");
		shotgun = Gun("Shotgun");
		helmet = Prefab("Helmet", prefabs);
		vest = Prefab("Vest", prefabs).AddComponent<PlayerKevlar>();
		vest.kevlarMesh = new Mesh { name = "VestMesh" };
		Host.Scenes = new[] { "Menu", "Jungle01", "Jungle02" };
		Host.SceneLoaded = Level;
		// Scene 0's root is built by a direct call, not by a load.
		Level(0);
		Application.LoadLevel(1);
		Host.Run(1.5f);
	}

	// The chopper's end of level: the root retains its data, then the next level loads.
	static void LeaveByChopper()
	{
		// Without RetainData first, as the retry shows, the next level keeps its own starting
		// gear.
		GameObject.FindWithTag("SceneTransferData").GetComponent<PersistantDataSingleton>().RetainData();
		GameObject.FindWithTag("UIManager").GetComponent<MissionControl>().LaunchNextLevel();
		Host.Frame();
		Host.Frame();
	}

	static GameObject Hero { get { return GameObject.FindWithTag("Player"); } }

	[Fact]
	public void J12_CarriedData_GunArmourAndLadderTimeGoOnIntoTheNextLevel()
	{
		Play(true, true);
		float swayed = GameObject.Find("Ladder").animation["LadderSway"].time;
		LeaveByChopper();
		Assert.Equal("Jungle02", Application.loadedLevelName);
		var shooting = Hero.GetComponent<PlayerShooting>();
		Assert.Same(shotgun, shooting.CurrentGunPrefab);
		Assert.StartsWith("Shotgun", shooting.CurrentGun.name);
		var armour = Hero.GetComponent<PlayerArmourController>();
		Assert.Same(helmet, armour.CurrentHelmetPrefab);
		Assert.Same(vest.kevlarMesh, armour.CurrentKevlar.kevlarMesh);
		Assert.Equal(3, Hero.GetComponent<Health>().startingHealth);
		// The ladder is expected to resume from the saved time plus 1/60 s, not to restart from
		// zero.
		Assert.Equal(swayed + 1f / 60f, GameObject.Find("Ladder").animation["LadderSway"].time, 4);
	}

	[Fact]
	public void J12_CarriedData_OnlyWornPiecesAreCarriedAndOnlyIntoTheLevelRightAfter()
	{
		Play(true, false);
		LeaveByChopper();
		var armour = Hero.GetComponent<PlayerArmourController>();
		Assert.Same(helmet, armour.CurrentHelmetPrefab);
		Assert.Null(armour.CurrentKevlar);
		Assert.Equal(2, Hero.GetComponent<Health>().startingHealth);

		// A retry loads without retaining: the level's own starting gear.
		GameObject.FindWithTag("UIManager").GetComponent<MissionControl>().Retry();
		Host.Run(0.1f);
		Assert.Same(pistol, Hero.GetComponent<PlayerShooting>().CurrentGunPrefab);
		Assert.Null(Hero.GetComponent<PlayerArmourController>().CurrentHelmetPrefab);
		Assert.Equal(1, Hero.GetComponent<Health>().startingHealth);
	}
}
