/*
 * Sways a tree back and forth around the world z axis, turning speed degrees per second.
 */
using UnityEngine;

public class TreeWindEffect : MonoBehaviour
{
    private int direction = 1;
    private float minAngle = 85f, maxAngle = 95f;
    private float speed = 10f;

    private void Start()
    {
        speed = Random.Range(1, 2);
        minAngle = Random.Range(8, 10);
        maxAngle = Random.Range(2f, .5f);
    }

    void Update()
    {
        var a = Vector3.Angle(transform.up, Vector3.up);
        // While direction is 1, the tilt from vertical grows until it reaches minAngle; it then
        // flips and shrinks until at or below maxAngle. Each flip draws new speed and limits.
        if (direction == 1)
        {
            if (a >= minAngle)
            {
                direction = -1;
                speed = Random.Range(1, 2);
                minAngle = Random.Range(8, 10);
                maxAngle = Random.Range(2f, .5f);
            }
        }
        else
        {
            if (a <= maxAngle)
            {
                direction = 1;
                speed = Random.Range(1, 2);
                minAngle = Random.Range(8, 10);
                maxAngle = Random.Range(2f, .5f);
            }
        }

        var r = Quaternion.AngleAxis(speed * direction * Time.deltaTime, Vector3.forward);
        transform.rotation = r * transform.rotation; // note: the order determines which coordinate system the rotation happens in
    }
}
