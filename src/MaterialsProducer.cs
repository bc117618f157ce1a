/*
 * Workplace that produces raw material from time alone. While the game runs and it is working,
 * progress accumulates, and every ProductionTime seconds it adds Amount of its material type to
 * ResourcesManager and shows the icon. Destroying the building resets progress and the workplace.
 */
using UnityEngine;

public class MaterialsProducer : Workplace {
	
	public RawMaterialToProduce Production;
	
	void Awake()
	{
		this.SetupMaterialsProducer();
		this.building.OnDestroyDelegate += this.OnBuildingDestroy;
	}
	
	public void SetupMaterialsProducer()
	{
		this.SetupWorkplace(WorkplaceType.MaterialProducer);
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
		base.CheckWorkStatus();
	}
	
	private void OnBuildingDestroy()
	{
		productionProgress = 0f;
		
		ResetWorkplace();
	}
	
	private void DoProduction()
	{
		this.CalculateProductionProgress();
		
		if (this.productionProgress >= this.Production.ProductionTime)
		{
			// Progress restarts at zero instead of carrying the excess over from the frame.
			this.productionProgress = 0f;
			ResourcesManager.AddRawMaterial(this.Production.Type, this.Production.Amount);
			this.productionIcon.ShowIcon();
		}
	}
	
	public float GetProductionValue()
	{
		if (this.productionProgress == 0f) return 0f;
		// Fraction of the cycle, e.g. 2 s into a 4 s ProductionTime gives 0.5.
		return this.productionProgress / this.Production.ProductionTime;
	}
}

[System.Serializable]
public class RawMaterialToProduce : RawMaterial{
	public float ProductionTime;
}
