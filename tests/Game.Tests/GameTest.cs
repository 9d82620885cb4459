using System;
using System.IO;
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
