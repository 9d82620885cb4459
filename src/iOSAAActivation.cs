/*
 * Defines a component whose Awake method is empty and does nothing.
 */
using UnityEngine;

public class iOSAAActivation : MonoBehaviour
{

	void Awake()
	{
	}
}
