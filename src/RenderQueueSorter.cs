/*
 * Sets the renderQueue of listed materials from their groups in Awake, then removes this
 * component.
 */
using UnityEngine;

public class RenderQueueSorter : MonoBehaviour 
{
	[System.Serializable]
	public class QueueGroup 
	{
		public int queue;
		public Material[] materials;
	}
	
	public QueueGroup[] queueGroups;
	
	static bool queuesSet = false;
	
	void Awake() 
	{		
		if(queuesSet) 
		{
			Destroy(this);
			return;
		}
		
		for(int i = 0; i < queueGroups.Length; i++) 
		{
			QueueGroup group = queueGroups[i];
			for(int j = 0; j < group.materials.Length; j++) 
			{
				// Null entries in a group are skipped.
				if(group.materials[j] != null) group.materials[j].renderQueue = group.queue;
			}
		}
		Destroy(this);
	}
	
}
