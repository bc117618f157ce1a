/*
 * Rest state that hides the citizen and adds 2 stamina each second until the maximum is reached.
 * It then returns to idle, placing the citizen at its residence door.
 */
using UnityEngine;

public class StateResting : State
{
    private Citizen _citizen;
    private float _elapsedTime;

    public StateResting(GameObject gameObject) : base(gameObject)
    {
        this._citizen = gameObject.GetComponent<Citizen>();
    }

    public override void Enter()
    {
        this._elapsedTime = 0f;
        gameObject.transform.FindChild("Mesh").gameObject.SetActive(false);
    }

    public override State Update()
    {
        this._elapsedTime += Time.deltaTime;
        // From 0 stamina with a maximum of 340, this takes 170 one-second ticks.
        if (this._elapsedTime >= 1f)
        {
            this._elapsedTime = 0f;
            this._citizen.Stamina += 2;

            if (this._citizen.Stamina >= this._citizen.MaxStamina)
            {
                this._citizen.Stamina = this._citizen.MaxStamina;
                return new StateIdle(this.gameObject);
            }
        }

        return this;
    }

    public override void Exit()
    {
        // Exit needs a Residence, since the citizen is moved to its door.
        this._citizen.transform.position = _citizen.Residence.Door;
        gameObject.transform.FindChild("Mesh").gameObject.SetActive(true);
    }
}
