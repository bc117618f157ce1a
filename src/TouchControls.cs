/*
 * Singleton that turns raw mouse or touch input into taps, holds and swipes. While BlockInput is
 * false, Update uses touch handling on Android and iPhone, or on any platform when SimulateDevice
 * is set, and mouse handling otherwise. Each handler records the start and end positions and how
 * long the press lasts. On release, CheckSwipeGesture may reclassify the press as a swipe, and
 * ProcessInputs dispatches by type and resets the state. A tap can complete a building in build
 * mode and then moves the player, while swipes drive build mode through BuilderManager.
 */
using UnityEngine;
using UnityEngine.UI; // New UI namespace.
using UnityEngine.EventSystems; // New UI namespace.

public class TouchControls : MonoBehaviour
{
	public static TouchControls Shared;

	/// <summary>
	/// Seconds a press must last to count as a hold; the default is 5.
	/// </summary>
	public float MinTimeToHold = 5;
	
	private InputType		_currentInputType;
	private SwipeDirection	_currentSwipeDirection;
	/// <summary>
	/// Set from Vector3.zero through the implicit conversion; CheckSwipeGesture treats a zero
	/// position as not recorded.
	/// </summary>
	private Vector2			_startPosition = Vector3.zero;
	private Vector2			_endPosition = Vector3.zero;
	
	/// <summary>
	/// Starts true, so no input is read until something such as TutorialWindow.CloseWindow sets it
	/// to false.
	/// </summary>
	public bool				BlockInput = true;
	/// <summary>
	/// When true, touch handling is used on every platform, so mouse input is never read.
	/// </summary>
	public bool				SimulateDevice = true;
	private float			_elapsedTime;
	private bool			_overGui;
	
	/// <summary>
	/// Set only through OverGui; while it is true, CheckTouchInput ignores every touch, releases
	/// included.
	/// </summary>
	public static bool IsOverGUI { get { return Shared._overGui; } }
	
	private void Awake()
	{
		if (Shared != null)
		{
			Destroy (gameObject);
			return;
		}
		
		Shared = this;
	}
	
	private void Update()
	{
		if (!BlockInput)
		{
			if (!SimulateDevice)
			{
				if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
				{
					CheckTouchInput();
				}
				else
				{
					CheckMouseInput();
				}
			}
			else
			{
				CheckTouchInput();
			}
		}
	}
	
	private void CheckMouseInput()
	{
		// The mouse path does not zero _elapsedTime on press; it relies on ResetValues from the
		// previous release.
		if (Input.GetMouseButtonDown(0))
		{
			_startPosition = Input.mousePosition;
			_currentInputType = InputType.Touch;
		}
		if (Input.GetMouseButton(0))
		{
			_endPosition = Input.mousePosition;
		
			// Once the press is a Hold, time stops counting; for example, with MinTimeToHold at 5,
			// a button held over frames totalling 5 seconds becomes a Hold.
			if (_currentInputType != InputType.Hold)
			{
				_elapsedTime += Time.deltaTime;
				_currentInputType = (_elapsedTime >= MinTimeToHold) ? InputType.Hold : _currentInputType;
			}
		}
		if (Input.GetMouseButtonUp(0))
		{
			// Only a press that moved and is still a Touch may become a swipe, so a mouse hold is
			// never reclassified.
			if (_startPosition != _endPosition && _currentInputType == InputType.Touch)
			{
				CheckSwipeGesture();
			}
			
			ProcessInputs();
		}
	}
	
	private void CheckTouchInput()
	{
		// Touches are ignored while the pointer is over a UI element or OverGui is set.
		if (!_overGui && !EventSystem.current.IsPointerOverGameObject())
		{
			if (Input.touchCount > 0)
			{
				// Only the first touch is read; other fingers are ignored.
				Touch touch = Input.GetTouch(0);
				
				switch (touch.phase) 
				{
					case TouchPhase.Began:
						_elapsedTime = 0;
						_startPosition = touch.position;
						_endPosition = touch.position;
						_currentInputType = InputType.Touch;
						break;
						
			        case TouchPhase.Stationary:
						_endPosition = touch.position;		
						// C# needs goto case here so that Stationary shares the Moved handling.
						goto case TouchPhase.Moved;
					
					case TouchPhase.Moved:							
						_endPosition = touch.position;
						// Hold time grows while the finger stays down, moving or still.
						_elapsedTime += Time.deltaTime;
					
						if (_elapsedTime >= MinTimeToHold)
						{
							_currentInputType = InputType.Hold;
						}
						break;				
					
					case TouchPhase.Ended:						
						// Unlike the mouse path, every touch release is tested for a swipe, holds
						// included, so a long press that also moved far enough becomes a swipe.
						CheckSwipeGesture();
						ProcessInputs();					
						break;
				}
			}
		}
	}

