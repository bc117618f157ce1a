/*
 * Opens and closes a tutorial window through the WindowHUD on the same object. Opening sets
 * TouchControls input blocking as requested, while closing always unblocks input and unlocks
 * player movement after 0.1 seconds.
 */
using UnityEngine;

public class TutorialWindow : MonoBehaviour
{
	private WindowHUD	_windowHUD;
	
	public bool IsOpened { get { return _windowHUD.IsOpened; } }
	
	private void Awake()
	{
		_windowHUD = transform.GetComponent<WindowHUD>();
	}

	public virtual void OpenWindow (bool blockInput)
	{
		TouchControls.Shared.BlockInput = blockInput;
		_windowHUD.SetWindowStatus (true);
	}

	public void CloseWindow()
	{
		TouchControls.Shared.BlockInput = false;
		Player.Shared.EnableMovementWithDelay ( 0.1f );
		_windowHUD.SetWindowStatus (false);
	}
}
