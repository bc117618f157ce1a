/*
 * Smoke tests of a session's start: the loader scene gives way to the title menu, a new game runs
 * and moves the player, a second copy of a singleton manager removes itself, and bad commands get
 * answers in the output.
 */
using System;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void LoaderOpensTheGameSceneOnTheTitleMenu()
    {
        Assert.Contains("scene: loader", Screen());
        Title();
        var screen = Screen();
        Assert.Contains("condition: Intro", screen);
        Assert.Contains("window IntroMenu", screen);
        Assert.Contains("buttons: NewGame About", screen);
    }

    [Fact]
    public void ANewGameRunsAndThePlayerWalksToATappedTile()
    {
        Title();
        // Skipping the tutorial frees input, so the tap moves the player from the start tile
        // 100,100.
        Run("click NewGame", "wait 3", "click TutorialSkip", "tap 110 100", "wait 10");
        var screen = Screen();
        Assert.Contains("condition: Running, paused: no", screen);
        Assert.Contains("resources: 1500 1500 1500", screen);
        Assert.Contains("player: tile 110,100", screen);
    }

    [Fact]
    public void AManagerWakingWhileOneRunsDestroysItselfAndLeavesTheFirstShared()
    {
        Title();
        var shared = new Func<UnityEngine.MonoBehaviour>[] { () => BuilderManager.Shared, () => SoundEffectsManager.Shared, () => GoodsProducerPanel.Shared };
        foreach (var get in shared)
        {
            var first = get();
            // The copy wakes a second instance; one frame later it must be destroyed, with Shared
            // still returning the first.
            var copy = UnityEngine.Object.Instantiate(first.gameObject);
            Run("wait 0.034");
            Assert.True(copy == null);
            Assert.Same(first, get());
        }
    }

    [Fact]
    public void AWrongCommandIsAnsweredAndTheRunGoesOn()
    {
        // Errors come back as printed text rather than exceptions, so the session keeps running;
        // Exit is refused on the title.
        Assert.Contains("unknown command", Run("jump"));
        Assert.Contains("bad arguments", Run("wait soon"));
        Title();
        Assert.Contains("no button named Nothing", Run("click Nothing"));
        Assert.Contains("refused", Run("click Exit"));
        Assert.Contains("condition: Intro", Screen());
    }
}
