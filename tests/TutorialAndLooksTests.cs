/*
 * Tests of the tutorial, of the game's moving looks and of the editor tools, each one driving a
 * fresh session and reading scene objects directly. TutorialTests follows the tutorial from its
 * window through its steps to its end, and across a save and a load. LooksTests checks tree sway,
 * ocean scrolling, citizens' rolls and trails, building particles, button animations, category
 * highlighting and the grid overlay, often stepping single frames with waits of 0.034 s.
 * EditorToolsTests calls the pool, world, mesh, UV and icon tools directly on scene objects and
 * checks what they change.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : GameTest
{
    /// <summary>
    /// Prefixes one digit, so step 4 reads the key STRING_TUTORIAL_04.
    /// </summary>
    static string Step(int n) => LanguageLoader.GetString("STRING_TUTORIAL_0" + n);

    /// <summary>A new game whose tutorial window was answered with Start: step 1 is on show.</summary>
    void StartTutorial() => Run("wait 5", "click NewGame", "wait 3", "click TutorialStart", "wait 1.3");

    [Fact]
    public void ANewGameOpensTheTutorialWindowWhichBlocksInputUntilStart()
    {
        // The wait stops at the tutorial window without answering it.
        Run("wait 5", "click NewGame", "wait 3");
        var screen = Screen();
        Assert.Contains("window TutorialWindow: Welcome=\"Welcome!", screen);
        Assert.Contains("TutorialStart TutorialSkip", screen);
        // The open window blocks input, so the tap leaves the player on the start tile 100,100.
        Run("tap 110 100", "wait 3");
        Assert.Contains("player: tile 100,100", Screen());

        Run("click TutorialStart", "wait 1.1");
        screen = Screen();
        Assert.DoesNotContain("window TutorialWindow", screen);
        // 1.1 s after Start the window has closed but no step shows yet; step 1 is up by 1.3 s.
        Assert.Contains("tutorial: none", screen);
        Run("wait 0.2");
        Assert.Contains("tutorial: " + Step(1), Screen());
        // Step 1 shows the image from TutorialsData[0], as the data is indexed from zero.
        Assert.Same(TutorialSystem.Shared.TutorialsData[0].Image, Scenes.Tutorial.TutorialImage.sprite);

        // Walking to a tapped tile completes step 1, and step 2 follows.
        Run("tap 110 100", "wait 3");
        screen = Screen();
        Assert.Contains("player: tile 110,100", screen);
        Assert.Contains("tutorial: " + Step(2), screen);
    }

    [Fact]
    public void SkipTurnsTheTutorialOff()
    {
        // Skip closes the window and frees input, so the tap moves the player.
        Run("wait 5", "click NewGame", "wait 3", "click TutorialSkip", "tap 110 100", "wait 3");
        var screen = Screen();
        Assert.DoesNotContain("window TutorialWindow", screen);
        Assert.Contains("tutorial: none", screen);
        Assert.Contains("player: tile 110,100", screen);
        Assert.False(TutorialSystem.Shared.ShowTutorial);
        // The off state is also written to the player data, so a save keeps it.
        Assert.False(PlayerDataManager.Shared.Data.ShowTutorial);
    }

    [Fact]
    public void TheStepsFollowTheirConditionsOneByOneAndTheTutorialEndsOff()
    {
        StartTutorial();
        // Closing the resources window counts only at its own step.
        Run("click Resources", "wait 0.5", "click CloseResources");
        // TutorialFlag stays false because the tutorial is at step 1, not the resources step.
        Assert.False(ResourcesWindow.TutorialFlag);
        Run("wait 1.5");
        Assert.Contains("tutorial: " + Step(1), Screen());

        Run("tap 110 100", "wait 3");
        Assert.Contains("tutorial: " + Step(2), Screen());
        Run("swipe up", "wait 1");
        // The swipe completes step 2, leaving CurrentTutorial at 2 (zero-based, so step 3 is
        // next), and for now no step is on show.
        Assert.Equal(2, TutorialSystem.Shared.CurrentTutorial);
        Assert.Contains("tutorial: none", Screen());
        // Step 3 (a preview shown) holds as soon as it opens, so step 4 follows 1.2 s later.
        Run("wait 2");
        Assert.Contains("tutorial: " + Step(4), Screen());
        // Step 4's image comes from TutorialsData[3].
        Assert.Same(TutorialSystem.Shared.TutorialsData[3].Image, Scenes.Tutorial.TutorialImage.sprite);

        // Each of the next two taps at 110,100 advances one step, to 5 and then to 6.
        Run("tap 110 100", "wait 2");
        Assert.Contains("tutorial: " + Step(5), Screen());
        Run("tap 110 100", "wait 2.5");
        Assert.Contains("tutorial: " + Step(6), Screen());

        // The producer shown after one swipe right is built at 104,100; building it does not
        // complete step 6.
        Build(104, 100, "Producers", 1);
        Run("tap 104 100", "wait 2");
        Assert.Contains("tutorial: " + Step(6), Screen());
        // Hiring a worker is what completes step 6.
        Run("click AddWorker", "wait 1.5");
        Assert.Contains("tutorial: " + Step(7), Screen());

        // Opening Resources leaves step 7 showing, because only closing the window counts.
        Run("tap 104 96", "wait 2", "click Resources", "wait 0.5");
        Assert.Contains("tutorial: " + Step(7), Screen());
        Run("click CloseResources");
        // Closing Resources at step 7 sets TutorialFlag.
        Assert.True(ResourcesWindow.TutorialFlag);
        Run("wait 0.1");
        // CurrentTutorial is 7 and the tutorial is still on, so the last step has yet to open.
        Assert.Equal(7, TutorialSystem.Shared.CurrentTutorial);
        Assert.True(TutorialSystem.Shared.ShowTutorial);
        // The last step closes as soon as it opens, and the tutorial is off.
        Run("wait 1.5");
        Assert.Contains("tutorial: none", Screen());
        // The description keeps the last step's text even though no step is on show.
        Assert.Equal(Step(8), Scenes.Tutorial.TutorialDescription.text);
        Assert.False(TutorialSystem.Shared.ShowTutorial);
        Assert.False(PlayerDataManager.Shared.Data.ShowTutorial);
        // The player data records the tutorial as off, with CurrentTutorial at 8, one past the
        // last index 7.
        Assert.Equal(8, PlayerDataManager.Shared.Data.CurrentTutorial);
    }

    [Fact]
    public void TheStepIsSavedAndTheTutorialResumesThereAfterLoad()
    {
        StartTutorial();
        Run("tap 110 100", "wait 3");
        Assert.Contains("tutorial: " + Step(2), Screen());
        // background saves with the tutorial at step 2.
        Run("background");

        // A new Session on Dir acts as a relaunch; the load must skip the tutorial window and
        // resume at the saved step.
        Game = new Session(Dir);
        Run("wait 5", "click LoadGame", "wait 3");
        var screen = Screen();
        Assert.Contains("player: tile 110,100", screen);
        Assert.DoesNotContain("window TutorialWindow", screen);
        Assert.Contains("tutorial: " + Step(2), screen);
        Run("swipe up", "wait 1");
        // After the load the swipe completes step 2 just as it does in an unbroken run.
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
        // The first pooled tree in use; its NormalMesh is what sways, while the tree's own
        // transform stays unrotated.
        var tree = WorldManager.Shared.Trees.ItensOnPool.First(i => i.InUse);
        var mesh = tree.GetComponent<Resource>().NormalMesh;
        var ocean = Find("Ocean").GetComponent<Renderer>().material;
        // angle holds the mesh's tilt from vertical, and swayed adds up its change each frame as
        // an absolute value, so leaning either way counts.
        float angle = Vector3.Angle(mesh.up, Vector3.up), swayed = 0;
        var offset = ocean.mainTextureOffset;
        for (int f = 0; f < 30; f++)   // a degree a second, whichever way it leans
        {
            Run("wait 0.034");
            swayed += System.Math.Abs(Vector3.Angle(mesh.up, Vector3.up) - angle);
            angle = Vector3.Angle(mesh.up, Vector3.up);
        }
        // Thirty waits of 0.034 s come to about a second, so the summed tilt is near one degree.
        Assert.InRange(swayed, 0.9f, 1.1f);
        Assert.Equal(Quaternion.identity, tree.transform.rotation);
        // In the same span the ocean texture offset moves by +0.02 in x and -0.02 in y, compared
        // to three decimals.
        Assert.Equal(offset.x + 0.02f, ocean.mainTextureOffset.x, 3);
        Assert.Equal(offset.y - 0.02f, ocean.mainTextureOffset.y, 3);
        Run("wait 30");
        // After a further 30 s the tilt is still within 10 degrees of vertical.
        Assert.InRange(Vector3.Angle(mesh.up, Vector3.up), 0f, 10f);
    }

    [Fact]
    public void CitizensRollAroundAnUprightPivotAndTheirTrailsFadeBackToThePool()
    {
        NewGame();
        Build(110, 100, "Residences");
        // Only citizens present right after the house is built are watched.
        var citizens = UnityEngine.Object.FindObjectsOfType<Movement>();
        var trails = CitizenManager.Shared.TrailPool.ItensOnPool;
        PoolItem trail = null;
        // rolling counts tilted frames of moving citizens, spawned keeps the frame on which the
        // trail appeared, and frame caps the loop at 600 frames.
        int rolling = 0, spawned = -1, frame = 0;
        // Runs until the first trail seen has appeared and gone back to the pool, or 600 frames
        // have passed.
        for (; frame < 600 && (trail == null || trail.InUse); frame++)
        {
            var before = trails.Where(t => t.InUse).ToList();
            Run("wait 0.034");
            // A trail is new when it is in use now but was not before this frame; only the first
            // such trail is followed.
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
        // The pool still holds 40 trails, and every trail not in use is inactive.
        Assert.Equal(40, trails.Count);
        Assert.All(trails.Where(t => !t.InUse), t => Assert.False(t.gameObject.activeSelf));
    }

    [Fact]
    public void AWorkingBuildingRunsItsParticlesAndItsWorkingAnimation()
    {
        NewGame();
        Build(110, 100, "Residences");
        Build(104, 100, "Producers", 1);
        // Among the workplaces, the one with no Monolith is the producer built at 104,100.
        var well = UnityEngine.Object.FindObjectsOfType<Workplace>().First(w => w.GetComponent<Monolith>() == null);
        // The particles and the animator sit on the Mesh child, not on the building's root.
        var mesh = well.transform.FindChild("Mesh");
        var particles = mesh.GetComponent<ParticleSystem>();
        var animator = mesh.GetComponent<Animator>();
        Run("tap 104 100", "wait 2");
        // Selected with no workers, the building reports 0 of 2 and idle, with both effects off.
        Assert.Contains("workers 0/2 idle", Screen());
        Assert.False(particles.isPlaying);
        Assert.False(animator.GetBool("Working"));
        // The hired worker needs time to walk there; after 4 s it is working and both effects run.
        Run("click AddWorker", "wait 4");
        Assert.Contains("workers 1/2 working", Screen());
        Assert.True(particles.isPlaying);
        Assert.True(animator.GetBool("Working"));

        // Removing the worker stops both effects within half a second.
        Run("click RemoveWorker", "wait 0.5");
        Assert.Contains("workers 0/2 idle", Screen());
        Assert.False(particles.isPlaying);
        Assert.False(animator.GetBool("Working"));
    }

    [Fact]
    public void ButtonsPlayTheirPressAnimationAndBlockWhilePaused()
    {
        NewGame();
        // Find prefers the button among objects that share this name.
        var resources = Find("Resources");
        var animator = resources.GetComponent<Animator>();
        // One open and one close give one Pressed trigger and one Stop trigger on the Resources
        // button's animator.
        Run("click Resources", "click CloseResources", "wait 0.5");
        Assert.Equal(1, animator.TriggerCount("Pressed"));
        Assert.Equal(1, animator.TriggerCount("Stop"));

        Run("click Options", "wait 0.1");
        Assert.Contains("paused: yes", Screen());
        // While paused the button is not interactable, the click is refused and no further Pressed
        // trigger fires.
        Assert.False(resources.GetComponent<Button>().interactable);
        Assert.Contains("refused", Run("click Resources"));
        Assert.Equal(1, animator.TriggerCount("Pressed"));
        // The one-second wait lets the options icon's flip end before the second click resumes the
        // game.
        Run("wait 1", "click Options", "wait 0.1");
        Assert.True(resources.GetComponent<Button>().interactable);
    }

    [Fact]
    public void TheChosenCategoryButtonIsEnlargedAndColoured()
    {
        NewGame();
        // The menu's SelectButtonsLogic holds the selected and unselected colours the buttons are
        // compared with.
        var menu = Find("StructuresSelectionMenu").GetComponent<SelectButtonsLogic>();
        var producers = Find("Producers");
        var extractors = Find("Extractors");
        Run("swipe up", "wait 1", "click Producers");
        // The chosen category is scaled to 1.2 and coloured, while the others stay at scale 1.
        Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), producers.transform.localScale);
        Assert.Equal(menu.SelectedButtonColor, producers.GetComponent<Image>().color);
        Assert.Equal(new Vector3(1f, 1f, 1f), extractors.transform.localScale);
        Run("wait 1", "click Extractors");
        // Choosing another category puts the first back to scale 1 and the unselected colour.
        Assert.Equal(new Vector3(1f, 1f, 1f), producers.transform.localScale);
        Assert.Equal(menu.UnselectButtonColor, producers.GetComponent<Image>().color);
        Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), extractors.transform.localScale);
        Assert.Equal(menu.SelectedButtonColor, extractors.GetComponent<Image>().color);
        // Leaving build mode with a swipe down also returns the chosen category to scale 1.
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
        // The delete button is hidden before the tap at 90,110.
        Assert.False(delete.GetBool("Show"));
        Run("tap 90 110");
        // The overlay trails the walking player by at most a frame's step (speed 5), and rests under it.
        for (int f = 0; f < 90; f++)
        {
            Run("wait 0.034");
            // The grid rests 0.49 below the player, so adding that back must land within 0.2 of
            // it; one frame at speed 5 moves 5 × 0.034 ≈ 0.17.
            Assert.InRange(Vector3.Distance(player.position, grid.position + new Vector3(0f, 0.49f, 0f)), 0f, 0.2f);
        }
        Assert.Contains("player: tile 90,110", Screen());
        // At rest the grid is directly under the player at height 0.01.
        Assert.Equal(new Vector3(player.position.x, 0.01f, player.position.z), grid.position);
        Assert.True(delete.GetBool("Show"));
        // Walking back to 100,100 hides the delete button again.
        Run("tap 100 100", "wait 3");
        Assert.False(delete.GetBool("Show"));
    }
}

/// <summary>The tools an editor user runs from the inspector: each called once on the scene's objects.</summary>
public class EditorToolsTests : GameTest
{
    /// <summary>
    /// Casts a ray from the main camera through the screen point of the ground point x,0,z, asserts
    /// that it hits, and returns the tile GetTouchedTile reads from the hit.
    /// </summary>
    static WorldData TileUnder(float x, float z)
    {
        var camera = Camera.main;
        Assert.True(Physics.Raycast(camera.ScreenPointToRay(camera.WorldToScreenPoint(new Vector3(x, 0f, z))), out var hit));
        return WorldManager.GetTouchedTile(hit);
    }

    [Fact]
    public void PoolAndWorldToolsEmptyRefillAndReadTheWorld()
    {
        NewGame();
        Build(110, 100, "Residences");
        var world = WorldManager.Shared;
        // A point 0.2 off the tile's corner still resolves to tile 106,106.
        var tile = TileUnder(106.2f, 106.2f);   // the stone at 106,106
        Assert.Equal(106, tile.X);
        Assert.Equal(106, tile.Z);
        Assert.Equal(TileType.BlockMovement, tile.Status);

        var stones = world.Stones.ItensOnPool.ToList();
        // DespawnAll deactivates the stones but keeps them in the pool; ClearPool then destroys
        // them and empties the list.
        world.Stones.DespawnAll();
        Assert.Contains("stones: 0 (0 depleted)", Screen());
        Assert.All(stones, s => Assert.False(s.gameObject.activeSelf));
        world.Stones.ClearPool();
        Assert.Empty(world.Stones.ItensOnPool);
        Assert.All(stones, s => Assert.True(s == null));
        // With the stone destroyed the ray still hits, but GetTouchedTile returns null for it.
        Assert.Null(TileUnder(106.2f, 106.2f));

        // DespawnEnviroments takes the trees away too.
        world.DespawnEnviroments();
        Assert.Contains("trees: 0 (0 depleted)", Screen());

        var houses = PoolOfBuildings.GetPoolOfBuilding("Residence");
        var house = houses.ItensOnPool.Single(i => i.InUse);
        // RepopulateAll destroys the house in use and refills the Residence pool with six unused
        // instances named by their index.
        PoolOfBuildings.Shared.RepopulateAll();
        Assert.True(house == null);
        Assert.DoesNotContain("STRING_RESIDENCE", Screen());
        Assert.Equal(6, houses.ItensOnPool.Count);
        Assert.All(houses.ItensOnPool, i => Assert.False(i.InUse));
        Assert.Equal("Residence(instance_5)", houses.ItensOnPool[5].name);

        world.SetupWorldData();   // 200 rows of empty tiles, each of which can be set
        Assert.Equal(200, world.WorldData.Length);
        Assert.All(world.WorldData, row => Assert.All(row.Row, tile => Assert.Null(tile)));
        // 199,199 is the last tile of the 200-row grid.
        world.SetWorldData(199, 199, TileType.Building);
        Assert.Equal(TileType.Building, world.GetWorldData(199, 199).Status);
    }

    [Fact]
    public void MeshUvAndIconToolsChangeWhatTheyTarget()
    {
        Title();
        var ocean = Host.SceneObjects.First(g => g.name == "Ocean").GetComponent<MeshFilter>();
        var before = ocean.mesh;
        // ChangeMesh swaps the mesh of the object named Ocean for MeshToChange.
        var changer = new GameObject("MeshChanger").AddComponent<MeshChanger>();
        changer.ChangeMesh("Ocean");   // no mesh chosen yet: nothing changes
        Assert.Same(before, ocean.mesh);
        changer.MeshToChange = new Mesh();
        changer.ChangeMesh("Ocean");
        Assert.Same(changer.MeshToChange, ocean.mesh);
        Run("wait 0.034");
        Assert.True(changer == null);   // it removes itself once the game runs

        var shared = new Mesh { uv = new Vector2[4] };
        var tile = new GameObject("Tile");
        tile.AddComponent<MeshFilter>().sharedMesh = shared;
        var uv = tile.AddComponent<UvOffset>();
        uv.Target = tile.GetComponent<MeshFilter>();
        // With these arguments every UV of the shared mesh becomes 0.75,0.75, and the array keeps
        // its four entries.
        uv.SetUV(2f, 3f, 0.25f);
        Assert.All(shared.uv, v => Assert.Equal(new Vector2(0.75f, 0.75f), v));
        Assert.Equal(4, shared.uv.Length);

        var needs = new GameObject("Needs").AddComponent<NeedsIcon>();
        // A NeedsIcon is built by hand from five hidden icons and a slider.
        needs.Icons = new Image[5];
        for (int i = 0; i < 5; i++)
        {
            needs.Icons[i] = new GameObject("Icon" + i).AddComponent<Image>();
            needs.Icons[i].transform.SetParent(needs.transform, false);
            needs.Icons[i].gameObject.SetActive(false);
        }
        needs.Slider = new GameObject("Slider").AddComponent<Image>();
        // Water shows icon 1 and Ink shows icon 3; each call leaves the other icon up, and the
        // slider keeps the last fill, 0.25.
        needs.SetupMaterial(MaterialType.Water, 0.5f);
        needs.SetupMaterial(MaterialType.Ink, 0.25f);
        Assert.Equal(new[] { false, true, false, true, false }, needs.Icons.Select(i => i.gameObject.activeSelf));
        Assert.Equal(0.25f, needs.Slider.fillAmount);
        // HideIcons hides every icon again.
        needs.HideIcons();
        Assert.All(needs.Icons, i => Assert.False(i.gameObject.activeSelf));
    }
}
