/*
 * Runs a citizen's state machine: each frame the current state's Update names the next state, and
 * a pool spawn resets the machine to idle.
 */
using UnityEngine;

public class Brain : MonoBehaviour
{
    public State CurrentState;

    private void Awake()
    {
        var pool = transform.GetComponent<PoolItem>();
        if (pool != null)
        {
            pool.OnSpawnDelegate += ResetComponent;
        }
    }

    void Update()
    {
        if (CurrentState != null)
        {
            var state = CurrentState.Update();
            // Identity is compared, not type, so a fresh instance of the same state still gets
            // Exit and Enter.
            if (!ReferenceEquals(CurrentState, state))
            {
                CurrentState.Exit();
                CurrentState = state;
                CurrentState.Enter();
            }
        }
    }

    public void ResetComponent()
    {
        CurrentState = new StateIdle(this.gameObject);
    }
}
