/*
 * Shows a non-negative integer using one FastDigit per decimal place, with digits[0] holding the
 * units. SetDigits splits the number by repeated modulo and division by 10, dropping any places
 * beyond the array. Right alignment hides leading zeros and always shows the units digit. Left
 * alignment packs the significant digits into the highest slots. Assigning Count stores the value
 * and redraws it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This displays a given number, but in much fewer draw calls than a single mesh with geometry for a letter,
/// and does this by only showing the mesh for each digit of the number.
/// </summary>
public class FastDigits : MonoBehaviour
{
	public enum DigitAlignment
	{
		Left,
		Right,
	}

	public FastDigit[] digits;

	public DigitAlignment alignment = DigitAlignment.Right;


    public bool resetOnLevelLoad = true;

    private List<int> places;

	private int count;
	public int Count
	{
		get { return count; }
		set { count = value; SetDigits(count); }
	}

    void OnLevelWasLoaded(int levelIndex)
    {
        if (resetOnLevelLoad)
            Count = 0;
    }

	private bool initialised;
	private void Initialise()
	{
		if(initialised)
			return;
                
		initialised = true;

		// Without any digits, the component disables itself and places stays null, so SetDigits
		// returns without drawing.
		if(digits == null || digits.Length == 0)
		{
			enabled = false;
			return;
		}

		places = new List<int>(digits.Length);
		for(int i = 0; i < digits.Length; ++i)
		{
			places.Add(0);
		}

		Count = 0;
	}

	void Awake()
	{
		Initialise();
	}

	void Start()
	{
		Count = 0;
	}

	public void SetDigits(int displayTotal)
	{
		Initialise();
		if(places == null)
			return;

		int workingTotal = displayTotal;
		// Example: 407 with 4 slots gives places [7, 0, 4, 0]. With right alignment, slot 3 is
		// hidden and slots 2 to 0 show 4, 0 and 7.
		for (int i = 0; i < places.Count; ++i)
		{
			places[i] = workingTotal % 10;
			workingTotal /= 10;
		}

		if(alignment == DigitAlignment.Right)
		{
			bool startNonZero = false;
			for (int i = places.Count - 1; i >= 0; i--)
			{

				if (i == 0)
				{
					startNonZero = true;
				}
				if (places[i] > 0)
				{
					startNonZero = true;
				}

				if (startNonZero)
				{
					digits[i].DisplayNumber = places[i];
				}
				else
				{
					digits[i].Hide();
				}
			}
		}
		else
		{
			// Example: with left alignment, 407 in 4 slots becomes 4 in slot 3, 0 in slot 2 and 7
			// in slot 1, with slot 0 left hidden.
			for (int i = places.Count - 1; i >= 0; i--)
			{
				digits[i].Hide();
			}

			bool zeroStart = true;
			int nextSlot = places.Count - 1;
			for (int i = places.Count - 1; i >= 0; i--)
			{
				if(places[i] == 0 && zeroStart)
					continue;
				zeroStart = false;

				digits[nextSlot].DisplayNumber = places[i];
				nextSlot--;
			}
			// When the value is 0, no place was written, so a single 0 is shown in the highest
			// slot.
			if(zeroStart)
			{
				digits[nextSlot].DisplayNumber = 0;
			}
		}
	}
}
