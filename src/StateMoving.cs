/*
 * Walks the citizen to MovementTarget when entered, and returns to idle once Movement reports the
 * walk finished.
 */
using UnityEngine;

public class StateMoving : State
{
    public Vector3 MovementTarget;
    private Movement _movement;

    public StateMoving(GameObject gameObject) : base(gameObject)
    {
        _movement = gameObject.GetComponent<Movement>();
    }

    public override void Enter()
    {
        // A zero target is read as none given, so a nearby random tile is picked; a real target at
        // the origin is treated the same way.
        if (MovementTarget == Vector3.zero)
        {
            MovementTarget = GetRandomPosition();
        }

        _movement.MoveTo(MovementTarget);
    }

    public override State Update()
    {
        // Finished is also true when no path was found, so a failed walk drops straight back to
        // idle.
        if (_movement.Finished)
        {
            return new StateIdle(this.gameObject);
        }

        return this;
    }

    private Vector3 GetRandomPosition()
    {
        // Offsets of up to two units are rounded to whole units, odd coordinates step down to
        // even, and the result is clamped into the world. From (4, y, 6) with offset (1.4, -1.6)
        // it rounds to (5, 4) and becomes (4, 4).
        var insideCircle = Random.insideUnitCircle * 2f;
        var randomTarget = this.gameObject.transform.position;
        randomTarget.x += Mathf.Round(insideCircle.x);
        randomTarget.y = this.gameObject.transform.position.y;
        randomTarget.z += Mathf.Round(insideCircle.y);

        randomTarget.x = (int)randomTarget.x % 2 == 0 ? randomTarget.x : randomTarget.x - 1;
        randomTarget.z = (int)randomTarget.z % 2 == 0 ? randomTarget.z : randomTarget.z - 1;

        randomTarget.x = randomTarget.x >= 0 ? randomTarget.x : 0;
        randomTarget.x = randomTarget.x < WorldManager.Shared.WorldWidth ? randomTarget.x : WorldManager.Shared.WorldWidth - 2;

        randomTarget.z = randomTarget.z >= 0 ? randomTarget.z : 0;
        randomTarget.z = randomTarget.z < WorldManager.Shared.WorldHeight ? randomTarget.z : WorldManager.Shared.WorldHeight - 2;

        return randomTarget;
    }
}
