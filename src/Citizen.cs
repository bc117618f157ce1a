using UnityEngine;

/// <summary>
/// Holds a citizen's home, job and stamina; stamina is spent working and regained resting.
/// </summary>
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
        // Reset runs on every pool spawn, so MaxStamina is taken from the current Stamina value.
        _poolItem.OnSpawnDelegate += Reset;
    }

    public void GoAway()
    {
        CitizenManager.Shared.ActiveCitizens.Remove(this);
        _poolItem.Despawn();
    }

    public void Reset()
    {
        _maxStamina = this.Stamina;
        // Resting hides the mesh, so a reused citizen must show it again.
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
