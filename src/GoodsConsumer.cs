/*
 * Drives a residence's periodic consumption of goods and turns the result into popularity. The
 * timer lives in the owner's Progress. Every UpdateTime seconds the goods demanded for the owner's
 * current level are taken from ResourcesManager, and the share of fully met demands sets both the
 * popularity change and whether the owner may upgrade. Owner must be set, which
 * Residence.SetupResidence does, and Demands needs one entry per reachable level, since it is
 * indexed by Level-1.
 */
using System;
using UnityEngine;

public class GoodsConsumer : MonoBehaviour {
	
	public Residence Owner;
	public NeedsDemands[] Demands;
	
	/// <summary>
	/// Counts every entry in the level's array, including goods with a demand of zero.
	/// </summary>
	public int GoodsDemandedCount { get { return this.Demands[Owner.Level-1].GoodsDemands.Length; }}
	public bool InWarning = false;
	
	public float UpdateTime = 45; // em segundos. A produção é consumida a cada período desse tempo.
	
	
	void Start () {
		if (GameManager.Shared == null || !GameManager.IsRunning) return;
		this.StopAllCoroutines();
	}

	
	void Update () {
		if (GameManager.Shared == null || !GameManager.IsRunning) return;
		this.DoConsumptionUpdates();
	}
	
	private void DoConsumptionUpdates ()
	{
		Owner.Progress += Time.deltaTime;
		
		if (Owner.Progress >= UpdateTime)
		{
			this.Consume();
			// Resets to zero rather than subtracting UpdateTime, so any overshoot within the frame
			// is dropped.
			Owner.Progress = 0;
		}
	}
	
	private void Consume()
	{
		int positivePoints = 0;
		
		int[] demands = this.Demands[this.Owner.Level - 1].GoodsDemands;	
		for (int i = 0; i < demands.Length; i++)
		{
			int returnedValue = ResourcesManager.GetGoods((GoodsType)i, demands[i]);
			// A good counts as met only when the full demanded amount comes back.
			if (returnedValue == demands[i])
				positivePoints++;
		}
		
		this.CalculateDemands(positivePoints);
	}
	
	private void CalculateDemands(int positivePoints)
	{
		float demandsCount = this.GoodsDemandedCount;
		
		// With 4 goods demanded: 4 met gives +4 and allows an upgrade, 3 met (0.75) gives +2, 1
		// met (0.25) gives -2, 0 met gives -4, and exactly 2 met (0.5) matches no branch, so the
		// change is 0.
		float percentage = positivePoints / demandsCount;
		float value = 0f;
		
		// Cleared on every cycle, so the upgrade stays offered only while the latest cycle met all
		// demands.
		Owner.CanUpgrade = false;
		
		if (percentage >= 1f)
		{
			Owner.CanUpgrade = true; // completou a necessidade
			value = demandsCount;
		} else if (percentage < 1f && percentage > 0.5f) {
			// Valor médio.
			value = demandsCount/2;
		} else if (percentage < 0.5f && percentage > 0f) {
			// Valor baixo
			value = (demandsCount/2) * -1;
		} else if (percentage <= 0f) {
			// Valor máximo negativo.
			value = demandsCount * -1;
		}
		
		PopularityManager.Shared.UpdatePopularityLevel(value);
	}
	
	// Get current value goods
	public float GetNeedsLevel(GoodsType goodsType)
	{
		// Returns stock over demand, capped at 1, e.g. 3 in stock against 6 demanded gives 0.5; no
		// stock gives 0 even when nothing is demanded, and zero demand with stock gives 1.
		int total = this.Demands[Owner.Level - 1].GoodsDemands[(int)goodsType];
		int value = ResourcesManager.Shared.CurrentGoods[(int)goodsType];
		if (value == 0) return 0f;
		if (total == 0) return 1f;
		float returnedValue = (float)value / total;
		return returnedValue > 1 ? 1 : returnedValue;
	}
	
	// Get max demand value
	public int GetGoodsValue(GoodsType goodsType)
	{
		// Goods beyond the level's array count as a demand of 0.
		if (Demands[Owner.Level-1].GoodsDemands.Length <= (int)goodsType) return 0;
		else
			return this.Demands[Owner.Level-1].GoodsDemands[(int)goodsType];
	}
	
}

[Serializable]
public class NeedsDemands {
	public int[] GoodsDemands;
}
