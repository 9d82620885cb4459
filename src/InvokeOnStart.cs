/*
 * At Start, initialises the assigned invoker's invokers and fires it once, if one is assigned.
 */
using UnityEngine;

public class InvokeOnStart : MonoBehaviour
{
	// Use this for initialization
    public InvokerComponent startInvoker;
	void Start () 
    {
        if (startInvoker != null)
        {
            startInvoker.invoker.InitialiseInvokers();
            startInvoker.Fire();
        }
	}
}
