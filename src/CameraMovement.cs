using UnityEngine;

public class CameraMovement : MonoBehaviour
{
	/// <summary>
	/// Max drag velocity.
	/// </summary>
	private const float _maxDragVelocity = 2f;

    /// <summary>
    /// Idle, Pan and Rotating are given explicit values, with Idle at -1.
    /// </summary>
    enum CameraStatus
    {
        Idle = -1,
        Pan = 0,
        Rotating = 1
    }

    /// <summary>
    /// Shared instance.
    /// </summary>
    public static CameraMovement Shared;

    /// <summary>
    /// The speed of the drag.
    /// </summary>
    public float PanSpeed;

    private Rigidbody _rigidBody;

    /// <summary>
    /// Use tap settings with drag (free camera) or not with tap.
    /// </summary>
    [SerializeField] private bool _useTapSettings = true;

    public bool UseTapSettings 
    { 
        get { return _useTapSettings; }
        // Changing the tap setting always turns off follow mode.
        set { _useTapSettings = value; FollowMovement.Shared.AllowFollow = false; }
    }

    private void Awake()
    {
        // A second instance destroys its own object and leaves Shared as it is.
        if (Shared != null)
        {
            Destroy(this.gameObject);
            return;
        }

        Shared = this;

        _rigidBody = transform.GetComponent<Rigidbody>();
    }

    private void Update()
    {
		// Clamps drag speed to PanSpeed each frame.
		if (_rigidBody.velocity.magnitude > PanSpeed)
		{
			_rigidBody.velocity = _rigidBody.velocity.normalized * PanSpeed;
		}

        // In tap mode the camera stops dead while building.
        if (Builder.Shared.InBuildMode && _useTapSettings)
        {
            if (_rigidBody.velocity.magnitude > 0)
            {
                _rigidBody.velocity = Vector3.zero;
            }
        }
    }
}
