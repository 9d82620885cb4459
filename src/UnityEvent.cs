using UnityEngine;
using System.Reflection;
using System;

/*
 * A class similar to a Unity Action, which can store method pointers 
 * with any number of parameters.
 * 
 * It calls them in order.
 * 
 * When serialized adds a text field that lets you choose which method
 * to call on the target object, a checkbox to show private and protected methods,
 * a checkbox to show object methods, list TooltipLabels if any are present, and 
 * a help box if no tooltip labels are present but the method has parameters.
 */
[System.Serializable]
public class UnityEvent
{
	public Type[] parameterTypes = null;
	public Invoker invoker;

	public UnityEvent()
	{
		parameterTypes = null;
		invoker = new Invoker("UnityEvent", false);
	}

	/// <summary>
	/// parameterTypes sets the exact signature listeners must match; null means no parameters.
	/// </summary>
	public UnityEvent(params Type[] parameterTypes)
    {
		this.parameterTypes = parameterTypes;
		invoker = new Invoker("Unity Event", false);
	}
	
	public UnityEvent(string name, bool readOnlyName, params Type[] parameterTypes)
    {
		invoker = new Invoker(name, readOnlyName);
		this.parameterTypes = parameterTypes;
	}
	
	public string name
	{
	 	get
		{
			return invoker.name;
		}
		
		set
		{
			invoker.name = value;
		}
	}
	
	public string InspectorNamePostfix()
	{
		if (parameterTypes == null)
		{
			return " ()";
		}
		
		//dumping the parameter names in now
		string message = " ( ";
		bool starting = true;
		
		for (int j = 0; j < parameterTypes.Length; ++j)
		{
			var parameterType = parameterTypes[j];
			
			if (starting == false)
            {
                message += ",";
			}
			else
            {
                starting = false;
            }
			
			message += " " + parameterType.Name;
		}
		
		message += " )";
		
		return message;
	}
	
	/// <summary>
	/// Determines whether a method with a specified ParameterInfo can be called
	/// with the parameters stored in this event
	/// </summary>
	/// <returns>
	/// <c>true</c> if this parameters supported the specified parameters; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='parameters'>
	/// The parameters of the method.
	/// </param>
	public bool ParametersSupported(ParameterInfo[] parameters)
	{
		// No parameters on either side counts as a match; a null list on only one side does not.
		if (parameters == null || parameters.Length == 0)
		{
			if (parameterTypes == null || parameterTypes.Length == 0)
			{
				return true;
			}
		}
		
		if (parameters == null || parameterTypes == null)
		{
			return false;
		}

		if (parameters.Length != parameterTypes.Length)
		{
			return false;
		}
		
		for (int i = 0; i < parameters.Length; ++i)
		{
			// Types must match exactly; a derived or convertible type is rejected.
			if (parameters[i].ParameterType != parameterTypes[i])
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Fires this instance with the specified parameters, calling all registered listeners in order.
	/// </summary>
	/// <param name='parameters'>
	/// Parameters
	/// </param>
	public void Fire(params object[] parameters)
	{
		// The listeners array is read once, so changes to it during Fire apply from the next Fire.
		Invoker.Listener[] currentInvokers = invoker.listeners;
		
		if (currentInvokers == null)
		{
			return;
		}
		
		//send out the messages
		for (int i = 0; i < currentInvokers.Length; i++)
		{
			currentInvokers[i].Fire(invoker.name, invoker.debugInvoker, parameters);
		}
	}
}
