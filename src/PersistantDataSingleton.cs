/*
 * Keeps one root object alive across scene loads. The first instance tags itself SceneTransferData
 * and survives loads, and later copies destroy their whole root. After each load it sends
 * OnPersistData to the components on its object. RetainData sends OnRetainData before the load.
 */
using UnityEngine;

public class PersistantDataSingleton : MonoBehaviour 
{
	static PersistantDataSingleton persistantDataInstance;	
		
	void Awake()
	{
		if(persistantDataInstance != null)
		{
			// Clearing the tag keeps FindWithTag from returning the duplicate that is about to be
			// destroyed.
			gameObject.tag = string.Empty;
			DestroyImmediate(transform.root.gameObject);
		}
		else
		{
			persistantDataInstance = this;			
			gameObject.tag = "SceneTransferData";
			DontDestroyOnLoad(transform.root.gameObject);
		}
	}
	
	void OnLevelWasLoaded(int level) 
	{
		if(persistantDataInstance == this)
		{
			persistantDataInstance.PersistData();
		}
	}
		void OnEnable()
	{
	}
	
	public void RetainData()
	{
		SendMessage("OnRetainData", SendMessageOptions.DontRequireReceiver);
	}
	
	void PersistData()
	{
		SendMessage("OnPersistData", SendMessageOptions.DontRequireReceiver);
	}
}
