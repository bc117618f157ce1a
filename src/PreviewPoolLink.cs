/*
 * Placement preview for one building type. It shows and hides through an animator flag, tints its
 * meshes to signal a blocked spot, and exposes the Workplace and Building of the prefab it stands
 * for. SetupPoolLink must run before those getters or the type flags are read, since they are only
 * filled there.
 */
using UnityEngine;
using System.Collections;

public class PreviewPoolLink : MonoBehaviour {
	
	public Pool ToBuildPool;
	public Transform BuildingPrefab;
	public Color BlockedColor;
	
	private Workplace _workplace;
	private Building _building;
	private Animator _animator;
	
	private MeshRenderer[] _meshRenderers;
	
	private bool _isExtractor = false;
	private bool _isProducer = false;
	
	// getters
	public bool IsExtractor {get {return this._isExtractor;}}
	public bool IsProducer {get {return this._isProducer;}}
	
	public Workplace Workplace {get {return this._workplace;}}
	public Building Building {get {return this._building;}}
	
	private void Awake()
	{
		this._animator = this.transform.GetComponent<Animator>();
		// Caches renderers of the first child's direct children only; meshes nested deeper are not
		// tinted by Blocked.
		this._meshRenderers = new MeshRenderer[this.transform.GetChild(0).childCount];
		
		for (int i = 0; i < this._meshRenderers.Length; i++)
		{
			this._meshRenderers[i] = this.transform.GetChild(0).GetChild(i).GetComponent<MeshRenderer>();
		}
	}
	
	public void SetupPoolLink()
	{
		this._workplace = this.BuildingPrefab.GetComponent<Workplace>();
		this._building = this.BuildingPrefab.GetComponent<Building>();
		
		this._isExtractor = this._building.transform.GetComponent<Extractor>() != null;
		// "Producer" here means a MaterialsProducer; GoodsProducer prefabs leave this false.
		this._isProducer = this._building.transform.GetComponent<MaterialsProducer>() != null;
	}
	
	public void Show()
	{
		this.gameObject.SetActive(true);
		this._animator.SetBool("Show", true);
	}
	
	public void Hide()
	{
		// Only an active preview is hidden: it clears the Show flag and is switched off 0.2 s
		// later.
		if (this.gameObject.activeSelf)
		{
			this._animator.SetBool("Show", false);
			StartCoroutine(TurnOffGameObject());
		}
	}
	
	public void Blocked(bool value)
	{
		if (value)
		{
			for (int i = 0; i < _meshRenderers.Length; i++)
			{
				// Assigning through material gives each renderer its own material instance, so
				// objects sharing the material keep their colour; passing false restores white.
				this._meshRenderers[i].GetComponent<Renderer>().material.color = this.BlockedColor;
			}
		} else {
			for (int i = 0; i < _meshRenderers.Length; i++)
			{
				this._meshRenderers[i].GetComponent<Renderer>().material.color = Color.white;
			}
		}
	}
	
	private IEnumerator TurnOffGameObject()
	{
		yield return new WaitForSeconds(0.2f);
		this.gameObject.SetActive(false);
	}
}
