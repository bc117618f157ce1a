// The loader and title menu, new game, save and load, pause, sound, language, warnings and
// the frame counter, run through the example's scenes and commands.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

#pragma warning disable SYSLIB0011 // the game saves with BinaryFormatter

public class TitleAndSaveTests : GameTest
{
    /// <summary>
    /// Single throws when there is no active T or more than one, so each call also asserts there is
    /// exactly one.
    /// </summary>
    static T Find<T>() where T : Object => Object.FindObjectsOfType<T>().Single();

    /// <summary>
    /// Looks the object up by name in Host.SceneObjects and takes the first match when names
    /// repeat.
    /// </summary>
    static GameObject Named(string name) => Host.SceneObjects.First(g => g.name == name);

    /// <summary>
    /// Picks the first line of a screen dump that starts with the prefix and trims trailing
    /// whitespace such as a carriage return, so lines from two dumps can be compared with Equal.
    /// </summary>
    static string Line(string screen, string start) => screen.Split('\n').First(l => l.StartsWith(start)).TrimEnd();

    /// <summary>The program started again on the same data dir, up to the title.</summary>
    void Restart()
    {
        // A new Session on the same Dir acts as a fresh launch: what the last session wrote to Dir
        // is all it finds.
        Game = new Example.Session(Dir);
        Title();
    }

    /// <summary>A new game with a house at 110,100 and a quarry at 110,106 whose one worker is hired.</summary>
    void Village()
    {
        NewGame();
        Build(110, 100, "Residences");
        Build(110, 106, "Extractors", 1);
        // The player walks to 110,108 first; tapping the quarry then selects it so AddWorker
        // applies, and the eight seconds let the hired worker reach it and start working.
        Run("tap 110 108", "wait 2", "tap 110 106", "wait 2", "click AddWorker", "wait 8");
        Assert.Contains("building STRING_QUARRY (Quarry) at 110,106 workers 1/1 working", Screen());
    }

    [Fact]
    public void TheLoaderFadesItsGearOverGearFadeDurationThenOpensTheTitle()
    {
        // One second in, an alpha between 0.45 and 0.55 and a non-identity rotation show the gear
        // halfway through its fade and turning.
        var gear = Find<StageLoader>().GearProgress;
        Run("wait 1");
        Assert.InRange(gear.color.a, 0.45f, 0.55f);
        Assert.NotEqual(Quaternion.identity, gear.rectTransform.rotation);
        // At 1.9 s the loader still shows and by 2.2 s the title is open, bounding the switch
        // between those two marks.
        Run("wait 0.9");
        Assert.Contains("scene: loader", Screen());
        Run("wait 0.3");
        var screen = Screen();
        Assert.Contains("condition: Intro", screen);
        Assert.Contains("window IntroMenu: NewGameLabel=\"New Game\"", screen);
    }

    [Fact]
    public void NewGameWithNoSaveStartsAtOnceAndPlayHandsControlToThePlayer()
    {
        Title();
        // With no save on disk, NewGame asks for no confirmation and starts at once.
        Run("click NewGame");
        var screen = Screen();
        Assert.Contains("condition: Running, paused: no", screen);
        Assert.Contains("resources: 1500 1500 1500", screen);
        Assert.Contains("window TutorialWindow", screen);
        // TriggerCount reads the Options animator: exactly one Show trigger means the options
        // button was shown once.
        Assert.Equal(1, Named("Options").GetComponent<Animator>().TriggerCount("Show"));
        // Movement is locked right after NewGame and is freed only once the wait below has passed.
        Assert.True(Player.PlayerMovement.Locked);
        Run("wait 1.1");   // the intro's Play event
        Assert.False(Player.PlayerMovement.Locked);
        Assert.True(Player.PlayerMovement.Grid.activeSelf);
    }

