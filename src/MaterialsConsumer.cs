/*
 * Holds the raw-material inputs a building needs per cycle, indexed by MaterialType, and checks or
 * withdraws them through ResourcesManager. HasMaterials is meant to pass before Consume, which
 * withdraws each positive demand without checking stock.
 */
using UnityEngine;

public class MaterialsConsumer : MonoBehaviour {
	
	public int[] MaterialsDemands;
	
	private Warning _warning;
	
	void Awake()
	{
		// A Warnings child with a Warning component is required.
		this._warning = this.transform.FindChild("Warnings").GetComponent<Warning>();
	}
	
	public bool HasMaterials() {
	
		// Verificar se tem os materiais suficientes
		for (int i = 0; i < this.MaterialsDemands.Length; i++)
		{
			if (this.MaterialsDemands[i] > 0)
			{
				// caso não tenha pausa
				if (!ResourcesManager.HasMaterial((MaterialType)i, this.MaterialsDemands[i]))
				{
					// The first short material ends the check; the exclamation is only set when
					// its state actually changes.
					if (!this._warning.ExclamationStatus)
						_warning.SetExclamation(true);
					return false;
				}
			}
		}
		
		if (this._warning.ExclamationStatus)
			_warning.SetExclamation(false);
		
		return true;
	}
	
	public void Consume()
	{
		for (int i = 0; i < this.MaterialsDemands.Length; i++)
		{
			if (this.MaterialsDemands[i] > 0)
				ResourcesManager.GetRawMaterial((MaterialType)i, this.MaterialsDemands[i]);
		}
	}
	
	// Get demand value of a material
	public int GetMaterialValue(MaterialType material)
	{
		// Reads by enum value, so the array must be long enough for every MaterialType requested.
		return this.MaterialsDemands[(int)material];
	}
}
