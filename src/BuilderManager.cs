/*
 * Runs the build-mode preview carousel. At Start, PreviewPoolLink children of four containers fill
 * four category lists, and SetVillageLevel later appends level 2 and level 3 producers and
 * factories to categories 1 and 2. ShowNextBuilding and ShowPreviewBuilding step a wrapping index
 * through the current category. Each step swaps the shown preview, places it under the player,
 * refills the build panel and marks the preview blocked when CanBuild fails.
 * CompleteBuildingProcess re-checks with warnings, charges the three costs, spawns the real
 * building from the preview's pool and then calls FinishBuildingProcess to leave build mode. A 0.5
 * s cooldown in _allowChange limits how fast the carousel can step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuilderManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances destroy their own GameObject and leave
    /// this value as it is.
    /// </summary>
    public static BuilderManager Shared;

    public int VillageLevel { get { return _villageLevel; } set { _villageLevel = value; } }

    public PreviewPoolLink CurrentBuilding;
    public Animator UpgradeWindow;

    public Transform ExtractorsBuildings;
    public Transform ResidencesBuildings;
    public Transform ProducersBuildings;
    public Transform FactoriesBuildings;

    public Transform Lvl2ProducersBuildings;
    public Transform Lvl2FactoriesBuildings;

    public Transform Lvl3ProducersBuildings;
    public Transform Lvl3FactoriesBuildings;

    public StructuresSelectionMenu SelectionMenu;


    /// <summary>
    /// One list per category, indexed 0 to 3. Lists only grow, and each list's order is the order
    /// of the carousel.
    /// </summary>
    private List<PreviewPoolLink>[] _buildingsPreviews;
    private int _currentCategory;
    /// <summary>
    /// Position in the current category's list. It is -1 right after SetCategory, before the first
    /// step.
    /// </summary>
    private int _currentBuildingIndex;
    private int _villageLevel = 1;
    /// <summary>
    /// Element 0 records that level 2 previews were added and element 1 that level 3 ones were, so
    /// each set is added at most once.
    /// </summary>
    private bool[] _villageUpdated = new bool[2] { false, false };

    /// <summary>
    /// Cleared by every carousel step and set again by ChangeCooldown 0.5 s later; steps in between
    /// return at once.
    /// </summary>
    private bool _allowChange = true;

    private void Awake()
    {
        if (Shared != null)
        {
            Destroy(gameObject);
            return;
        }

        Shared = this;
    }

    private void Start()
    {
        SetupPreviewPoolLinks();
    }

    public void CloseUpgradeWindow()
    {
        UpgradeWindow.SetBool("Show", false);
    }

    public void PreparePreviewBuildings()
    {
        _currentBuildingIndex = 0;
        // Category 0 holds residences, and SetCategory already shows its first preview.
        SetCategory(0);
        
        ShowNextBuilding();
    }

    /// <summary>
    /// During the cooldown this still switches the category and resets the index, but its own step
    /// is ignored, so the old preview stays on screen.
    /// </summary>
    public void SetCategory(int category)
    {
        _currentCategory = category;
        // ShowNextBuilding steps forward first, so the category opens on its first building.
        _currentBuildingIndex = -1;
        ShowNextBuilding();
    }

    private void SetupPreviewPoolLinks()
    {
        // All four lists must exist before populating, because PopulatePreviewBuilding adds to an
        // existing list at the given index.
        _buildingsPreviews = new List<PreviewPoolLink>[4];

        for (int x = 0; x < 4; x++)
        {
            _buildingsPreviews[x] = new List<PreviewPoolLink>();
        }

        // Category mapping: 0 residences, 1 producers, 2 factories, 3 extractors; the higher-level
        // containers extend only 1 and 2.
        PopulatePreviewBuilding(0, ResidencesBuildings);
        PopulatePreviewBuilding(1, ProducersBuildings);
        PopulatePreviewBuilding(2, FactoriesBuildings);
        PopulatePreviewBuilding(3, ExtractorsBuildings);
    }

    /// <summary>
    /// Acts on the level last stored through VillageLevel. Going straight from 1 to 3 adds the
    /// level 2 set and then the level 3 set and raises the window once; calling again at the same
    /// level does nothing.
    /// </summary>
    public void SetVillageLevel(bool showWindow=true)
    {
        if (!_villageUpdated[0] && _villageLevel == 2)
        {
            _villageUpdated[0] = true;
            PopulateLvl2Buildings();

            if (showWindow)
                UpgradeWindow.SetBool("Show", true);
        }
        else if (!_villageUpdated[1] && _villageLevel == 3)
        {
            // Adds level 2 first so the lists stay ordered level 1, 2, 3 even when level 2 was
            // skipped.
            if (!_villageUpdated[0])
            {
                _villageUpdated[0] = true;
                PopulateLvl2Buildings();
            }

            _villageUpdated[1] = true;
            PopulateLvl3Buildings();

            if (showWindow)
                UpgradeWindow.SetBool("Show", true);
        }
    }

    /// <summary>
    /// Has no guard of its own; calling it outside SetVillageLevel adds the same previews again,
    /// because the flags are not set.
    /// </summary>
    public void PopulateLvl2Buildings()
    {
        PopulatePreviewBuilding(1, Lvl2ProducersBuildings);
        PopulatePreviewBuilding(2, Lvl2FactoriesBuildings);
    }

    public void PopulateLvl3Buildings()
    {
        PopulatePreviewBuilding(1, Lvl3ProducersBuildings);
        PopulatePreviewBuilding(2, Lvl3FactoriesBuildings);
    }

    /// <summary>
    /// Each direct child of the container is expected to carry a PreviewPoolLink. Children are
    /// appended in hierarchy order after SetupPoolLink runs on each.
    /// </summary>
    private void PopulatePreviewBuilding(int index, Transform container)
    {
        for (int x = 0; x < container.childCount; x++)
        {
            PreviewPoolLink poolLink = container.GetChild(x).GetComponent<PreviewPoolLink>();
            poolLink.SetupPoolLink();
            _buildingsPreviews[index].Add(poolLink);
        }
    }

    /// <summary>
    /// Resets the carousel to category 0 and clears CurrentBuilding before entering build mode.
    /// Follow movement is switched on only when tap settings are off, and FinishBuildingProcess
    /// switches it back.
    /// </summary>
    public void PrepareToBuilding()
    {
        _currentBuildingIndex = 0;
        _currentCategory = 0;
        CurrentBuilding = null;
        Builder.Shared.EnterInBuildMode();        

        if (!CameraMovement.Shared.UseTapSettings)
        {
            FollowMovement.Shared.AllowFollow = true;
        }
    }

    /// <summary>
    /// Deactivates the preview's GameObject instead of calling Hide, closes the panel and exits
    /// build mode. Player movement returns after 0.005 s, and the carousel position resets.
    /// CurrentBuilding keeps its reference.
    /// </summary>
    public void FinishBuildingProcess()
    {
        if (CurrentBuilding != null)
        {
            CurrentBuilding.gameObject.SetActive(false);
        }
        BuildPanel.Shared.ClosePanel();
        Builder.Shared.ExitBuildMode();
        Player.Shared.EnableMovementWithDelay(0.005f);
        _currentCategory = 0;
        _currentBuildingIndex = 0;
        ButtonBuild.Shared.ForceUnselect();

        if (!CameraMovement.Shared.UseTapSettings)
        {
            FollowMovement.Shared.AllowFollow = false;
        }
    }

    public void CompleteBuildingProcess()
    {
        // On success, CurrentBuilding is non-null, every cost is covered and the extractor or
        // non-extractor rule about the builder's resource holds.
        if (!CanBuildWithMessages())
        {
            return;
        }

        ResourcesManager.GetResource(ResourceType.Yellow, CurrentBuilding.Building.YellowValue) ;
        ResourcesManager.GetResource(ResourceType.Green, CurrentBuilding.Building.GreenValue) ;
        ResourcesManager.GetResource(ResourceType.Grey, CurrentBuilding.Building.GreyValue) ;
        // Same spot the preview was placed: the player's position lowered by 0.5 on y.
        Vector3 spawnPosition = Player.position;
        spawnPosition.y -= 0.5f;
        Building building = CurrentBuilding.ToBuildPool.Spawn(spawnPosition).GetComponent<Building>();        
        // The builder is moved to the new building's Door.
        Builder.Shared.transform.position = building.Door;

        if (CurrentBuilding.IsExtractor)
        {
            // The extractor receives the builder's resource before ResetResource is called further
            // down.
            building.GetComponent<Extractor>().SetupResource(Builder.Shared.CurrentResource);
        }

        FinishBuildingProcess();

        Builder.Shared.ResetResource();

        // Building data is created only after build mode has been left.
        PlayerDataManager.Shared.CreateBuildingData(building);
    }

    /// <summary>
    /// Silent check used to grey out the preview. Beyond the checks in CanBuildWithMessages, it
    /// also fails when the builder's resource is Depleted.
    /// </summary>
    private bool CanBuild()
    {
        if (CurrentBuilding == null)
        {
            return false;
        }

        // A non-extractor needs no resource under the builder, and an extractor needs one; the
        // costs are checked first.
        if (!ResourcesManager.HasResource(ResourceType.Yellow, CurrentBuilding.Building.YellowValue) ||
            !ResourcesManager.HasResource(ResourceType.Green, CurrentBuilding.Building.GreenValue) ||
            !ResourcesManager.HasResource(ResourceType.Grey, CurrentBuilding.Building.GreyValue) ||
            (!CurrentBuilding.IsExtractor && Player.Shared.Builder.CurrentResource != null) ||
            (CurrentBuilding.IsExtractor && Player.Shared.Builder.CurrentResource == null))
        {
            return false;
        }

        // The prefab's Extractor must extract the same type as the resource under the builder.
        if (CurrentBuilding.IsExtractor && Player.Shared.Builder.CurrentResource != null)
        {
            if (CurrentBuilding.BuildingPrefab.transform.GetComponent<Extractor>().ResourceToExtract.Type != Player.Shared.Builder.CurrentResource.ResourceType)
            {
                return false;
            }
        } 

        if (Player.Shared.Builder.CurrentResource != null && Player.Shared.Builder.CurrentResource.Depleted)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks run in a fixed order, and the first failure shows one message key and stops. Lacking
    /// both yellow and green, only WARNING_YELLOW appears.
    /// </summary>
    private bool CanBuildWithMessages()
    {
        if (CurrentBuilding == null)
        {
            return false;
        }

        if (!ResourcesManager.HasResource(ResourceType.Yellow, CurrentBuilding.Building.YellowValue))
        {
            WarningPanel.ShowMessage("WARNING_YELLOW");
            return false;
        }
        else if (!ResourcesManager.HasResource(ResourceType.Green, CurrentBuilding.Building.GreenValue))
        {
            WarningPanel.ShowMessage("WARNING_GREEN");
            return false;
        } 
        else if (!ResourcesManager.HasResource(ResourceType.Grey, CurrentBuilding.Building.GreyValue))
        {
            WarningPanel.ShowMessage("WARNING_BLUE");
            return false;
        }
        else if (!CurrentBuilding.IsExtractor && Player.Shared.Builder.CurrentResource != null)
        {
            WarningPanel.ShowMessage("WARNING_INVALID_BUILDAREA");
            return false;
        }
        else if (CurrentBuilding.IsExtractor && Player.Shared.Builder.CurrentResource == null)
        {
            WarningPanel.ShowMessage("WARNING_INVALID_BUILDAREA");
            return false;
        }
        else if (CurrentBuilding.IsExtractor && Player.Shared.Builder.CurrentResource != null)
        {
            if (CurrentBuilding.BuildingPrefab.transform.GetComponent<Extractor>().ResourceToExtract.Type != Player.Shared.Builder.CurrentResource.ResourceType)
            {
                WarningPanel.ShowMessage("WARNING_INVALID_RESOURCE");
                return false;
            }
        }      

        return true;
    }

    /// <summary>
    /// Steps forward through the current category. An empty or null list hides the preview, closes
    /// the panel and clears CurrentBuilding, and the cooldown still starts.
    /// </summary>
    public void ShowNextBuilding()
    {
        if (!_allowChange)
        {
            return;
        }

        _allowChange = false;

        if (_buildingsPreviews[_currentCategory] == null || _buildingsPreviews[_currentCategory].Count == 0)
        {
            if (CurrentBuilding != null)
            {
                CurrentBuilding.Hide();
            }

            BuildPanel.Shared.ClosePanel();
            CurrentBuilding = null;
            StartCoroutine(ChangeCooldown());
            return;
        }

        // Wraps to the start: with 3 previews, index 2 becomes 0; after SetCategory, -1 becomes 0.
        _currentBuildingIndex = _currentBuildingIndex + 1 >= _buildingsPreviews[_currentCategory].Count ? 0 : _currentBuildingIndex + 1;

        // Happens when a category holds one preview and it is already shown. It is not hidden or
        // moved again, and only the cooldown starts.
        if (CurrentBuilding != null && CurrentBuilding == _buildingsPreviews[_currentCategory][_currentBuildingIndex])
        {
            StartCoroutine(ChangeCooldown());
            return;
        }
        else
        {
            if (CurrentBuilding != null)
            {
                CurrentBuilding.Hide();
            }

            CurrentBuilding = _buildingsPreviews[_currentCategory][_currentBuildingIndex];

            // The preview sits at the player's position, 0.5 lower on y.
            Vector3 spawnPosition = Player.position;
           spawnPosition.y -= 0.5f;
            CurrentBuilding.transform.position = spawnPosition;
            
            CurrentBuilding.Show();
            // The panel fills asynchronously; Blocked below is evaluated once, when the preview
            // appears.
            StartCoroutine(ShowPanel());
            StartCoroutine(ChangeCooldown());
            CurrentBuilding.Blocked(!CanBuild());
        }
    }

    /// <summary>
    /// Mirror of ShowNextBuilding that steps backward, with the same empty-list and same-preview
    /// handling.
    /// </summary>
    public void ShowPreviewBuilding()
    {
        if (!_allowChange)
        {
            return;
        }

        _allowChange = false;

        if (_buildingsPreviews[_currentCategory] == null || _buildingsPreviews.Length <= 0 || _buildingsPreviews[_currentCategory].Count <= 0)
        {
            if (CurrentBuilding != null)
            {
                CurrentBuilding.Hide();
            }

            BuildPanel.Shared.ClosePanel();
            CurrentBuilding = null;
            StartCoroutine(ChangeCooldown());
            return;
        }

        // Wraps to the end: with 3 previews, index 0 becomes 2, and right after SetCategory, -1
        // gives -2, which also becomes 2, the last preview.
        _currentBuildingIndex = _currentBuildingIndex - 1 < 0 ? _buildingsPreviews[_currentCategory].Count - 1 : _currentBuildingIndex - 1;

        if (CurrentBuilding != null && CurrentBuilding == _buildingsPreviews[_currentCategory][_currentBuildingIndex])
        {
            StartCoroutine(ChangeCooldown());
            return;
        }
        else
        {
            if (CurrentBuilding != null)
            {
                CurrentBuilding.Hide();
            }

            CurrentBuilding = _buildingsPreviews[_currentCategory][_currentBuildingIndex];

            Vector3 spawnPosition = Player.position;
            spawnPosition.y -= 0.5f;
            CurrentBuilding.transform.position = spawnPosition;

            CurrentBuilding.Show();
            StartCoroutine(ShowPanel());
            StartCoroutine(ChangeCooldown());
            CurrentBuilding.Blocked(!CanBuild());
        }
    }

    /// <summary>
    /// If the panel is open, it is closed and given 0.2 s before the new labels are shown. That
    /// wait is shorter than the 0.5 s cooldown, so carousel steps cannot change CurrentBuilding in
    /// between.
    /// </summary>
    private IEnumerator ShowPanel()
    {
        if (BuildPanel.Shared.IsOpened)
        {
            BuildPanel.Shared.ClosePanel();
            yield return new WaitForSeconds(0.2f);
        }
        
        SetupLabels();
    }

    /// <summary>
    /// Residences show yellow production with an empty type label and consumer costs. Workshops try
    /// GoodsProducer, then MaterialsProducer, then Extractor, and the first found wins. Any other
    /// type only opens the panel.
    /// </summary>
    private void SetupLabels()
    {
        if (CurrentBuilding != null)
        {
            switch (CurrentBuilding.Building.Type)
            {
                case BuildingType.Residence:

                    Residence residence = CurrentBuilding.Building.GetComponent<Residence>();

                    if (residence != null)
                    {
                        residence.SetupResidence();
                        CurrentBuilding.Building.SetupDefinition(residence.YellowProduction, string.Empty);
                        CurrentBuilding.Building.SetupCostDefinition(residence.Consumer);
                    }

                    break;

                case BuildingType.Workshop:

                    GoodsProducer producer = CurrentBuilding.Building.GetComponent<GoodsProducer>();

                    if (producer != null)
                    {
                        producer.SetupGoodsProducer();
                        CurrentBuilding.Building.SetupDefinition(producer.Production.Amount, Goods.ConvertToString(producer.Production.Type));
                        CurrentBuilding.Building.SetupCostDefinition(producer.Materials);
                    }
                    else
                    {
                        MaterialsProducer matProducer = CurrentBuilding.Building.GetComponent<MaterialsProducer>();

                        if (matProducer != null)
                        {
                            matProducer.SetupMaterialsProducer();
                            CurrentBuilding.Building.SetupDefinition(matProducer.Production.Amount, RawMaterial.ConvertToString(matProducer.Production.Type));
                            // Materials producers and extractors use the no-argument cost
                            // definition.
                            CurrentBuilding.Building.SetupCostDefinition();
                        }
                        else
                        {
                            Extractor extractor = CurrentBuilding.Building.GetComponent<Extractor>();
                            if (extractor != null)
                            {
                                extractor.SetupExtractor();
                                CurrentBuilding.Building.SetupDefinition(extractor.ResourceToExtract.Amount, ResourceToExtract.ConvertToString(extractor.ResourceToExtract.Type));
                                CurrentBuilding.Building.SetupCostDefinition();
                            }
                        }
                    }

                    break;
            }

            BuildPanel.Shared.ShowPanel(CurrentBuilding.Building);
        }
    }

    /// <summary>
    /// Ends every carousel step; only here does _allowChange become true again.
    /// </summary>
    private IEnumerator ChangeCooldown()
    {
        yield return new WaitForSeconds(0.5f);
        _allowChange = true;
    }
}