    [Fact]
    public void NewGameOverASaveAsksFirstAndCancelKeepsIt()
    {
        NewGame();
        // background writes a save, so the relaunched title has one that NewGame must protect.
        Run("background");
        Restart();
        Run("click NewGame");
        var screen = Screen();
        Assert.Contains("condition: Intro", screen);
        Assert.Contains("window ConfirmNewGameWindow", screen);
        // Removing carriage returns lets the newline pin the end of the list, so no third button
        // may follow CancelNewGame.
        Assert.Contains("buttons: ConfirmNewGame CancelNewGame\n", screen.Replace("\r", ""));

        Run("click CancelNewGame");
        screen = Screen();
        Assert.DoesNotContain("ConfirmNewGameWindow", screen);
        // With a save on disk the title also offers LoadGame.
        Assert.Contains("buttons: NewGame LoadGame About\n", screen.Replace("\r", ""));
        Assert.True(File.Exists(SavePath));

        Run("click NewGame", "click ConfirmNewGame");
        // Confirming deletes the save before the new game starts.
        Assert.False(File.Exists(SavePath));
        screen = Screen();
        Assert.Contains("condition: Running, paused: no", screen);
        Assert.DoesNotContain("ConfirmNewGameWindow", screen);
        Assert.Contains("window TutorialWindow", screen);
    }

    [Fact]
    public void TheGameSavesOnItsTimerInTheBackgroundAndOnExitWhichReturnsToTheTitle()
    {
        NewGame();   // 4 s of play
        Assert.False(File.Exists(SavePath));
        Run("wait 5.5");
        // 4 + 5.5 = 9.5 s of play, still short of the save timer.
        Assert.False(File.Exists(SavePath));
        Run("wait 0.7");   // SaveGameTime 10 s
        Assert.True(File.Exists(SavePath));

        File.Delete(SavePath);
        // Going to the background saves at once, whatever the timer stands at.
        Run("background");
        Assert.True(File.Exists(SavePath));

        File.Delete(SavePath);
        // The walk to 104,100 gives the save taken on Exit a position that LoadGame must later
        // restore.
        Run("tap 104 100", "wait 2", "click Options", "click Exit");
        Assert.True(File.Exists(SavePath));
        // Although the options menu had paused the game, the time scale is back at 1 after Exit.
        Assert.Equal(1f, Time.timeScale);
        Run("wait 1");
        Assert.Contains("scene: loader", Screen());
        // Four seconds after Exit the title is back, and LoadGame restores the game within 1.1 s.
        Run("wait 3", "click LoadGame", "wait 1.1");
        var screen = Screen();
        Assert.Contains("condition: Running, paused: no", screen);
        Assert.Contains("player: tile 104,100", screen);
    }

