// The host's part: starts the game as Unity would (scene 0, then the scripts load scene 1) and turns
// typed commands into frames, touches, button presses, the app going to the background, and a
// plain-text description of what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Reads commands until standard input ends, when ReadLine returns null, and writes each
        /// command's output as it finishes.
        /// </summary>
        public static void Main()
        {
            // A single session lives for the whole run, so game state carries from one line to the
            // next.
            var session = new Session();
            string line;
            while ((line = Console.ReadLine()) != null) Console.Write(session.Run(line));
        }
    }

    public class Session
    {
        public const int FramesPerSecond = 30;
        /// <summary>
        /// Wait converts seconds to frames at this rate.
        /// </summary>
        const int Reach = 3;   // frames a finger takes to reach the screen before a tap or a swipe
        /// <summary>
        /// Replaced at the start of each Run, so every command returns only its own lines.
        /// </summary>
        StringBuilder output;

        public Session(string persistentDataPath = null)
        {
            // Applied before any scene loads. When null, Host keeps its own path.
            if (persistentDataPath != null) Host.PersistentDataPath = persistentDataPath;
            // Clears any pause-time scaling left over from an earlier session in the same process.
            Time.timeScale = 1f;
            // Both builders must be registered before LoadScene(0). The loader scene's scripts
            // then bring in scene 1.
            Host.RegisterScene(0, Scenes.BuildLoader);
            Host.RegisterScene(1, Scenes.BuildGame);
            Host.LoadScene(0);
        }

        /// <summary>Runs one command and returns what it printed (never throws).</summary>
        public string Run(string commandLine)
        {
            output = new StringBuilder();
            // A null separator array splits on whitespace, and RemoveEmptyEntries drops the empty
            // pieces. For example, "  tap 3   4 " becomes ["tap", "3", "4"]. A null command line
            // counts as empty.
            var args = (commandLine ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                // Blank lines and lines starting with "#" produce no output and run nothing.
                if (args.Length == 0 || args[0].StartsWith("#")) return "";
                switch (args[0])
                {
                    case "wait": Wait(args); break;
                    // The count includes the command word, so "click" takes exactly one name.
                    case "click": if (Expect(args, 2, "click NAME")) Click(args[1]); break;
                    case "tap": Tap(args); break;
                    case "swipe": if (Expect(args, 2, "swipe up|down|left|right")) Swipe(args[1]); break;
                    case "background": if (Expect(args, 1, "background")) Host.ApplicationPause(true); break;
                    case "language": if (Expect(args, 2, "language English|Portugues")) SetLanguage(args[1]); break;
                    case "screen": if (Expect(args, 1, "screen")) Screen(); break;
                    default: Say("unknown command: " + args[0] + " (commands: wait, click, tap, swipe, background, language, screen)"); break;
                }
            }
            catch (Exception e)
            {
                // Any exception from a command, the game scripts included, becomes a single error
                // line, and the session carries on.
                Say("error: " + e.GetType().Name + ": " + e.Message);
            }
            return output.ToString();
        }

        void Say(string line) => output.AppendLine(line);

        bool Expect(string[] args, int count, string usage)
        {
            // Neither extra nor missing arguments are accepted.
            if (args.Length == count) return true;
            Say(args[0] + ": bad arguments, usage: " + usage);
            return false;
        }

        /// <summary>
        /// The invariant culture makes "1.5" parse the same under any locale, and NaN or infinity
        /// is rejected even though TryParse accepts them.
        /// </summary>
        static bool Number(string s, out float f) =>
            float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) && !float.IsNaN(f) && !float.IsInfinity(f);

        /// <summary>
        /// True only once scene 1 is loaded and it has a main camera.
        /// </summary>
        static bool InGame => Host.LoadedScene == 1 && Camera.main != null;

        void Frames(int n, params Touch[][] touches)
        {
            for (int i = 0; i < n; i++)
            {
                // Touches are set only for frames with an entry. Later frames, and null entries,
                // leave the host's touch state as it is.
                if (touches.Length > i && touches[i] != null) Host.SetTouches(touches[i]);
                Host.Frame();
            }
        }

        // ---- commands ----

        void Wait(string[] args)
        {
            // A negative or non-numeric value is refused. Zero is accepted and runs no frames.
            if (args.Length != 2 || !Number(args[1], out var seconds) || seconds < 0)
            {
                Say("wait: bad arguments, usage: wait SECONDS");
                return;
            }
            // Rounds to whole frames. For example, 1.5 seconds gives 45 frames, and 0.01 seconds
            // gives 0.
            Frames((int)Math.Round(seconds * FramesPerSecond));
        }

        void Click(string name)
        {
            // Every button in the scene with this exact name, because different windows reuse
            // names such as "Title" labels or close buttons.
            var candidates = Host.SceneObjects.Where(g => g.name == name && g.GetComponent<Button>() != null).ToList();
            if (candidates.Count == 0)
            {
                Say("click: there is no button named " + name);
                return;
            }
            // Prefers a pressable match. If none is pressable, the first match is used so that its
            // refusal reason is reported.
            var go = candidates.FirstOrDefault(g => WhyNotPressable(g) == null) ?? candidates[0];
            var why = WhyNotPressable(go);
            if (why != null)
            {
                Say("click: " + name + " refused: " + why);
                return;
            }
            // Runs the listeners directly, in the order Btn added them.
            go.GetComponent<Button>().onClick.Invoke();
        }

        void Tap(string[] args)
        {
            if (args.Length != 3 || !Number(args[1], out var x) || !Number(args[2], out var z))
            {
                Say("tap: bad arguments, usage: tap X Z");
                return;
            }
            if (!InGame)
            {
                Say("tap: the game scene is not loaded");
                return;
            }
            // The finger comes down a quarter unit up and right of the point: on the same spot to within
            // a few pixels, and inside the tile the game floors the point to (tiles are 2 units, even).
            var world = new Vector3(x + 0.25f, 0f, z + 0.25f);
            if (!OnScreen(world))
            {
                Say("tap: " + args[1] + "," + args[2] + " is off the screen");
                return;
            }
            // First come the Reach frames with no new touches, then the finger goes down.
            Frames(Reach);
            var point = Camera.main.WorldToScreenPoint(world);
            var screen = new Vector2(point.x, point.y);
            // The finger goes down in one frame and lifts at the same pixel in the next.
            Frames(2, new[] { Finger(TouchPhase.Began, screen) }, new[] { Finger(TouchPhase.Ended, screen) });
        }

        static bool OnScreen(Vector3 world)
        {
            var p = Camera.main.WorldToScreenPoint(world);
            // The bounds are inclusive, so a point exactly on the screen edge counts as on screen.
            return p.x >= 0 && p.y >= 0 && p.x <= Host.Width && p.y <= Host.Height;
        }

        void Swipe(string direction)
        {
            Vector2 d;
            switch (direction)
            {
                case "up": d = new Vector2(0f, 1f); break;
                case "down": d = new Vector2(0f, -1f); break;
                case "left": d = new Vector2(-1f, 0f); break;
                case "right": d = new Vector2(1f, 0f); break;
                default: Say("swipe: unknown direction " + direction + " (up, down, left, right)"); return;
            }
            // Every swipe starts from the screen centre.
            var centre = new Vector2(Host.Width / 2f, Host.Height / 2f);
            Frames(Reach);
            // The finger moves 100 pixels in three steps of about a third each (33, 67 and 100)
            // and lifts at the last point.
            Frames(5,
                new[] { Finger(TouchPhase.Began, centre) },
                new[] { Finger(TouchPhase.Moved, centre + d * 33f) },
                new[] { Finger(TouchPhase.Moved, centre + d * 67f) },
                new[] { Finger(TouchPhase.Moved, centre + d * 100f) },
                new[] { Finger(TouchPhase.Ended, centre + d * 100f) });
        }

        /// <summary>
        /// Every touch uses finger 0, so each gesture is single-touch.
        /// </summary>
        static Touch Finger(TouchPhase phase, Vector2 position) => new Touch { fingerId = 0, phase = phase, position = position };

        void SetLanguage(string name)
        {
            // Parsing ignores case. IsDefined rejects numeric strings such as "7", which parse to
            // a value that has no name.
            if (!Enum.TryParse(name, true, out Language language) || !Enum.IsDefined(typeof(Language), language))
            {
                Say("language: unknown language " + name + " (" + string.Join(", ", Enum.GetNames(typeof(Language))) + ")");
                return;
            }
            // Checked after the name, so a bad name is reported even in the loader scene.
            if (!InGame || LanguageLoader.Shared == null)
            {
                Say("language: the game scene is not loaded");
                return;
            }
            LanguageLoader.Shared.CurrentLanguage = language;
        }

        // ---- what the screen shows ----

        static bool Active(GameObject go)
        {
            // True only when the object and every ancestor are active themselves.
            for (var t = go.transform; t != null; t = t.parent)
                if (!t.gameObject.activeSelf) return false;
            return true;
        }

        /// <summary>
        /// Returns the first registration whose root is this very object, or null.
        /// </summary>
        static Scenes.Window WindowOf(GameObject go) => Scenes.Windows.FirstOrDefault(w => w.Root == go);

        /// <summary>Null when the button can be pressed now, else why not.</summary>
        static string WhyNotPressable(GameObject go)
        {
            // The checks run in order: active state, the button's own interactable flag, then each
            // object from the button upward.
            if (!Active(go)) return "it is inactive";
            if (!go.GetComponent<Button>().interactable) return "it is not interactable";
            // The walk includes the button itself, so a button that is its own window root, like
            // DeleteBuilding, is gated by its own Shown.
            for (var t = go.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable) return "its CanvasGroup (" + t.name + ") is not interactable";
                var w = WindowOf(t.gameObject);
                if (w != null && !w.Shown()) return "it is not on screen (" + w.Name + " is hidden)";
            }
            return null;
        }

        /// <summary>
        /// Rounds to a whole percent. For example, a fill of 0.333 prints as "33%".
        /// </summary>
        static string Pct(float fill) => (int)Math.Round(fill * 100f) + "%";

        /// <summary>
        /// Removes carriage returns and turns newlines into " | ", so each label stays on one
        /// output line.
        /// </summary>
        static string Clean(string s) => (s ?? "").Replace("\r", "").Replace("\n", " | ");

        /// <summary>The labels, fills and icons of a window, skipping inactive parts and nested windows.</summary>
        static void Contents(Transform t, bool root, List<string> parts)
        {
            // The root is exempt from the nested-window check, otherwise a window would stop at
            // itself. Nested windows print on their own lines.
            if (!t.gameObject.activeSelf || (!root && WindowOf(t.gameObject) != null)) return;
            var text = t.GetComponent<Text>();
            if (text != null) parts.Add(t.name + "=\"" + Clean(text.text) + "\"");
            var image = t.GetComponent<Image>();
            if (image != null && Scenes.Fills.Contains(image)) parts.Add(t.name + "=" + Pct(image.fillAmount));
            if (image != null && Scenes.Icons.Contains(image)) parts.Add(t.name + "=" + (image.sprite == null ? "none" : image.sprite.name));
            // Children are visited depth first, in hierarchy order.
            for (int i = 0; i < t.childCount; i++) Contents(t.GetChild(i), false, parts);
        }

        /// <summary>
        /// Rounds the x and z coordinates and ignores height.
        /// </summary>
        static string Tile(Vector3 p) => (int)Math.Round(p.x) + "," + (int)Math.Round(p.z);

        void Screen()
        {
            // Also covers the moment before the game scene has finished loading.
            if (!InGame || GameManager.Shared == null)
            {
                Say("scene: loader");
                return;
            }
            Say("condition: " + GameManager.CurrentGameCondition + ", paused: " + (GameManager.IsPaused ? "yes" : "no"));
            var bar = Scenes.Bar;
            Say("resources: " + bar.YellowText.text + " " + bar.GreenText.text + " " + bar.BlueText.text);
            Say("population: " + bar.PopulationText.text);
            Say("popularity: " + Pct(bar.PopularitySlider.fillAmount));
            var fps = UnityEngine.Object.FindObjectsOfType<HudFPS>().FirstOrDefault();
            // The frame counter prints only while it is active and the window registered on its
            // parent object is shown.
            if (fps != null && Active(fps.gameObject) && Scenes.Windows.Any(w => w.Root == fps.transform.parent.gameObject && w.Shown()))
                Say("frame counter: " + fps.Text.text);
            foreach (var w in Scenes.Windows)
            {
                // A window is listed only when it is printable, active in its hierarchy and
                // currently shown.
                if (!w.Print || !Active(w.Root) || !w.Shown()) continue;
                var parts = new List<string>();
                Contents(w.Root.transform, true, parts);
                Say("window " + w.Name + ": " + string.Join(" ", parts));
            }
            var tm = Scenes.Tutorial;
            Say("tutorial: " + (tm.IsOpened ? Clean(tm.TutorialDescription.text) : "none"));
            // Lists every pressable button in scene order. Names can repeat.
            var buttons = Host.SceneObjects.Where(g => g.GetComponent<Button>() != null && WhyNotPressable(g) == null);
            Say("buttons:" + string.Concat(buttons.Select(g => " " + g.name)));

            var player = Player.Shared;
            Say("player: tile " + Tile(player.transform.position) + " build mode: " + (player.Builder.InBuildMode ? "yes" : "no"));
            var preview = BuilderManager.Shared.CurrentBuilding;
            if (preview != null && Active(preview.gameObject))
            {
                // The blocked state is read from the renderer of the first grandchild, by
                // comparing its colour exactly with BlockedColor.
                var part = preview.transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>();
                Say("preview: " + preview.BuildingPrefab.GetComponent<Building>().BuildingName + " at " + Tile(preview.transform.position)
                    + " blocked: " + (part.material.color == preview.BlockedColor ? "yes" : "no"));
            }
            foreach (var b in UnityEngine.Object.FindObjectsOfType<Building>())
            {
                // The line gives the raw building name, then its translation in the current
                // language.
                var line = "building " + b.BuildingName + " (" + LanguageLoader.GetString(b.BuildingName) + ") at " + Tile(b.transform.position);
                var workplace = b.GetComponent<Workplace>();
                var residence = b.GetComponent<Residence>();
                var monolith = b.GetComponent<Monolith>();
                if (workplace != null)
                    line += " workers " + workplace.WorkersCount + "/" + workplace.MaxWorkers + (workplace.IsWorking ? " working" : " idle");
                else
                    line += " workers 0/0 working";
                if (residence != null) line += " level " + residence.Level;
                // The monolith's progress is printed as a percentage with two decimals, using the
                // invariant culture.
                if (monolith != null) line += " progress " + (monolith.Progress * 100f).ToString("0.00", CultureInfo.InvariantCulture) + "%";
                Say(line);
            }
            int idle = 0, working = 0, resting = 0;
            foreach (var brain in UnityEngine.Object.FindObjectsOfType<Brain>())
            {
                // Any state other than working or resting, including null, counts as idle.
                if (brain.CurrentState is StateWorking) working++;
                else if (brain.CurrentState is StateResting) resting++;
                else idle++;
            }
            Say("citizens: idle " + idle + ", working " + working + ", resting " + resting);
            Say("trees: " + Nature(WorldManager.Shared.Trees) + ", stones: " + Nature(WorldManager.Shared.Stones));
        }

        /// <summary>
        /// Counts only entries that are in use. Null or unused pool slots are skipped, and a used
        /// item is left or depleted by its Resource flag.
        /// </summary>
        static string Nature(Pool pool)
        {
            int left = 0, depleted = 0;
            foreach (var item in pool.ItensOnPool)
            {
                if (item == null || !item.InUse) continue;
                if (item.GetComponent<Resource>().Depleted) depleted++; else left++;
            }
            return left + " (" + depleted + " depleted)";
        }
    }
}
