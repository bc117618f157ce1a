/*
 * Singleton registry that maps each child's name to that child's Pool component, so pools can be
 * found by name. RepopulateAll resets every pool in turn by despawning, clearing and refilling it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolOfBuildings : MonoBehaviour
{
	public static PoolOfBuildings Shared;
	
    public Dictionary<string, Pool> PoolOfBuildingsList;
		
	private void Awake()
	{
		if (Shared != null)
		{
			Destroy (this.gameObject);
			return;
		}
		
		Shared = this;
		
		if (PoolOfBuildingsList == null)
		{
			PoolOfBuildingsList = new Dictionary<string, Pool>();
			
			for (int i = 0; i < transform.childCount; i++) 
			{
				// Child names must be unique, since Dictionary.Add throws on a repeated key; a
				// child without a Pool is stored as null.
				PoolOfBuildingsList.Add (transform.GetChild(i).name, transform.GetChild(i).GetComponent<Pool>());
			}
		}
	}
	
	public static Pool GetPoolOfBuilding (string name)
	{
		// Returns null for an unknown name.
		if (Shared.PoolOfBuildingsList.ContainsKey (name))
		{
			return Shared.PoolOfBuildingsList[name];
		}
		
		return null;
	}
	
	public void RepopulateAll()
	{
		foreach (var pool in PoolOfBuildingsList)
		{
			pool.Value.DespawnAll();
			pool.Value.ClearPool();
			pool.Value.PopulatePool();
		}
	}
}
