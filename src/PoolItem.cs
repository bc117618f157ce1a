/*
 * Marks an object as belonging to a Pool, holding its ID, in-use flag and the callbacks the pool
 * fires on spawn and despawn; Despawn hands the item back to its pool.
 */
using UnityEngine;

public class PoolItem : MonoBehaviour
{
	public int	UniqueID;
	public bool	InUse;
	
	public Pool	MyPool;
	
	public delegate void OnSpawn();
	public OnSpawn OnSpawnDelegate;
	
	public delegate void OnDespawn();
	public OnDespawn OnDespawnDelegate;
	
	public void Despawn()
	{
		if(this.MyPool == null)
		{
            Debug.Log("Despawn");
			return;
		}
		
		this.MyPool.Despawn(this);
	}
}
