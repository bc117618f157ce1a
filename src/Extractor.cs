/*
 * Workplace that pulls a resource from one linked tree or stone. SetupResource links a matching
 * Resource, disables its collider while linked, and stores its index in the tree or stone pool so
 * LoadExtractorData can relink it later. While the game runs and the extractor is working with a
 * present, non-depleted resource, progress builds up to ExtractionTime; the extractor then
 * requests Amount from the resource and credits the result to ResourcesManager. Destroying the
 * building re-enables the collider, drops the link and resets the workplace.
 */
using UnityEngine;

public class Extractor : Workplace {
	
	public ResourceToExtract ResourceToExtract;
	/// <summary>
	/// If not assigned, Start finds this on the Warnings child; HasResource uses it to show or
	/// clear the exclamation.
	/// </summary>
	public Warning Warnings;
	
	// Resource to extract
	private Resource _currentResource;
	private int _currentResourceIndex = -1;
	
	// Getters
	public Resource CurrentResource {
		get {return this._currentResource;} 
		set {this._currentResource = value;}
	}
	
	public int CurrentResourceIndex {
		get {return this._currentResourceIndex;} 
		set {this._currentResourceIndex = value;}
	}
	
	void Awake()
	{
		this.SetupExtractor();
		this.building.OnDestroyDelegate += this.OnExtractorDestroy;
	}
	
	void Start()
	{
		if (this.Warnings == null)
			this.Warnings = this.transform.FindChild("Warnings").GetComponent<Warning>();
	}
	
	public void SetupExtractor()
	{
		SetupWorkplace(WorkplaceType.Extractor);
		// Extractors are labelled Workshop, so SetupDefinition puts the type key's name in their
		// production text.
		this.building.Type = BuildingType.Workshop;
		
		this.productionIcon.SetupProductionIcon(
			this.ResourceToExtract
		);
	}
	
	void Update ()
	{
		if (GameManager.Shared == null || !GameManager.IsRunning) return;
		// HasResource is only evaluated while working, and it updates the warning as a side
		// effect.
		if (this.IsWorking && this.HasResource())
			this.DoExtraction();
	}
	
	void FixedUpdate()
	{
		if (GameManager.Shared == null || !GameManager.IsRunning) return;
		this.CheckWorkStatus();
	}
	
	public float GetProductionValue()
	{
		if (this.productionProgress == 0f) return 0f;
		// Fraction of the current cycle done, e.g. 3 s into a 6 s ExtractionTime gives 0.5.
		return this.productionProgress / this.ResourceToExtract.ExtractionTime;
	}
	
	public void SetupResource(Resource resource)
	{
		// A resource of another type is ignored and the current link stays as it is.
		if (resource.ResourceType == this.ResourceToExtract.Type)
		{
			// The previous resource gets its collider back before the new one is claimed and has
			// its collider turned off.
			if (this._currentResource != null)
				this._currentResource.GetComponent<Collider>().enabled = true;
			this._currentResource = resource;
			// Green means the tree pool; every other type is looked up in the stone pool, and
			// LoadExtractorData mirrors this split.
			if (this.ResourceToExtract.Type == ResourceType.Green)
				this._currentResourceIndex = ResourcesManager.Shared.PoolOfTrees.GetIndexOf(resource.GetComponent<PoolItem>());
			else 
				this._currentResourceIndex = ResourcesManager.Shared.PoolOfStones.GetIndexOf(resource.GetComponent<PoolItem>());
			this._currentResource.GetComponent<Collider>().enabled = false;
		}
	}
	
	private void OnExtractorDestroy()
	{
		if (this._currentResource != null)
			this._currentResource.GetComponent<Collider>().enabled = true;
		this._currentResource = null;
		productionProgress = 0f;
		
		ResetWorkplace();
	}
	
	private void DoExtraction()
	{
		this.CalculateProductionProgress();
		
		// A finished cycle restarts from zero, and the amount credited is whatever GetResource
		// returns when asked for Amount.
		if (this.productionProgress >= this.ResourceToExtract.ExtractionTime)
		{
			this.productionProgress = 0f;
			
			ResourcesManager.AddResource(this.ResourceToExtract.Type, this._currentResource.GetResource(this.ResourceToExtract.Amount));
			this.productionIcon.ShowIcon();
		}
	}
	
	public bool HasResource()
	{
		// A missing or depleted resource shows the exclamation and blocks extraction; otherwise
		// the warning is cleared on each call.
		if (this._currentResource == null || this._currentResource.Depleted)
		{
			this.Warnings.SetExclamation(true);
			return false;
		}
		
		this.Warnings.SetExclamation(false);
		
		return true;
	}
	
	// Load extractor
	public void LoadExtractorData(int index)
	{
		Resource r;
		if (this.ResourceToExtract.Type == ResourceType.Green)
		{
			// Out-of-range indices, including the -1 of an unlinked extractor, are logged and
			// leave the extractor unlinked.
			if (index < 0 || index >= ResourcesManager.Shared.PoolOfTrees.ItensOnPool.Count)
			{
				Debug.Log("Invalid index: " + index);
				return;
			}
			r = ResourcesManager.Shared.PoolOfTrees.ItensOnPool[index].GetComponent<Resource>();
		} else
		{
			if (index < 0 || index >= ResourcesManager.Shared.PoolOfStones.ItensOnPool.Count)
			{
				Debug.Log("Invalid index: " + index);
				return;
			}
			r = ResourcesManager.Shared.PoolOfStones.ItensOnPool[index].GetComponent<Resource>();
		} 
			
		this.SetupResource(r);
	}
	
}

[System.Serializable]
public class ResourceToExtract {
	
	public ResourceType Type;
	public int Amount;
    public float ExtractionTime;
	
	// To string method
	public static string ConvertToString(ResourceType type)
	{
		// Maps resource types to language keys; Grey uses the STRING_BLUE key, and unlisted types
		// give an empty string.
		switch (type)
		{
		case ResourceType.Green:
			return "STRING_GREEN";
		case ResourceType.Grey:
			return "STRING_BLUE";
		case ResourceType.Yellow:
			return "STRING_YELLOW";
		}
		return string.Empty;
	}
}
