/*
 * Work state in which the citizen vanishes into its workplace and is registered as on duty. It
 * leaves for idle when the job is lost, or walks home once worn out; Exit takes it off duty at the
 * workplace door.
 */
using UnityEngine;

public class StateWorking : State
{
    private Citizen _citizen;
    private float _elapsedTime;
    private GoodsProducer _provider;

    public StateWorking(GameObject gameObject) : base(gameObject)
    {
        this._citizen = gameObject.GetComponent<Citizen>();
    }

    public override void Enter()
    {
        this._elapsedTime = 0f;
        gameObject.transform.FindChild("Mesh").gameObject.SetActive(false);
        _citizen.Workplace.GoToWork(_citizen);

        _provider = _citizen.Workplace.gameObject.GetComponent<GoodsProducer>();
    }

    public override State Update()
    {
        // Stamina only drains at workplaces without a GoodsProducer, 3 points per 15 seconds, so
        // 340 lasts 114 drains, or 1710 seconds.
        if (_provider == null)
        {
            this._elapsedTime += Time.deltaTime;
            if (this._elapsedTime >= 15f)
            {
                this._elapsedTime = 0f;
                this._citizen.Stamina -= 3;

                if (this._citizen.Stamina <= 0)
                {
                    // Clamped to 0 so that, once home, the idle state sees spent stamina and
                    // chooses rest.
                    this._citizen.Stamina = 0;
                    return MoveToResidence();
                }
            }
        }

        // A removed worker has Workplace null, so Exit skips the door placement and only shows the
        // mesh again.
        if (_citizen.Workplace == null)
        {
            return new StateIdle(this.gameObject);
        }

        return this;
    }

    public override void Exit()
    {
        if (_citizen.Workplace != null)
        {
            _citizen.Workplace.ExitFromWork(_citizen);
            this._citizen.transform.position = _citizen.Workplace.gameObject.GetComponent<Building>().Door;
        }
        gameObject.transform.FindChild("Mesh").gameObject.SetActive(true);
    }

    private State MoveToResidence()
    {
        var residenceDoor = _citizen.Residence.Door;
        return new StateMoving(this.gameObject) { MovementTarget = residenceDoor };
    }
}