    [Fact]
    public void AnOldOrUnreadableSaveIsDeletedAtStart()
    {
        // A well-formed save whose GameVersion is 100 counts as old: it is deleted at start and
        // LoadGame is disabled.
        using (var file = File.Create(SavePath))
            new BinaryFormatter().Serialize(file, new PlayerData { GameVersion = 100 });
        Title();
        Assert.False(File.Exists(SavePath));
        Assert.False(PlayerDataManager.Shared.LoadGameButton.interactable);

        // Eight arbitrary bytes that BinaryFormatter cannot read are deleted too, leaving only
        // NewGame and About.
        File.WriteAllBytes(SavePath, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
        Restart();
        Assert.False(File.Exists(SavePath));
        Assert.Contains("buttons: NewGame About\n", Screen().Replace("\r", ""));
    }

    [Fact]
    public void LoadAfterARestartBringsBackTheVillage()
    {
        Village();
        var residence = Find<Residence>();
        residence.ForceUpgrade(2);   // a level-2 house would take minutes of supplied demands
        // Spending 300 gold moves the resources line away from the 1500 start, so a matching line
        // after the reload shows that the save was read.
        ResourcesManager.GetResource(ResourceType.Yellow, 300);
        ResourcesManager.AddRawMaterial(MaterialType.Paper, 7);
        ResourcesManager.AddGoods(GoodsType.Drink, 4);
        PopularityManager.Shared.PopularityLevel = 73;
        var treeIndex = WorldManager.Shared.Trees.ItensOnPool.FindIndex(i => i.InUse);
        // The first tree in use gets a regeneration time of 100 s, and the reload must bring it
        // back to between 100 and 101.
        WorldManager.Shared.Trees.ItensOnPool[treeIndex].GetComponent<Resource>().SetupResource(0, 100f);
        var quarry = Find<Extractor>();
        var stoneIndex = quarry.CurrentResourceIndex;
        // Taking 30 from the quarry's current stone leaves it at 50, the amount checked after the
        // reload.
        quarry.CurrentResource.GetResource(30);
        TutorialSystem.Shared.SetTutorial(true);
        // Index 6 is the seventh step, so after the load the tutorial text is STRING_TUTORIAL_07.
        TutorialSystem.Shared.CurrentTutorial = 6;
        Run("background");
        // These are read after the save, so each reloaded value is bounded from below by the saved
        // value and from above by that value plus 0.2.
        var progress = new[] { quarry.GetComponent<Workplace>().ProductionProgress, residence.Progress };
        var before = Screen();

        Restart();
        // Before anything is loaded, the relaunched title shows the starting 1500 of each
        // resource.
        Assert.Contains("resources: 1500 1500 1500", Screen());
        Run("background", "click LoadGame", "wait 0.5");   // the title saves nothing over the village
        // Half a second into the load the Loading window is up; the village is back 0.6 s later.
        Assert.Contains("window Loading: Loading=\"Loading...\"", Screen());
        Run("wait 0.6");
        var after = Screen();
        // These lines of the screen dump must match exactly before and after the reload.
        foreach (var start in new[] { "resources", "population", "player", "trees" })
            Assert.Equal(Line(before, start), Line(after, start));
        Assert.Contains("condition: Running, paused: no", after);
        Assert.Contains("popularity: 73%", after);
        Assert.Contains("building STRING_RESIDENCE (House) at 110,100 workers 0/0 working level 2", after);
        Assert.Contains("building STRING_QUARRY (Quarry) at 110,106 workers 1/1", after);
        Assert.Equal(7, ResourcesManager.Shared.CurrentRawMaterial[(int)MaterialType.Paper]);
        Assert.Equal(4, ResourcesManager.Shared.CurrentGoods[(int)GoodsType.Drink]);
        Assert.InRange(WorldManager.Shared.Trees.ItensOnPool[treeIndex].GetComponent<Resource>().RegenerationTime, 100f, 101f);
        quarry = Find<Extractor>();
        Assert.Equal(stoneIndex, quarry.CurrentResourceIndex);
        Assert.Equal(50, quarry.CurrentResource.GetCurrentAmount());
        // After the reload, progress must be at least the saved value and no more than 0.2 above
        // it.
        Assert.InRange(quarry.GetComponent<Workplace>().ProductionProgress, progress[0], progress[0] + 0.2f);
        Assert.InRange(Find<Residence>().Progress, progress[1], progress[1] + 0.2f);
        Run("wait 1.5");   // the worker is back at work; the tutorial resumes at its saved step
        after = Screen();
        Assert.Equal(Line(before, "citizens"), Line(after, "citizens"));
        Assert.Contains("building STRING_QUARRY (Quarry) at 110,106 workers 1/1 working", after);
        Assert.Contains("tutorial: " + LanguageLoader.GetString("STRING_TUTORIAL_07"), after);
    }

    [Fact]
    public void OptionsPausesTheGameAndFlipsItsIconInRealTimeThenResumes()
    {
        Village();
        var icon = Named("OptionsIcon").transform;
        var quarry = Find<Extractor>().GetComponent<Workplace>();
        var residence = Find<Residence>();
        // After 0.4 s the icon's x scale is near 0, halfway through its flip, while the time scale
        // is already 0, so the flip runs on real time.
        Run("click Options", "wait 0.4");
        var screen = Screen();
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("condition: Running, paused: yes", screen);
        Assert.Contains("window OptionsMenu", screen);
        Assert.Contains("window PauseScreen: Paused=\"Paused\"", screen);
        Assert.DoesNotContain(" Resources", Line(screen, "buttons"));
        Assert.InRange(icon.localScale.x, -0.1f, 0.1f);
        Run("click Options");   // ignored while the icon flips
        Run("wait 0.5");
        // The flip ends at x = -1 and the game is still paused, so the ignored click changed
        // nothing.
        Assert.Equal(-1f, icon.localScale.x);
        Assert.True(GameManager.IsPaused);

        // Quarry progress, house progress and gold production are sampled while paused and must be
        // unchanged five seconds later.
        var frozen = new[] { quarry.ProductionProgress, residence.Progress, ResourcesManager.Shared.YellowCurrentProduction };
        var resources = Line(Screen(), "resources");
        Run("wait 5");
        Assert.Equal(frozen, new[] { quarry.ProductionProgress, residence.Progress, ResourcesManager.Shared.YellowCurrentProduction });
        Assert.Equal(resources, Line(Screen(), "resources"));

        // A second Options click resumes, and the one-second wait lets the icon flip back.
        Run("click Options", "wait 1");
        screen = Screen();
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("condition: Running, paused: no", screen);
        Assert.DoesNotContain("PauseScreen", screen);
        Assert.Contains(" Resources", Line(screen, "buttons"));
        Assert.Equal(1f, icon.localScale.x);
        // Both progress values have moved past the paused samples, so play runs on again after
        // resuming.
        Assert.True(quarry.ProductionProgress > frozen[0] && residence.Progress > frozen[1]);
    }

    [Fact]
    public void SoundButtonsSwitchMusicAndEffectsAndTheNextStartKeepsThem()
    {
        NewGame();
        var sfx = SoundEffectsManager.Shared;
        var effects = sfx.GetComponent<AudioSource>();
        Assert.True(sfx.MusicSource.isPlaying);
        // Music and effects are both switched in a single visit to the options menu, and the
        // screen shows their off icons.
        Run("click Options", "click Music", "click Audio");
        var screen = Screen();
        Assert.Contains("MusicOff=off", screen);
        Assert.Contains("AudioOff=off", screen);
        Assert.False(sfx.MusicSource.isPlaying);
        // The waits let each icon flip end before Options is clicked again and Resources is
        // opened.
        Run("wait 1", "click Options", "wait 1", "click Resources");
        Assert.Null(effects.clip);   // the window's sound is silenced

        Run("click CloseResources", "click Options", "click Music", "click Audio");
        screen = Screen();
        Assert.Contains("MusicOn=on", screen);
        Assert.Contains("AudioOn=on", screen);
        Assert.True(sfx.MusicSource.isPlaying);
        Run("wait 1", "click Options", "wait 1", "click Resources");
        // With effects back on, opening Resources plays the PopOut clip.
        Assert.Equal("PopOut", effects.clip.name);

        // Both sounds go off again and background saves that state, which the next launch must
        // load without starting the music.
        Run("click CloseResources", "click Options", "click Music", "click Audio", "background");
        Restart();
        sfx = SoundEffectsManager.Shared;
        Assert.False(sfx.PlayMusic || sfx.PlayAudioEffects || sfx.MusicSource.isPlaying);
        Assert.True(sfx.MusicIcons[1].gameObject.activeSelf && sfx.AudioIcons[1].gameObject.activeSelf);
    }

    [Fact]
    public void AWarningShowsLocalizedForMessageTimerAndANewOneTakesItsPlace()
    {
        NewGame();
        // With all 1500 gold spent, the tap at 100,100 in the build menu opened by the swipe fails
        // and raises the gold warning.
        ResourcesManager.GetResource(ResourceType.Yellow, 1500);
        Run("swipe up", "wait 1", "tap 100 100", "wait 0.1");
        Assert.Contains("window WarningPanel: Message=\"Not enough gold\"", Screen());
        // At 3.6 s the first warning still shows.
        Run("wait 3.5");
        Assert.Contains("window WarningPanel", Screen());

        // Refilling gold and emptying green makes the next tap raise a different, localized
        // warning in place of the first.
        ResourcesManager.AddResource(ResourceType.Yellow, 1500);
        ResourcesManager.GetResource(ResourceType.Green, 1500);
        Run("tap 100 100", "wait 0.1");
        Assert.Contains("window WarningPanel: Message=\"" + LanguageLoader.GetString("WARNING_GREEN") + "\"", Screen());
        Run("wait 3.5");   // its own MessageTimer, not what was left of the first one's
        Assert.Contains("window WarningPanel", Screen());
        // Shown at 3.6 s and gone at 4.2 s, so the second warning's timer ends between those two
        // marks.
        Run("wait 0.6");
        Assert.DoesNotContain("window WarningPanel", Screen());
        Run("tap 100 100", "wait 0.4");   // the next one runs one timer, no leftover of the last
        Assert.Contains("window WarningPanel", Screen());
    }

    [Fact]
    public void APortugueseSystemPicksPortuguesAndAnyOtherEnglish()
    {
        // The three locale variables are saved here and restored in finally, so later tests in the
        // process see them unchanged.
        var saved = new[] { "LC_ALL", "LC_MESSAGES", "LANG" }.ToDictionary(v => v, Environment.GetEnvironmentVariable);
        try
        {
            // Clearing LC_ALL and LC_MESSAGES leaves LANG alone to set the locale, as POSIX gives
            // the other two precedence over it.
            Environment.SetEnvironmentVariable("LC_ALL", null);
            Environment.SetEnvironmentVariable("LC_MESSAGES", null);
            Environment.SetEnvironmentVariable("LANG", "pt_BR.UTF-8");
            Restart();
            Assert.Equal(Language.Portugues, LanguageLoader.Shared.CurrentLanguage);
            Assert.Contains("NewGameLabel=\"Novo Jogo\"", Screen());
            // Any other language, here French, falls back to English.
            Environment.SetEnvironmentVariable("LANG", "fr_FR.UTF-8");
            Restart();
            Assert.Equal(Language.English, LanguageLoader.Shared.CurrentLanguage);
            Assert.Contains("NewGameLabel=\"New Game\"", Screen());
        }
        finally
        {
            foreach (var v in saved) Environment.SetEnvironmentVariable(v.Key, v.Value);
        }
    }

    [Fact]
    public void SwitchingLanguageRelabelsEveryLabelAndAMissingKeyShowsStringNotFound()
    {
        Title();
        Run("language Portugues", "wait 0.1");
        var screen = Screen();
        Assert.Contains("window IntroMenu: NewGameLabel=\"Novo Jogo\"", screen);
        // Only enabled setters with a non-empty DesiredString are checked; each must have found
        // its key in the Portuguese table.
        var setters = Object.FindObjectsOfType<LanguageSetter>().Where(s => s.enabled && s.DesiredString != "");
        Assert.All(setters, s => Assert.NotEqual("STRING_NOT_FOUND", s.GetComponent<Text>().text));

        // A key missing from the table shows as STRING_NOT_FOUND instead of raising an error.
        WarningPanel.ShowMessage("WARNING_NOT_IN_THE_TABLE");
        Run("wait 0.1");
        Assert.Contains("window WarningPanel: Message=\"STRING_NOT_FOUND\"", Screen());
    }

    [Fact]
    public void TheFrameCounterShowsThirtyFramesASecondAtFullSpeedAndLeavesPausedFramesOut()
    {
        NewGame();
        // The counter prints Session.FramesPerSecond with two decimals.
        Assert.Contains("frame counter: " + Example.Session.FramesPerSecond.ToString("0.00") + " FPS", Screen());
        // Two seconds paused, then 0.6 s of play: the reading still equals the full rate, so the
        // paused frames did not pull it down.
        Run("click Options", "wait 2", "click Options", "wait 0.6");
        Assert.Contains("frame counter: " + Example.Session.FramesPerSecond.ToString("0.00") + " FPS", Screen());
    }
}
