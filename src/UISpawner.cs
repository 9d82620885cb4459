using UnityEngine;

public class UISpawner : MonoBehaviour
{
	public GameObject uiManager = null;
	public GameObject sharedParticles = null;
	public GameObject preallocatedObjects = null;



	// need one of these in every scene
	void Awake()
	{
		// find the UIManager (holduing the menu system) and the sharedParticle system (holding
		// shared particles between different game areas). If they aren't there, spawn them.
		
		GameObject particles = GameObject.FindWithTag("SharedParticles");
		
		// Managers are spawned only if a persisting copy is not already loaded, so each exists
		// once across scene loads.
		if (particles == null)
		{
			Instantiate(sharedParticles, transform.position, transform.rotation);
		}
		
		GameObject ui = GameObject.FindWithTag("UIManager");
		
		if (ui == null)
		{
			Instantiate(uiManager, transform.position, transform.rotation);
		}
		else
		{
			// force the buttons to reinitialise themselves, so the full list can be added to the event
			// management system
			
			UIButton[] buttons = ui.GetComponentsInChildren<UIButton>(true);
			
			for (int i = 0; i < buttons.Length; ++i)
			{
				// With an existing manager, buttons run Awake again so they re-register with the
				// input events for this scene.
				buttons[i].Awake();
			}
		}
		
		GameObject preallocated = GameObject.FindWithTag("PreallocatedObjects");
		
		if (preallocated == null)
		{
			Instantiate(preallocatedObjects, transform.position, transform.rotation);
		}
	}
}
