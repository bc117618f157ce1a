/*
 * Base for citizen states: Update returns the next state, or itself to stay.
 */
using UnityEngine;

public abstract class State
{
    public GameObject gameObject;
    
    protected State(GameObject gameObject)
    {
        this.gameObject = gameObject;
    }

    public abstract State Update();
    public virtual void Enter() { }
    public virtual void Exit() { }
}
