/*
 * On the OnKill message, turns off every listed behaviour; a null or empty list does nothing.
 */
using UnityEngine;

public class BikeDeath : MonoBehaviour {

	public MonoBehaviour[] disableBehaviours;

	void OnKill()
	{
		if( disableBehaviours != null && disableBehaviours.Length > 0 )
		{
			for( int i = 0; i < disableBehaviours.Length; ++i )
				disableBehaviours[i].enabled = false;
		}
	}
}
