using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Classe Responsvel de gerenciar estruturas e construes no jogo
/// </summary>
public class StructuresManager : MonoBehaviour {


    public static StructuresManager Shared;


    /// <summary>
    /// Created lazily on the first subscribe; until then it is null.
    /// </summary>
    List<Building> _activeBuildings;


    void Awake()
    {
        if(Shared != null && Shared != this)
        {
            Destroy(gameObject);
            return;
        }

        Shared = this;
    }

    /// <summary>
    /// Metodo static reponsavel por construir uma estrutura
    /// </summary>
    /// <param name="building">Estrutura a ser construida</param>
    public static void SubscribeBuilding(Building building)
    {
        // The manager is looked up and its list made lazily, so buildings can subscribe before or
        // after this manager's Awake.
        if (Shared == null)
            Shared = FindObjectOfType<StructuresManager>();
        if (Shared._activeBuildings == null)
        {
            Shared._activeBuildings = new List<Building>();
        }

        if (Shared._activeBuildings.Contains(building))
            return;

        Shared._activeBuildings.Add(building);
    }

    /// <summary>
    /// Metodo statick para destruir um prdio
    /// </summary>
    /// <param name="building">Prdio a ser Destruido</param>
    public static void UnsubscribeBuilding(Building building)
    {
        if (Shared._activeBuildings == null || !Shared._activeBuildings.Contains(building))
            return;

        Shared._activeBuildings.Remove(building);
    }

    /// <summary>
    /// Metodo responsvel de obter a lista de construes atuais
    /// </summary>
    /// <returns>Lista de construes</returns>
    public List<Building> GetBuildingList()
    {
        // Returns the live list, not a copy, and returns null if no building was ever subscribed.
        return _activeBuildings;
    }

}
