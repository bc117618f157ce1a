/*
 * Shows the panel for one goods producer. OpenPanel binds the producer and fills in the title, up
 * to three material slots, the goods icon, progress and the arrow state. Update keeps the panel
 * above the building and flags any slot whose material stock is below its demand. While the
 * producer works, Update spins the gear and refreshes progress, but animates the arrows only when
 * every listed material is covered. ClosePanel plays the hide animation, then after half a second
 * hides the slots and unbinds the producer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GoodsProducerPanel : MonoBehaviour 
{
	public static GoodsProducerPanel Shared;
	
	public Sprite[] MaterialsSprites;
	public Sprite[] GoodsSprites;
	
	public Image[] ArrowSliders;
	
	public Image Gear;
	public Image ProductionProgress;
	
	public RectTransform[] MaterialsSlots;
	public Image[] WarningImages;
	/// <summary>
	/// Maps each shown material to the slot index that displays it. SetMaterials fills it, and the
	/// warning and stock checks read it each frame.
	/// </summary>
	private Dictionary<MaterialType, int> _materialsIndexes = new Dictionary<MaterialType, int>();
	
	public Image GoodsSlot;
	
	public Text Title;
	
	private GoodsProducer _goodsProducer;
	
	private RectTransform _rectTransform;
	
	private bool _isActive = false;
	/// <summary>
	/// True while the arrows fill with the top as origin; false while they drain with the bottom as
	/// origin. It flips at the end of each phase.
	/// </summary>
	private bool _arrowUpdateTop = false;
	private float _elapsedArrowUpdateTime = 0.0f;
	
	private Animator _animator;
	
	public bool IsOpened { get { return _animator.GetBool("Show"); } }
	
	void Awake()
	{
		if(Shared != null)
		{
			Destroy(gameObject);
			return;
		}
		
		Shared = this;
	}
	
	void Start()
	{
		_animator = transform.GetComponent<Animator>();
		
		_rectTransform = transform.GetComponent<RectTransform>();
	}
	
	void Update()
	{
		if(_isActive == true)
		{
			UpdatePosition();
			
			UpdateMaterialsAmount();
			
			if(_goodsProducer != null && _goodsProducer.IsWorking == true)
			{
				if(CheckMaterialsAmount() == true)
					UpdateArrowSliders();
				
				RotateGear();
				
				UpdateProgressBar();
			}
		}
	}
	
	void UpdatePosition()
	{
		Vector3 cameraPos = Camera.main.WorldToViewportPoint(_goodsProducer.transform.position + new Vector3(0.0f, 3.0f, 0.0f));
		
		_rectTransform.anchorMax = cameraPos;
		_rectTransform.anchorMin = cameraPos;
		
		// The workers panel is placed 1 unit below the building, while this panel sits 3 units
		// above it.
		if(WorkersPanel.Shared.IsOpened == true)
		{
			cameraPos = Camera.main.WorldToViewportPoint(_goodsProducer.transform.position - new Vector3(0.0f, 1.0f, 0.0f));
			
			WorkersPanel.Shared.UpdatePosition(cameraPos);
		}
	}
	
	public void OpenPanel(GoodsProducer goodsProducer)
	{
		if(goodsProducer == null)
			return;
		
		// Stops a pending delayed close so it cannot clear the new producer or hide its slots.
		StopAllCoroutines();
		
		SoundEffectsManager.Shared.PlaySound(AudioClipName.Dialog);
		
		_isActive = true;
		
		_goodsProducer = goodsProducer;
		
		Title.text = LanguageLoader.GetString(_goodsProducer.Building.BuildingName);
		
		SetMaterials();
		SetGoodsIcon((int)_goodsProducer.Production.Type);
		
		UpdateProgressBar();
		
		SetArrowSliders();
		
		_animator.SetBool("Show", true);
	}
	
	public void ClosePanel()
	{
		if(_animator.GetBool("Show") == true)
		{
			_animator.SetBool("Show", false);
			
			StartCoroutine(DelayiedCloseActions());
		}
	}
	
	IEnumerator DelayiedCloseActions()
	{
		yield return new WaitForSeconds(0.5f);
		
		for(int i = 0; i < MaterialsSlots.Length; i++)
		{
			MaterialsSlots[i].gameObject.SetActive(false);
		}
		
		_goodsProducer = null;
			
		_isActive = false;
	}
	
	void SetMaterials()
	{
		// Clearing first keeps Add from throwing on a key left over from the previous producer.
		_materialsIndexes.Clear();
		
		for(int i = 0; i < MaterialsSlots.Length; i++)
		{
			MaterialsSlots[i].gameObject.SetActive(false);
		}
		
		int count = 0;
		
		// Walks the demands by material index and casts the index to MaterialType, so demand
		// positions must follow the enum order. Only positive demands take a slot, in order, and
		// the loop stops at three. For demands {0, 2, 0, 1, 4, 5}, slots 0, 1 and 2 get materials
		// 1, 3 and 4, and material 5 is not shown.
		for(int i = 0; i < _goodsProducer.Materials.MaterialsDemands.Length; i++)
		{
			if(_goodsProducer.Materials.MaterialsDemands[i] > 0)
			{
				_materialsIndexes.Add((MaterialType)i, count);
				
				SetMaterialIcon(MaterialsSlots[count], i);
				
				count += 1;
			}
			
			if(count >= 3)
				break;
		}
	}
	
	void SetMaterialIcon(RectTransform materialSlot, int materialTypeIndex)
	{
		materialSlot.gameObject.SetActive(true);
		// Each slot needs a child named MaterialIcon that carries an Image.
		materialSlot.FindChild("MaterialIcon").GetComponent<Image>().sprite = MaterialsSprites[materialTypeIndex];
	}
	
	void SetGoodsIcon(int goodsTypeIndex)
	{
		GoodsSlot.sprite = GoodsSprites[goodsTypeIndex];
	}
	
	void RotateGear()
	{
		Gear.rectTransform.Rotate(0.0f, 0.0f, 30.0f * Time.deltaTime);
	}
	
	void UpdateProgressBar()
	{
		ProductionProgress.fillAmount = _goodsProducer.GetProductionValue();
	}
	
	void UpdateMaterialsAmount()
	{
		foreach(KeyValuePair<MaterialType, int> entry in _materialsIndexes)
		{
			// A slot's warning shows while stock of its material is below the demand; the
			// activeSelf checks call SetActive only when the state changes.
			if(ResourcesManager.Shared.CurrentRawMaterial[(int)entry.Key] < _goodsProducer.Materials.MaterialsDemands[(int)entry.Key])
			{
				if(WarningImages[entry.Value].gameObject.activeSelf == false)
					WarningImages[entry.Value].gameObject.SetActive(true);
			}
			else if(WarningImages[entry.Value].gameObject.activeSelf == true)
			{
				WarningImages[entry.Value].gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Returns true when stock covers every mapped material's demand, which includes the case where
	/// no materials are mapped.
	/// </summary>
	bool CheckMaterialsAmount()
	{
		foreach(KeyValuePair<MaterialType, int> entry in _materialsIndexes)
		{
			if(ResourcesManager.Shared.CurrentRawMaterial[(int)entry.Key] < _goodsProducer.Materials.MaterialsDemands[(int)entry.Key])
				return false;
		}
		
		return true;
	}
	
	void SetArrowSliders()
	{
		for(int i = 0; i < ArrowSliders.Length; i++)
		{
			// Resets the arrows to empty and filling from the top, so each opening starts a fresh
			// fill phase.
			ArrowSliders[i].fillOrigin = (int)Image.OriginVertical.Top;
			ArrowSliders[i].fillAmount = 0.0f;
		}
		
		_elapsedArrowUpdateTime = 0.0f;
		
		_arrowUpdateTop = true;
	}
	
	void UpdateArrowSliders()
	{
		// Each phase lasts three seconds of scaled time. At 60 fps, a delta of about 0.0167 adds
		// about 0.0056 per frame, so the phase reaches 1 after about 180 frames.
		_elapsedArrowUpdateTime += Time.deltaTime * (1.0f / 3.0f);
		
		for(int i = 0; i < ArrowSliders.Length; i++)
		{
			if(_arrowUpdateTop == true)
				ArrowSliders[i].fillAmount = Mathf.Lerp(0.0f, 1.0f, _elapsedArrowUpdateTime);
			else
				ArrowSliders[i].fillAmount = Mathf.Lerp(1.0f, 0.0f, _elapsedArrowUpdateTime);
		}
		
		// At the end of a phase, the direction and the fill origin both switch, so filling and
		// draining alternate.
		if(_elapsedArrowUpdateTime >= 1.0f)
		{
			_arrowUpdateTop = !_arrowUpdateTop;
			
			_elapsedArrowUpdateTime = 0.0f;
			
			for(int i = 0; i < ArrowSliders.Length; i++)
			{
				ArrowSliders[i].fillOrigin = _arrowUpdateTop == true ? (int)Image.OriginVertical.Top : (int)Image.OriginVertical.Bottom;
			}
		}
	}
}
