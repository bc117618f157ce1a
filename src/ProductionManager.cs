using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manager responsavel de controlar o nivel de producao geral
/// </summary>
public class ProductionManager : MonoBehaviour {
	
	/// <summary>
	/// Referencia do Manager atual
	/// </summary>
	public static ProductionManager Shared;
	
	/// <summary>
	/// Lista de Bens Producers
	/// </summary>
	public List<GoodsProducer> GoodsProducers;

	/// <summary>
	/// Lista de Materiais Producers
	/// </summary>
	public List<MaterialsProducer> MaterialProducers;

	/// <summary>
	/// Lista de Materias Consumers
	/// </summary>
	public List<GoodsConsumer> GoodsConsumers;
	
	/// <summary>
	/// Lista de Materiais Consumers
	/// </summary>
	public List<MaterialsConsumer> MaterialConsumers;
	
	/// <summary>
	/// Metodo Awake
	/// </summary>
	void Awake ()
	{
		if(Shared != null)
		{
			Destroy(gameObject);
			return;
		}

		Shared = this;
	}
	
	/// <summary>
	/// Metodo responsavel de inscrever um novo build para controle
	/// </summary>
	/// <param name='building'>
	/// Build Active
	/// </param>
	public void SubscribeBuilding(Building building)
	{
		// Building types other than Workshop and Residence are ignored.
		switch(building.Type)
		{
			case BuildingType.Workshop:
			MaterialsProducer materialProd = building.GetComponent<MaterialsProducer>();
			
			// A workshop with a MaterialsProducer registers only as that; otherwise it is tried as
			// a goods producer.
			if(materialProd != null && !MaterialProducers.Contains(materialProd))
			{
				MaterialProducers.Add(materialProd);
			}
			else
			{
				// This branch is also reached when the materials producer is already listed, in
				// which case the building's goods producer, if any, is checked.
				GoodsProducer goodsProd = building.GetComponent<GoodsProducer>();

				if(goodsProd != null && !GoodsProducers.Contains(goodsProd))
				{
					GoodsProducers.Add(goodsProd);
					// A goods producer also counts as a material consumer, so its input demand
					// appears in the material totals.
					MaterialConsumers.Add(goodsProd.GetComponent<MaterialsConsumer>());
				}
			}
			break;
			
			case BuildingType.Residence:
			GoodsConsumer goodsCons = building.GetComponent<GoodsConsumer>();
			
			if(goodsCons != null && !GoodsConsumers.Contains(goodsCons))
			{
				GoodsConsumers.Add(goodsCons);
			}
			break;
		}
	}
	
	/// <summary>
	///  Metodo responsavel de remover o build de controle
	/// </summary>
	/// <param name='building'>
	/// Build
	/// </param>
	public void UnsubscribeBuilding(Building building)
	{
		switch(building.Type)
		{
			case BuildingType.Workshop:
				MaterialsProducer materialProd = building.GetComponent<MaterialsProducer>();

				if(materialProd != null && MaterialProducers.Contains(materialProd))
				{
					MaterialProducers.Remove(materialProd);
				}
				else
				{
					GoodsProducer goodsProd = building.GetComponent<GoodsProducer>();

					if(goodsProd != null && GoodsProducers.Contains(goodsProd))
					{
						GoodsProducers.Remove(goodsProd);
						// Removes the paired consumer added during subscribe so the two lists stay
						// in step.
						MaterialConsumers.Remove(goodsProd.GetComponent<MaterialsConsumer>());
					}
				}
			break;
			
			case BuildingType.Residence:
				GoodsConsumer goodsCons = building.GetComponent<GoodsConsumer>();
			
				if(goodsCons != null && GoodsConsumers.Contains(goodsCons))
				{
					GoodsConsumers.Remove(goodsCons);
				}
			break;
		}
	}
	
	/// <summary>
	/// Metodo que obtem o nivel de um tipo de material
	/// </summary>
	/// <param name="material">
	/// Tipo de Material
	/// </param>
	/// <returns>
	/// Array de nivel de producao e Consumo de material
	/// </returns>
	public int[] GetMaterialProduction(MaterialType material)
	{
		int production = 0;
		
		for(int i = 0; i < MaterialProducers.Count; i++)
		{
			if(MaterialProducers[i].Production.Type == material)
				production += MaterialProducers[i].Production.Amount;
		}
		
		int consume = 0;
		
		for(int i = 0; i < MaterialConsumers.Count; i++)
		{
			consume += MaterialConsumers[i].GetMaterialValue(material);
		}
		
		// Returns a two-element array: index 0 is total production, index 1 is total consumption.
		return new int[]{production, consume};
	}
	
	/// <summary>
	/// Metodo que obtem os levels de producao e consumo de um tipo de bem
	/// </summary>
	/// <returns>
	/// Array de nivel de producao e Consumo de bem
	/// </returns>
	/// <param name='goods'>
	/// Tipo de bem
	/// </param>
	public int[] GetGoodsProduction(GoodsType goods)
	{
		int production = 0;
		
		for(int i = 0; i < GoodsProducers.Count; i++)
		{
			if(GoodsProducers[i].Production.Type == goods)
				production += GoodsProducers[i].Production.Amount;
		}

		int consume = 0;
		float calc;

		for(int i = 0; i < GoodsConsumers.Count; i++)
		{
			calc = GoodsConsumers[i].GetGoodsValue(goods);
			// Scales each consumer's value by 30/45, that is two thirds, before truncating it to
			// an int; for example 9 gives 6 and 4 gives 2.
			calc = (calc * 30) / 45;
			// Truncation happens per consumer, so several small demands can each round down to 0.
			consume += (int)calc;
		}

		return new int[]{production, consume};
	}
}
