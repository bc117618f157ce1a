using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Manager responsavel de controlar o usuario
/// </summary>
public class WorkerManager : MonoBehaviour
{
	/// <summary>
	/// Referencia do Manager atual
	/// </summary>
	public static WorkerManager Shared;
	
	/// <summary>
	/// Workplace Atual
	/// </summary>
	public Workplace CurrentWorkplace;

    /// <summary>
    /// Variavel que indica que qualquer acao esta em delay
    /// </summary>
    bool _inCooldown = false;
	/// <summary>
	/// Metodo Awake
	/// </summary>
	void Awake()
	{
        if (Shared != null)
        {
            Destroy(gameObject);
            return;
        }

        Shared = this;
	}

    /// <summary>
    /// Corrotina de delay de acao de usurio
    /// </summary>
    /// <returns></returns>
    IEnumerator ClickCooldown()
    {
        _inCooldown = true;
        yield return new WaitForSeconds(0.5f);
        _inCooldown = false;
    }

	/// <summary>
	/// Metodo para adicionar um novo usuario
	/// </summary>
	public void AddWorker()
	{
		// Clicks within half a second of the last one are ignored.
		if(CurrentWorkplace != null && !_inCooldown)
		{
            // The cooldown starts even when no citizen is available.
            StartCoroutine(ClickCooldown());
			Citizen citizen = CitizenManager.GetUnenployedCitizen();
			
			if(citizen != null)
			{
				CurrentWorkplace.AddWorker(citizen);
                CitizenManager.Shared.UpdateLabels();
			}
			else
			{
				WarningPanel.ShowMessage("WARNING_NO_POPULATION");
			}
		}

        // Runs on every call, including ignored clicks, so the count always shows the current
        // state.
        WorkersPanel.Shared.UpdateWorkersCount();
    }
	
	/// <summary>
	/// Metodo para remover usurio
	/// </summary>
	public void RemoveWorker()
	{
		if(CurrentWorkplace != null && !_inCooldown)
		{
            StartCoroutine(ClickCooldown());

            Citizen citizen = CurrentWorkplace.RemoveWorker();
			// The removed citizen goes back to unemployed; it may be null if the workplace had no
			// workers.
			CitizenManager.FireCitizen(citizen);
		}

        WorkersPanel.Shared.UpdateWorkersCount();
    }
	
	/// <summary>
	/// Forca a adicao de um novo trabalhador em um trabalho
	/// </summary>
	/// <returns>
	/// Citizen contratado
	/// </returns>
	/// <param name='workplace'>
	/// Workplace
	/// </param>
	public Citizen ForceAddWorker(Workplace workplace)
	{
		// Skips the cooldown and the warning message; returns null when nobody is unemployed.
		Citizen worker = CitizenManager.GetUnenployedCitizen();
		
		if(worker == null)
		{
			return null;
		}
		
		// Moves the citizen onto the workplace at once, with no walking.
		worker.transform.position = workplace.transform.position;
		workplace.AddWorker(worker);
		CitizenManager.Shared.UpdateLabels();

		return worker;
	}

	/// <summary>
	/// Metodo responsvel de Abrir o painel de usuario
	/// </summary>
	/// <param name='workplace'>
	/// Workplace
	/// </param>
	public bool OpenPanels(Workplace workplace)
	{
        if (workplace == null)
            return false;
		// The workers panel opens even for workplace types without a specific panel, and then
		// false is returned.
		WorkersPanel.Shared.OpenPanel(workplace);
		switch(workplace.WorkplaceType)
		{
    		case WorkplaceType.GoodsProducer:
    			GoodsProducerPanel.Shared.OpenPanel(workplace.GetComponent<GoodsProducer>());
                return true;
    		
    		case WorkplaceType.MaterialProducer:
    			MaterialsProducerPanel.Shared.OpenPanel(workplace.GetComponent<MaterialsProducer>());
                return true;
    		
    		case WorkplaceType.Extractor:
    			ExtratorPanel.Shared.OpenPanel(workplace.GetComponent<Extractor>());
                return true;
    		
    		case WorkplaceType.Monolith:
    			MonolithPanel.Shared.OpenPanel(workplace.GetComponent<Monolith>());
                return true;
		}
        return false;
	}
	
	/// <summary>
	/// Metodo responsvel de fechar o painel de Usuario
	/// </summary>
	/// <param name='workplace'>
	/// Workplace
	/// </param>
	public bool ClosePanels(Workplace workplace)
	{
		// Unlike OpenPanels, there is no null check; a null workplace throws here.
		WorkersPanel.Shared.ClosePanel();
		switch(workplace.WorkplaceType)
		{
			case WorkplaceType.GoodsProducer:
			GoodsProducerPanel.Shared.ClosePanel();
				return true;
			
			case WorkplaceType.MaterialProducer:
			MaterialsProducerPanel.Shared.ClosePanel();
				return true;
			
			case WorkplaceType.Extractor:
			ExtratorPanel.Shared.ClosePanel();
				return true;
			
			case WorkplaceType.Monolith:
			MonolithPanel.Shared.ClosePanel();
				return true;
		}
        return false;
	}
}
