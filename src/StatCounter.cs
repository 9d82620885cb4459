using UnityEngine;

/// <summary>
/// A count (ammo, bodies, hats, combo, score) shown in the object's TextMesh when it has one.
/// An infinite counter reads int.MaxValue.
/// </summary>
public class StatCounter : MonoBehaviour
{
	[SerializeField]
	private int count;
	private bool infinity;
	private TextMesh textMesh;

	void Awake()
	{
		textMesh = GetComponent<TextMesh>();
		UpdateText();
	}

	public int Count
	{
		get
		{
			return infinity ? int.MaxValue : count;
		}
		set
		{
			count = value;
			UpdateText();
		}
	}

	public bool Infinity
	{
		get
		{
			return infinity;
		}
		set
		{
			infinity = value;
			UpdateText();
		}
	}

	public void Increment()
	{
		Count = count + 1;
	}

	public void Decrement()
	{
		Count = count - 1;
	}

	public void AddCount(int addition)
	{
		Count = count + addition;
	}

	/// <summary>
	/// Sets the count and leaves the text showing the old one.
	/// </summary>
	public void SetCountIgnoreText(int newCount)
	{
		count = newCount;
	}

	private void UpdateText()
	{
		if (textMesh != null)
		{
			textMesh.text = infinity ? "\u221E" : count.ToString();
		}
	}
}
