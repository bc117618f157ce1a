/*
 * Shows the dig panel for one monolith. OpenPanel binds the monolith, sets the title and progress,
 * and plays the show animation. Update keeps the panel anchored above the monolith and moves an
 * open workers panel below it. While the monolith works, Update also spins the gear and refreshes
 * dig progress. ClosePanel unbinds the monolith half a second after starting the hide animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MonolithPanel : MonoBehaviour 
{
	public static MonolithPanel Shared;
	
	public Text Title;
	public Image Gear;
	public Image DigProgress;
	
	public bool IsOpened { get { return _animator.GetBool("Show"); } }
	
	private Animator _animator;
	
	private bool _isActive = false;
	
	private RectTransform _rectTransform;
	
	private Monolith _monolith;
	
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
			
			if(_monolith != null && _monolith.IsWorking == true)
			{
				RotateGear();
				
				UpdateProgressBar();
			}
		}
	}
	
	public void OpenPanel(Monolith monolith)
	{
		if(monolith == null)
			return;
		
		// Cancels a pending delayed close from an earlier ClosePanel.
		StopAllCoroutines();
		
		SoundEffectsManager.Shared.PlaySound(AudioClipName.Dialog);
		
		_isActive = true;
		
		_monolith = monolith;
		
		Title.text = LanguageLoader.GetString(_monolith.Building.BuildingName);
		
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
		
		_monolith = null;
		
		_isActive = false;
	}
	
	void UpdatePosition()
	{
		// Setting both anchors to the same viewport point pins the panel to the spot 3 units above
		// the monolith; the z depth is dropped.
		Vector3 cameraPos = Camera.main.WorldToViewportPoint(_monolith.transform.position + new Vector3(0.0f, 3.0f, 0.0f));
		
		_rectTransform.anchorMax = cameraPos;
		_rectTransform.anchorMin = cameraPos;
		
		if(WorkersPanel.Shared.IsOpened == true)
		{
			cameraPos = Camera.main.WorldToViewportPoint(_monolith.transform.position - new Vector3(0.0f, 1.0f, 0.0f));
			
			WorkersPanel.Shared.UpdatePosition(cameraPos);
		}
	}
	
	void RotateGear()
	{
		// Turns 30 degrees per second of scaled time, so one full turn takes 12 seconds.
		Gear.rectTransform.Rotate(0.0f, 0.0f, 30.0f * Time.deltaTime);
	}
	
	void UpdateProgressBar()
	{
		DigProgress.fillAmount = _monolith.Progress;
	}
}
