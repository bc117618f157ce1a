// A plain stand-in for the Unity engine (state only), written for the game's scripts in src/:
// Time, Application, Input and touches, and coroutines with their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Time advances by fixed 30-frame-a-second steps, and Input gives only the touches the host
    /// sets for one frame. Application reports the platform and language from the machine that runs
    /// the stub. Coroutines keep a stack of nested enumerators. Routines resumes each one when its
    /// wait is over: the next frame, a number of seconds, the end of the frame, a finished async
    /// operation or a finished coroutine.
    /// </summary>
    public static class Time
    {
        internal static double timeD, realD;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float time => (float)timeD;
        public static float realtimeSinceStartup => (float)realD;

        // One frame at 30 frames a second.
        internal static void Advance()
        {
            // Each frame is counted as one thirtieth of a second scaled by timeScale; Unity
            // measures the real time the frame took.
            deltaTime = timeScale / 30f;
            timeD += deltaTime;
            realD += 1.0 / 30.0;
        }
    }

    public enum SystemLanguage { English, Portuguese }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath => Host.PersistentDataPath;

        /// <summary>
        /// Only the three desktop values can come back here, unlike Unity, which reports the
        /// platform the player was built for.
        /// </summary>
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        // Portuguese when the machine's language is Portuguese (locale variables first), else English.
        public static SystemLanguage systemLanguage
        {
            get
            {
                foreach (var v in new[] { "LC_ALL", "LC_MESSAGES", "LANG" })
                {
                    string s = Environment.GetEnvironmentVariable(v);
                    if (!string.IsNullOrEmpty(s))
                        return s.StartsWith("pt", StringComparison.OrdinalIgnoreCase) ? SystemLanguage.Portuguese : SystemLanguage.English;
                }
                return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "pt" ? SystemLanguage.Portuguese : SystemLanguage.English;
            }
        }

        public static void LoadLevel(int index) => Host.RequestLevel(index);
        public static AsyncOperation LoadLevelAsync(int index) => Host.RequestLevelAsync(index);
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Touches come from Host.SetTouches, for one frame; the mouse reads as idle.
    public static class Input
    {
        static readonly Touch[] none = new Touch[0];
        static Touch[] current = none;
        internal static Touch[] next;
        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];
        /// <summary>
        /// The mouse never reports a press and always sits at zero here, unlike Unity, which reads
        /// the real mouse.
        /// </summary>
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static Vector3 mousePosition => Vector3.zero;
        internal static void Begin() { current = next ?? none; next = null; }
        internal static void End() => current = none;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal int scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int kind, frame;   // kind: 0 next frame, 1 seconds, 2 end of frame, 3 async operation, 4 coroutine
        internal double until;
        internal object waitOn;
    }

    internal static class Routines
    {
        static readonly List<Coroutine> all = new List<Coroutine>();
        static bool inEndOfFrame;

        internal static Coroutine Start(MonoBehaviour b, IEnumerator e)
        {
            if (e == null) return null;
            if (b.destroyed || !b.gameObject.activeH)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = b };
            co.stack.Push(e);
            (b.routines ??= new List<Coroutine>()).Add(co);
            all.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Host.LogException(e); Finish(co); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitOn = y;
                co.frame = Host.frameCount + 1;
                switch (y)
                {
                    case WaitForSeconds w: co.kind = 1; co.until = Time.timeD + w.seconds; break;
                    case WaitForEndOfFrame _: co.kind = 2; co.frame = inEndOfFrame ? Host.frameCount + 1 : Host.frameCount; break;
                    case AsyncOperation _: co.kind = 3; break;
                    case Coroutine _: co.kind = 4; break;
                    default: co.kind = 0; break;
                }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.owner.routines?.Remove(co);
        }

        internal static void StopAll(MonoBehaviour b)
        {
            if (b.routines == null) return;
            foreach (var co in b.routines) co.done = true;
            b.routines.Clear();
        }

        // Resumes the coroutines whose wait is over (endOfFrame: those waiting for the frame's end).
        internal static void Run(bool endOfFrame)
        {
            inEndOfFrame = endOfFrame;
            int n = all.Count, f = Host.frameCount;
            for (int i = 0; i < n; i++)
            {
                var co = all[i];
                if (co.done) continue;
                bool ready;
                if (endOfFrame) ready = co.kind == 2 && co.frame <= f;
                else switch (co.kind)
                {
                    case 0: ready = co.frame <= f; break;
                    case 1: ready = co.frame <= f && Time.timeD + 1e-5 >= co.until; break;
                    case 3: ready = ((AsyncOperation)co.waitOn).isDone; break;
                    case 4: ready = ((Coroutine)co.waitOn).done; break;
                    default: ready = false; break;
                }
                if (ready) Step(co);
            }
            inEndOfFrame = false;
        }

        internal static void Sweep() => all.RemoveAll(c => c.done);

        internal static void Clear()
        {
            foreach (var co in all) co.done = true;
            all.Clear();
        }
    }
}
