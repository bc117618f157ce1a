// Shared by the tests: each one runs the game as a player would, through the example's scenes and
// commands, with its own temporary persistent data path.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Example;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string Dir = Path.Combine(Path.GetTempPath(), "village-test-" + Guid.NewGuid().ToString("N"));
    protected Session Game;

    protected GameTest()
    {
        Directory.CreateDirectory(Dir);
        Game = new Session(Dir);
    }

    public void Dispose()
    {
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }

    protected string SavePath => Path.Combine(Dir, "gameSave.dat");

    /// <summary>The one active T standing at x,z.</summary>
    protected static T At<T>(float x, float z) where T : UnityEngine.Component =>
        UnityEngine.Object.FindObjectsOfType<T>().Single(c => c.transform.position.x == x && c.transform.position.z == z);

    /// <summary>Runs the commands in order and returns all they printed.</summary>
    protected string Run(params string[] commands)
    {
        var output = new StringBuilder();
        foreach (var c in commands) output.Append(Game.Run(c));
        return output.ToString();
    }

    protected string Screen() => Game.Run("screen");

    /// <summary>The loader has opened the game scene on the title menu.</summary>
    protected void Title() => Run("wait 5");

    /// <summary>A new game from the title, its tutorial skipped: the player is free on tile 100,100.</summary>
    protected void NewGame() => Run("wait 5", "click NewGame", "wait 3", "click TutorialSkip", "wait 1");

    /// <summary>Walks to the tile and builds the building the category shows after `steps` swipes right.</summary>
    protected string Build(int x, int z, string category, int steps = 0)
    {
        var output = Run("tap " + x + " " + z, "wait 6", "swipe up", "wait 1", "click " + category, "wait 1");
        for (int i = 0; i < steps; i++) output += Run("swipe right", "wait 1");
        return output + Run("tap " + x + " " + z, "wait 1");
    }
}
