// Moving, build mode, choosing and placing buildings, extractors, selecting, deleting and the
// controls mode, run through the example's game scene as a player would.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class BuildTests : GameTest
{
    /// <summary>
    /// A cell with no world data (null) reads as TileType.Nothing, so checks on cleared tiles hold
    /// whether the cell is reset or absent.
    /// </summary>
    static TileType Tile(int x, int z) => WorldManager.Shared.GetWorldData(x, z)?.Status ?? TileType.Nothing;

    /// <summary>
    /// Indexed by ResourceType in the order gold (Yellow), wood (Green), stone (Grey). The warnings
    /// loop matches indices 0 to 2 to "Not enough gold/wood/stone", and a house's 100/50/50 cost
    /// turns 1500 each into "resources: 1400 1450 1450".
    /// </summary>
    static int[] Stock => ResourcesManager.Shared.CurrentResources;

    /// <summary>
    /// Takes the first screen line that starts with "window WarningPanel:" and trims it. When there
    /// is none it returns "no warning" rather than null, so a failed Assert.Equal prints readable
    /// text.
    /// </summary>
    static string Warning(string screen) =>
        screen.Split('\n').FirstOrDefault(l => l.StartsWith("window WarningPanel:"))?.Trim() ?? "no warning";

    /// <summary>
    /// Builds exactly the line Warning extracts for a given message, so the two can be compared
    /// with Assert.Equal.
    /// </summary>
    static string Says(string text) => "window WarningPanel: Message=\"" + text + "\"";

    const string CantBuild = "You can't build here";

    [Fact]
    public void ATapWalksThePlayerToItsEvenTileWithTheCameraAndGridButNotBeforeTheStartNorWhileBuilding()
    {
        // On the title screen a tap must not move the player. The player stays on 100,100 and the
        // grid stays hidden.
        Title();
        Run("tap 110 100", "wait 3");
        Assert.Contains("player: tile 100,100", Screen());
        // The grid object is kept across the new game so the same instance can be checked once
        // play starts.
        var grid = Player.PlayerMovement.Grid;
        Assert.False(grid.activeSelf);

        // Tapping the odd tile 111,101 walks the player to the even tile 110,100, which the next
        // line checks.
        Run("click NewGame", "wait 3", "click TutorialSkip", "wait 1", "tap 111 101", "wait 4");
        Assert.Contains("player: tile 110,100 build mode: no", Screen());
        Assert.True(grid.activeSelf);
        // The grid is centred on the player's tile, compared on x and z only.
        Assert.Equal((110f, 100f), (grid.transform.position.x, grid.transform.position.z));
        // After 4 s the camera rig is within half a unit of the player's tile on both axes.
        var rig = FollowMovement.Shared.transform.position;
        Assert.InRange(rig.x, 109.5f, 110.5f);
        Assert.InRange(rig.z, 99.5f, 100.5f);

        // A tile that blocks the player is refused; so is any tap while building.
        WorldManager.Shared.SetWorldData(116, 100, TileType.BlockPlayerMovement);
        // The tap on the tile just marked BlockPlayerMovement is refused, and the player stays on
        // 110,100.
        Run("tap 116 100", "wait 3");
        Assert.Contains("player: tile 110,100", Screen());
        // Once swipe up has entered build mode, a tap on a free tile is ignored as well.
        Run("swipe up", "wait 1", "tap 104 100", "wait 3");
        Assert.Contains("player: tile 110,100 build mode: yes", Screen());
    }

    [Fact]
    public void SwipeUpEntersBuildModeAndSwipeDownLeavesItButNotOnABuildingNorBesideATree()
    {
        NewGame();
        Run("tap 110 100", "wait 3", "swipe up", "wait 1");
        var screen = Screen();
        Assert.Contains("player: tile 110,100 build mode: yes", screen);
        Assert.Contains("window StructuresSelectionMenu", screen);
        // Build mode opens on the residence preview, placed on the player's own tile.
        Assert.Contains("preview: STRING_RESIDENCE at 110,100 blocked: no", screen);
        Assert.True(Player.PlayerMovement.Locked);

        Run("swipe down", "wait 1");
        screen = Screen();
        Assert.Contains("player: tile 110,100 build mode: no", screen);
        Assert.DoesNotContain("window StructuresSelectionMenu", screen);
        Assert.DoesNotContain("window BuildPanel", screen);
        Assert.DoesNotContain("preview:", screen);
        Assert.False(Player.PlayerMovement.Locked);

        // Beside the tree at 98,90, on a house built at 110,100, then on the monolith.
        Run("tap 100 90", "wait 3", "swipe up", "wait 1");
        screen = Screen();
        Assert.Equal(Says(CantBuild), Warning(screen));
        Assert.Contains("player: tile 100,90 build mode: no", screen);
        Assert.DoesNotContain("window StructuresSelectionMenu", screen);
        // Build leaves the player beside the new house on 108,100, so the next tap walks back onto
        // the house before trying to build there.
        Build(110, 100, "Residences");
        // The 4 s waits separate one refusal from the next. The walk to the monolith on 90,110 is
        // the longest, so it gets 8 s.
        Run("wait 4", "tap 110 100", "wait 3", "swipe up", "wait 1");
        screen = Screen();
        Assert.Equal(Says(CantBuild), Warning(screen));
        Assert.Contains("player: tile 110,100 build mode: no", screen);
        Run("wait 4", "tap 90 110", "wait 8", "swipe up", "wait 1");
        screen = Screen();
        Assert.Equal(Says(CantBuild), Warning(screen));
        Assert.Contains("player: tile 90,110 build mode: no", screen);
    }

    [Fact]
    public void CategoriesAndSwipesStepThroughThePreviewsThatTheBuildPanelDescribes()
    {
        NewGame();
        Run("tap 110 100", "wait 3", "swipe up", "wait 1");
        // Yellow, Green and Grey are the house's gold, wood and stone cost. They are the 100/50/50
        // that the placement check later takes from the stock.
        Assert.Contains("window BuildPanel: Title=\"House\" Description=\"10 Gold / min\" Cost=\"2 Food / min | 2 Drink / min\""
            + " Yellow=\"100\" Green=\"50\" Grey=\"50\"", Screen());

        // The farm line is matched only up to its description, so its cost fields are left
        // unpinned.
        const string well = "window BuildPanel: Title=\"Well\" Description=\"3 Water / min\" Cost=\"2 Gold / min\" Yellow=\"150\" Green=\"60\" Grey=\"60\"";
        const string farm = "window BuildPanel: Title=\"Farm\" Description=\"3 Grain / min\"";
        Run("click Producers", "wait 1");   // a category opens on its first building
        Assert.Contains(farm, Screen());
        Assert.Contains("preview: STRING_FARM at 110,100 blocked: no", Screen());
        // CurrentBuilding follows the preview: true for the farm here, false for the woodcutter
        // further down.
        Assert.True(BuilderManager.Shared.CurrentBuilding.IsProducer);
        Run("swipe right", "wait 1");
        Assert.Contains(well, Screen());
        // A second change within the half-second cooldown is ignored.
        Run("click Next", "wait 0.2", "click Next", "wait 1");
        // From the well, the first Next wraps to the farm and the second falls inside the
        // cooldown. Had it counted, the panel would be back on the well.
        Assert.Contains(farm, Screen());
        Run("click Previous", "wait 1");
        Assert.Contains(well, Screen());
        // Swipe left steps the same way as Previous, from the well back to the farm.
        Run("swipe left", "wait 1");
        Assert.Contains(farm, Screen());

        // Factories opens on the bakery; one swipe right shows the brewery.
        Run("click Factories", "wait 1", "swipe right", "wait 1");
        Assert.Contains("window BuildPanel: Title=\"Brewery\" Description=\"3 Drink / min\""
            + " Cost=\"3 Gold / min | 1 Grain / min | 2 Water / min\" Yellow=\"200\" Green=\"100\" Grey=\"80\"", Screen());

        // An extractor with no resource in reach, and a house that cannot be paid, are tinted.
        Run("click Extractors", "wait 1");
        Assert.Contains("window BuildPanel: Title=\"Woodcutter\" Description=\"5 Wood / min\" Cost=\"1 Gold / min\"", Screen());
        // At 110,100 no tree or stone is in reach, so the woodcutter preview is tinted blocked.
        Assert.Contains("preview: STRING_WOODCUTTER at 110,100 blocked: yes", Screen());
        Assert.False(BuilderManager.Shared.CurrentBuilding.IsProducer);
        // 99 gold is one below the house's 100, so the residence preview turns blocked even though
        // wood and stone suffice.
        Stock[(int)ResourceType.Yellow] = 99;
        Run("click Residences", "wait 1");
        Assert.Contains("preview: STRING_RESIDENCE at 110,100 blocked: yes", Screen());
    }

    [Fact]
    public void TappingThePlayerInBuildModeBuildsThePreviewAtItsTile()
    {
        NewGame();
        Build(110, 100, "Residences");
        var screen = Screen();
        // 1500 gold, wood and stone less the house's 100, 50 and 50.
        Assert.Contains("resources: 1400 1450 1450", screen);
        Assert.Contains("building STRING_RESIDENCE (House) at 110,100", screen);
        // After building, the player stands on 108,100, two tiles off the new house, and build
        // mode has ended.
        Assert.Contains("player: tile 108,100 build mode: no", screen);
        Assert.DoesNotContain("window StructuresSelectionMenu", screen);
        Assert.DoesNotContain("window BuildPanel", screen);
        Assert.DoesNotContain("preview:", screen);
        // The corners two tiles from the centre are Building while tiles three away are Nothing.
        // This bounds the house to x 108 to 112 and z 98 to 102.
        Assert.Equal(TileType.Building, Tile(108, 98));
        Assert.Equal(TileType.Building, Tile(112, 102));
        Assert.Equal(TileType.Nothing, Tile(113, 100));
        Assert.Equal(TileType.Nothing, Tile(110, 103));
        // The saved record is keyed by the building's UniqueID. It stores the name "Residence",
        // not the STRING_RESIDENCE key shown on screen.
        var record = PlayerDataManager.Shared.Data.ActiveBuildings[At<Building>(110, 100).UniqueID];
        Assert.Equal("Residence", record.BuildingName);
        Assert.Equal((110f, 100f), (record.BuildingPosition.x, record.BuildingPosition.z));
    }

    [Fact]
    public void ABuildThatCannotBePaidIsRefusedWithItsWarningTakingNothing()
    {
        NewGame();
        Run("tap 110 100", "wait 3", "swipe up", "wait 1");
        var warnings = new[] { "Not enough gold", "Not enough wood", "Not enough stone" };
        for (int i = 0; i < 3; i++)
        {
            // Every pass resets all three stocks first, so only the resource at index i is short.
            Stock[0] = Stock[1] = Stock[2] = 1500;
            // 49 is below the house's 50 wood or stone and its 100 gold. It trips only the warning
            // for index i.
            Stock[i] = 49;
            // In build mode, tapping the player's own tile is a build attempt.
            Run("tap 110 100", "wait 1");
            var screen = Screen();
            Assert.Equal(Says(warnings[i]), Warning(screen));
            // The refused build takes nothing. The short stock stays 49 and the other two stay
            // 1500.
            Assert.Equal(new[] { i == 0 ? 49 : 1500, i == 1 ? 49 : 1500, i == 2 ? 49 : 1500 }, Stock);
            Assert.DoesNotContain("building STRING_RESIDENCE", screen);
            Assert.Contains("build mode: yes", screen);
            // The wait separates the passes so each warning is read on its own.
            Run("wait 4");
        }
    }

    [Fact]
    public void ABuildOnTheWrongGroundIsRefusedWithItsWarningTakingNothing()
    {
        NewGame();
        // A house beside the tree at 98,90.
        Build(102, 90, "Residences");
        Assert.Equal(Says(CantBuild), Warning(Screen()));
        // A woodcutter beside the stone at 106,106.
        Run("swipe down", "wait 4");
        // Extractors opens on the woodcutter. Beside the stone on 106,106 it fails on resource
        // type, not on ground.
        Build(110, 106, "Extractors");
        Assert.Equal(Says("This building can't use that resource"), Warning(Screen()));
        // An extractor with no resource in reach.
        Run("swipe down", "wait 4");
        // Index 1 in Extractors is the quarry. At 110,100 it has no resource in reach.
        Build(110, 100, "Extractors", 1);
        var screen = Screen();
        Assert.Equal(Says(CantBuild), Warning(screen));
        Assert.Contains("resources: 1500 1500 1500", screen);
        Assert.Equal(new[] { 1500, 1500, 1500 }, Stock);
        // None of the three refusals left a building behind, and the stock is untouched.
        Assert.Single(Object.FindObjectsOfType<Building>());   // the monolith
    }

    [Fact]
    public void AnExtractorTakesItsResourceWhileStaffedUntilItIsDepletedAndItRegrows()
    {
        NewGame();
        Build(110, 100, "Residences");
        Build(110, 106, "Extractors", 1);   // a quarry beside the stone at 106,106
        Build(102, 90, "Extractors");       // a woodcutter beside the tree at 98,90
        Assert.Contains("building STRING_QUARRY (Quarry) at 110,106", Screen());
        var quarry = At<Building>(110, 106).GetComponent<Extractor>();
        // Placement claims the nearest matching resource. Its collider is turned off, and the
        // extractor keeps both the resource and its pool index.
        var stone = quarry.CurrentResource;
        Assert.Equal((106f, 106f), (stone.transform.position.x, stone.transform.position.z));
        Assert.False(stone.GetComponent<Collider>().enabled);
        Assert.Same(stone.PoolItem, WorldManager.Shared.Stones.ItensOnPool[quarry.CurrentResourceIndex]);
        var woodcutter = At<Building>(102, 90).GetComponent<Extractor>();
        var tree = woodcutter.CurrentResource;
        Assert.Equal((98f, 90f), (tree.transform.position.x, tree.transform.position.z));
        Assert.False(tree.GetComponent<Collider>().enabled);
        Assert.Same(tree.PoolItem, WorldManager.Shared.Trees.ItensOnPool[woodcutter.CurrentResourceIndex]);

        // Unstaffed it takes nothing; staffed, 5 wood each 10 s.
        Run("tap 102 90", "wait 12");
        Assert.Equal(1350, Stock[(int)ResourceType.Green]);
        Assert.Contains("window ExtratorPanel: Title=\"Woodcutter\" Progress=0%", Screen());
        // 15 s gives the hired citizen time to walk in and start working.
        Run("click AddWorker", "wait 15");
        Assert.Contains("building STRING_WOODCUTTER (Woodcutter) at 102,90 workers 1/1 working", Screen());
        // ProductionProgress counts seconds towards the 10 s cycle, so this waits until 0.5 s past
        // the next cut. For example, at progress 3.2 it waits 7.3 s.
        Run("wait " + (10.5f - woodcutter.ProductionProgress).ToString(CultureInfo.InvariantCulture));
        int wood = Stock[(int)ResourceType.Green];
        // Every cut so far took from the tree what it added to the stock. With one cut, the tree
        // holds 55 of its 60 and the wood is 1355.
        Assert.Equal(60 - tree.GetCurrentAmount(), wood - 1350);
        Run("wait 10");
        Assert.Equal(wood + 5, Stock[(int)ResourceType.Green]);

        // Five left: the next cut depletes the tree, which regrows after its TimeToRegenerate.
        tree.TimeToRegenerate = 30f;
        // Takes all but 5 from the tree, so the next cut of 5 empties it.
        tree.GetResource(tree.GetCurrentAmount() - 5);
        // 10.5 s reaches the cut that empties the tree; 15 s more puts the regrowth about halfway.
        Run("wait 10.5", "wait 15");
        var screen = Screen();
        Assert.Equal(wood + 10, Stock[(int)ResourceType.Green]);
        // One of the 258 trees is depleted. Its mesh switches, and the woodcutter raises its
        // exclamation warning.
        Assert.Contains("trees: 257 (1 depleted)", screen);
        Assert.True(tree.DepletedMesh.gameObject.activeSelf);
        Assert.False(tree.NormalMesh.gameObject.activeSelf);
        Assert.True(woodcutter.Warnings.ExclamationStatus);
        var depleted = Regex.Match(screen, "window ExtratorPanel: .*Depleted=\"Depleted: (\\d+)%\"");
        Assert.True(depleted.Success, screen);
        // About 15 to 16 s of the 30 s regrowth have passed since the cut, which gives roughly 50%
        // to 53%.
        Assert.InRange(int.Parse(depleted.Groups[1].Value), 50, 53);
        // Another 15 s passes the 30 s mark. The tree is whole again at 60, and the warning and
        // the Depleted field are gone.
        Run("wait 15");
        screen = Screen();
        Assert.Contains("trees: 258 (0 depleted)", screen);
        Assert.DoesNotContain("Depleted=", screen);
        Assert.Equal(60, tree.GetCurrentAmount());
        Assert.False(woodcutter.Warnings.ExclamationStatus);

        // Deleting the woodcutter gives the tree back; its closing panel reads no resource.
        var stderr = System.Console.Error;
        var errors = new StringWriter();
        System.Console.SetError(errors);
        try { Run("click DeleteBuilding", "wait 1"); } finally { System.Console.SetError(stderr); }
        Assert.True(tree.GetComponent<Collider>().enabled);
        Assert.Equal("", errors.ToString());
    }

    [Fact]
    public void WalkingOntoABuildingSelectsItAndOpensItsPanelsAndWalkingOffClosesThem()
    {
        NewGame();
        Build(110, 100, "Residences");
        Build(110, 92, "Factories");        // a bakery
        Run("tap 110 100", "wait 3");
        var house = At<Building>(110, 100);
        var screen = Screen();
        // At level 1 the residence panel ends with a single star. The NewLine pins the end of that
        // line.
        Assert.Contains("window ResidencePanel: Title=\"House\" Food=0% Drink=0% Faith=0% Blank2=blank Education=0% Blank3=blank"
            + " Culture=0% Blank4=blank Star1=star" + System.Environment.NewLine, screen);
        Assert.Contains(" DeleteBuilding", screen);
        Assert.True(house.Animator.GetBool("Selected"));
        var panel = (RectTransform)ResidencePanel.Shared.transform;
        // The residence panel is anchored at the viewport point 3 units above the house.
        var over = Camera.main.WorldToViewportPoint(house.transform.position + new Vector3(0f, 3f, 0f));
        Assert.Equal((over.x, over.y), (panel.anchorMin.x, panel.anchorMin.y));
        // Setting CanUpgrade brings the Upgrade button within a second.
        house.GetComponent<Residence>().CanUpgrade = true;
        Run("wait 1");
        Assert.Matches("buttons:.* Upgrade", Screen());

        // Walking onto the bakery deselects the house and closes its panel. It opens the workers
        // and goods panels for the bakery.
        Run("tap 110 92", "wait 3");
        screen = Screen();
        Assert.DoesNotContain("window ResidencePanel", screen);
        Assert.False(house.Animator.GetBool("Selected"));
        Assert.Contains("window WorkersPanel: Title=\"Workers\" Workers=0%", screen);
        Assert.Contains("window GoodsProducerPanel: Title=\"Bakery\" MaterialIcon=Grain", screen);
        Assert.True(At<Building>(110, 92).Animator.GetBool("Selected"));
        // Closed and opened on another workplace within its 0.05 s close delay, the workers panel
        // keeps the new one.
        var monolith = Object.FindObjectsOfType<Monolith>().Single();
        // Close and open follow each other with no wait. After the 0.05 s delay, CurrentWorkplace
        // must still be the monolith and not cleared.
        WorkerManager.Shared.ClosePanels(At<Workplace>(110, 92));
        WorkerManager.Shared.OpenPanels(monolith);
        Run("wait 0.1");
        Assert.Same(monolith, WorkerManager.Shared.CurrentWorkplace);

        Run("tap 90 110", "wait 8");
        screen = Screen();
        Assert.DoesNotContain("window GoodsProducerPanel", screen);
        Assert.Contains("window MonolithPanel: Title=\"Monolith\" Dig=0%", screen);
        Assert.Contains("window WorkersPanel", screen);

        // 100,100 is off every building, so all building panels and the delete button close.
        Run("tap 100 100", "wait 4");
        screen = Screen();
        Assert.DoesNotContain("window MonolithPanel", screen);
        Assert.DoesNotContain("window WorkersPanel", screen);
        Assert.DoesNotContain(" DeleteBuilding", screen);
    }

    [Fact]
    public void DeletingABuildingFreesItsWorkersTilesUpkeepRecordAndPoolItem()
    {
        NewGame();
        Build(110, 100, "Residences");
        Build(116, 92, "Producers");        // a farm, upkeep 2
        var farm = At<Building>(116, 92);
        // The gold balance is read before the delete so the farm's upkeep of 2 can be seen coming
        // back.
        int balance = ResourcesManager.Shared.YellowBalance;
        Run("tap 116 92", "wait 2", "click AddWorker", "wait 10");
        var screen = Screen();
        Assert.Contains("window MaterialsProducerPanel: Title=\"Farm\"", screen);
        Assert.Contains("building STRING_FARM (Farm) at 116,92 workers 1/2 working", screen);
        // The house's two citizens: one hired into the farm, one idle.
        Assert.Contains("citizens: idle 1, working 1", screen);

        Run("click DeleteBuilding", "wait 1");
        screen = Screen();
        Assert.DoesNotContain("STRING_FARM", screen);
        Assert.DoesNotContain("window MaterialsProducerPanel", screen);
        Assert.DoesNotContain("window WorkersPanel", screen);
        Assert.DoesNotContain(" DeleteBuilding", screen);
        // Deleting the farm sends its worker home, so both citizens count as idle again.
        Assert.Contains("population: 2 / 2", screen);
        Assert.Contains("citizens: idle 2, working 0", screen);
        // Both the centre and a corner of the farm's tiles are freed.
        Assert.Equal(TileType.Nothing, Tile(116, 92));
        Assert.Equal(TileType.Nothing, Tile(114, 90));
        Assert.Equal(balance + 2, ResourcesManager.Shared.YellowBalance);
        Assert.False(PlayerDataManager.Shared.Data.ActiveBuildings.ContainsKey(farm.UniqueID));
        Assert.False(farm.PoolItem.InUse);
        Assert.False(farm.gameObject.activeSelf);

        // A residence's citizens leave with it.
        Run("tap 110 100", "wait 4", "click DeleteBuilding", "wait 1");
        screen = Screen();
        Assert.DoesNotContain("STRING_RESIDENCE", screen);
        Assert.Contains("population: 0 / 0", screen);
        // The house took both citizens with it, leaving no one idle, working or resting.
        Assert.Contains("citizens: idle 0, working 0, resting 0", screen);
        Assert.Equal(TileType.Nothing, Tile(110, 100));
    }

    [Fact]
    public void ControlsModeShowsTheBuildButtonAndTiesTheCameraToBuildingAndSelection()
    {
        NewGame();
        Build(124, 106, "Residences");
        // In the default tap controls the Build button is hidden.
        Assert.DoesNotContain(" Build ", Screen());
        var rig = FollowMovement.Shared.transform;

        Run("click Options", "wait 1");
        Assert.Contains("paused: yes", Screen());
        // ControlsMode switches the controls, and the second Options click closes the menu and
        // unpauses.
        Run("click ControlsMode", "click Options", "wait 1");
        var screen = Screen();
        Assert.Contains("paused: no", screen);
        Assert.DoesNotContain("window OptionsMenu", screen);
        Assert.Contains(" Build ", screen);

        // The camera stays put while the player walks, and follows while building or on a building.
        Run("tap 100 100", "wait 6");
        // In this mode the rig stays near the house's 124 while the player walks to 100.
        Assert.InRange(rig.position.x, 121f, 123f);
        // The Build button enters build mode, and the camera moves to the player on 100.
        Run("click Build", "wait 2");
        Assert.Contains("build mode: yes", Screen());
        Assert.InRange(rig.position.x, 99.5f, 100.5f);
        Run("click Build", "wait 1");
        Assert.Contains("build mode: no", Screen());
        // On a building the camera follows the player again and reaches 124.
        Run("tap 124 106", "wait 7");
        Assert.InRange(rig.position.x, 123.5f, 124.5f);
        Run("tap 100 100", "wait 6");
        // After leaving the building the camera is no longer tied to the player. The wide range
        // allows for drift.
        Assert.InRange(rig.position.x, 118f, 126f);

        // Back to tap mode: the button hides, the camera follows the player and stops while building.
        Run("click Options", "wait 1", "click ControlsMode", "click Options", "wait 2");
        Assert.DoesNotContain(" Build ", Screen());
        // Back in tap controls the camera has caught up with the player on 100.
        Assert.InRange(rig.position.x, 99.5f, 100.5f);
        Run("swipe up", "wait 1");
        var body = rig.GetComponent<Rigidbody>();
        // With build mode on, a velocity forced onto the rig is zeroed within 0.1 s.
        body.velocity = new Vector3(1f, 0f, 0f);
        Run("wait 0.1");
        Assert.Equal(Vector3.zero, body.velocity);
    }

    [Fact]
    public void ASeventhResidenceGrowsItsPoolIsSavedAndGoesBackToItWhenDeleted()
    {
        NewGame();
        // Build returns its text, and none of the seven builds may report an error.
        foreach (var (x, z) in new[] { (110, 100), (104, 100), (116, 100), (110, 92), (104, 92), (116, 92), (124, 106) })
            Assert.DoesNotContain("error", Build(x, z, "Residences"));
        Assert.Equal(7, Screen().Split('\n').Count(l => l.StartsWith("building STRING_RESIDENCE")));
        var seventh = At<Building>(124, 106).PoolItem;
        // The residence pool holds one item per house, so it grew to seven for the seventh.
        Assert.Equal(7, PoolOfBuildings.GetPoolOfBuilding("Residence").ItensOnPool.Count);

        // Sending the game to the background writes the save file read below.
        Assert.DoesNotContain("error", Run("background", "wait 1"));
        PlayerData saved;
        // The save is read back with BinaryFormatter as PlayerData, and all seven houses must be
        // in it.
        using (var file = File.OpenRead(SavePath)) saved = (PlayerData)new BinaryFormatter().Deserialize(file);
        Assert.Equal(7, saved.ActiveBuildings.Values.Count(b => b.BuildingName == "Residence"));

        Run("tap 124 106", "wait 4", "click DeleteBuilding", "wait 1");
        Assert.Equal(6, Screen().Split('\n').Count(l => l.StartsWith("building STRING_RESIDENCE")));
        // The deleted house's item stays in the pool, no longer in use and inactive.
        Assert.False(seventh.InUse);
        Assert.False(seventh.gameObject.activeSelf);
    }
}
