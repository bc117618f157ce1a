/*
 * Pooled citizen that holds its home, job and stamina. GoAway and Despawn both return it to the
 * pool, and Despawn also drops its Residence and Workplace.
 */
using UnityEngine;

public class Citizen : MonoBehaviour
{
    public Residence Residence;
    public Workplace Workplace;
    public Movement MovementComponent;
    public int Stamina = 340;
    private int _maxStamina;

    private PoolItem _poolItem;

    public int MaxStamina
    {
        get { return _maxStamina; }
    }

    private void Awake()
    {
        MovementComponent = transform.GetComponent<Movement>();

        _poolItem = transform.GetComponent<PoolItem>();
        // The inspector value of Stamina becomes the maximum, which resting clamps to and Reset
        // restores.
        _maxStamina = Stamina;
        // Reset runs on every pool spawn, so a reused citizen starts again with full stamina.
        _poolItem.OnSpawnDelegate += Reset;
    }

    public void GoAway()
    {
        CitizenManager.Shared.ActiveCitizens.Remove(this);
        _poolItem.Despawn();
    }

    public void Reset()
    {
        this.Stamina = _maxStamina;
        // Brings back the mesh that the resting and working states hide.
        this.transform.FindChild("Mesh").gameObject.SetActive(true);
    }

    public void Despawn()
    {
        CitizenManager.Shared.RemoveCitizen(this);
        this.Residence = null;
        this.Workplace = null;
        _poolItem.Despawn();
    }
}
