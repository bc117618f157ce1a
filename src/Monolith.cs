/*
 * Tracks a win objective: workers in this workplace raise Progress from 0 to 1, the monolith mesh
 * rises from local height -2.6 to 0.2, and reaching 1 sets the game condition to Win.
 */
using UnityEngine;

public class Monolith : Workplace {
	
	// Monolith mesh
	public Transform MonolithMesh;

	// Exploration
	[Range(0f, 1f)]
	public float Progress = 0f;
	
	// Local status
	private float _lastPosition = 0f;
	
	private float _explorationSpeed = 0f;
	private float _elapsedTime = 0f;
	/// <summary>
	/// Progress added per tick, so about 35,700 ticks (1/0.000028) are needed to finish.
	/// </summary>
	private float _explorationTick = 0.000028f;
	
	void Start ()
	{
		this.MonolithMesh.localPosition = new Vector3(0f, -2.6f, 0f);
		this._lastPosition = this.MonolithMesh.position.y;
		
		this.SetupWorkplace(WorkplaceType.Monolith);
	}
	
	void Update ()
	{
		if (GameManager.Shared == null || !GameManager.IsRunning) return;
		
		if (this.Progress <= 1f)
			if (MaxWorkers > 0 && this.onWork.Count > 0)
				this.UpdateExploration();
		
		// Checked every frame, so Win is set again on each frame once Progress reaches 1.
		if (this.Progress >= 1f)
			GameManager.CurrentGameCondition = GameCondition.Win;
	}
	
	private void UpdateExploration()
	{
		// Speed scales with staffing: 100 with a full crew, 50 with half. The counter resets on
		// each tick, so at most one tick happens per frame; at 60 fps a full crew ticks every
		// frame and a half crew every second frame.
		this._explorationSpeed = Mathf.Lerp(0f, 100f, Mathf.InverseLerp(0f, this.MaxWorkers, this.onWork.Count));
		this._elapsedTime += Time.deltaTime * this._explorationSpeed;
		
		if (_elapsedTime > 1f)
		{
			this._elapsedTime = 0;
			
			this.Progress += this._explorationTick;
			if (Progress >= 1)
				Progress = 1f;
			
			this.UpdateMonolithMeshProgress();
		}
	}
	
	private void UpdateMonolithMeshProgress()
	{
		float x = Mathf.Lerp(-2.6f, 0.2f, this.Progress);

		// The mesh is only moved when the interpolated height changes.
		if (this._lastPosition != x)
		{
			this._lastPosition = x;
			this.MonolithMesh.localPosition = new Vector3(0f, this._lastPosition, 0f);
		}
	}
}