	private void CheckSwipeGesture()
	{
		// A zero start or end means no position was recorded, so no swipe is considered.
		if (_startPosition != _endPosition && _startPosition != Vector2.zero && _endPosition != Vector2.zero)
		{
			// direction points from the end back to the start, so the labels are inverted against
			// it: a finger moving up the screen gives a direction near -Vector2.up and is classed
			// Up. A swipe needs a dot product above 0.8, which is within about 37 degrees of an
			// axis, and a length over 20 pixels; anything else keeps its type.
			Vector2 direction = (_startPosition - _endPosition).normalized;
			
			if (Vector2.Dot(direction, Vector2.up) > 0.8f && Vector2.Distance(_startPosition, _endPosition) > 20)
			{
				_currentInputType = InputType.Swipe;
				_currentSwipeDirection = SwipeDirection.Down;
			}
			else if (Vector2.Dot(direction, -Vector2.up) > 0.8f && Vector2.Distance(_startPosition, _endPosition) > 20)
			{
				_currentInputType = InputType.Swipe;
				_currentSwipeDirection = SwipeDirection.Up;
			}
			else if (Vector2.Dot(direction, Vector2.right) > 0.8f && Vector2.Distance(_startPosition, _endPosition) > 20)
			{
				_currentInputType = InputType.Swipe;
				_currentSwipeDirection = SwipeDirection.Left;
			}
			else if (Vector2.Dot(direction, -Vector2.right) > 0.8f && Vector2.Distance(_startPosition, _endPosition) > 20)
			{
				_currentInputType = InputType.Swipe;
				_currentSwipeDirection = SwipeDirection.Right;
			}
		}
	}
	
	private void ProcessInputs()
	{		
		// A type with no case does nothing, but the state is still reset afterwards.
		switch (_currentInputType) 
		{
			case InputType.Touch:
				ProcessTouchInput();
				break;
				
			case InputType.Hold:
				ProcessHoldInput();
				break;
				
			case InputType.Swipe:
				ProcessSwipeInput();
				break;		   
		}

		ResetValues();
	}
	
	private void ProcessHoldInput()
	{
		Debug.Log ("Hold");
	}
	
	private void ProcessSwipeInput()
	{		
		switch (_currentSwipeDirection) 
		{
			// Up enters build mode and Down finishes it only under tap settings, while Left and
			// Right cycle buildings whenever build mode is on.
			case SwipeDirection.Up:
				if (CameraMovement.Shared.UseTapSettings)
				{
					if (!Builder.Shared.InBuildMode)
					{
						BuilderManager.Shared.PrepareToBuilding();
					}
				}
				break;
				
			case SwipeDirection.Down:
				if (CameraMovement.Shared.UseTapSettings)
				{
					if(Builder.Shared.InBuildMode)
					{
						BuilderManager.Shared.FinishBuildingProcess();
					}
				}
				break;
				
			case SwipeDirection.Left:
				if(Builder.Shared.InBuildMode)
				{
					BuilderManager.Shared.ShowPreviewBuilding();
				}
				break;
				
			case SwipeDirection.Right:
				if(Builder.Shared.InBuildMode)
				{
					BuilderManager.Shared.ShowNextBuilding();
				}
				break;				
		}
	}
	
	private void ProcessTouchInput()
	{
		if (Builder.Shared.InBuildMode)
		{
			// The ray uses the press start position, and touching an object tagged Player
			// completes the building; player movement is still checked afterwards.
			Ray ray = Camera.main.ScreenPointToRay( _startPosition );
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit) && hit.transform.tag == "Player")
			{
				BuilderManager.Shared.CompleteBuildingProcess();
			}
		}
		
		CheckPlayerMovement();
	}

	private void ResetValues()
	{
		_currentSwipeDirection	= SwipeDirection.Nothing;
		_currentInputType 		= InputType.Nothing;
		_startPosition 			= Vector2.zero;
		_endPosition 			= Vector2.zero;
		_elapsedTime			= 0;
	}
	
	private void CheckPlayerMovement()
	{
		// Taps on UI elements do not move the player.
		if (EventSystem.current.IsPointerOverGameObject())
		{
			return;
		}
		
		if (!Builder.Shared.InBuildMode)
		{
			Ray ray = Camera.main.ScreenPointToRay( _startPosition );
			RaycastHit hit;
	        if (Physics.Raycast(ray, out hit))
	        {
				// A hit on layer 12 sends the player to that object's position instead of the hit
				// point.
				if (hit.transform.gameObject.layer == 12)
				{
					Player.PlayerMovement.GoToTouchPosition(hit.transform.position);
				}
				else
				{
					Player.PlayerMovement.GoToTouchPosition(hit.point);
				}
			}
		}
	}

	/// <summary>
	/// Sets the flag that makes CheckTouchInput ignore touches.
	/// </summary>
	public void OverGui (bool status)
	{
		_overGui = status;
	}
}
