// Citizens, workers, production, needs and popularity, upgrades, taxes, the resources window,
// winning and losing. Where a job would take game-minutes, the state that leads to it is set through the
// scripts' public fields (stamina, popularity, stock, a residence's consumption timer, dig progress) and
// the game's own code carries it the rest of the way.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EconomyTests : GameTest
{
    static int[] Goods => ResourcesManager.Shared.CurrentGoods;
    static int[] Materials => ResourcesManager.Shared.CurrentRawMaterial;
    static State StateOf(Citizen c) => c.GetComponent<Brain>().CurrentState;
    /// <summary>
    /// A citizen's "Mesh" child is what hides him while working or resting. Shown reads whether it
    /// is active.
    /// </summary>
    static bool Shown(Citizen c) => c.transform.FindChild("Mesh").gameObject.activeSelf;

    /// <summary>Walks onto the building at x,z and presses + `hires` times (past the 0.5 s cooldown).</summary>
    void Staff(int x, int z, int hires)
    {
        // The 4 s wait lets the player reach the building and open its workers panel before any
        // hire.
        Run("tap " + x + " " + z, "wait 4");
        // Each hire waits 0.6 s, just past the add button's 0.5 s cooldown.
        for (int i = 0; i < hires; i++) Run("click AddWorker", "wait 0.6");
    }

    /// <summary>A new game with a house at 110,100 (its two citizens).</summary>
    Residence House()
    {
        NewGame();
        Build(110, 100, "Residences");
        return At<Residence>(110, 100);
    }

    /// <summary>The house, and a farm at 104,100.</summary>
    Residence HouseAndFarm()
    {
        var home = House();
        Build(104, 100, "Producers");
        return home;
    }

    /// <summary>Stocks the goods and lets the residence's consumption timer run out.</summary>
    void Consume(Residence home, params int[] stock)
    {
        // Fills the first five goods slots from stock and zeroes the rest. Consume(home) with no
        // stock therefore leaves nothing to take.
        for (int i = 0; i < 5; i++) Goods[i] = i < stock.Length ? stock[i] : 0;
        // Sets the timer 0.05 s short of UpdateTime so the single 0.1 s wait runs exactly one
        // consumption. With an UpdateTime of 60, the timer is set to 59.95.
        home.Progress = home.Consumer.UpdateTime - 0.05f;
        Run("wait 0.1");
    }

    [Fact]
    public void ANewResidenceBringsLevelPlusOneRestedCitizensWhoWander()
    {
        var home = House();
        var citizens = CitizenManager.Shared.ActiveCitizens.ToList();
        // A level 1 house brings two citizens, all tied to it.
        Assert.Equal(home.Level + 1, citizens.Count);
        Assert.All(citizens, c => Assert.Same(home, c.Residence));
        Assert.Contains("population: 2 / 2", Screen());
        for (int i = 0; i < 2; i++)   // at its spawn point, or a roll or two away on a first wander
            Assert.True(Vector3.Distance(citizens[i].transform.position, home.CitizensSpawnPoint[i].position) <= 2.9f);

        var start = citizens.Select(c => c.transform.position).ToList();
        var moved = new bool[2];
        // Samples for 30 s in 0.1 s steps. Each flag is OR-ed, so a single move marks that
        // citizen.
        for (int i = 0; i < 300; i++)
        {
            Run("wait 0.1");
            for (int c = 0; c < 2; c++) moved[c] |= citizens[c].transform.position != start[c];
        }
        Assert.True(moved[0] && moved[1]);

        // Citizens who leave with their house come back from the pool rested.
        citizens.ForEach(c => c.Stamina = 100);
        Run("tap 110 100", "wait 4", "click DeleteBuilding", "wait 1");
        Build(110, 100, "Residences");
        Assert.All(citizens, c => Assert.Equal((true, 340, 340), (c.gameObject.activeSelf, c.Stamina, c.MaxStamina)));
    }

    [Fact]
    public void TheAddButtonHiresTheOldestIdleCitizenWhoWalksInToWorkAndTheRemoveButtonLetsHimGo()
    {
        HouseAndFarm();
        Run("tap 104 100", "wait 4");
        var farm = At<MaterialsProducer>(104, 100);
        Assert.True(farm.Building.Warnings.NoWorkerStatus);
        Assert.Contains("window WorkersPanel: Title=\"Workers\" Workers=0%", Screen());

        // ActiveCitizens[0] is the citizen expected to be hired first.
        var oldest = CitizenManager.Shared.ActiveCitizens[0];
        Run("click AddWorker");
        var screen = Screen();
        // The first figure counts idle citizens: of the two, one is hired, leaving 1 / 2. The
        // farm's two slots show 50%.
        Assert.Contains("population: 1 / 2", screen);
        Assert.Contains("Workers=50%", screen);
        Assert.Same(farm, oldest.Workplace);
        Assert.False(farm.Building.Warnings.NoWorkerStatus);

        // 8 s lets him walk in. Once working he is hidden and listed among the farm's workers.
        Run("wait 8");
        Assert.IsType<StateWorking>(StateOf(oldest));
        Assert.False(Shown(oldest));
        Assert.Contains(oldest, farm.CurrentWorkers);
        Assert.Contains("building STRING_FARM (Farm) at 104,100 workers 1/2 working", Screen());

        // Removing him frees him at once: shown, idle, and the no-worker warning is back.
        Run("click RemoveWorker", "wait 0.1");
        screen = Screen();
        Assert.Contains("population: 2 / 2", screen);
        Assert.Contains("Workers=0%", screen);
        Assert.Contains("workers 0/2 idle", screen);
        Assert.Null(oldest.Workplace);
        Assert.True(Shown(oldest));
        Assert.True(farm.Building.Warnings.NoWorkerStatus);
    }

    [Fact]
    public void HiringAndFiringRefuseWhatTheyCannotDo()
    {
        HouseAndFarm();
        Build(116, 100, "Residences");
        // With nobody to remove, the click only raises the warning.
        Run("tap 104 100", "wait 4", "click RemoveWorker", "wait 0.1");
        Assert.Contains("Message=\"There is no worker to remove\"", Screen());

        // The wait clears the cooldown. Of the two clicks only the first hires, so 3 of 4 citizens
        // stay idle.
        Run("wait 0.5", "click AddWorker", "click AddWorker");   // the second falls in the cooldown
        Assert.Contains("population: 3 / 4", Screen());
        // The first click fills the farm's second slot (2/2). The second is refused, so 2 citizens
        // stay idle.
        Run("wait 0.6", "click AddWorker", "wait 0.6", "click AddWorker", "wait 0.1");   // the farm is full
        var screen = Screen();
        Assert.Contains("population: 2 / 4", screen);
        Assert.Contains("workers 2/2", screen);
        Assert.Equal(2, CitizenManager.GetUnenployedCitizenCount());

        // Staffing the monolith twice takes the last two idle citizens. The next hire is refused.
        Staff(90, 110, 2);
        Run("click AddWorker", "wait 0.1");
        screen = Screen();
        Assert.Contains("population: 0 / 4", screen);
        Assert.Contains("Message=\"There is no idle citizen\"", screen);
    }

    [Fact]
    public void AWorkerTiresOutsideAFactoryGoesHomeRestsHiddenAndComesBack()
    {
        var home = HouseAndFarm();
        Build(104, 92, "Factories");
        Staff(104, 100, 1);
        Staff(104, 92, 1);
        Run("wait 6");
        var farmer = At<MaterialsProducer>(104, 100).CurrentWorkers.Single();
        var baker = At<GoodsProducer>(104, 92).CurrentWorkers.Single();
        // Stamina is cut to 3 so the farmer tires within the 16 s loop below.
        farmer.Stamina = 3;
        baker.Stamina = 3;

        // Waits at most 16 s, stopping as soon as the farmer is at 0.
        for (int i = 0; i < 16 && farmer.Stamina > 0; i++) Run("wait 1");
        Assert.Equal(0, farmer.Stamina);
        // A worn-out farmer leaves the farm visible and moving, so the farm shows idle.
        Assert.IsType<StateMoving>(StateOf(farmer));
        Assert.True(Shown(farmer));
        Assert.Contains("building STRING_FARM (Farm) at 104,100 workers 1/2 idle", Screen());

        Run("wait 6");
        // Home after 6 s, he rests hidden and counts as resting.
        Assert.IsType<StateResting>(StateOf(farmer));
        Assert.False(Shown(farmer));
        Assert.Contains("resting 1", Screen());
        int rested = farmer.Stamina;
        Run("wait 10");
        // 10 s of rest gives 18 to 20 stamina, about 2 a second.
        Assert.InRange(farmer.Stamina - rested, 18, 20);
        Assert.Equal(3, baker.Stamina);   // 16 s and more at a factory: no stamina lost

        // Two short of full, he leaves rest when the maximum is reached. The loop steps 0.0334 s
        // at most 40 times.
        farmer.Stamina = farmer.MaxStamina - 2;
        for (int i = 0; i < 40 && StateOf(farmer) is StateResting; i++) Run("wait 0.0334");
        Assert.Equal(340, farmer.Stamina);
        // He reappears at the house's door with full stamina, and 6 s later is working again.
        Assert.Equal(home.Door, farmer.transform.position);
        Assert.True(Shown(farmer));
        Run("wait 6");
        Assert.IsType<StateWorking>(StateOf(farmer));
        Assert.Contains("workers 1/2 working", Screen());
    }

    [Fact]
    public void AStaffedFarmAddsItsGrainEachCycleWithAPopAndOnlyAFullFarmWorksHalfAsFastAgain()
    {
        HouseAndFarm();
        Staff(104, 100, 1);
        Run("wait 6");
        var farm = At<MaterialsProducer>(104, 100);
        // TriggerCount on the farm's icon animator counts "Show" triggers, one per finished cycle.
        var icon = farm.transform.FindChild("ProductionIcons").GetComponent<Animator>();
        int pops = icon.TriggerCount("Show");
        // Waits until 0.1 s past the 15 s cycle, which adds the farm's 3 grain.
        Run("wait " + (15f - farm.ProductionProgress + 0.1f).ToString(CultureInfo.InvariantCulture));
        Assert.Equal(3, Materials[(int)MaterialType.Grain]);
        Assert.Equal(pops + 1, icon.TriggerCount("Show"));

        float Gain()
        {
            while (farm.ProductionProgress > 9f) Run("wait 0.5");
            float p = farm.ProductionProgress;
            Run("wait 2");
            return farm.ProductionProgress - p;
        }
        // One worker gains 2 in 2 s; a full farm of two gains 3, half as fast again. The tolerance
        // is one decimal.
        Assert.Equal(2f, Gain(), 1);
        Run("click AddWorker", "wait 6");
        Assert.Equal(2, farm.CurrentWorkers.Count);
        Assert.Equal(3f, Gain(), 1);
        Run("click RemoveWorker", "wait 0.1");
        Assert.Equal(2f, Gain(), 1);

        // A worker who leaves with his deleted house ends the bonus too.
        Run("wait 0.5", "click AddWorker", "wait 6");
        Assert.Equal(3f, Gain(), 1);
        // Deleting the house takes its working citizen. The rebuilt house's citizen restores one
        // worker, and the gain drops back to 2.
        Run("tap 110 100", "wait 4", "click DeleteBuilding", "wait 1");
        Build(110, 100, "Residences");
        Staff(104, 100, 1);
        Run("wait 6");
        Assert.Equal(2f, Gain(), 1);
    }

    [Fact]
    public void AFactoryWaitsWithItsWarningWithoutMaterialsAndProducesWithThem()
    {
        House();
        Build(104, 100, "Factories");
        Staff(104, 100, 1);
        // 25 s without grain. Production passes its full value but waits, with the warning up and
        // no food.
        Run("wait 25");
        var bakery = At<GoodsProducer>(104, 100);
        Assert.True(bakery.GetProductionValue() > 1f);
        Assert.True(bakery.Building.Warnings.ExclamationStatus);
        Assert.Equal(0, Goods[(int)GoodsType.Food]);
        Assert.Contains("window GoodsProducerPanel: Title=\"Bakery\" MaterialIcon=Grain Missing0=missing Arrow0=0%", Screen());

        var icon = bakery.transform.FindChild("ProductionIcons").GetComponent<Animator>();
        int pops = icon.TriggerCount("Show");
        // With 5 grain, the next 1.5 s takes 2 grain and adds 3 food. The cycle then restarts,
        // reading 7%.
        Materials[(int)MaterialType.Grain] = 5;
        Run("wait 1.5");
        Assert.Equal(3, Goods[(int)GoodsType.Food]);
        Assert.Equal(3, Materials[(int)MaterialType.Grain]);
        Assert.False(bakery.Building.Warnings.ExclamationStatus);
        Assert.Equal(pops + 1, icon.TriggerCount("Show"));
        Assert.Contains("window GoodsProducerPanel: Title=\"Bakery\" MaterialIcon=Grain Arrow0=50% Arrow1=50% Arrow2=50% Goods=Food Progress=7%", Screen());
    }

    [Fact]
    public void AResidenceTakesItsGoodsEveryUpdateTimeAndAllMetRaisesPopularityAndOffersTheUpgrade()
    {
        var home = House();
        Run("tap 110 100", "wait 3");
        PopularityManager.Shared.PopularityLevel = 50;
        // Level 1 demands 2 food and 2 drink. From 3 and 2 that leaves 1 and 0, and meeting both
        // adds 2 popularity.
        Consume(home, 3, 2);
        Assert.Equal(new[] { 1, 0 }, Goods.Take(2));
        Assert.Equal(52f, PopularityManager.Shared.PopularityLevel);
        // All demands met sets CanUpgrade and raises the upgrade warning over the house.
        Assert.True(home.CanUpgrade);
        Assert.True(home.Building.Warnings.Upgrade.activeSelf);
        var screen = Screen();
        Assert.Contains("popularity: 52%", screen);
        Assert.Contains("window ResidencePanel: Title=\"House\" Food=50%", screen);
        Assert.Contains(" Upgrade", screen.Split('\n').First(l => l.StartsWith("buttons:")));
    }

    [Fact]
    public void PopularityFollowsTheShareOfDemandsMet()
    {
        var home = House();
        var popularity = PopularityManager.Shared;
        home.Level = 3;   // demands Food 4, Drink 4, Faith 3, Education 2
        popularity.PopularityLevel = 50;
        Consume(home, 4, 4, 3, 2);      // all four: +4
        Assert.Equal(54f, popularity.PopularityLevel);
        Assert.True(home.CanUpgrade);
        Consume(home, 4, 4, 3, 1);      // three (a short stock does not count, and is taken): +2
        Assert.Equal(56f, popularity.PopularityLevel);
        Assert.Equal(0, Goods[(int)GoodsType.Education]);
        Assert.False(home.CanUpgrade);
        Consume(home, 4, 4);            // exactly half: no change, as the code has it
        Assert.Equal(56f, popularity.PopularityLevel);
        Consume(home, 4);               // one: -2
        Assert.Equal(54f, popularity.PopularityLevel);
        Consume(home);                  // none: -4
        Assert.Equal(50f, popularity.PopularityLevel);
        Assert.Contains("popularity: 50%", Screen());
        popularity.PopularityLevel = 99;
        // 99 plus 4 is held at 100.
        Consume(home, 4, 4, 3, 2);
        Assert.Equal(100f, popularity.PopularityLevel);
        Assert.Contains("popularity: 100%", Screen());
    }

    [Fact]
    public void TheUpgradeRaisesTheLevelChangesTheMeshAddsACitizenAndUnlocksTheNextBuildings()
    {
        var home = House();
        Run("tap 110 100", "wait 3");
        // Meeting the level 1 demands of 2 food and 2 drink makes the upgrade available.
        Consume(home, 2, 2);
        Run("click Upgrade");
        Assert.Equal(2, home.Level);
        // VillageLevel follows the highest residence, here 2.
        Assert.Equal(2, BuilderManager.Shared.VillageLevel);
        Assert.False(home.CanUpgrade);
        // After 0.6 s the mesh has switched to the second of the three.
        Run("wait 0.6");
        Assert.Equal(new[] { false, true, false }, home.ResidencesMesh.Select(m => m.activeSelf));
        var screen = Screen();
        // Level 2 means three citizens, all idle.
        Assert.Contains("population: 3 / 3", screen);
        Assert.Contains("level 2", screen);
        Assert.DoesNotContain("window ResidencePanel", screen);
        Assert.Contains("window UpgradeWindow: Upgraded=\"Your village has grown!\"", screen);
        // The upgrade window stays open after 5 s until its close button is clicked.
        Run("wait 5");
        Assert.Contains("window UpgradeWindow", Screen());
        Run("click CloseUpgradeWindow");
        Assert.DoesNotContain("window UpgradeWindow", Screen());

        // Swipe left from the first producer wraps to the last, the paper mill unlocked at level
        // 2. For factories it is the temple.
        Run("tap 110 92", "wait 5", "swipe up", "wait 1", "click Producers", "wait 1", "swipe left", "wait 1");
        Assert.Contains("preview: STRING_PAPER_MILL", Screen());
        Run("click Factories", "wait 1", "swipe left", "wait 1");
        Assert.Contains("preview: STRING_TEMPLE", Screen());
    }

    [Fact]
    public void OnlyAResidenceWithAllDemandsMetUpgradesAndEachLevelUnlocksItsBuildingsOnce()
    {
        var first = House();
        Build(116, 100, "Residences");
        var second = At<Residence>(116, 100);
        Run("tap 110 100", "wait 3");
        // With drink short, the Upgrade button is inactive, and Run's returned text reports the
        // refusal.
        Consume(first, 2, 1);
        Assert.Contains("refused: it is inactive", Run("click Upgrade"));
        Assert.Equal(1, first.Level);

        Consume(first, 2, 2);
        Run("click Upgrade", "click CloseUpgradeWindow", "wait 0.6", "tap 110 100", "wait 3");
        // Level 2 demands 3 food, 3 drink and 2 faith; meeting them takes the first house to level
        // 3.
        Consume(first, 3, 3, 2);
        Run("click Upgrade", "click CloseUpgradeWindow", "tap 116 100", "wait 3");
        Assert.Equal(3, BuilderManager.Shared.VillageLevel);
        Consume(second, 2, 2);
        Run("click Upgrade");
        Assert.Equal(2, second.Level);
        // The second house reaching level 2 does not lower the village level. No upgrade window
        // opens because the village did not grow.
        Assert.Equal(3, BuilderManager.Shared.VillageLevel);   // the highest residence's level stays
        Assert.DoesNotContain("window UpgradeWindow", Screen());

        Run("tap 110 92", "wait 5", "swipe up", "wait 1", "click Producers", "wait 1");
        var seen = new List<string>();
        // Six previews starting at the farm. The sixth wraps back to it, so each unlocked producer
        // appears once.
        for (int i = 0; i < 6; i++)
        {
            seen.Add(Screen().Split('\n').First(l => l.StartsWith("preview:")).Split(' ')[1]);
            Run("swipe right", "wait 1");
        }
        Assert.Equal(new[] { "STRING_FARM", "STRING_WELL", "STRING_PAPER_MILL", "STRING_INK_MAKER", "STRING_MARBLE_MINE", "STRING_FARM" }, seen);
    }

    [Fact]
    public void TaxesPayTheResidencesLessTheUpkeepEveryMinuteAndUpkeepStopsOnDelete()
    {
        var home = HouseAndFarm();
        var res = ResourcesManager.Shared;
        var sound = SoundEffectsManager.Shared.GetComponent<AudioSource>();
        // YellowCurrentProduction is the fraction of the minute gone, so this waits until 0.5 s
        // before the next tax. At 0.25 the wait is 44.5 s.
        void ToNextTax() => Run("wait " + ((1f - res.YellowCurrentProduction) * 60f - 0.5f).ToString(CultureInfo.InvariantCulture));

        ToNextTax();
        int yellow = res.CurrentResources[(int)ResourceType.Yellow];
        Run("wait 1");
        // The level 1 house pays 10, and the farm's upkeep of 2 is taken.
        Assert.Equal(yellow + 10 - 2, res.CurrentResources[(int)ResourceType.Yellow]);
        Assert.Equal("Money", sound.clip.name);
        Assert.Contains("resources: " + (yellow + 8) + " ", Screen());

        Run("tap 104 100", "wait 3", "click DeleteBuilding", "wait 0.1");
        Assert.DoesNotContain("STRING_FARM", Screen());
        // Without the farm and at level 2, the house's 20 comes in with no upkeep.
        home.Level = 2;
        ToNextTax();
        yellow = res.CurrentResources[(int)ResourceType.Yellow];
        Run("wait 1");
        Assert.Equal(yellow + 20, res.CurrentResources[(int)ResourceType.Yellow]);
    }

    [Fact]
    public void TheResourcesWindowShowsStockAndRatesAndHoldsInputUntilShortlyAfterClosing()
    {
        HouseAndFarm();
        Staff(104, 100, 1);
        Run("tap 110 92", "wait 4");
        Materials[(int)MaterialType.Water] = 7;
        Goods[(int)GoodsType.Drink] = 4;
        Run("click Resources", "wait 0.1");
        var screen = Screen();
        Assert.Contains("window ResourcesWindow: Title=\"Resources\" Taxes=", screen);
        // The gold rate is 10 tax less the 2 upkeep.
        Assert.Contains("YellowRate=\"8/min\" Green=\"1370\" Grey=\"1410\"", screen);
        Assert.Contains("Grain=\"0\" Water=\"7\"", screen);
        Assert.Contains("Food=\"0\" Drink=\"4\"", screen);
        Assert.Contains("RateLabel=\"Production\"", screen);
        // While the window is open it blocks input, so the tap leaves the player on 110,92.
        Assert.True(TouchControls.Shared.BlockInput);
        Run("tap 100 100", "wait 3");
        Assert.Contains("player: tile 110,92", Screen());

        // Rate switches the view to rates: grain in, goods out. The label then names the other
        // view.
        Run("click Rate", "wait 0.1");
        screen = Screen();
        Assert.Contains("GrainIn=\"3\" WaterIn=\"0\"", screen);
        Assert.Contains("FoodIn=\"0\"", screen);
        Assert.Contains("FoodOut=\"1\" DrinkOut=\"1\"", screen);
        Assert.Contains("RateLabel=\"Storage\"", screen);
        Assert.DoesNotContain("Water=\"7\"", screen);

        // Input stays blocked for a short moment after closing: still blocked at 0.1 s, free by
        // 0.2 s.
        Run("click CloseResources", "wait 0.1");
        Assert.True(TouchControls.Shared.BlockInput);
        Run("wait 0.1");
        Assert.False(TouchControls.Shared.BlockInput);
        Assert.DoesNotContain("window ResourcesWindow", Screen());
        Run("tap 100 100", "wait 3");
        Assert.Contains("player: tile 100,100", Screen());
    }

    [Fact]
    public void TheResourcesWindowOpensOnlyInARunningGameWithNoPanel()
    {
        Title();
        // Opening it from the title screen does nothing.
        ResourcesWindow.Shared.OpenPanel();
        Assert.False(ResourcesWindow.IsOpened);

        Run("click NewGame", "wait 3", "click TutorialSkip", "wait 1");
        Build(110, 100, "Residences");
        // With the residence panel open, the Resources button does not open the window.
        Run("tap 110 100", "wait 3", "click Resources");
        Assert.False(ResourcesWindow.IsOpened);
    }

    [Fact]
    public void AStaffedMonolithRisesAndUnearthingItWinsTheGame()
    {
        House();
        Run("tap 90 110", "wait 8");
        Assert.True(File.Exists(SavePath));
        var monolith = Object.FindObjectsOfType<Monolith>().Single();
        // In the half second the new worker is still walking in, so the dig has not started.
        Run("click AddWorker", "wait 0.5");
        Assert.Equal(0f, monolith.Progress);

        Run("wait 10");
        Assert.Single(monolith.CurrentWorkers);
        Assert.True(monolith.Progress > 0f);
        // The mesh rises from below as the dig progresses.
        Assert.True(monolith.MonolithMesh.localPosition.y > -2.6f);
        Assert.Contains("window MonolithPanel: Title=\"Monolith\" Dig=", Screen());

        // Just short of complete, the next second finishes it. The game is won and paused, the
        // mesh ends at 0.2, and the save is deleted.
        monolith.Progress = 0.9999f;
        Run("wait 1");
        var screen = Screen();
        Assert.Contains("condition: Win, paused: yes", screen);
        Assert.Contains("window WinWindow: Victory=", screen);
        Assert.Contains("progress 100.00%", screen);
        Assert.Equal(0.2f, monolith.MonolithMesh.localPosition.y, 3);
        Assert.False(File.Exists(SavePath));
    }

    [Fact]
    public void PopularityReachingZeroWhileRunningLosesTheGame()
    {
        var home = House();
        Run("tap 90 110", "wait 8", "click AddWorker", "wait 10");
        var monolith = Object.FindObjectsOfType<Monolith>().Single();
        Assert.True(monolith.Progress > 0f);
        Assert.True(File.Exists(SavePath));

        Run("click Options", "wait 1");
        // While paused by Options, popularity 0 does not end the game.
        PopularityManager.Shared.PopularityLevel = 0;
        Run("wait 1");
        Assert.Contains("condition: Running, paused: yes", Screen());
        PopularityManager.Shared.PopularityLevel = 3;
        Run("click Options", "wait 1");
        // After unpausing, an empty consumption leaves popularity above zero. The second brings it
        // to 0, losing the game and deleting the save.
        Consume(home);
        Assert.Contains("condition: Running, paused: no", Screen());
        Consume(home);
        Run("wait 0.1");
        Assert.Equal(0f, PopularityManager.Shared.PopularityLevel);
        var screen = Screen();
        Assert.Contains("condition: Lose, paused: yes", screen);
        Assert.Contains("popularity: 0%", screen);
        Assert.Contains("window LoseWindow: GameOver=", screen);
        Assert.False(File.Exists(SavePath));

        monolith.Progress = 0.9999f;   // a lost game digs no further and is not won
        Run("wait 1");
        Assert.Equal(0.9999f, monolith.Progress);
        Assert.Contains("condition: Lose, paused: yes", Screen());
    }
}
