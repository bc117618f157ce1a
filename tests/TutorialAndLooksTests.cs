using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : GameTest
{
    static string Step(int n) => LanguageLoader.GetString("STRING_TUTORIAL_0" + n);

    /// <summary>A new game whose tutorial window was answered with Start: step 1 is on show.</summary>
    void StartTutorial() => Run("wait 5", "click NewGame", "wait 3", "click TutorialStart", "wait 1.3");

    [Fact]
    public void ANewGameOpensTheTutorialWindowWhichBlocksInputUntilStart()
    {
        Run("wait 5", "click NewGame", "wait 3");
        var screen = Screen();
        Assert.Contains("window TutorialWindow: Welcome=\"Welcome!", screen);
        Assert.Contains("TutorialStart TutorialSkip", screen);
        Run("tap 110 100", "wait 3");
        Assert.Contains("player: tile 100,100", Screen());

        Run("click TutorialStart", "wait 1.1");
        screen = Screen();
        Assert.DoesNotContain("window TutorialWindow", screen);
        Assert.Contains("tutorial: none", screen);
        Run("wait 0.2");
        Assert.Contains("tutorial: " + Step(1), Screen());
        Assert.Same(TutorialSystem.Shared.TutorialsData[0].Image, Scenes.Tutorial.TutorialImage.sprite);

        Run("tap 110 100", "wait 3");
        screen = Screen();
        Assert.Contains("player: tile 110,100", screen);
        Assert.Contains("tutorial: " + Step(2), screen);
    }

    [Fact]
    public void SkipTurnsTheTutorialOff()
    {
        Run("wait 5", "click NewGame", "wait 3", "click TutorialSkip", "tap 110 100", "wait 3");
        var screen = Screen();
        Assert.DoesNotContain("window TutorialWindow", screen);
        Assert.Contains("tutorial: none", screen);
        Assert.Contains("player: tile 110,100", screen);
        Assert.False(TutorialSystem.Shared.ShowTutorial);
        Assert.False(PlayerDataManager.Shared.Data.ShowTutorial);
    }

    [Fact]
    public void TheStepsFollowTheirConditionsOneByOneAndTheTutorialEndsOff()
    {
        StartTutorial();
        // Closing the resources window counts only at its own step.
        Run("click Resources", "wait 0.5", "click CloseResources", "wait 1.5");
        Assert.Contains("tutorial: " + Step(1), Screen());

        Run("tap 110 100", "wait 3");
        Assert.Contains("tutorial: " + Step(2), Screen());
        Run("swipe up", "wait 1");
        Assert.Equal(2, TutorialSystem.Shared.CurrentTutorial);
        Assert.Contains("tutorial: none", Screen());
        // Step 3 (a preview shown) holds as soon as it opens, so step 4 follows 1.2 s later.
        Run("wait 2");
        Assert.Contains("tutorial: " + Step(4), Screen());
        Assert.Same(TutorialSystem.Shared.TutorialsData[3].Image, Scenes.Tutorial.TutorialImage.sprite);

        Run("tap 110 100", "wait 2");
        Assert.Contains("tutorial: " + Step(5), Screen());
        Run("tap 110 100", "wait 2.5");
        Assert.Contains("tutorial: " + Step(6), Screen());

        Build(104, 100, "Producers");
        Run("tap 104 100", "wait 2");
        Assert.Contains("tutorial: " + Step(6), Screen());
        Run("click AddWorker", "wait 1.5");
        Assert.Contains("tutorial: " + Step(7), Screen());

        Run("tap 104 96", "wait 2", "click Resources", "wait 0.5");
        Assert.Contains("tutorial: " + Step(7), Screen());
        Run("click CloseResources", "wait 0.1");
        Assert.Equal(7, TutorialSystem.Shared.CurrentTutorial);
        Assert.True(TutorialSystem.Shared.ShowTutorial);
        // The last step closes as soon as it opens, and the tutorial is off.
        Run("wait 1.5");
        Assert.Contains("tutorial: none", Screen());
        Assert.Equal(Step(8), Scenes.Tutorial.TutorialDescription.text);
        Assert.False(TutorialSystem.Shared.ShowTutorial);
        Assert.False(PlayerDataManager.Shared.Data.ShowTutorial);
        Assert.Equal(8, PlayerDataManager.Shared.Data.CurrentTutorial);
    }

    [Fact]
    public void TheStepIsSavedAndTheTutorialResumesThereAfterLoad()
    {
        StartTutorial();
        Run("tap 110 100", "wait 3");
        Assert.Contains("tutorial: " + Step(2), Screen());
        Run("background");

        Game = new Session(Dir);
        Run("wait 5", "click LoadGame", "wait 3");
        var screen = Screen();
        Assert.Contains("player: tile 110,100", screen);
        Assert.DoesNotContain("window TutorialWindow", screen);
        Assert.Contains("tutorial: " + Step(2), screen);
        Run("swipe up", "wait 1");
        Assert.Equal(2, TutorialSystem.Shared.CurrentTutorial);
    }
}

