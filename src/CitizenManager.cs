/*
 * Keeps citizens in two lists, ActiveCitizens for idle ones and _workersCitizens for assigned
 * ones. GetNewCitizen spawns from CitizenPool into the idle list, GetUnenployedCitizen moves the
 * oldest idle citizen to workers, and FireCitizen moves one back. RemoveCitizen drops a citizen
 * from whichever list holds it. The population label shows idle and total counts, and the static
 * members all go through Shared, which Awake sets.
 */
using System.Collections.Generic;
using UnityEngine;

public class CitizenManager : MonoBehaviour
{
    public static CitizenManager Shared;

    public Pool CitizenPool;
    public Pool TrailPool;

    public List<Citizen> ActiveCitizens;

    public ResourcesPanel PopulationPanel;

    private List<Citizen> _workersCitizens;

    /// <summary>
    /// Total is idle plus working; a citizen sits in only one list at a time through these methods.
    /// </summary>
    public static int TotalCitizens { get { return Shared._workersCitizens.Count + Shared.ActiveCitizens.Count; } }
    public static int CitizensInWork { get { return Shared._workersCitizens.Count; } }

    private void Awake()
    {
        if (Shared != null)
        {
            Destroy(gameObject);
            return;
        }

        Shared = this;

        _workersCitizens = new List<Citizen>();
    }

    private void Start()
    {
        UpdateLabels();
    }

    public void UpdateLabels()
    {
        if (_workersCitizens == null || ActiveCitizens == null)
        {
            PopulationPanel.UpdatePopulationLabel(0, 0);
        }
        else
        {
            // First value is the idle count, second the total.
            PopulationPanel.UpdatePopulationLabel(ActiveCitizens.Count, ActiveCitizens.Count + _workersCitizens.Count);
        }
    }

    public void RemoveCitizen(Citizen citizen)
    {
        // A citizen in neither list only refreshes the labels.
        if (_workersCitizens.Contains(citizen))
        {
            _workersCitizens.Remove(citizen);
        }
        else if (ActiveCitizens.Contains(citizen))
        {
            ActiveCitizens.Remove(citizen);
        }

        UpdateLabels();
    }

    public static Citizen GetNewCitizen(Vector3 position)
    {
        Citizen citizen = Shared.CitizenPool.Spawn(position).transform.GetComponent<Citizen>();
        Shared.ActiveCitizens.Add(citizen);
        Shared.UpdateLabels();
        return citizen;
    }

    /// <summary>
    /// Returns null when nobody is idle; otherwise takes index 0, so the longest-listed idle
    /// citizen is hired first.
    /// </summary>
    public static Citizen GetUnenployedCitizen()
    {
        if (Shared.ActiveCitizens.Count == 0)
        {
            return null;
        }

        Citizen unemployed = Shared.ActiveCitizens[0];
        Shared.ActiveCitizens.Remove(unemployed);
        Shared._workersCitizens.Add(unemployed);

        return unemployed;
    }

    public static void FireCitizen(Citizen citizen)
    {
        if (citizen == null)
        {
            return;
        }

        // Only working citizens move back; an idle or unknown citizen is left as it is.
        if (Shared._workersCitizens.Contains(citizen))
        {
            Shared._workersCitizens.Remove(citizen);
            Shared.ActiveCitizens.Add(citizen);
            Shared.UpdateLabels();
        }
    }

    public static int GetUnenployedCitizenCount()
    {
        return Shared.ActiveCitizens.Count;
    }

    public static Workplace GetCitizenWorkplace(GameObject gameObject)
    {
        Citizen citizen = gameObject.GetComponent<Citizen>();

        return citizen.Workplace;
    }
}
