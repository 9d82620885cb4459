using UnityEngine;
using System.Reflection;

/*
 * A list of listeners set up in the scene: each is a target object (a GameObject or one of its
 * components), the name of a method on it and an int for a method that takes one. Firing calls
 * every listener's method in order.
 */
[System.Serializable]
public class Invoker
{
	[System.Serializable]
	public class Listener
	{
		public Object target;
		public string methodName;
		// Handed to a method of that name taking one int, when none takes no parameters.
		public int intArgument;
		private MethodInfo[] methods;

		/// <summary>
		/// Finds the target's methods of that name, public or not.
		/// </summary>
		public void Initialise()
		{
			methods = System.Array.FindAll(target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
				m => m.Name == methodName);
		}

		/// <summary>
		/// Calls the method whose parameters take the given values.
		/// </summary>
		public void Fire(string name, bool debug, object[] parameters)
		{
			if (target == null)
			{
				return;
			}
			if (methods == null)
			{
				Initialise();
			}
			if (parameters == null)
			{
				parameters = new object[0];
			}
			if (parameters.Length == 0 && !System.Array.Exists(methods, m => m.GetParameters().Length == 0))
			{
				parameters = new object[] { intArgument };
			}
			for (int i = 0; i < methods.Length; i++)
			{
				if (Takes(methods[i].GetParameters(), parameters))
				{
					if (debug)
					{
						Debug.Log(name + ": calling " + target.name + "." + methodName);
					}
					methods[i].Invoke(target, parameters);
					return;
				}
			}
			Debug.LogError(name + ": " + target.name + " has no method " + methodName + " taking " + parameters.Length + " parameters.");
		}

		private static bool Takes(ParameterInfo[] parameterInfos, object[] parameters)
		{
			if (parameterInfos.Length != parameters.Length)
			{
				return false;
			}
			for (int i = 0; i < parameters.Length; i++)
			{
				System.Type type = parameterInfos[i].ParameterType;
				if (parameters[i] == null ? type.IsValueType : !type.IsInstanceOfType(parameters[i]))
				{
					return false;
				}
			}
			return true;
		}
	}

	public string name;
	public bool readOnlyName;
	public bool debugInvoker;
	public Listener[] listeners;

	public Invoker(string name, bool readOnlyName)
	{
		this.name = name;
		this.readOnlyName = readOnlyName;
	}

	public void InitialiseInvokers()
	{
		if (listeners == null)
		{
			return;
		}
		for (int i = 0; i < listeners.Length; i++)
		{
			if (listeners[i].target != null)
			{
				listeners[i].Initialise();
			}
		}
	}

	public void Fire(bool debug)
	{
		if (listeners == null)
		{
			return;
		}
		for (int i = 0; i < listeners.Length; i++)
		{
			listeners[i].Fire(name, debug, null);
		}
	}
}
