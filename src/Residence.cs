/*
 * Runs a house. On each pool spawn it creates Level+1 citizens at its spawn points and registers
 * for taxes; on despawn it unregisters. Its GoodsConsumer decides when CanUpgrade turns on, and
 * Upgrade then raises Level, plays effects, lifts the village level to at least this level and
 * adds one citizen. Destroying the building detaches and despawns every citizen and drops Level
 * back to 1 for the next reuse.
 */
using UnityEngine;
using System.Collections.Generic;

public class Residence : MonoBehaviour {
	
	public int YellowProduction = 10;
	public int Level = 1;
	
	// Citizen
	public Transform[] CitizensSpawnPoint;
	
	// Mesh
	public GameObject[] ResidencesMesh;
	
	// Warnings
	private Warning _warning;
	
	// getters
	public Vector3 Door {get {return this._building.Door;}}
	
	// Goods Consumer
	private GoodsConsumer _goodsConsumer;
	public GoodsConsumer Consumer {get {return this._goodsConsumer;}}
	
	// Links
	private Building _building;
	public Building Building {get {return this._building;}}
	
	private List<Citizen> _citizens;
	
	private bool _canUpgrade = false;
	/// <summary>
	/// The setter also updates the upgrade icon, so the Warning must be found first, which
	/// SetupResidence does.
	/// </summary>
	public bool CanUpgrade { get {return this._canUpgrade;} set {this._warning.SetUpgrade(value); this._canUpgrade = value;}}
	
	// Status
	private float _progress = 0f;
	/// <summary>
	/// Shared timer that GoodsConsumer advances and resets.
	/// </summary>
	public float Progress { get {return this._progress;} set {this._progress = value;}}
	
	void Awake ()
	{
		this.SetupResidence();
		PoolItem pi = this.transform.GetComponent<PoolItem>();
		pi.OnSpawnDelegate += this.SpawnCitizens;
		pi.OnSpawnDelegate += this.SetupYellowProduction;
		pi.OnDespawnDelegate += this.RemoveYellowProduction;
	}
	
	public void SetupResidence()
	{
		this._citizens = new List<Citizen>();
		
		this._goodsConsumer = transform.GetComponent<GoodsConsumer>();
		// GoodsConsumer relies on this back link for Level and Progress.
		this._goodsConsumer.Owner = this;
		
		this._building = transform.GetComponent<Building>();
		this._building.OnDestroyDelegate += this.OnDestroyResidence;
		this._building.Type = BuildingType.Residence;
		
		this._warning = this.transform.FindChild("Warnings").GetComponent<Warning>();
	}
	
	public void Upgrade() 
	{
		if (GameManager.Shared == null || !GameManager.IsRunning) return;
		if (!this.CanUpgrade) return;
		
		ResidencePanel.Shared.ClosePanel();
		this.CanUpgrade = false;
		// One citizen per upgrade: a house taken from level 1 to 3 holds the 2 spawned at start
		// plus 2 added, 4 in all.
		this.Level++;
		this._building.Animator.SetTrigger("UpgradeResidence");
		
		SoundEffectsManager.Shared.PlaySound(AudioClipName.ResidenceUpgrade);
		
		// The village level is the highest residence level.
		BuilderManager.Shared.VillageLevel = Mathf.Max(BuilderManager.Shared.VillageLevel, this.Level);
		BuilderManager.Shared.SetVillageLevel(true);
		
		// Vector3.zero selects the first spawn point.
		this.SpawnCitizen(Vector3.zero);
	}
	
	public void ForceUpgrade(int level)
	{
		this.CanUpgrade = false;
		this.Level = level;
		
		BuilderManager.Shared.VillageLevel = Mathf.Max(BuilderManager.Shared.VillageLevel, this.Level);
		BuilderManager.Shared.SetVillageLevel(false);
		
		this.ChangeResidenceMesh();
		
		// Adds one citizen per level above 1, e.g. level 3 adds 2, with no animation or sound.
		for (int i = 1; i < level; i++)
			this.SpawnCitizen(Vector3.zero);
	}
	
	public void ChangeResidenceMesh()
	{
		int i = this.Level;
		// Levels 1 to 3 show mesh Level-1; level 4 and above show mesh 0.
		i = i >= 4 ? 0 : i-1;
		for (int j = 0; j < this.ResidencesMesh.Length; j++)
		{
			this.ResidencesMesh[j].SetActive(j == i);
		}
	}
	
	// Spawn citizens
	private void SpawnCitizens()
	{
		// Needs at least Level+1 spawn points, one per citizen: level 1 uses points 0 and 1.
		int citizensToSpawn = this.Level + 1;
		
		for (int i = 0; i < citizensToSpawn; i++)
		{
			this.SpawnCitizen(this.CitizensSpawnPoint[i].position);
		}
	}
	
	private void SpawnCitizen(Vector3 targetPosition)
	{
		// A zero position means "use the first spawn point", so a real target at the world origin
		// is also sent there.
		targetPosition = targetPosition == Vector3.zero ? this.CitizensSpawnPoint[0].position : targetPosition;
		
		Citizen c = CitizenManager.GetNewCitizen(targetPosition);
		c.Residence = this;
		this._citizens.Add(c);
	}
	
	private void SetupYellowProduction()
	{
		ResourcesManager.SubscribeResidenceForTaxes(this);
	}
	
	private void RemoveYellowProduction()
	{
		ResourcesManager.UnsubscribeResidenceForTaxes(this);
	}
	
	private void OnDestroyResidence()
	{
		if (this._citizens != null && this._citizens.Count > 0)
		{
			// Walks backwards so RemoveAt never shifts an entry not yet visited; each citizen
			// leaves its workplace before it is despawned.
			for (int i = this._citizens.Count-1; i >= 0; i--)
			{
				if (this._citizens[i].Workplace != null)
					this._citizens[i].Workplace.RemoveWorker(this._citizens[i]);
				
				this._citizens[i].Residence = null;
				this._citizens[i].Despawn();
				this._citizens.RemoveAt(i);
			}
		}
		
		// The pooled house comes back at level 1.
		this.Level = 1;
	}
}
