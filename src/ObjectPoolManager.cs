using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Instantiates prefabs and keeps the instances given back, to hand them out again for the same
/// prefab. A reused instance is activated and its scripts' Start runs again, at the time the
/// engine would start a new instance, since pooled scripts do their work in Start.
/// </summary>
public static class ObjectPoolManager
{
	private static Dictionary<GameObject, GameObject> prefabs = new Dictionary<GameObject, GameObject>();
	private static Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

	// Added to a reused instance: the engine calls its Start before the instance's next Update,
	// and it passes Start on to every script of the instance.
	private class Restart : MonoBehaviour
	{
		private bool done;

		void Start()
		{
			if (done)
			{
				return;
			}
			done = true;
			Destroy(this);
			BroadcastMessage("Start", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static GameObject InstantiatePooled(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		List<GameObject> pool;
		if (pools.TryGetValue(prefab, out pool))
		{
			while (pool.Count > 0)
			{
				GameObject instance = pool[pool.Count - 1];
				pool.RemoveAt(pool.Count - 1);
				// Skips instances destroyed while in the pool (with a scene, or their parent).
				if (instance != null)
				{
					instance.transform.parent = null;
					instance.transform.position = position;
					instance.transform.rotation = rotation;
					instance.SetActiveRecursively(true);
					instance.AddComponent<Restart>();
					return instance;
				}
			}
		}
		GameObject newInstance = (GameObject)Object.Instantiate(prefab, position, rotation);
		prefabs[newInstance] = prefab;
		return newInstance;
	}

	/// <summary>
	/// Deactivates a pooled instance and keeps it for its prefab; anything else is destroyed.
	/// </summary>
	public static void DestroyPooled(GameObject instance)
	{
		GameObject prefab;
		if (!prefabs.TryGetValue(instance, out prefab))
		{
			Object.Destroy(instance);
			return;
		}
		instance.SetActiveRecursively(false);
		List<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool))
		{
			pool = new List<GameObject>();
			pools[prefab] = pool;
		}
		if (!pool.Contains(instance))
		{
			pool.Add(instance);
		}
	}
}
