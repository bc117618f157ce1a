/*
 * Pooled resource that can be harvested, blocks world tiles around itself and regrows after it
 * runs out. Awake hooks the PoolItem callbacks: spawning refills the amount and marks a clamped
 * 5×5 tile area in WorldManager, and despawning clears that area. GetResource takes from the
 * amount and swaps to the depleted mesh at zero. While depleted, Update counts time toward
 * regeneration and passes the resource to NatureManager.AddResource every 15 seconds.
 * SetupResource restores a saved amount and regeneration progress.
 */
using UnityEngine;

public class Resource : MonoBehaviour
{
	public ResourceType	ResourceType;
	public int			InitialAmount;
	public bool			ForceAddResourceToWorld;
	/// <summary>
	/// Seconds spent depleted before the amount is refilled; the default is 240.
	/// </summary>
	public float		TimeToRegenerate = 240;
	public Transform	NormalMesh;
	public Transform	DepletedMesh;
	
	private int			_currentAmount;
	private PoolItem	_poolItem;
	private float		_resourceRegenerationTime;
	/// <summary>
	/// Seconds since the depleted resource last passed itself to NatureManager; reset every 15.
	/// </summary>
	private float		_timeLimitToSave;

	public bool			Depleted 			{ get { return _currentAmount <= 0;	} }
	public PoolItem		PoolItem 			{ get { return _poolItem;			} }
	
	public float		RegenerationTime	{ get { return _resourceRegenerationTime; } }

	private void Awake()
	{
		// Tags itself Resource at runtime, overriding any tag set on the prefab.
		transform.tag = "Resource";
		
		// A PoolItem must be on the same object, because Awake uses it directly.
		_poolItem = transform.GetComponent <PoolItem>();
		
		_poolItem.OnSpawnDelegate += ResetResource;
		_poolItem.OnSpawnDelegate += AddResourceToWorld;
		_poolItem.OnDespawnDelegate += RemoveResourceFromWorld;
		
		ResetResource();
	}

	private void Start()
	{
		// With ForceAddResourceToWorld, tiles are also marked at Start, not only on each spawn.
		if (ForceAddResourceToWorld)
		{
			AddResourceToWorld();
		}
	}
	
	private void Update()
	{
		if (Depleted)
		{			
			_resourceRegenerationTime	+= Time.deltaTime;
			_timeLimitToSave			+= Time.deltaTime;
		
			// Example: with TimeToRegenerate at 240, a resource that runs out refills after 240
			// seconds of frame time; Update then stops counting, because it is no longer Depleted.
			if (_resourceRegenerationTime >= TimeToRegenerate)
			{
				_resourceRegenerationTime = 0;
				ResetResource();
			}
			
			if (_timeLimitToSave >= 15)
			{
				_timeLimitToSave = 0;
				NatureManager.Shared.AddResource (this);
			}
		}
	}

	public void SetupResource (int amount, float regenerationTime)
	{
		// A saved amount of zero or less restores the regeneration progress and shows the depleted
		// mesh; otherwise regenerationTime is ignored.
		_currentAmount = amount;
		
		if (_currentAmount <= 0)
		{
			_resourceRegenerationTime = regenerationTime;
			SetDepleted();
		}

		NatureManager.Shared.AddResource (this);
	}

	public int GetCurrentAmount ()
	{
		return _currentAmount;
	}

	public int GetResource (int amount)
	{
		// Takes at most what is left: with 3 left and 5 asked for, it returns 3 and the amount
		// becomes 0.
		int resourceToCollect 	= (_currentAmount - amount >= 0) ? amount : _currentAmount;
		_currentAmount			-= resourceToCollect;
		
		if (_currentAmount <= 0)
		{
			SetDepleted();
		}
		
		// NatureManager is told after every collection, whether or not the resource ran out.
		NatureManager.Shared.AddResource (this);

		return resourceToCollect;
	}
	
	public void SetDepleted()
	{
		NormalMesh.gameObject.SetActive(false);
		DepletedMesh.gameObject.SetActive(true);
	}
	
	private void ResetResource()
	{		
		_currentAmount = InitialAmount;	
		
		NormalMesh.gameObject.SetActive(true);
		DepletedMesh.gameObject.SetActive(false);
	}

	private void AddResourceToWorld()
	{
		// Bounds reach two tiles on each side, clamped to the world: at x 1 in a world 10 wide the
		// range is 0 to 3, and at x 9 it is 7 to 9.
		int minX = (transform.position.x - 2 >= 0) ? (int)transform.position.x - 2 : 0;
		int maxX = (transform.position.x + 2 < WorldManager.Shared.WorldWidth) ? (int)transform.position.x + 2 : WorldManager.Shared.WorldWidth - 1;
		
		int minZ = (transform.position.z - 2 >= 0) ? (int)transform.position.z - 2 : 0;
		int maxZ = (transform.position.z + 2 < WorldManager.Shared.WorldHeight) ? (int)transform.position.z + 2 : WorldManager.Shared.WorldHeight - 1;

		// Reads the tile under the resource's own truncated position.
		TileType currentTileType = WorldManager.Shared.GetWorldData((int) transform.position.x, (int) transform.position.z).Status;
		
		// A tile that already blocks building or movement is left as it is.
		if (currentTileType != TileType.BlockBuilding && currentTileType != TileType.BlockMovement)
		{	
			for (int i = minX; i <= maxX; i++)
			{
				for (int j = minZ; j <= maxZ; j++)
				{
					if (i == (int) transform.position.x && j == (int) transform.position.z)
					{
						// A Green resource blocks only building on its own tile, while other types
						// block movement there; the rest of the area becomes Special.
						TileType tileType = (ResourceType == ResourceType.Green) ? TileType.BlockBuilding : TileType.BlockMovement;
						WorldManager.Shared.SetWorldData((int) transform.position.x, (int) transform.position.z, tileType);
						continue;
					}
					
					WorldManager.Shared.SetWorldData(i, j, TileType.Special);
				}
			}
		}
	}
	
	private void RemoveResourceFromWorld()
	{
		int minX = (transform.position.x - 2 >= 0) ? (int)transform.position.x - 2 : 0;
		int maxX = (transform.position.x + 2 < WorldManager.Shared.WorldWidth) ? (int)transform.position.x + 2 : WorldManager.Shared.WorldWidth - 1;
		
		int minZ = (transform.position.z - 2 >= 0) ? (int)transform.position.z - 2 : 0;
		int maxZ = (transform.position.z + 2 < WorldManager.Shared.WorldHeight) ? (int)transform.position.z + 2 : WorldManager.Shared.WorldHeight - 1;
		
		// Clears the same clamped 5×5 area that AddResourceToWorld marks, centre tile included.
		for (int i = minX; i <= maxX; i++)
		{
			for (int j = minZ; j <= maxZ; j++)
			{	
				if (i == (int) transform.position.x && j == (int) transform.position.z)
				{
					WorldManager.Shared.RemoveWorldDataStatus((int) transform.position.x, (int) transform.position.z);
					continue;
				}
				
				WorldManager.Shared.RemoveWorldDataStatus(i, j);
			}
		}
	}
}
