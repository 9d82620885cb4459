using UnityEngine;

/// <summary>
/// Holds an Invoker on an object so that other scripts can fire it.
/// </summary>
public class InvokerComponent : MonoBehaviour
{
	public Invoker invoker = new Invoker("Invoker", false);

	void Awake()
	{
		invoker.InitialiseInvokers();
	}

	public void Fire()
	{
		invoker.Fire(invoker.debugInvoker);
	}

	public void FireDebug(bool debug)
	{
		invoker.Fire(debug);
	}
}
