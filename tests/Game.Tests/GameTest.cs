using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh engine, with its saves in a folder of its own.</summary>
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		Host.Reset();
		GameCenterBinding.ResetForTest();
		// Kill tallies are shared by every enemy for the life of the game (no scene load clears them); a fresh run has had no kill.
		foreach (var type in new[] { typeof(CharlieAwards), typeof(ChickenAwards) })
			foreach (var f in type.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
				f.SetValue(null, f.Name == "lastKillTime" ? -10f : Activator.CreateInstance(f.FieldType));
		Host.DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	}

	public void Dispose()
	{
		if (Directory.Exists(Host.DataPath)) Directory.Delete(Host.DataPath, true);
	}

	/// <summary>A scene object as a scene holds it: built inactive, so Awake runs once it is activated.</summary>
	protected static GameObject Inactive(string name, Transform parent = null, string tag = null)
	{
		var go = new GameObject(name);
		go.active = false;
		if (parent != null) go.transform.parent = parent;
		if (tag != null) go.tag = tag;
		return go;
	}
}
