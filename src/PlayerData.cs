/*
 * Holds the serializable save-game record and its helper types. PlayerData keeps placed buildings
 * keyed by building ID, and tree and stone amounts keyed by pool unique ID. It also holds
 * fixed-size counters for resources, trading goods and materials, along with audio and tutorial
 * settings. ActiveBuilding, Vector3Serializer and RawResourceData store only plain fields, so the
 * whole graph can be written by a formatter.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerData
{
    public Dictionary<int, ActiveBuilding> ActiveBuildings;
    public Dictionary<int, RawResourceData> TreesRawResourceAmount;
    public Dictionary<int, RawResourceData> StonesRawResourceAmount;

    public Vector3Serializer PlayerPosition;
    public int[] Resources;
    public int[] TradingGoods;
    public int[] Materials;
    public float Popularity;

    public float GameVersion;

    public float RawResourceRegenerationTime;

    public int CurrentTutorial;
    public bool ShowTutorial;

    public bool PlayMusic;
    public bool PlayAudios;

    public PlayerData()
    {
        ActiveBuildings = new Dictionary<int, ActiveBuilding>();
        TreesRawResourceAmount = new Dictionary<int, RawResourceData>();
        StonesRawResourceAmount = new Dictionary<int, RawResourceData>();
        // Array sizes are 3 resources, 5 trading goods and 5 materials, and the loading code reads
        // them by index at these sizes.
        Resources = new int[3];
        TradingGoods = new int[5];
        Materials = new int[5];
    }

    public void AddActiveBuildings(ActiveBuilding activeBuilding)
    {
        // Null entries and repeated IDs are ignored, so the first record for an ID stays and later
        // calls do not refresh it.
        if (activeBuilding == null || ActiveBuildings.ContainsKey(activeBuilding.ID)) return;

        ActiveBuildings.Add(activeBuilding.ID, activeBuilding);
    }

    public void SetWorkersAtWorkplace(int buildingID, int amount)
    {
        // An unknown building ID is ignored without error.
        if (ActiveBuildings.ContainsKey(buildingID))
        {
            ActiveBuildings[buildingID].CurrentWorkers = amount;
        }
    }

    public ActiveBuilding GetActiveBuilding(int buildingID)
    {
        if (ActiveBuildings != null && ActiveBuildings.ContainsKey(buildingID))
        {
            return ActiveBuildings[buildingID];
        }
        return null;
    }

    public bool RemoveActiveBuilding(int buildingID)
    {
        if (ActiveBuildings != null && ActiveBuildings.ContainsKey(buildingID))
        {
            ActiveBuildings.Remove(buildingID);
            return true;
        }
        return false;
    }

    public void SetNatureAmount(Resource[] resources)
    {
        for (int i = 0; i < resources.Length; i++)
        {
            SetRawResourceAmount(resources[i]);
        }
    }

    /// <summary>
    /// Green resources go to the tree table and every other type goes to the stone table. An
    /// existing entry is updated in place; otherwise a new one is added.
    /// </summary>
    private void SetRawResourceAmount(Resource resource)
    {
        Dictionary<int, RawResourceData> resourceStock = resource.ResourceType == ResourceType.Green
            ? TreesRawResourceAmount
            : StonesRawResourceAmount;
        int resourceID = resource.PoolItem.UniqueID;
        if (resourceStock.ContainsKey(resourceID))
        {
            resourceStock[resourceID].Amount = resource.GetCurrentAmount();
            resourceStock[resourceID].RegenerationTime = resource.RegenerationTime;
        }
        else
        {
            resourceStock.Add(resourceID, new RawResourceData(resource.GetCurrentAmount(), resource.RegenerationTime));
        }
    }
}

/// <summary>
/// Describes one placed building: its pool name and position let it be respawned, and the other
/// fields carry workplace or residence state. Fields that do not apply to the building's kind keep
/// their defaults.
/// </summary>
[Serializable]
public class ActiveBuilding
{
    public int ID;
    public string BuildingName;
    public Vector3Serializer BuildingPosition;

    //Workplace
    public int WorkersSetAmount;
    public int CurrentWorkers;
    public int[] WorkersStamina;
    public int ExtratorResourceIndex;
    public int ResidenceLevel;
    public float Progress;

    public ActiveBuilding(int id, string name, UnityEngine.Vector3 buildingPosition)
    {
        ID = id;
        BuildingName = name;
        BuildingPosition = new Vector3Serializer(buildingPosition);
    }
}

/// <summary>
/// Copies a Unity vector into three plain floats so the saved data holds no engine type; ToVector
/// builds a new Vector3 when read and refills the fields when assigned.
/// </summary>
[Serializable]
public class Vector3Serializer
{
    public float x;
    public float y;
    public float z;

    public Vector3Serializer(UnityEngine.Vector3 vector3)
    {
        Fill(vector3);
    }

    public UnityEngine.Vector3 ToVector
    {
        get { return new UnityEngine.Vector3(x, y, z); }

        set { Fill(value); }
    }

    public void Fill(UnityEngine.Vector3 v3)
    {
        x = v3.x;
        y = v3.y;
        z = v3.z;
    }
}

[Serializable]
public class RawResourceData
{
    public int Amount;
    public float RegenerationTime;

    public RawResourceData(int amount, float regenerationTime)
    {
        Amount = amount;
        RegenerationTime = regenerationTime;
    }
}
