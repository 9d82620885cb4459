using UnityEngine;

/// <summary>
/// Helpers on Transform and GameObject for searching and changing whole hierarchies.
/// </summary>
public static class ExtensionMethods
{
	/// <summary>
	/// The first descendant of that name, depth first; null when there is none.
	/// </summary>
	public static Transform FindChildRecursive(this Transform node, string name)
	{
		foreach (Transform child in node)
		{
			if (child.name == name)
			{
				return child;
			}
			Transform found = child.FindChildRecursive(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static void SetLayerRecursively(this GameObject node, int layer)
	{
		node.layer = layer;
		foreach (Transform child in node.transform)
		{
			child.gameObject.SetLayerRecursively(layer);
		}
	}

	/// <summary>
	/// The first component of type T on this object or, failing that, on the nearest parent that has one.
	/// </summary>
	public static T GetComponentInParents<T>(this GameObject node) where T : Component
	{
		for (Transform current = node.transform; current != null; current = current.parent)
		{
			T component = current.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}
}