public class LooksTests : GameTest
{
    /// <summary>The scene object of that name, a button first (the build menu's containers share their names).</summary>
    static GameObject Find(string name) => Host.SceneObjects.Where(g => g.name == name).OrderBy(g => g.GetComponent<Button>() == null).First();

    [Fact]
    public void TreesSwayAndTheOceanScrolls()
    {
        Title();
        var tree = WorldManager.Shared.Trees.ItensOnPool.First(i => i.InUse);
        var mesh = tree.GetComponent<Resource>().NormalMesh;
        var ocean = Find("Ocean").GetComponent<Renderer>().material;
        float angle = Vector3.Angle(mesh.up, Vector3.up);
        var offset = ocean.mainTextureOffset;
        Run("wait 1");
        float swayed = Vector3.Angle(mesh.up, Vector3.up);
        Assert.InRange(System.Math.Abs(swayed - angle), 0.5f, 1.5f);
        Assert.Equal(Quaternion.identity, tree.transform.rotation);
        Assert.Equal(offset.x + 0.02f, ocean.mainTextureOffset.x, 3);
        Assert.Equal(offset.y - 0.02f, ocean.mainTextureOffset.y, 3);
        Run("wait 30");
        Assert.InRange(Vector3.Angle(mesh.up, Vector3.up), 0f, 10f);
    }

    [Fact]
    public void CitizensRollAroundAnUprightPivotAndTheirTrailsFadeBackToThePool()
    {
        NewGame();
        Build(110, 100, "Residences");
        var citizens = UnityEngine.Object.FindObjectsOfType<Movement>();
        var trails = CitizenManager.Shared.TrailPool.ItensOnPool;
        PoolItem trail = null;
        int rolling = 0, spawned = -1, frame = 0;
        for (; frame < 600 && (trail == null || trail.InUse); frame++)
        {
            var before = trails.Where(t => t.InUse).ToList();
            Run("wait 0.034");
            if (trail == null && (trail = trails.FirstOrDefault(t => t.InUse && !before.Contains(t))) != null)
            {
                spawned = frame;
                Assert.True(trail.gameObject.activeSelf);
            }
            // Mid-roll the cube is well tilted, while its pivot is kept upright (to within one frame's turn).
            foreach (var c in citizens.Where(c => c.IsMoving && Vector3.Angle(c.transform.up, Vector3.up) > 30f))
            {
                rolling++;
                Assert.InRange(Vector3.Angle(c.Pivot.up, Vector3.up), 0f, 10f);
            }
        }
        Assert.True(rolling > 0);
        Assert.NotNull(trail);
        Assert.InRange(frame - spawned, 59, 62);   // the fade clip lasts 2 s
        Assert.False(trail.InUse);
        Assert.False(trail.gameObject.activeSelf);
    }

