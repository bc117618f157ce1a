/*
 * Ties a pooled building object into the world. When its pool item spawns, it gets a unique ID
 * once and charges its yellow upkeep. It then marks a clamped 5x5 tile block around its position
 * as building tiles and subscribes to the structure and production managers; the despawn handler
 * undoes those steps. DestroyBuilding first fires OnDestroyDelegate so attached workplaces or
 * residences can release what they hold, then clears visual state, player data and tiles and hands
 * the object back to its pool. It also builds the localized production and cost texts for the
 * building.
 */
using UnityEngine;
using System;

public class Building : MonoBehaviour {
	public delegate void OnDestroyed();
	/// <summary>
	/// Invoked first thing in DestroyBuilding; Extractor, GoodsProducer, MaterialsProducer and
	/// Residence each add a handler during their setup.
	/// </summary>
	public OnDestroyed OnDestroyDelegate = null;
	
	public string BuildingName = "";
	
	// Production and demand
	public int GreenValue = 0;
	public int YellowValue = 0;
	public int GreyValue = 0;
	/// <summary>
	/// Upkeep per minute as a positive number: spawn charges it with
	/// AddYellowExpense(-YellowExpense), despawn adds it back, and cost texts show it negated, so 5
	/// appears as "-5 &lt;yellow&gt; / min".
	/// </summary>
	public int YellowExpense = 0;
	
	// Type
	public BuildingType Type = BuildingType.Scenario;
	
	// Pool of Buildings
	private PoolItem _poolItem = null;
	public PoolItem PoolItem {get {return this._poolItem;}}
	
	// Door position
	public Vector3 Door {
		get {
			// The door sits 2 units against the building's local right axis and 0.5 above its
			// pivot; a building at (10,0,4) with no rotation gives (8,0.5,4).
			Vector3 x = this.transform.position - this.transform.right*2f;
			Vector3 y = new Vector3(0f, 0.5f, 0f);
			return x + y;
		}
	}
	
	// Animator
	private Animator _animator = null;
	public Animator Animator {get {return this._animator;}}
	
	// Warning
	private Warning _warning = null;
	public Warning Warnings {get {return this._warning;}}
	
	// Description
	private string _productionDescription = string.Empty;
	private string _costDescription = string.Empty;
	
	public string ProductionDescription {get{return this._productionDescription;}}
	public string CostDescription {get{return this._costDescription;}}
	
	// States
	private bool _setuped = false;
	public bool Setuped {get {return this._setuped;}}
	
	// Unique ID
	private int _uniqueID = -1;
	
	// Getter
	public int UniqueID {get {return this._uniqueID;}}
	
	// Setup -
	private void Awake()
	{
		this._animator = this.transform.GetComponent<Animator>();
		
		// A PoolItem on the same object is required; the spawn and despawn handlers registered
		// here drive all world registration and upkeep.
		this._poolItem = this.transform.GetComponent<PoolItem>();
		this._poolItem.OnSpawnDelegate += this.OnBuildingSpawn;
		this._poolItem.OnDespawnDelegate += this.OnBuildingDespawn;
		
		// The Warnings child is optional here; without it Warnings stays null.
		this._warning = this.transform.FindChild("Warnings") == null ? null : this.transform.FindChild("Warnings").GetComponent<Warning>();
	}
	
	private void OnBuildingSpawn()
	{
		// The ID survives pool reuse: only the first spawn, while the value is still -1, asks
		// UniqueIDSystem for one.
		if (this._uniqueID < 0)
			this._uniqueID = UniqueIDSystem.GetID();
		
		this.SetupYellowExpense();
		this.AddBuildingToWorld();
		ProductionManager.Shared.SubscribeBuilding(this);
	}
	
	/// <summary>
	/// Marks the building as set up and builds the production text; workshops show the localized
	/// name of the given type key, other buildings show the amount in yellow, e.g. 3 gives "3
	/// &lt;yellow&gt; / min".
	/// </summary>
	public void SetupDefinition(int production, string type)
	{
		this._setuped = true;
		
		if (Type == BuildingType.Workshop)
		{
			this._productionDescription = production.ToString() + " " + LanguageLoader.GetString(type) + " / min";
		} else {
			this._productionDescription = production.ToString() + " " + LanguageLoader.GetString("STRING_YELLOW") + " / min";
		}
	}
	
	/// <summary>
	/// Rebuilds the cost text from scratch; each positive material demand, indexed by MaterialType,
	/// adds a line that starts with a line break, so with zero upkeep the text begins with a line
	/// break.
	/// </summary>
	public void SetupCostDefinition(MaterialsConsumer materialsConsumer)
	{
		this._costDescription = string.Empty;
		
		if (YellowExpense != 0)
			this._costDescription += (YellowExpense*-1).ToString() + " " + LanguageLoader.GetString("STRING_YELLOW") + " / min";
	
		for (int i = 0; i < materialsConsumer.MaterialsDemands.Length; i++)
		{
			if (materialsConsumer.MaterialsDemands[i] > 0)
			{
				this._costDescription += "\n";
				this._costDescription += materialsConsumer.MaterialsDemands[i] + " " +  LanguageLoader.GetString(RawMaterial.ConvertToString((MaterialType)i)) + " / min"; 
			}	
		}
	}
	
