/*
 * Shows the panel for one residence. OpenPanel binds the residence and hides a blank slot for each
 * goods demand at the current level. It shows stars up to the residence's level and fills one
 * slider per demanded goods type. Update keeps the panel above the residence, refreshes the
 * sliders and shows the upgrade button when the residence can upgrade. ClosePanel restores the
 * blank slots and unbinds the residence after 0.1 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ResidencePanel : MonoBehaviour 
{
	public static ResidencePanel Shared;
	
	public Image[] Sliders;
	
	public GameObject[] BlankSlots;
	
	public GameObject[] Stars;
	
	public Text Title;
	public GameObject UpgradeButton;
	
	public bool IsOpened { get { return _animator.GetBool("Show"); } }
	
	private Animator _animator;
	
	private bool _isActive = false;
	
	private Residence _residence;
	
	private RectTransform _rectTransform;
	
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
			
			if(_residence != null)
			{
				UpdateProgressBar();
			}
			
			UpgradeButton.SetActive(_residence.CanUpgrade);
		}
	}
	
	public void Upgrade()
	{
		Player.Shared.EnableMovementWithDelay(0.01f);
		_residence.Upgrade();
	}
	
	void SetupSlots()
	{
		for(int i = 0; i < BlankSlots.Length; i++)
		{
			BlankSlots[i].SetActive(true);
		}
		
		// Level starts at 1, so Demands[Level - 1] holds this level's list. With 3 goods demanded,
		// slots 0 to 2 are cleared and slots from 3 on stay blank.
		for(int i = 0; i < _residence.Consumer.Demands[_residence.Level - 1].GoodsDemands.Length; i++)
		{
			BlankSlots[i].SetActive(false);
		}
		
		for(int i = 0; i < 3; i++)
		{
			// Star i shows when Level is at least i + 1, so level 2 shows the first two of the
			// three stars.
			Stars[i].SetActive((_residence.Level >= (i + 1)));
		}
	}
	
	public void OpenPanel(Residence residence)
	{
		if(residence == null)
			return;
		
		StopAllCoroutines();
		
		SoundEffectsManager.Shared.PlaySound(AudioClipName.Dialog);
		
		_isActive = true;
		
		_residence = residence;
		
		Title.text = LanguageLoader.GetString(_residence.Building.BuildingName);
		
		_animator.SetBool("Show", true);
		
		SetupSlots();
		
		UpdateProgressBar();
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
		yield return new WaitForSeconds(0.1f);
		
		for(int i = 0; i < 5; i++)
		{
			BlankSlots[i].SetActive(true);
		}
		
		_residence = null;
		
		_isActive = false;
	}
	
	void UpdatePosition()
	{
		Vector3 cameraPos = Camera.main.WorldToViewportPoint(_residence.transform.position + new Vector3(0.0f, 3.0f, 0.0f));
		
		_rectTransform.anchorMax = cameraPos;
		_rectTransform.anchorMin = cameraPos;
	}
	
	void UpdateProgressBar()
	{
		for(int i = 0; i < _residence.Consumer.GoodsDemandedCount; i++)
		{
			// Slider i reads the needs level of goods type i, so slider order follows the
			// GoodsType enum order.
			float needsLevel = _residence.Consumer.GetNeedsLevel((GoodsType)i);
			
			Sliders[i].fillAmount = needsLevel;
		}
	}
}