    [Fact]
    public void AWorkingBuildingRunsItsParticlesAndItsWorkingAnimation()
    {
        NewGame();
        Build(110, 100, "Residences");
        Build(104, 100, "Producers");
        var well = UnityEngine.Object.FindObjectsOfType<Workplace>().First(w => w.GetComponent<Monolith>() == null);
        var mesh = well.transform.FindChild("Mesh");
        var particles = mesh.GetComponent<ParticleSystem>();
        var animator = mesh.GetComponent<Animator>();
        Run("tap 104 100", "wait 2");
        Assert.Contains("workers 0/2 idle", Screen());
        Assert.False(particles.isPlaying);
        Assert.False(animator.GetBool("Working"));
        Run("click AddWorker", "wait 4");
        Assert.Contains("workers 1/2 working", Screen());
        Assert.True(particles.isPlaying);
        Assert.True(animator.GetBool("Working"));

        Run("click RemoveWorker", "wait 0.5");
        Assert.Contains("workers 0/2 idle", Screen());
        Assert.False(particles.isPlaying);
        Assert.False(animator.GetBool("Working"));
    }

    [Fact]
    public void ButtonsPlayTheirPressAnimationAndBlockWhilePaused()
    {
        NewGame();
        var resources = Find("Resources");
        var animator = resources.GetComponent<Animator>();
        Run("click Resources", "click CloseResources", "wait 0.5");
        Assert.Equal(1, animator.TriggerCount("Pressed"));
        Assert.Equal(1, animator.TriggerCount("Stop"));

        Run("click Options", "wait 0.1");
        Assert.Contains("paused: yes", Screen());
        Assert.False(resources.GetComponent<Button>().interactable);
        Assert.Contains("refused", Run("click Resources"));
        Assert.Equal(1, animator.TriggerCount("Pressed"));
        Assert.Equal(1, Find("Options").GetComponent<Animator>().TriggerCount("Pressed"));
        Run("wait 1", "click Options", "wait 0.1");
        Assert.True(resources.GetComponent<Button>().interactable);
    }

    [Fact]
    public void TheChosenCategoryButtonIsEnlargedAndColoured()
    {
        NewGame();
        var menu = Find("StructuresSelectionMenu").GetComponent<SelectButtonsLogic>();
        var producers = Find("Producers");
        var extractors = Find("Extractors");
        Run("swipe up", "wait 1", "click Producers");
        Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), producers.transform.localScale);
        Assert.Equal(menu.SelectedButtonColor, producers.GetComponent<Image>().color);
        Assert.Equal(new Vector3(1f, 1f, 1f), extractors.transform.localScale);
        Run("wait 1", "click Extractors");
        Assert.Equal(new Vector3(1f, 1f, 1f), producers.transform.localScale);
        Assert.Equal(menu.UnselectButtonColor, producers.GetComponent<Image>().color);
        Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), extractors.transform.localScale);
        Assert.Equal(menu.SelectedButtonColor, extractors.GetComponent<Image>().color);
        Run("wait 1", "swipe down", "wait 1");
        Assert.Contains("build mode: no", Screen());
        Assert.Equal(new Vector3(1f, 1f, 1f), extractors.transform.localScale);
    }

    [Fact]
    public void TheDeleteButtonFollowsTheSelectionAndTheGridStaysUnderThePlayer()
    {
        NewGame();
        var delete = Find("DeleteBuilding").GetComponent<Animator>();
        var grid = Find("Grid").transform;
        var player = Player.Shared.transform;
        Assert.False(delete.GetBool("Show"));
        Run("tap 90 110");
        // The overlay trails the walking player by at most a frame's step (speed 5), and rests under it.
        for (int f = 0; f < 90; f++)
        {
            Run("wait 0.034");
            Assert.InRange(Vector3.Distance(player.position, grid.position + new Vector3(0f, 0.49f, 0f)), 0f, 0.2f);
        }
        Assert.Contains("player: tile 90,110", Screen());
        Assert.Equal(new Vector3(player.position.x, 0.01f, player.position.z), grid.position);
        Assert.True(delete.GetBool("Show"));
        Run("tap 100 100", "wait 3");
        Assert.False(delete.GetBool("Show"));
    }
}
