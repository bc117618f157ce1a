/*
 * Object pool of one prefab's instances, kept as children of this object in ItensOnPool.
 * PopulatePool creates PoolSize inactive instances. Spawn hands out the first free one, activating
 * it, positioning it and calling its OnSpawnDelegate, and grows the pool by one when none is free
 * unless CapPoolSize is set. Despawn reverses this for items the pool holds. Each item gets a
 * PoolItem, added if the prefab lacks one, whose UniqueID is the list count when it was created.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pool : MonoBehaviour
{	
	public	GameObject		ItemPrefab			= null;
	public	int				PoolSize			= 0;
	
	public 	bool			CapPoolSize			= false;
	
	/// <summary>
	/// PopulatePool adds to this list, so the list must exist before it runs.
	/// </summary>
	public List<PoolItem>	ItensOnPool	= null;
	
	public void PopulatePool()
	{
		// Starts from an empty list, so UniqueIDs run from 0 to PoolSize - 1.
		ClearPool();
		
		for(int i=0 ; i < PoolSize ; ++i)
		{	
			GameObject obj = Instantiate (ItemPrefab);
			
		    if(obj == null)
		    {
		       		 return;
			}
			
			// Deactivated straight away, so new items start free and hidden.
			obj.SetActive(false);
			
			PoolItem item = obj.GetComponent<PoolItem>();
			
		    obj.name 					= ItemPrefab.name + "(instance_"+i+")";
		    obj.transform.parent 		= this.transform;
		    
			if(!item)
			{
				item = obj.AddComponent<PoolItem>();
			}
			
			// The ID is the item's list index on insertion; for example, the third item made gets
			// 2.
			item.UniqueID 	= ItensOnPool.Count;
			item.MyPool 	= this;
			item.InUse 		= false;
			ItensOnPool.Add(item);
		}
	}
	
	public void ClearPool()
	{
		if(ItensOnPool == null)
		{
			return;
		}
		
		if(ItensOnPool.Count <= 0)
		{
			return;
		}
		
		// Walks backwards so RemoveAt does not shift entries not yet visited. Free items are
		// destroyed at once; items still in use stay alive but leave the list through the final
		// Clear, so the pool no longer tracks them.
		for(int i=(ItensOnPool.Count-1 ) ; i >= 0  ; --i)
		{
			if(ItensOnPool[i].InUse == false)
			{
				PoolItem item = ItensOnPool[i];
				ItensOnPool.RemoveAt(i);
				DestroyImmediate(item.gameObject);
			}
		}
		
		ItensOnPool.Clear();
	}
	
	public PoolItem Spawn (Vector3 spawnPosition)
	{
		if(ItensOnPool == null)
		{
			return null;
		}
		
		// search a previus created 
		for(int i=0 ; i < ItensOnPool.Count ; ++i)
		{
			if(ItensOnPool[i].InUse == false)
			{
				ItensOnPool[i].InUse = true;
				ItensOnPool[i].gameObject.SetActive(true);
				ItensOnPool[i].transform.position = spawnPosition;
				if(ItensOnPool[i].OnSpawnDelegate != null)
				{
					ItensOnPool[i].OnSpawnDelegate();
				}
				
				return ItensOnPool[i];
			}
		}
		
		// With a cap, a full pool returns null, and callers must handle that.
		if(CapPoolSize == true)
		{
			return null;
		}
		
		// When no free item is left and the pool is not capped, it grows by one, set up as
		// PopulatePool sets its items.
		GameObject obj = Instantiate (ItemPrefab, spawnPosition, Quaternion.identity);
		
	    if(obj == null)
	    {
	        return null;
		}
		
		PoolItem item = obj.GetComponent<PoolItem>();
		
		if(!item)
		{
			item = obj.AddComponent<PoolItem>();
		}
		// The new item's ID equals its index, for example 5 when five items already exist.
		item.UniqueID 	= ItensOnPool.Count;
		item.MyPool 	= this;
		ItensOnPool.Add(item);

		item.InUse 					= true;
		item.gameObject.SetActive(true);
		item.transform.parent 		= this.transform;
		if(item.OnSpawnDelegate != null)
		{
			item.OnSpawnDelegate();
		}
		
		return item;
	}
	
	public void Despawn (PoolItem poolItemToDespawn)
	{
		// Items this pool does not hold, or that are not in use, are ignored.
		if(ItensOnPool.Contains(poolItemToDespawn) && poolItemToDespawn.InUse)
		{
			if(poolItemToDespawn.OnDespawnDelegate != null)
			{
				poolItemToDespawn.OnDespawnDelegate();
			}
			
			poolItemToDespawn.gameObject.SetActive (false);
			poolItemToDespawn.InUse = false;
			
			// Re-parenting brings the item back under the pool if it was moved elsewhere while in
			// use.
			if(poolItemToDespawn.transform.parent != transform)
			{
				poolItemToDespawn.transform.parent = transform;
			}
		}
	}
	
	public void DespawnAll ()
	{
		if(ItensOnPool.Count > 0)
		{
			// Despawn skips free items, so only items in use are affected.
			for(int i = ItensOnPool.Count - 1 ; i >= 0 ; --i)
			{
				this.Despawn(ItensOnPool[i]);
			}
		}
	}
	
	public int GetIndexOf (PoolItem poolItem)
	{
		// Returns -1 for an item this pool does not hold.
		if(ItensOnPool.Contains(poolItem))
		{
			return ItensOnPool.IndexOf(poolItem);
		}
		
		return -1;	
	}
	
	/// <summary>
	/// Linear scan by UniqueID; returns null when no item carries id.
	/// </summary>
	public PoolItem GetItemById (int id)
	{
		if(ItensOnPool.Count > 0)
		{
			for(int i = 0 ; i < ItensOnPool.Count ; ++i)
			{
				if(ItensOnPool[i].UniqueID == id)
				{
					return ItensOnPool[i];
				}
			}
		}
		
		return null;
	}
}
