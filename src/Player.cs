/*
 * Singleton component that tracks the building the player's collider is touching and drives the UI
 * around it. OnCollisionEnter records the building. CheckCollisions runs when a move ends: it
 * marks the building selected, shows the delete button and opens either the workplace or the
 * residence panels. OnCollisionExit undoes these steps. DestroyBuilding closes the matching panels
 * and destroys the selected building, and movement locking is passed to the PlayerMovement
 * component found in Awake.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake; the static properties below read through it, so they
	/// throw if used before any Player has woken.
	/// </summary>
	public static Player Shared;
	public		Builder		Builder;
	public		Animator	Animator;
	/// <summary>
	/// The Building whose collider the player last entered; null means nothing is selected, which
	/// InSelection reports.
	/// </summary>
	private		Building	_currentBuilding;
	
	private		PlayerMovement	_movement;

	public static PlayerMovement PlayerMovement { get { return Shared._movement; } }
	public static Vector3 position { get { return Shared.transform.position; } }

	public static bool InSelection { get { return Shared._currentBuilding != null; } }
	public Building	CurrentBuilding	{ get { return _currentBuilding;	} }
	
	private void Awake()
	{	
		// A second instance destroys its own object and leaves Shared as it is.
		if (Shared != null)
		{
			Destroy (gameObject);
			return;
		}
		
		Shared = this;

		// Both components are looked up on this same object, so any Builder assigned in the
		// Inspector is overwritten.
		Builder 	= transform.GetComponent<Builder> ();
		_movement 	= transform.GetComponent<PlayerMovement>();
	}
	
	public void LockMovement (bool value)
	{
		_movement.Locked = value;
	}
	
	/// <summary>
	/// Locks movement at once and unlocks it delay seconds later through the MovementDelay
	/// coroutine; calling again starts another coroutine without stopping the first, so whichever
	/// finishes first unlocks.
	/// </summary>
	public void EnableMovementWithDelay (float delay)
	{
		_movement.Locked = true;
		StartCoroutine( MovementDelay(delay));
	}
	
	private System.Collections.IEnumerator MovementDelay (float delay)
	{
		yield return new WaitForSeconds(delay);
		_movement.Locked = false;
	}
	
	public void DestroyBuilding()
	{
		// Panels tied to the selection are closed before the building itself is destroyed.
		if (_currentBuilding != null)
		{
			switch (_currentBuilding.Type)
			{
				case BuildingType.Residence:
					ResidencePanel.Shared.ClosePanel();
					break;
				case BuildingType.Workshop:
					Workplace workplace = _currentBuilding.GetComponent<Workplace>();
					if (workplace != null)
					{
						WorkerManager.Shared.ClosePanels (workplace);
					}
					break;
			}

			DeleteBuildingButton.Shared.HideButton();
			
			_currentBuilding.DestroyBuilding();	
			// Clearing the selection keeps InSelection and CheckCollisions from acting on the
			// destroyed building.
			_currentBuilding = null;
		}
	}

	/// <summary>
	/// Called by PlayerMovement when a move ends, so it applies whatever selection OnCollisionEnter
	/// recorded during the move.
	/// </summary>
	public void CheckCollisions()
	{
		if (_currentBuilding != null)
		{
			if (_currentBuilding.Animator != null)
			{
				_currentBuilding.Animator.SetBool ("Selected", true);
				
				// Camera following is switched on here only without tap settings; OnCollisionExit
				// switches it off under the same test.
				if (!CameraMovement.Shared.UseTapSettings)
				{
					FollowMovement.Shared.AllowFollow = true;
				}
			}		
			
			if (_currentBuilding != null)
			{
				DeleteBuildingButton.Shared.ShowButton();
			}
			
			// A Workplace takes priority: if WorkerManager opens its panels the residence check is
			// skipped, and if OpenPanels returns false the code goes on to look for a Residence on
			// the same building.
			Workplace workplace = _currentBuilding.GetComponent<Workplace>();
			if (workplace != null)
			{
				if (WorkerManager.Shared.OpenPanels(workplace))
				{
					return;
				}
			}
			
			Residence residence = _currentBuilding.GetComponent<Residence>();
			if (residence != null)
			{
				ResidencePanel.Shared.OpenPanel (residence);
			}	
		}
	}

	private void OnCollisionEnter (Collision col)
	{
		// Every collision overwrites the selection, and a collider with no Building component sets
		// it to null.
		_currentBuilding = col.transform.GetComponent<Building>();
	}

	private void OnCollisionExit (Collision col)
	{
		// Nothing to undo when no building is selected.
		if (_currentBuilding == null)
		{
			return;
		}

		DeleteBuildingButton.Shared.HideButton();
						
		if (_currentBuilding.Animator != null)
		{
			if (_currentBuilding.Animator.GetBool("Selected"))
			{
				_currentBuilding.Animator.SetBool ("Selected", false);
			}
		}
		
		// The selection is cleared only for a Residence that has its component, or a Workshop
		// whose panels WorkerManager reports closed; a Scenario building, or a close that returns
		// false, leaves _currentBuilding set.
		switch (_currentBuilding.Type)
		{				
			case BuildingType.Residence:
				Residence residence = _currentBuilding.GetComponent<Residence>();
				if (residence != null)
				{
					_currentBuilding = null;
					ResidencePanel.Shared.ClosePanel();
					
					if (!CameraMovement.Shared.UseTapSettings)
					{
						FollowMovement.Shared.AllowFollow = false;
					}
				}
				break;
			
			case BuildingType.Workshop:
				Workplace workplace = _currentBuilding.GetComponent<Workplace>();
				if (workplace != null)
				{
					if (WorkerManager.Shared.ClosePanels(workplace))
					{
						_currentBuilding = null;
						
						if (!CameraMovement.Shared.UseTapSettings)
						{
							FollowMovement.Shared.AllowFollow = false;
						}
					}			
				}				
				break;		
		}
	}
}
