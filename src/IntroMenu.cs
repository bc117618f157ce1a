/*
 * Drives the title menu. New Game asks for confirmation only when saved data exists; it then
 * overwrites that data, starts play and shows the tutorial. Load plays a Load animation, and
 * StartLoadProcess starts loading and polls once per second until loading finishes, then starts
 * play. The menu buttons stay disabled while a confirmation or a load is pending.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class IntroMenu : MonoBehaviour
{
        public Animator ConfirmNewGameWindow;
	public Animator Animator;
	public Animator AboutWindow;
	public Animator PauseButton;
	public Button[] Buttons;

	void Start()
	{
		GameManager.CurrentGameCondition = GameCondition.Intro;
	}
	
	public void NewGame()
	{
		if(PlayerDataManager.Shared.DataExist() == true)
		{
			SetButtonsStatus(false);
			ConfirmNewGameWindow.SetBool("Show", true);
		}
		else
		{
			ConfirmNewGame();
		}
	}
	
	public void ConfirmNewGame()
	{
		if(ConfirmNewGameWindow.GetBool("Show") == true)
		{
			ConfirmNewGameWindow.SetBool("Show", false);
		}
		
		PlayerDataManager.Shared.OverrideData();
		
		SetButtonsStatus(true);
		
		Animator.SetBool("Play", true);
		PauseButton.SetTrigger("Show");
		
		GameManager.CurrentGameCondition = GameCondition.Running;
		
		// Stores ResourcesManager's current resources as the new game's starting data, after the
		// old save has been overwritten.
		PlayerDataManager.Shared.CreateResourcesData(ResourcesManager.Shared.CurrentResources);
		
		TutorialSystem.Shared.ShowInitialWindow();
	}
	
	public void CancelNewGame()
	{
		ConfirmNewGameWindow.SetBool("Show", false);
		
		SetButtonsStatus(true);
	}
	
	public void LoadGame()
	{
		if(PlayerDataManager.Shared.DataExist() == true)
		{
			SetButtonsStatus(false);
			
			Animator.SetTrigger("Load");
		}
	}
	
	public void StartLoadProcess()
	{
		PlayerDataManager.Shared.LoadGame();
		
		// Started by name, so the string must match the coroutine method's name.
		StartCoroutine("WaitForLoadProcess");
	}
	
	IEnumerator WaitForLoadProcess()
	{
		// Polls once per second, so play can begin up to a second after loading finishes.
		while(PlayerDataManager.Shared.LoadFinished == false)
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		StopLoadProcess();
	}
	
	void StopLoadProcess()
	{
		Animator.SetBool("Play", true);
		PauseButton.SetTrigger("Show");
		Animator.SetTrigger("LoadFinished");
		
		GameManager.CurrentGameCondition = GameCondition.Running;
	}
	
	public void About()
	{
		if(AboutWindow.GetBool("Show") == true)
		{
			AboutWindow.SetBool("Show", false);
		}
		else
		{
			AboutWindow.SetBool("Show", true);
		}
	}
	
	public void StartPlayer()
	{
		Player.Shared.Animator.SetTrigger("Start");
		
		Player.PlayerMovement.Locked = false;
		Player.PlayerMovement.SetGrid(true);
	}
	
	void SetButtonsStatus(bool status)
	{
		if(Buttons.Length > 0)
		{
			for(int i = 0; i < Buttons.Length; i++)
			{
				Buttons[i].interactable = status;
			}
		}
	}
}
