/*
 * Runs a fixed sequence of eight tutorial steps, each shown as a message with an image and text
 * and ended by a condition method. OpenTutorialMessage waits 1.2 seconds, installs the step's
 * condition and opens TutorialMessage. While the message is open, Update polls that condition;
 * once it is true, it closes the message and opens the next step. Closing advances the index and
 * saves it in PlayerDataManager. After the eighth step the tutorial is switched off, and that is
 * saved too. Tutorial pairs each step's sprite with the text passed to LanguageLoader.GetString.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Tutorial
{
	public Sprite	Image;
	public string 	Description;
}

public class TutorialSystem : MonoBehaviour
{
	public delegate bool ConditionMethods();
	
	public static TutorialSystem Shared;
	
	public Tutorial[]		TutorialsData;
	public TutorialWindow	TutorialWindow;
	public TutorialMessage	TutorialMessage;
	public bool				ShowTutorial;
	
	public 	bool			ShowInitialTutorialWindow = true;
	
	/// <summary>
	/// Index of the current step, from 0 to 8, where 8 means finished; saved to PlayerDataManager
	/// each time a message closes.
	/// </summary>
	private int				_currentIndex;
	private ConditionMethods _currentCondition;
	private ConditionMethods[] _conditions;
	
	public int CurrentTutorial { get { return _currentIndex; } set { _currentIndex = value; } }
	
	private void Awake()
	{
		if (Shared != null)
		{
			Destroy (gameObject);
			return;
		}
		
		Shared = this;
		
		// The order here is the step order: _conditions[i] ends step i, so TutorialsData needs at
		// least eight entries to match.
		_conditions = new ConditionMethods[] 
		{
			Condition01,
			Condition02,
			Condition03,
			Condition04,
			Condition05,
			Condition06,
			Condition07,
			Condition08
		};
	}

	private void Update()
	{
		if (ShowTutorial)
		{
			if (_currentCondition != null)
			{
				if(TutorialMessage.IsOpened)
				{
					if (_currentCondition())
					{
						CloseWindow();
						
						// CloseWindow may have switched the tutorial off at the eighth step, so
						// both tests are made again before the next step opens.
						if (ShowTutorial && _currentIndex < 8) 
						{
							OpenTutorialMessage(_currentIndex);
						}
					}
				}
			}
		}
	}

	public void StartTutorial()
	{
		if (_currentIndex < 8)
		{
			OpenTutorialMessage( _currentIndex );
		}
	}
	
	public void ShowInitialWindow()
	{
		if (ShowInitialTutorialWindow && ShowTutorial)
		{
			ShowInitialTutorialWindow = false;
			TutorialWindow.OpenWindow ( true );
		}
	}

	public void ResumeTutorial()
	{
		// Waits until GameManager.IsRunning, checking at the end of each frame, then reopens the
		// current step.
		StartCoroutine( "ProcessResumeTutorial" );
	}
	
	private IEnumerator ProcessResumeTutorial()
	{
		while (!GameManager.IsRunning)
		{
			yield return new WaitForEndOfFrame();
		}
		
		OpenTutorialMessage(_currentIndex);
	}

	public void OpenTutorialMessage(int index)
	{
		if (!ShowTutorial)
		{
			return;
		}
		
		// The index can only move backwards here: opening step 5 while at 3 keeps 3, and opening 2
		// while at 3 sets 2; the message shown is always index.
		_currentIndex = (_currentIndex < index) ? _currentIndex : index;
		StartCoroutine (ProcessOpeningTutorialMessage(index));
	}
	
	private IEnumerator ProcessOpeningTutorialMessage(int index)
	{
		// Closing an open message first also advances the index.
		if (TutorialMessage.IsOpened)
		{
			CloseWindow();
		}
		
		yield return new WaitForSeconds(1.2f);
		
		// Resetting to null before += leaves exactly one condition installed.
		_currentCondition = null;
		_currentCondition += _conditions[index];
		TutorialMessage.TutorialDescription.text = LanguageLoader.GetString(TutorialsData[index].Description);
		TutorialMessage.TutorialImage.sprite = TutorialsData[index].Image;		
		TutorialMessage.OpenWindow (false);
	}

	public void CloseWindow()
	{
		if (TutorialWindow.IsOpened)
		{
			TutorialWindow.CloseWindow();
			// Movement is unlocked again 0.1 seconds after the initial window closes.
			Player.Shared.EnableMovementWithDelay( 0.1f );
		}
		
		if (TutorialMessage.IsOpened)
		{
			TutorialMessage.CloseWindow();
			
			_currentIndex++;
			PlayerDataManager.Shared.Data.CurrentTutorial = _currentIndex;
			
			// Reaching step 8 ends the tutorial and saves ShowTutorial as false.
			if (_currentIndex >= 8)
			{
				SetTutorial (false);
			}
		}
	}

	public void SetTutorial (bool value)
	{
		ShowTutorial = value;
		PlayerDataManager.Shared.Data.ShowTutorial = ShowTutorial;
		
	}
	
	private bool Condition01 ()
	{
		return Player.PlayerMovement.IsMoving;
	}
	
	private bool Condition02 ()
	{
		return Builder.Shared.InBuildMode;
	}
	
	private bool Condition03 ()
	{
		return BuilderManager.Shared.CurrentBuilding != null;
	}

	private bool Condition04 ()
	{
		return StructuresManager.Shared.GetBuildingList() != null && StructuresManager.Shared.GetBuildingList().Count > 0 ;
	}

	private bool Condition05 ()
	{
		return Player.Shared.CurrentBuilding != null;
	}

	private bool Condition06 ()
	{
		return CitizenManager.CitizensInWork > 0;
	}

	private bool Condition07 ()
	{
		return ResourcesWindow.TutorialFlag;
	}

	private bool Condition08 ()
	{
		// The last step ends as soon as Update polls it while the message is open.
		return true;
	}
}
