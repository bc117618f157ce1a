/*
 * Base for buildings that take citizens. workers holds everyone assigned and onWork those
 * currently inside, and AddWorker, RemoveWorker, GoToWork and ExitFromWork keep the two in step.
 * Each change to the assigned count is written to the player's data and toggles the building's
 * no-worker warning. Subclasses call SetupWorkplace first, then CheckWorkStatus to drive animation
 * and particles and CalculateProductionProgress to advance production, which runs faster when
 * fully staffed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Workplace : MonoBehaviour
{
	public WorkplaceType WorkplaceType;

	public int MaxWorkers;
	
	/// <summary>
	/// A citizen enters onWork only while also in this list, since GoToWork and ExitFromWork both
	/// require it.
	/// </summary>
	protected List<Citizen> workers = new List<Citizen>();
    protected List<Citizen> onWork = new List<Citizen>();
    protected float productionProgress = 0.0f;

    protected Building building;
    protected ProductionIcon productionIcon;
    
    /// <summary>
    /// Last status pushed to the animator and particles, so CheckWorkStatus acts only on a change.
    /// </summary>
    private bool _isWorking = false;
    private Animator _animator;

    private ParticleControl _particleControl;

    public float ProductionProgress
    {
        get { return productionProgress; }
    }

    public bool IsWorking
    {
        get
        {
        	// A residence always counts as working, whoever is inside.
        	if (this.WorkplaceType == WorkplaceType.Residence)
        	{
        		return true;
        	}
        	
            return onWork != null && onWork.Count > 0;
        }
    }

    /// <summary>
    /// Number of citizens registered at the workplace
    /// </summary>
    public int WorkersCount
    {
        get
        {
            return workers == null ? 0 : workers.Count;
        }
    }
    
    /// <summary>
    /// Citizens currently working at the building
    /// </summary>
    public List<Citizen> CurrentWorkers
    {
    	get
    	{
    		return onWork;
    	}
    }

	public Building Building
    {
        get { return building; }
    }

	/// <summary>
	/// Set once a workplace with more than one slot is full, and cleared by any removal; it raises
	/// the production rate by half.
	/// </summary>
	public bool MaxProduction
    {
        get;
        set;
    }

    protected void SetupWorkplace(WorkplaceType workplaceType)
    {
        this.WorkplaceType = workplaceType;

        building = gameObject.GetComponent<Building>();
        // Needs a child named Mesh; FindChild returns null without it.
        _animator = transform.FindChild("Mesh").GetComponent<Animator>();
        _particleControl = transform.FindChild("Mesh").GetComponent<ParticleControl>();

        var productionIconGo = transform.FindChild("ProductionIcons");
        if (productionIconGo != null)
        {
            productionIcon = productionIconGo.GetComponent<ProductionIcon>();
        }

        // A workplace with no workers starts with its warning raised, unless the building has no
        // Warnings.
        if (workers.Count <= 0 && building.Warnings != null && !building.Warnings.NoWorkerStatus)
        {
            building.Warnings.SetNoWorker(true);
        }
    }

    public void SetProductionValue(float value)
    {
        productionProgress = value;
    }

    #region Worker Methods

    /// <summary>
    /// Adds a worker to the stash.
    /// </summary>
    /// <param name="citizen">Citizen to be added</param>
    public void AddWorker(Citizen citizen)
    {
        if (citizen == null)
        {
            return;
        }

        if (workers == null)
            workers = new List<Citizen>(this.MaxWorkers);

        // A full workplace turns the citizen away, back to the idle ones, its Workplace unchanged.
        if (workers.Count == this.MaxWorkers)
        {
            CitizenManager.FireCitizen(citizen);
            return;
        }
        
        citizen.Workplace = this;
        workers.Add(citizen);
        // With MaxWorkers 3, the third added worker sets MaxProduction; a single-slot workplace
        // never sets it.
        if (this.MaxWorkers > 1 && workers.Count >= this.MaxWorkers)
        {
        	MaxProduction = true;
        }
        // The saved count is keyed by the building's UniqueID and written after every accepted
        // add.
        PlayerDataManager.Shared.Data.SetWorkersAtWorkplace(this.building.UniqueID, this.workers.Count);
        if (workers.Count > 0 && building.Warnings.NoWorkerStatus) 
        {
            building.Warnings.SetNoWorker(false);
        }
    }

    /// <summary>
    /// Removes a worker from the workplace.
    /// </summary>
    public Citizen RemoveWorker()
    {
    	Citizen result = null;
    	// Takes the earliest-added worker; with none, a warning message is shown and null is
    	// returned.
    	if (workers.Count > 0) 
		{
			result = workers[0];
			RemoveWorker(result);
		}
		else
		{
			WarningPanel.ShowMessage("WARNING_NO_WORKER");
		}
		
		return result;
    }
    
    protected void CalculateProductionProgress()
    {
    	// Adds elapsed seconds, times 1.5 at full staff: two seconds raise progress by 2, or by 3
    	// with MaxProduction.
    	productionProgress = MaxProduction ? productionProgress + (Time.deltaTime * 1.5f) : productionProgress + Time.deltaTime;
    }

    /// <summary>
    /// Removes the worker from the workplace.
    /// </summary>
    /// <param name="citizen">The citizen to be removed.</param>
    public void RemoveWorker(Citizen citizen)
    {
        // A citizen not assigned here changes nothing, apart from possibly raising the warning
        // when the list is empty.
        if (workers.Count > 0 && workers.Contains(citizen))
        {
        	// Taking the citizen off duty first keeps onWork free of anyone no longer assigned.
        	ExitFromWork(citizen);
            citizen.Workplace = null;
            workers.Remove(citizen);
            MaxProduction = false;
            PlayerDataManager.Shared.Data.SetWorkersAtWorkplace(this.building.UniqueID, this.workers.Count);
        }

        if (workers.Count <= 0 && !building.Warnings.NoWorkerStatus)
        {
            building.Warnings.SetNoWorker(true);
        }
    }

    /// <summary>
    /// Removes the worker from the workplace and fire the citizen.
    /// </summary>
    /// <param name="citizen">The citizen to be removed.</param>
    public void ForceRemoveWorker(Citizen citizen)
    {
        // The citizen is fired even when it was not assigned here.
        RemoveWorker(citizen);
        CitizenManager.FireCitizen(citizen);
    }
    
    public bool GoToWork(Citizen citizen)
    {
    	// Refuses citizens not assigned here and those already inside, so no one is counted twice;
    	// true means the citizen was added.
    	if (!workers.Contains(citizen) || onWork.Contains(citizen))
    	{
    		return false;
    	}
    	
    	SoundEffectsManager.Shared.PlaySound(AudioClipName.PopIn);
    	onWork.Add(citizen);
    	return true;
    }
    
    public bool ExitFromWork(Citizen citizen)
    {
    	if (!workers.Contains(citizen) || !onWork.Contains(citizen))
    	{
    		return false;
    	}
    	
    	SoundEffectsManager.Shared.PlaySound(AudioClipName.PopOut);
    	onWork.Remove(citizen);
    	return true;
    }

    #endregion

    protected void ResetWorkplace()
    {
        if (workers != null && workers.Count > 0)
        {
            // Runs backwards because ForceRemoveWorker removes entries from workers during the
            // loop.
            for (int i = workers.Count - 1; i >= 0; i--)
            {
                ForceRemoveWorker(workers[i]);
            }
        }

        if (workers != null)
        {
            workers.Clear();
            onWork.Clear();
        }
    }

    protected virtual void CheckWorkStatus()
    {
        // A change switches the particles and the Working animator flag together, each only if
        // SetupWorkplace found it.
        if (IsWorking != _isWorking)
        {
            _isWorking = IsWorking;
            if (_particleControl != null)
            	_particleControl.SetParticleSystem(_isWorking);
            if (_animator != null)
                _animator.SetBool("Working", _isWorking);
        }
    }
}
