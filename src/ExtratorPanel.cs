/*
 * Shows one world-anchored panel for one extractor at a time. OpenPanel binds the extractor, fills
 * in the title, color and progress, and plays the show animation. Each frame, Update makes the
 * panel follow the extractor; while it works, Update also spins the gear and refreshes progress.
 * When the extractor has no resource, a depletion label shows the regeneration percentage.
 * ClosePanel starts the hide animation and clears the binding half a second later, so the panel
 * keeps tracking its target while it animates out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ExtratorPanel : MonoBehaviour 
{
	/// <summary>
	/// Single instance that other code reaches through this field; Awake destroys any later copy,
	/// so the first instance stays.
	/// </summary>
	public static ExtratorPanel Shared;
	
	public Text Title;
	
	public Color[] ResourcesColor;
	public Image ResourceSprite;
	public Image Gear;
	public Image ProductionProgress;
	
	public GameObject DepletedPanel;
	public Text DepletedLabel;
	
	/// <summary>
	/// Reads the animator's Show flag, so it is valid only after Start has cached the animator.
	/// </summary>
	public bool IsOpened { get { return _animator.GetBool("Show"); } }
	
	private Animator _animator;
	
	private bool _isActive = false;
	
	private RectTransform _rectTransform;
	
	private Extractor _extractor;
	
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
			
			if(_extractor != null && _extractor.IsWorking == true)
			{
				RotateGear();
				
				UpdateProgressBar();
			}
			
			bool hasResources = _extractor.HasResource();
			
			DepletedPanel.SetActive(hasResources == false);
			
			// The percentage is RegenerationTime divided by TimeToRegenerate, times 100, cut
			// toward zero by the int cast; for example, 3 over 12 gives 25.
			if(DepletedPanel.activeSelf == true && _extractor.CurrentResource != null)
				DepletedLabel.text = LanguageLoader.GetString("STRING_DEPLETED") + ": " + (int)((_extractor.CurrentResource.RegenerationTime / _extractor.CurrentResource.TimeToRegenerate) * 100.0f) + "%";
		}
	}
	
	public void OpenPanel(Extractor extractor)
	{
		if(extractor == null)
			return;
		
		// Cancels a pending delayed close from an earlier ClosePanel, which would otherwise clear
		// the new extractor half a second later.
		StopAllCoroutines();
		
		SoundEffectsManager.Shared.PlaySound(AudioClipName.Dialog);
		
		_isActive = true;
		
		_extractor = extractor;
		
		Title.text = LanguageLoader.GetString(_extractor.Building.BuildingName);
		
		SetColor();
		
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
	
	IEnumerator DelayiedCloseActions()
	{
		yield return new WaitForSeconds(0.5f);
		
		_extractor = null;
		
		_isActive = false;
	}
	
	void UpdatePosition()
	{
		Vector3 cameraPos = Camera.main.WorldToViewportPoint(_extractor.transform.position + new Vector3(0.0f, 3.0f, 0.0f));
		
		_rectTransform.anchorMax = cameraPos;
		_rectTransform.anchorMin = cameraPos;
		
		if(WorkersPanel.Shared.IsOpened == true)
		{
			cameraPos = Camera.main.WorldToViewportPoint(_extractor.transform.position - new Vector3(0.0f, 1.0f, 0.0f));
			
			WorkersPanel.Shared.UpdatePosition(cameraPos);
		}
	}
	
	void RotateGear()
	{
		Gear.rectTransform.Rotate(0.0f, 0.0f, 30.0f * Time.deltaTime);
	}
	
	void UpdateProgressBar()
	{
		ProductionProgress.fillAmount = _extractor.GetProductionValue();
	}
	
	void SetColor()
	{
		ResourceSprite.color = ResourcesColor[(int)_extractor.ResourceToExtract.Type];
	}
}
