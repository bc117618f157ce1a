/*
 * Singleton that smooth-damps this object toward a target each frame, optionally keeping its own
 * height.
 */
using UnityEngine;

public class FollowMovement : MonoBehaviour
{
    public static FollowMovement Shared;
    public Transform TargetToFollow;
    public float DampTime;
    public bool LockYAxis;
    public bool AllowFollow = true;
    private Vector3 _velocty;

    private void Awake()
    {
        if (Shared != null)
        {
            Destroy(this.gameObject);
            return;
        }

        Shared = this;
    }

    void Update()
    {
        // Following runs when AllowFollow is set or the camera uses tap mode. Setting
        // UseTapSettings clears AllowFollow, so in free mode following stops until AllowFollow is
        // set again.
        if (AllowFollow || CameraMovement.Shared.UseTapSettings)
        {
            if (TargetToFollow)
            {
                // Transforming the local origin gives the target's world position.
                Vector3 point = TargetToFollow.TransformPoint(new Vector3(0f, 0f, 0f));

                if (LockYAxis)
                {
                    point.y = this.transform.position.y;
                }

                transform.position = Vector3.SmoothDamp(transform.position, point, ref _velocty, DampTime);
            }
        }
    }
}
