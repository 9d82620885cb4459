/*
 * Shows a single digit by enabling one TextMesh from an array indexed by digit value, so digits[3]
 * is the mesh for 3. Setting DisplayNumber hides the previously shown mesh and shows the new one
 * on this object's layer. Hiding a mesh both disables its renderer and moves it to the Disabled
 * layer. A value equal to or beyond the array length shows nothing.
 */
using UnityEngine;

/// <summary>
/// Manages a set of text meshes representing the digits of a number.
/// </summary>
public class FastDigit : MonoBehaviour 
{
	public TextMesh[] digits;
	private int displayNumber;

	private int disabledLayer;

	void Awake()
	{
		// Every mesh starts hidden. displayNumber is still 0, so the first set hides mesh 0 again,
		// which has no visible effect.
		disabledLayer = LayerMask.NameToLayer("Disabled");
		for(int i = 0; i < digits.Length; ++i)
		{
			TextMesh digit = digits[i];
			digit.gameObject.layer = disabledLayer;
			digit.renderer.enabled = false;
		}
	}

	public int DisplayNumber
	{
		get
		{
			return displayNumber;
		}
		set
		{
			if( digits.Length > displayNumber )
			{
				digits[displayNumber].gameObject.layer = disabledLayer;
				digits[displayNumber].renderer.enabled = false;
			}
			if( digits.Length > value )
			{
				digits[value].renderer.enabled = true;
				digits[value].gameObject.layer = gameObject.layer;
			}
			displayNumber = value;
		}
	}

	public void Hide()
	{
		if( digits.Length > displayNumber )
		{
			digits[displayNumber].gameObject.layer = disabledLayer;
			digits[displayNumber].renderer.enabled = false;
		}
	}
}
