/*
 * Shows the panel for one materials producer. OpenPanel binds the producer, sets the title,
 * material sprite and progress, and plays the show animation. Update keeps the panel 3 units above
 * the building in viewport space and, when the workers panel is open, moves that panel 1 unit
 * below the building. The gear spins and progress refreshes only while the producer works.
 * ClosePanel hides the panel and unbinds the producer half a second later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MaterialsProducerPanel : MonoBehaviour 
{
	public static MaterialsProducerPanel Shared;
	
	public Text Title;
	
	public Sprite[] MaterialsSprites;
	
	public Image MaterialSprite;
	public Image Gear;
	public Image ProductionProgress;
	
	public bool IsOpened { get { return _animator.GetBool("Show"); } }
	
	private Animator _animator;
	
	private bool _isActive = false;
	
	private RectTransform _rectTransform;
	
	private MaterialsProducer _materialsProducer;
	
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
			
			if(_materialsProducer != null && _materialsProducer.IsWorking == true)
			{
				RotateGear();
				
				UpdateProgressBar();
			}
		}
	}
	
	public void OpenPanel(MaterialsProducer materialsProducer)
	{
		if(materialsProducer == null)
			return;
		
		// Cancels any pending delayed close so it cannot null the newly bound producer.
		StopAllCoroutines();
		
		SoundEffectsManager.Shared.PlaySound(AudioClipName.Dialog);
		
		_isActive = true;
		
		_materialsProducer = materialsProducer;
		
		Title.text = LanguageLoader.GetString(_materialsProducer.Building.BuildingName);
		
		SetMaterial();
		
		UpdateProgressBar();
		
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
	
	/// <summary>
	/// The half-second wait lets the hide animation play while Update still tracks the building.
	/// </summary>
	IEnumerator DelayiedCloseActions()
	{
		yield return new WaitForSeconds(0.5f);
		
		_materialsProducer = null;
			
		_isActive = false;
	}
	
	void UpdatePosition()
	{
		Vector3 cameraPos = Camera.main.WorldToViewportPoint(_materialsProducer.transform.position + new Vector3(0.0f, 3.0f, 0.0f));
		
		_rectTransform.anchorMax = cameraPos;
		_rectTransform.anchorMin = cameraPos;
		
		if(WorkersPanel.Shared.IsOpened == true)
		{
			cameraPos = Camera.main.WorldToViewportPoint(_materialsProducer.transform.position - new Vector3(0.0f, 1.0f, 0.0f));
			
			WorkersPanel.Shared.UpdatePosition(cameraPos);
		}
	}
	
	void RotateGear()
	{
		Gear.rectTransform.Rotate(0.0f, 0.0f, 30.0f * Time.deltaTime);
	}
	
	void UpdateProgressBar()
	{
		ProductionProgress.fillAmount = _materialsProducer.GetProductionValue();
	}
	
	void SetMaterial()
	{
		// The production type is used as an index, so MaterialsSprites must follow the enum's
		// order.
		MaterialSprite.sprite = MaterialsSprites[(int)_materialsProducer.Production.Type];
	}
}
