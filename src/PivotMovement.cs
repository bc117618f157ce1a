/*
 * Holds this object's world rotation at identity every frame, whatever its parent does.
 */
using UnityEngine;

public class PivotMovement : MonoBehaviour
{
    private void Update()
    {
        transform.rotation = Quaternion.identity;
    }
}
