using UnityEngine;
using Xunit;

/// <summary>J31: the day/night clip advances, writes fog, ambient and material values, and carries into the next level.</summary>
public class J31_DayNightTests : GameTest
{
	Material ground;

	// A level's lighting rig: the cycle over the level's scenery, its clip driving the cycle's values.
	void Level(int index)
	{
		var scenery = Inactive("Scenery");
		ground = new Material((Shader)null);
		ground.SetFloat("_LightTime", 0f);
		ground.SetColor("_AmbientColour", Color.black);
		scenery.AddComponent<MeshRenderer>().sharedMaterial = ground;
		scenery.active = true;

		var clip = new AnimationClip("Lighting", 1f);
		clip.SetCurve("", typeof(DayNightCycle), "fogDistanceEnd", AnimationCurve.Linear(0f, 100f, 1f, 300f));
		clip.SetCurve("", typeof(DayNightCycle), "fogColor.b", AnimationCurve.Linear(0f, 1f, 1f, 0f));
		clip.SetCurve("", typeof(DayNightCycle), "ambientLightColor.g", AnimationCurve.Linear(0f, 0f, 1f, 1f));
		clip.SetCurve("", typeof(DayNightCycle), "float1", AnimationCurve.Linear(0f, 0f, 1f, 1f));
		var rig = Inactive("DayNight" + index);
		rig.AddComponent<Animation>().AddClip(clip, clip.name);
		var cycle = rig.AddComponent<DayNightCycle>();
		cycle.defaultLightingAnimation = clip;
		cycle.searchObjects = new[] { scenery };
		cycle.clycleLength = index == 2 ? 10f : 60f;
		// A menu's lighting starts a tenth of the way through the cycle.
		if (index < 2) cycle.normalisedStartTime = 0.1f;
		rig.active = true;
	}

	[Fact]
	public void J31_DayNight_LightingAdvancesAndCarriesIntoNextLevel()
	{
		Host.Scenes = new[] { "Splash", "Menu", "Level1", "Level2" };
		Host.SceneLoaded = Level;
		Application.LoadLevel(2);
		Host.Frame();
		Host.Run(2.5f);
		Assert.InRange(RenderSettings.fogEndDistance, 145f, 155f);
		Assert.InRange(RenderSettings.fogColor.b, 0.72f, 0.78f);
		Assert.InRange(RenderSettings.ambientLight.g, 0.22f, 0.28f);
		Assert.InRange(ground.GetFloat("_LightTime"), 0.22f, 0.28f);
		Assert.Equal(RenderSettings.ambientLight, ground.GetColor("_AmbientColour"));
		Material first = ground;

		// The next level's rig takes over the progression (and the cycle length) of the last one.
		Application.LoadLevel(3);
		Host.Frame();
		Assert.NotSame(first, ground);
		Host.Run(2.5f);
		Assert.Null(GameObject.Find("DayNight2"));
		Assert.InRange(RenderSettings.fogEndDistance, 195f, 205f);
		Assert.InRange(ground.GetFloat("_LightTime"), 0.47f, 0.53f);
		Assert.InRange(first.GetFloat("_LightTime"), 0.22f, 0.28f);
	}

	[Fact]
	public void J31_DayNight_MenusHoldTheStartLighting()
	{
		Host.Scenes = new[] { "Splash", "Menu" };
		Host.SceneLoaded = Level;
		Application.LoadLevel(1);
		Host.Frame();
		Host.Run(2f);
		Assert.Equal(120f, RenderSettings.fogEndDistance, 3);
		Assert.Equal(0.9f, RenderSettings.fogColor.b, 3);
		Assert.Equal(0.1f, RenderSettings.ambientLight.g, 3);
		Assert.Equal(0.1f, ground.GetFloat("_LightTime"), 3);
	}
}
