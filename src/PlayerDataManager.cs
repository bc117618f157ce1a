/*
 * Saves and restores the game to a single binary file under Application.persistentDataPath. Other
 * systems keep Data current during play through the Create* and RemoveBuildingData calls. SaveGame
 * then adds snapshot values such as player position, popularity, production progress and the audio
 * and tutorial settings, and writes the whole record with BinaryFormatter. Saving runs on a timer
 * while the game is running, when the app pauses, and on exit. LoadGame restores world state in a
 * fixed order and then unblocks input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

public class PlayerDataManager : MonoBehaviour
{
    public Button LoadGameButton;
    public float GameVersion = 104F;
    public float MinGameVersionCompatible = 104F;
    public float SaveGameTime = 10F;

    public static PlayerDataManager Shared;
    /// <summary>
    /// The same name is joined to persistentDataPath in every method, making this the one save
    /// slot.
    /// </summary>
    private string _fileName = "gameSave.dat";
    public PlayerData Data;

    /// <summary>
    /// Pairs each saved record with the building spawned from it, so LoadWorkers can run once all
    /// buildings exist.
    /// </summary>
    private Dictionary<ActiveBuilding, Building> _buildingsLoaded;

    public bool LoadFinished;
    private float _elapsedTime;
    private bool _isSaving;

    void Awake()
    {
        if (Shared != null)
        {
            Destroy(gameObject);
            return;
        }

        Shared = this;
        // Selects Mono's reflection-based serializer; setting it in Awake puts it in place before
        // Start's first deserialization.
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        Data = new PlayerData();
    }

    void Start()
    {
        // LoadVersion runs first, so a save that fails to deserialize or is too old has already
        // been deleted before the button state and audio settings are read from the file.
        LoadVersion();
        LoadGameButton.interactable = File.Exists(Application.persistentDataPath + Path.DirectorySeparatorChar + _fileName);
        if (LoadGameButton.interactable)
        {
            LoadAudioData();
        }
    }

    public void Update()
    {
        if (GameManager.CurrentGameCondition == GameCondition.Running)
        {
            if (!_isSaving)
            {
                // The timer advances only while the game is running and not saving, and resets to
                // zero before each save; with SaveGameTime 10 a save happens every 10 seconds of
                // scaled time.
                _elapsedTime += Time.deltaTime;
                if (_elapsedTime >= SaveGameTime)
                {
                    _elapsedTime = 0;
                    SaveGame();
                }
            }
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Going to the background while running stops coroutines and forces an immediate save.
        if (pauseStatus && GameManager.CurrentGameCondition == GameCondition.Running)
        {
            StopAllCoroutines();
            SaveGame();
        }
    }

    public void OverrideData()
    {
        // Deletes the save, if there is one, so the next game starts without it.
        if (File.Exists(UnityEngine.Application.persistentDataPath + System.IO.Path.DirectorySeparatorChar + _fileName))
        {
            File.Delete(UnityEngine.Application.persistentDataPath + System.IO.Path.DirectorySeparatorChar + _fileName);
        }
    }

    public bool DataExist()
    {
        return File.Exists(UnityEngine.Application.persistentDataPath + System.IO.Path.DirectorySeparatorChar + _fileName);
    }

    public void ExitGame()
    {
        StopAllCoroutines();
        SaveGame();
        // The time scale is reset to 1 before scene 0 reloads, so a paused clock is not carried
        // into the menu.
        Time.timeScale = 1.0F;
        Application.LoadLevel(0);
    }

    public void SaveGame()
    {
        _isSaving = true;
        // These values are captured only at save time; buildings, resources and nature amounts are
        // already in Data from earlier Create* calls. File.Create replaces the previous file.
        Data.GameVersion = GameVersion;
        Data.PlayerPosition = new Vector3Serializer(Player.Shared.transform.position);
        Data.Popularity = PopularityManager.Shared.PopularityLevel;
        UpdateProductionAndConsumationLevel();
        Data.PlayMusic = SoundEffectsManager.Shared.PlayMusic;
        Data.PlayAudios = SoundEffectsManager.Shared.PlayAudioEffects;
        Data.ShowTutorial = TutorialSystem.Shared.ShowTutorial;
        Data.CurrentTutorial = TutorialSystem.Shared.CurrentTutorial;

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + Path.DirectorySeparatorChar + _fileName);
        bf.Serialize(file, Data);
        file.Close();
        _isSaving = false;
    }

    public void CreateBuildingData(Building building)
    {
        if (building == null) return;

        // The pool's name is stored as BuildingName, which LoadBuildings uses to find the pool to
        // spawn from.
        var activeBuilding = new ActiveBuilding(building.UniqueID, building.PoolItem.MyPool.name, building.transform.position);
        var workplace = building.GetComponent<Workplace>();
        if (workplace != null)
        {
            activeBuilding.WorkersSetAmount = workplace.MaxWorkers;
            activeBuilding.CurrentWorkers = workplace.WorkersCount;
            activeBuilding.Progress = workplace.ProductionProgress;
            // The stamina array is sized from WorkersCount, and an index is copied only where it
            // exists in both the array and the workplace's CurrentWorkers list: with WorkersCount
            // 3 and two listed workers, entry 2 stays 0.
            activeBuilding.WorkersStamina = new int[activeBuilding.CurrentWorkers];
            for (int i = 0; i < activeBuilding.CurrentWorkers; i++)
            {
                if (i < activeBuilding.WorkersStamina.Length && i < workplace.CurrentWorkers.Count)
                {
                    activeBuilding.WorkersStamina[i] = workplace.CurrentWorkers[i].Stamina;
                }
            }
            var extrator = workplace.GetComponent<Extractor>();
            if (extrator != null)
            {
                activeBuilding.ExtratorResourceIndex = extrator.CurrentResourceIndex;
            }
        }

        // If the ID is already registered, the earlier record is kept.
        Data.AddActiveBuildings(activeBuilding);
    }

    public void RemoveBuildingData(Building building)
    {
        // IDs that are not registered are ignored by RemoveActiveBuilding.
        Data.RemoveActiveBuilding(building.UniqueID);
    }

    /// <summary>
    /// Refreshes progress for workshops, and progress plus level for residences, touching only
    /// buildings already registered in Data; other building types keep what was recorded.
    /// </summary>
    public void UpdateProductionAndConsumationLevel()
    {
        var buildings = StructuresManager.Shared.GetBuildingList();
        if (buildings != null)
        {
            if (buildings.Count > 0)
            {
                for (int i = 0; i < buildings.Count; i++)
                {
                    if (buildings[i].Type == BuildingType.Workshop)
                    {
                        var workplace = buildings[i].transform.GetComponent<Workplace>();
                        if (workplace != null)
                        {
                            if (Data.ActiveBuildings.ContainsKey(buildings[i].UniqueID))
                            {
                                Data.ActiveBuildings[buildings[i].UniqueID].Progress = workplace.ProductionProgress;
                            }
                        }
                    }
                    else if (buildings[i].Type == BuildingType.Residence)
                    {
                        var residence = buildings[i].transform.GetComponent<Residence>();
                        if (residence != null)
                        {
                            if (Data.ActiveBuildings.ContainsKey(buildings[i].UniqueID))
                            {
                                Data.ActiveBuildings[buildings[i].UniqueID].Progress = residence.Progress;
                                Data.ActiveBuildings[buildings[i].UniqueID].ResidenceLevel = residence.Level;
                            }
                        }
                    }
                }
            }
        }
    }

    public void CreateNatureData(Resource[] resources)
    {
        Data.SetNatureAmount(resources);
    }

    public void CreateResourcesData(int[] currentResources)
    {
        // Popularity is captured here as well. currentResources must hold at least three entries,
        // the length Array.Copy is asked to copy.
        Data.Popularity = PopularityManager.Shared.PopularityLevel;
        Data.Resources = new int[3];
        Array.Copy(currentResources, Data.Resources, 3);
    }

    public void CreateMaterialData(int[] materials)
    {
        // Material and goods arrays take the length of their source, unlike the fixed three used
        // for resources.
        Data.Materials = new int[materials.Length];
        Array.Copy(materials, Data.Materials, materials.Length);
    }

    public void CreateGoodsData(int[] goods)
    {
        Data.TradingGoods = new int[goods.Length];
        Array.Copy(goods, Data.TradingGoods, goods.Length);
    }

    /// <summary>
    /// An unreadable file is logged and deleted and data is set to null. A readable file whose
    /// GameVersion is below MinGameVersionCompatible, such as 103 against 104, is deleted in the
    /// finally block.
    /// </summary>
    public void LoadVersion()
    {
        if (File.Exists(Application.persistentDataPath + Path.DirectorySeparatorChar + _fileName))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + Path.DirectorySeparatorChar + _fileName, FileMode.Open);
            PlayerData data = new PlayerData();
            try
            {
                data = (PlayerData)bf.Deserialize(file);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                file.Close();
                File.Delete(Application.persistentDataPath + Path.DirectorySeparatorChar + _fileName);
                data = null;
            }
            finally
            {
                file.Close();
                if (data != null)
                {
                    if (data.GameVersion < MinGameVersionCompatible)
                    {
                        File.Delete(Application.persistentDataPath + Path.DirectorySeparatorChar + _fileName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the whole save only to apply its music and effects switches, so the menu shows the
    /// saved audio settings before a game is loaded.
    /// </summary>
    public void LoadAudioData()
    {
        if (File.Exists(Application.persistentDataPath + Path.DirectorySeparatorChar + _fileName))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + Path.DirectorySeparatorChar + _fileName, FileMode.Open);
            PlayerData data = (PlayerData)bf.Deserialize(file);
            file.Close();
            LoadAudioData(data);
        }
    }

    public void LoadGame()
    {
        if (File.Exists(Application.persistentDataPath + Path.DirectorySeparatorChar + _fileName))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + Path.DirectorySeparatorChar + _fileName, FileMode.Open);
            PlayerData data = (PlayerData)bf.Deserialize(file);
            file.Close();

            // LoadBuildings spawns every building before its LoadWorkers step, and
            // LoadPopularityData runs last, so the bar and labels refresh after resources and
            // popularity are set.
            LoadRawResources(data);
            LoadTutorialData(data);
            LoadAudioData(data);
            LoadResources(data);
            LoadPlayerPosition(data);
            LoadBuildings(data);
            LoadPopularityData();
        }
        // These run whether or not a save existed, so input is also unblocked for a new game.
        LoadFinished = true;
        TouchControls.Shared.BlockInput = false;
    }

    private static void LoadTutorialData(PlayerData data)
    {
        // The tutorial step is restored, and the initial window suppressed, only when the saved
        // setting leaves the tutorial enabled.
        TutorialSystem.Shared.SetTutorial(data.ShowTutorial);
        if (TutorialSystem.Shared.ShowTutorial)
        {
            TutorialSystem.Shared.ShowInitialTutorialWindow = false;
            TutorialSystem.Shared.CurrentTutorial = data.CurrentTutorial;
            TutorialSystem.Shared.ResumeTutorial();
        }
    }

    private static void LoadPopularityData()
    {
        PopularityManager.Shared.UpdateBarLevel();
        // Casts 0, 1 and 2 to ResourceType to refresh each of the three resource labels.
        for (int i = 0; i < 3; i++)
        {
            ResourcesManager.Shared.UpdateResourceLabel((ResourceType)i);
        }
    }

    private void LoadPlayerPosition(PlayerData data)
    {
        // A null position leaves the player where it already is.
        if (data.PlayerPosition != null)
        {
            Player.Shared.transform.position = data.PlayerPosition.ToVector;
        }
    }

    private void LoadBuildings(PlayerData data)
    {
        if (data.ActiveBuildings.Count > 0)
        {
            _buildingsLoaded = new Dictionary<ActiveBuilding, Building>();
            foreach (KeyValuePair<int, ActiveBuilding> pair in data.ActiveBuildings)
            {
                var activeBuilding = pair.Value;
                // Each building is respawned from the pool named in its record, and then its
                // workplace or residence state is applied. CreateBuildingData then registers it in
                // the live Data, because the data argument is a separate object read from disk.
                var pool = PoolOfBuildings.GetPoolOfBuilding(activeBuilding.BuildingName);
                var building = pool.Spawn(activeBuilding.BuildingPosition.ToVector).GetComponent<Building>();
                if (building == null)
                {
                    return;
                }
                var workplace = building.GetComponent<Workplace>();
                if (workplace != null)
                {
                    workplace.MaxWorkers = activeBuilding.WorkersSetAmount;
                    workplace.SetProductionValue(activeBuilding.Progress);
                    var extractor = workplace.GetComponent<Extractor>();
                    if (extractor != null)
                    {
                        extractor.LoadExtractorData(activeBuilding.ExtratorResourceIndex);
                    }
                }
                else
                {
                    var residence = building.GetComponent<Residence>();
                    if (residence != null)
                    {
                        residence.Progress = activeBuilding.Progress;
                        residence.ForceUpgrade(activeBuilding.ResidenceLevel);
                    }
                }

                _buildingsLoaded.Add(activeBuilding, building);
                Shared.CreateBuildingData(building);
            }
        }
        // Workers are added only after every building has been spawned.
        LoadWorkers();
    }

    private static void LoadAudioData(PlayerData data)
    {
        SoundEffectsManager.Shared.SetAudioStatus(data.PlayAudios);
        SoundEffectsManager.Shared.SetMusicStatus(data.PlayMusic);
    }

    private void LoadWorkers()
    {
        if (_buildingsLoaded != null)
        {
            if (_buildingsLoaded.Count > 0)
            {
                foreach (KeyValuePair<ActiveBuilding, Building> pair in _buildingsLoaded)
                {
                    var data = pair.Key;
                    var building = pair.Value;
                    var workplace = building.GetComponent<Workplace>();
                    if (workplace != null)
                    {
                        // ForceAddWorker is called once per saved worker, so a record with
                        // CurrentWorkers 2 gets two workers; saved stamina values are not applied
                        // here.
                        for (int worker = 0; worker < data.CurrentWorkers; worker++)
                        {
                            WorkerManager.Shared.ForceAddWorker(workplace);
                        }
                    }
                }
            }
        }
    }

    private void LoadRawResources(PlayerData data)
    {
        //Trees
        if (data.TreesRawResourceAmount.Count > 0)
        {
            foreach (KeyValuePair<int, RawResourceData> pair in data.TreesRawResourceAmount)
            {
                // Saved IDs are looked up in the world's tree and stone pools, and each matching
                // Resource gets its saved amount and regeneration time.
                var tree = WorldManager.Shared.Trees.GetItemById(pair.Key);
                var resource = tree.GetComponent<Resource>();
                if (resource != null)
                {
                    resource.SetupResource(pair.Value.Amount, pair.Value.RegenerationTime);
                }
            }
        }

        //Stones
        if (data.StonesRawResourceAmount.Count > 0)
        {
            foreach (KeyValuePair<int, RawResourceData> pair in data.StonesRawResourceAmount)
            {
                var stone = WorldManager.Shared.Stones.GetItemById(pair.Key);
                var resource = stone.GetComponent<Resource>();
                if (resource != null)
                {
                    resource.SetupResource(pair.Value.Amount, pair.Value.RegenerationTime);
                }
            }
        }
    }

    private void LoadResources(PlayerData data)
    {
        // All three resources are copied. Materials and goods, five each, are overwritten only
        // where the saved value is non-zero, so a saved zero leaves the current count.
        for (int i = 0; i < 3; i++)
        {
            ResourcesManager.Shared.CurrentResources[i] = data.Resources[i];
        }
        for (int i = 0; i < 5; i++)
        {
            if (data.Materials != null)
            {
                if (data.Materials[i] != 0)
                {
                    ResourcesManager.Shared.CurrentRawMaterial[i] = data.Materials[i];
                }
            }
            if (data.TradingGoods != null)
            {
                if (data.TradingGoods[i] != 0)
                {
                    ResourcesManager.Shared.CurrentGoods[i] = data.TradingGoods[i];
                }
            }
        }
        PopularityManager.Shared.PopularityLevel = data.Popularity;

        // The counters just loaded are written back into Data, so the next save starts from them.
        CreateResourcesData(ResourcesManager.Shared.CurrentResources);
        CreateMaterialData(ResourcesManager.Shared.CurrentRawMaterial);
        CreateGoodsData(ResourcesManager.Shared.CurrentGoods);
    }
}