	/// <summary>
	/// Same layout for goods, but only the first demand set, Demands[0], is described, whatever
	/// level the residence has.
	/// </summary>
	public void SetupCostDefinition(GoodsConsumer goodsConsumer)
	{
		this._costDescription = string.Empty;
		
		if (YellowExpense != 0)
			this._costDescription += (YellowExpense * -1).ToString() + " " + LanguageLoader.GetString("STRING_YELLOW") + " / min";
	
		for (int i = 0; i < goodsConsumer.Demands[0].GoodsDemands.Length; i++)
		{
			if (goodsConsumer.Demands[0].GoodsDemands[i] > 0)
			{
				// Only demand index 0 with no upkeep line before it skips the line break; a non-zero
				// first demand at a later index still starts with one.
				if (i != 0 || YellowExpense != 0) this._costDescription += "\n";
				this._costDescription += goodsConsumer.Demands[0].GoodsDemands[i] + " " +  LanguageLoader.GetString(Goods.ConvertToString((GoodsType)i)) + " / min"; 
			}
		}
	}
	
	/// <summary>
	/// Cost text for buildings without consumed inputs: just the upkeep line, or empty when
	/// YellowExpense is 0.
	/// </summary>
	public void SetupCostDefinition()
	{
		this._costDescription = string.Empty;
		
		if (YellowExpense != 0)
			this._costDescription += (YellowExpense*-1).ToString() + " " + LanguageLoader.GetString("STRING_YELLOW") + " / min";
	}
	
	private void AddBuildingToWorld()
	{
		StructuresManager.SubscribeBuilding(this);
		int xDivider = 2;
		// The footprint spans the position plus or minus 2 on each axis, clamped to the world: x=1
		// in a 20-wide world gives columns 0..3, x=19 gives 17..19, and a cell in the middle gets
		// 5 columns, so up to 25 tiles are marked.
		int xStep = (int)this.transform.position.x - xDivider >= 0 ? (int)this.transform.position.x - xDivider : 0;
		int xLimit = this.transform.position.x + xDivider < WorldManager.Shared.WorldWidth ? (int)this.transform.position.x + xDivider : WorldManager.Shared.WorldWidth - 1;
		
		int zDivider = 2;
		int zStep = (int)this.transform.position.z - zDivider >= 0 ? (int)this.transform.position.z - zDivider : 0;
		int zLimit = this.transform.position.z + zDivider < WorldManager.Shared.WorldHeight ? (int)this.transform.position.z + zDivider : WorldManager.Shared.WorldHeight - 1;
		
		for (int i = xStep; i <= xLimit; i++)
		{
			for (int j = zStep; j <= zLimit; j++)
			{
				WorldManager.Shared.SetWorldData(i, j, TileType.Building);
			}
		}
	}
	
	private void SetupYellowExpense()
	{
		ResourcesManager.AddYellowExpense(-YellowExpense);
	}
	
	// Actions -/
	
	public void DestroyBuilding()
	{
		// Listeners run while the building is still registered and in place, so they can release
		// resources and citizens before tiles and player data are cleared.
		if (OnDestroyDelegate != null)
			OnDestroyDelegate();
		
		// Resets the selection animation and the mesh scale so the pooled object comes back
		// unselected and at normal size.
		Animator.SetBool("Selected", false);
		Transform mesh = this.transform.FindChild("Mesh");
		if (mesh != null)
			mesh.localScale = new Vector3(1f, 1f, 1f);
		
		PlayerDataManager.Shared.RemoveBuildingData(this);
		RemoveBuildingFromWorld();
		// Upkeep is not refunded in this method; only OnBuildingDespawn does that.
		_poolItem.Despawn();
	}
	
	private void OnBuildingDespawn()
	{
		// Undoes each step of OnBuildingSpawn: the tiles and structure registration, the upkeep
		// charge and the production subscription.
		RemoveBuildingFromWorld();
		RemoveYellowExpense();
		ResetBuilding();
	}
	
	private void RemoveBuildingFromWorld()
	{
		// Uses the same clamped bounds as AddBuildingToWorld, so both touch the same tiles as long
		// as the position has not changed since spawn.
		int xDivider = 2;
		int xStep = (int)this.transform.position.x - xDivider >= 0 ? (int)this.transform.position.x - xDivider : 0;
		int xLimit = this.transform.position.x + xDivider < WorldManager.Shared.WorldWidth ? (int)this.transform.position.x + xDivider : WorldManager.Shared.WorldWidth - 1;

		int zDivider = 2;
		int zStep = (int)this.transform.position.z - zDivider >= 0 ? (int)this.transform.position.z - zDivider : 0;
		int zLimit = this.transform.position.z + zDivider < WorldManager.Shared.WorldHeight ? (int)this.transform.position.z + zDivider : WorldManager.Shared.WorldHeight - 1;
		
		for (int i = xStep; i <= xLimit; i++)
		{
			for (int j = zStep; j <= zLimit; j++)
			{
				WorldManager.Shared.RemoveWorldDataStatus(i, j);
			}
		}
		
		StructuresManager.UnsubscribeBuilding(this);
		ResetBuilding();
	}
	
	private void ResetBuilding()
	{
		ProductionManager.Shared.UnsubscribeBuilding(this);
	}
	
	private void RemoveYellowExpense()
	{
		ResourcesManager.AddYellowExpense(YellowExpense);
	}
}
