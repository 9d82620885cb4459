using UnityEngine;
using System.Collections.Generic;

public static class LayerMaskUtility
{
	/// <summary>
	/// The indices of the layers in the mask, lowest first.
	/// </summary>
	public static int[] MaskToIndcies(LayerMask mask)
	{
		List<int> indices = new List<int>();
		for (int i = 0; i < 32; i++)
		{
			if (Contains(mask, i))
			{
				indices.Add(i);
			}
		}
		return indices.ToArray();
	}

	public static bool Contains(LayerMask mask, int layer)
	{
		return (mask.value & (1 << layer)) != 0;
	}
}
