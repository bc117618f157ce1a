/*
 * Workplace that turns raw materials into goods. While working, progress builds up to
 * ProductionTime. Once it gets there, a cycle completes only when the MaterialsConsumer on the
 * same object reports enough materials, so progress stays at or above the threshold and production
 * fires in the first frame materials are available. A completed cycle consumes the inputs, resets
 * progress, credits Amount of the goods type and shows the production icon.
 */
using UnityEngine;

public class GoodsProducer : Workplace {
	
	public GoodsToProduce Production;
	
	// Links
	private MaterialsConsumer _materialsConsumer = null;
	public MaterialsConsumer Materials {get {return this._materialsConsumer;}}
	
	void Awake()
	{
		this.SetupGoodsProducer();
		this.building.OnDestroyDelegate += this.OnBuildingDestroy;
	}
	
	public void SetupGoodsProducer()
	{
		// The MaterialsConsumer must sit on the same object, as DoProduction uses it directly.
		this._materialsConsumer = this.GetComponent<MaterialsConsumer>();
		
		this.SetupWorkplace(WorkplaceType.GoodsProducer);
		this.building.Type = BuildingType.Workshop;
		
		this.productionIcon.SetupProductionIcon(
			this.Production
		);
	}
	
	void Update()
	{
		if (GameManager.Shared == null || !GameManager.IsRunning) return;
		if (this.IsWorking)
			this.DoProduction();
	}
	
	void FixedUpdate()
	{
		if (GameManager.Shared == null || !GameManager.IsRunning) return;
		this.CheckWorkStatus();
	}
	
	private void OnBuildingDestroy()
	{
		productionProgress = 0f;
		
		ResetWorkplace();
	}
	
	private void DoProduction()
	{
		this.CalculateProductionProgress();
		
		// Materials are checked only after the time has elapsed; HasMaterials also toggles the
		// warning icon.
		if (this.productionProgress >= this.Production.ProductionTime && _materialsConsumer.HasMaterials())
		{
			this._materialsConsumer.Consume();
			this.productionProgress = 0f;
			ResourcesManager.AddGoods(this.Production.Type, this.Production.Amount);
			this.productionIcon.ShowIcon();
		}
	}
	
	public float GetProductionValue()
	{
		if (this.productionProgress == 0f) return 0f;
		return this.productionProgress / this.Production.ProductionTime;
	}
	
}

[System.Serializable]
public class GoodsToProduce : Goods {
	public float ProductionTime;
}
