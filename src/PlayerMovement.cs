/*
 * Moves the player to a tapped point on the tile grid. GoToTouchPosition snaps the target down to
 * even coordinates and rejects points outside the world or on tiles that block player movement. It
 * then cancels any move under way and starts ProcessMovement, which steps toward the target each
 * frame. On arrival it asks the Builder to check the tile and Player to apply any collision
 * selection. Movement starts locked, and taps are ignored until something sets Locked to false.
 */
using UnityEngine;
using System.Collections;

public class PlayerMovement : MonoBehaviour
{
	public		bool		IsMoving;
	public		float		Speed;
	public		GameObject	Grid;
	private		Builder		_builder;
	/// <summary>
	/// Starts true, so GoToTouchPosition does nothing until Player.LockMovement or
	/// EnableMovementWithDelay unlocks it.
	/// </summary>
	private		bool		_locked = true;
	
	public bool Locked
	{ 
		get { return _locked;		} 
		set { _locked = value;	} 
	}
	
	private void Awake()
	{
		_builder = transform.GetComponent<Builder>();
	}

	public void SetGrid (bool value)
	{
		Grid.SetActive (value);
	}
	
	public void GoToTouchPosition (Vector3 position)
	{
        if (Locked)
        {
            return;
        }

		Vector3 targetPosition = position;
		
		
		// Truncates toward zero, then drops odd values by one to land on an even coordinate: x 5.7
		// becomes 5 and then 4, while x 6.3 becomes 6.
		targetPosition.x = (int)position.x;
		targetPosition.z = (int)position.z;
	
		targetPosition.x = ((int)targetPosition.x % 2 == 0) ? targetPosition.x : targetPosition.x - 1;
		targetPosition.z = ((int)targetPosition.z % 2 == 0) ? targetPosition.z : targetPosition.z - 1;

	    // Targets outside the world on either axis are ignored.
	    if ((targetPosition.x < 0 || targetPosition.x >= WorldManager.Shared.WorldWidth) ||
		    (targetPosition.z < 0 || targetPosition.z >= WorldManager.Shared.WorldHeight))
	    {
		    return;
	    }
		
		// The tile is looked up at the snapped coordinates; a null result does not block the move.
		WorldData data = WorldManager.Shared.GetWorldData((int)targetPosition.x, (int)targetPosition.z);
		if (data != null)
		{
			if (data.Status == TileType.BlockPlayerMovement)
			{
				return;
			}
		}
		
		// A new tap cancels the move under way; StopAllCoroutines also stops any other coroutine
		// on this component.
		if (IsMoving)
		{
			IsMoving = false;
			StopAllCoroutines();
		}
		
		StartCoroutine(ProcessMovement (targetPosition));
	}
	
	private IEnumerator ProcessMovement (Vector3 targetPosition)
	{
		IsMoving = true;
		
		// Height is fixed at 0.5 whatever the tapped point's height.
		targetPosition.y = 0.5f;
		
		// Moves three times faster when tap settings are off.
		var speed = CameraMovement.Shared.UseTapSettings ? Speed : Speed * 3;
		
	    // MoveTowards never overshoots, so the position reaches the target and the loop ends.
	    do
	    {
	        transform.position = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * speed);
	        yield return null;
	    } while (transform.position != targetPosition);

		IsMoving = false;
		
		// The tile check and collision handling run only after arrival, not when a move is
		// cancelled.
		_builder.CheckTileStatus();
		
		Player.Shared.CheckCollisions();
	}
}
