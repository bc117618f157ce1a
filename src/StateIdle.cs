/*
 * Idle citizen state that decides each frame what comes next. It rests when stamina is spent and
 * heads to or starts work when employed; otherwise it wanders, with a random cooldown between
 * walks.
 */
using UnityEngine;

public class StateIdle : State
{
    private Citizen _citizen;
    delegate State ActionsDelegate();

    public StateIdle(GameObject gameObject) : base(gameObject)
    {
        this._citizen = gameObject.GetComponent<Citizen>();
    }

    public override State Update()
    {
        // Checks run in order, so a citizen with no stamina rests even if it has a job.
        if (_citizen.Stamina <= 0)
        {
            return Rest();
        }
        else if (_citizen.Stamina >= 1 && _citizen.Workplace != null)
        {
            return MoveToWorkplace();
        }
        else if (!_citizen.MovementComponent.RandomMovementCooldown)
        {
            // The cooldown starts as the walk begins, so the next idle spell cannot wander again
            // for four to six seconds.
            _citizen.MovementComponent.EnterInRandomMovementCooldown();
            return MoveToRandomPosition();
        }

        return this;
    }

    private State MoveToRandomPosition()
    {
        return new StateMoving(this.gameObject);
    }

    private State MoveToWorkplace()
    {
        var workplace = CitizenManager.GetCitizenWorkplace(gameObject);
        // Without a workplace object the citizen simply stays idle this frame.
        if (workplace == null)
        {
            return this;
        }

        var destinty = workplace.GetComponent<Building>().Door;
        // Within 1.5 units of the workplace door counts as arrived and work starts; otherwise the
        // citizen walks to the door first.
        if (Vector3.Distance(this.gameObject.transform.position, destinty) <= 1.5f)
        {
            return new StateWorking(this.gameObject);
        }

        return new StateMoving(this.gameObject) { MovementTarget = destinty };
    }

    private State Rest()
    {
        return new StateResting(this.gameObject);
    }
}
