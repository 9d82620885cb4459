/*
 * Tests the level-start drop-off. Chopper builds a hero, a camera rig under CameraParent, a HUD
 * menu and a chopper whose 3s arrival clip fires OnChopperDropOff at 2s, with an optional instant
 * mode. While the hero is carried, the model and camera rig sit under the chopper's attach nodes,
 * and the controls and HUD are off. The hand-over puts them back and turns both on again, and then
 * the chopper flies away and deactivates.
 */
using UnityEngine;
using Xunit;

public class J28_LevelPiecesTests : GameTest
{
	static GameObject Prefab(string name) { return HeroScene.Prefab(name); }

	// The level start: world, hero (model tagged), camera rig, HUD menu and the drop-off chopper.
	static ChopperDropOff Chopper(bool instant, out GameObject hero, out UIMenu hud)
	{
		HeroScene.World();
		HeroScene.Ground(new Vector3(0f, -0.5f, 0f), new Vector3(400f, 1f, 10f));
		hero = HeroScene.Hero(new Vector3(0f, 1.05f, 0f));
		HeroScene.Model.gameObject.tag = "HeroModel";
		var cameraParent = HeroScene.Make("CameraParent", null, "CameraParent");
		var rig = HeroScene.Make("CameraRig", cameraParent.transform);
		HeroScene.Camera.transform.parent = rig.transform;
		hud = HeroScene.Make("HUD", HeroScene.Ui.transform).AddComponent<UIMenu>();
		hud.transitions = new UIMenu.UIMenuTransition[0];
		// The scene's menu manager lists the HUD among its menus.
		HeroScene.Ui.active = false;
		Object.DestroyImmediate(HeroScene.Ui.GetComponent<UIMenuManager>());
		HeroScene.Ui.AddComponent<UIMenuManager>().menus = new[] { HeroScene.ContinueScreen, hud };
		HeroScene.Ui.active = true;
		var go = HeroScene.Make("Chopper", null, "DropOffChopper");
		go.transform.position = new Vector3(-5f, 8f, 0f);
		// The tests check these node names as spelled.
		HeroScene.Make("HeroAttatchPoint", go.transform);
		HeroScene.Make("CameraAttachNode", go.transform);
		var arrive = HeroScene.Clip("Arrive", 3f);
		arrive.AddEvent(new AnimationEvent { functionName = "OnChopperDropOff", time = 2f });
		var chopper = go.AddComponent<ChopperDropOff>();
		HeroScene.Anim(go, arrive, chopper.chopperFlyAwayAnimation = HeroScene.Clip("FlyAway", 1f));
		chopper.instantDropOff = instant;
		hero.active = true;
		hud.gameObject.SetActiveRecursively(true);
		cameraParent.SetActiveRecursively(true);
		go.SetActiveRecursively(true);
		return chopper;
	}

	[Fact]
	public void J28_LevelPieces_TheChopperHandsTheHeroOverOnItsDropOffEvent()
	{
		GameObject hero;
		UIMenu hud;
		var chopper = Chopper(false, out hero, out hud);
		var movement = hero.GetComponent<PlayerMovement>();
		Host.Run(1f);
		Assert.Equal("HeroAttatchPoint", HeroScene.Model.transform.parent.name);
		// The camera's parent is the rig, so its grandparent shows where the rig is attached.
		Assert.Equal("CameraAttachNode", HeroScene.Camera.transform.parent.parent.name);
		Assert.False(movement.enabled || hero.GetComponent<PlayerShooting>().enabled);
		Assert.False(hud.gameObject.activeSelf);

		// At 2.5s in total, the drop-off event at 2s has fired.
		Host.Run(1.5f);
		Assert.Equal(hero.transform, HeroScene.Model.transform.parent);
		Assert.Equal(Vector3.zero, HeroScene.Model.transform.localPosition);
		Assert.Equal("CameraParent", HeroScene.Camera.transform.parent.parent.name);
		Assert.True(movement.enabled && hero.GetComponent<PlayerShooting>().enabled);
		Assert.Equal(PlayerMovement.MovementState.Run, movement.State);
		Assert.True(hud.gameObject.activeSelf);
		Host.Run(0.3f);
		Assert.True(chopper.animation.IsPlaying("FlyAway"));
		Host.Run(1f);
		// The 1s fly-away clip has ended by 3.8s, and the chopper is expected to deactivate after
		// it.
		Assert.False(chopper.gameObject.activeSelf);
	}

	[Fact]
	public void ChopperDropOff_FromACheckpointTheHeroIsHandedOverAtOnce()
	{
		GameObject hero;
		UIMenu hud;
		var chopper = Chopper(true, out hero, out hud);
		Host.Frame();
		Assert.False(chopper.gameObject.activeSelf);
		Assert.True(hero.GetComponent<PlayerMovement>().enabled);
		Assert.Equal(hero.transform, HeroScene.Model.transform.parent);
		// The HUD is expected to turn on only in the frame after the instant hand-over.
		Host.Frame();
		Assert.True(hud.gameObject.activeSelf);
	}
}
