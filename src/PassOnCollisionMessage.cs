/*
 * Forwards each collision to every listener. A listener without an OnCollisionEnter handler is
 * skipped without error.
 */
using UnityEngine;

public class PassOnCollisionMessage : MonoBehaviour 
{
	public GameObject[] listeners;
	void OnCollisionEnter(Collision collision) 
	{
        for (int i = 0; i < listeners.Length; i++)
        {
            listeners[i].SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
        }
    }
}
