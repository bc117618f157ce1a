/*
 * Keeps this object directly over its target each frame, at the height it had in Start.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    public Transform TargetToFollow;

    private float _initialY;

    private void Start()
    {
        _initialY = this.transform.position.y;
    }

	void Update()
    {
        var position = TargetToFollow.position;
        position.y = _initialY;
        this.transform.position = position;
	}
}
