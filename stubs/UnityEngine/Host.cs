// A plain stand-in for the Unity engine (state only), written for the game's scripts in src/:
// the host's side (scenes, frames, input, pause) and the engine's object registry, activation,
// destruction and the message loop.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static string dataPath;
        static int pendingLevel = -1;
        static AsyncOperation pendingAsync;
        static bool dirty;

        internal static int frameCount;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(), updaters = new List<MonoBehaviour>(),
            fixedUpdaters = new List<MonoBehaviour>(), pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        static readonly List<Object> pendingDestroy = new List<Object>();

        public static int Width = 1280, Height = 720;
        public static int LoadedScene { get; private set; } = -1;
        public static bool Loading { get; private set; }
        public static bool PointerOverUI { get; set; }

        public static string PersistentDataPath
        {
            get
            {
                dataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "village-game");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set => dataPath = value;
        }

        // A snapshot, so the host may change the scene while walking it.
        public static IReadOnlyList<GameObject> SceneObjects => objects.FindAll(g => !g.destroyed);

        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        public static void LoadScene(int buildIndex)
        {
            if (!scenes.TryGetValue(buildIndex, out var build)) throw new ArgumentException("No scene registered under build index " + buildIndex);
            foreach (var g in objects) Kill(g);
            objects.Clear(); behaviours.Clear(); updaters.Clear(); fixedUpdaters.Clear(); pendingStart.Clear();
            colliders.Clear(); bodies.Clear(); cameras.Clear(); pendingDestroy.Clear();
            Routines.Clear(); Physics.Clear(); Animator.ClearEvents();
            pendingLevel = -1; pendingAsync = null;

            Loading = true;
            try { build(); } finally { Loading = false; }
            LoadedScene = buildIndex;

            var all = behaviours.ToArray();
            foreach (var b in all) if (!b.destroyed && Cloner.IsScript(b.GetType())) Cloner.FillDefaults(b, 0);
            foreach (var b in all) if (!b.destroyed && b.gameObject.activeH) Awake(b);
            foreach (var g in objects.ToArray())
                if (g.activeH) foreach (var c in g.components) if (c is Animator a) a.Fire(null);
        }

        public static void Frame()
        {
            frameCount++;
            Time.Advance();
            Input.Begin();

            // Start, before the first Update, for enabled behaviours of active objects.
            for (int i = 0; i < pendingStart.Count; i++)
            {
                var b = pendingStart[i];
                if (b.destroyed || !b.enabled || !b.gameObject.activeH) continue;
                b.started = true;
                if (b.msgs.Start != null) Call(b.msgs.Start, b);
            }
            pendingStart.RemoveAll(b => b.started || b.destroyed);

            int n = fixedUpdaters.Count;
            // One FixedUpdate pass and one Physics.Step run per frame, whatever the frame's
            // length, whereas Unity runs FixedUpdate zero or more times a frame on a fixed
            // timestep.
            for (int i = 0; i < n; i++) { var b = fixedUpdaters[i]; if (Runs(b)) Call(b.msgs.FixedUpdate, b); }
            Physics.Step();
            n = updaters.Count;
            for (int i = 0; i < n; i++) { var b = updaters[i]; if (Runs(b)) Call(b.msgs.Update, b); }
            Routines.Run(false);
            Animator.RunEvents();

            // End of frame.
            Routines.Run(true);
            if (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            if (!(pendingAsync is null) && pendingAsync.allowSceneActivation)
            {
                var op = pendingAsync;
                LoadScene(op.scene);
                op.progress = 1f;
                op.isDone = true;
            }
            else if (pendingLevel >= 0) LoadScene(pendingLevel);
            Input.End();
            Sweep();
        }

        public static void SetTouches(params Touch[] touches) => Input.next = (Touch[])touches.Clone();

        public static void ApplicationPause(bool paused)
        {
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.awoken && b.gameObject.activeH && b.msgs.Pause != null)
                {
                    try { b.msgs.Pause(b, paused); } catch (Exception e) { LogException(e); }
                }
        }

        internal static void RequestLevel(int index) => pendingLevel = index;

        internal static AsyncOperation RequestLevelAsync(int index)
        {
            pendingAsync = new AsyncOperation { scene = index, progress = 0.9f };
            return pendingAsync;
        }

        static bool Runs(MonoBehaviour b) => b.started && b.enabled && !b.destroyed && b.gameObject.activeH;

        internal static void Call(Action<MonoBehaviour> m, MonoBehaviour b)
        {
            try { m(b); } catch (Exception e) { LogException(e); }
        }

        internal static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);

        internal static void Register(Component c)
        {
            switch (c)
            {
                case MonoBehaviour mb:
                    mb.msgs = Messages.For(mb.GetType());
                    behaviours.Add(mb);
                    if (mb.msgs.Update != null) updaters.Add(mb);
                    if (mb.msgs.FixedUpdate != null) fixedUpdaters.Add(mb);
                    break;
                case Collider col: colliders.Add(col); break;
                case Rigidbody rb: bodies.Add(rb); break;
                case Camera cam: cameras.Add(cam); break;
            }
        }

        internal static void Awake(MonoBehaviour b)
        {
            if (b.awoken || b.destroyed) return;
            b.awoken = true;
            pendingStart.Add(b);
            if (b.msgs.Awake != null) Call(b.msgs.Awake, b);
        }

        // Recomputes the active-in-hierarchy flag (activeH) below `go`; newly active objects awake (unless Loading),
        // newly inactive ones stop their coroutines and drop pending animation events.
        internal static void RefreshActive(GameObject go)
        {
            var changed = new List<GameObject>();
            Collect(go, changed);
            foreach (var g in changed)
            {
                if (g.activeH)
                {
                    if (!Loading) Woke(g);
                }
                else
                {
                    var cs = g.components;
                    for (int i = 0; i < cs.Count; i++)
                    {
                        // Deactivation here only stops coroutines and drops animation events; no
                        // OnDisable is sent, unlike Unity.
                        if (cs[i] is MonoBehaviour mb) Routines.StopAll(mb);
                        else if (cs[i] is Animator a) a.epoch++;
                    }
                }
            }
        }

        // An object that became active: Awake for its behaviours, activation events for its animators.
        internal static void Woke(GameObject g)
        {
            var cs = g.components;
            for (int i = 0; i < cs.Count && g.activeH; i++)
            {
                if (cs[i] is MonoBehaviour mb) Awake(mb);
                else if (cs[i] is Animator a) a.Fire(null);
            }
        }

        static void Collect(GameObject g, List<GameObject> changed)
        {
            var p = g.transform.parentT;
            bool now = g.activeSelf && !g.destroyed && (p is null || p.gameObject.activeH);
            if (now == g.activeH) return;
            g.activeH = now;
            changed.Add(g);
            foreach (var c in g.transform.children) Collect(c.gameObject, changed);
        }

        internal static void DestroyLater(Object o)
        {
            if (!(o is null)) pendingDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            switch (o)
            {
                case null: return;
                case GameObject g:
                    if (g.destroyed) return;
                    g.transform.parentT?.children.Remove(g.transform);
                    Kill(g);
                    break;
                case Transform _:
                    Debug.Log("Destroying the Transform component is not permitted; destroy the GameObject instead.");
                    return;
                case Component c:
                    if (c.destroyed) return;
                    c.gameObject.components.Remove(c);
                    KillComponent(c);
                    break;
                default: o.destroyed = true; break;
            }
            dirty = true;
        }

        static void Kill(GameObject g)
        {
            if (g.destroyed) return;
            g.destroyed = true;
            g.activeH = false;
            foreach (var ch in g.transform.children) Kill(ch.gameObject);
            foreach (var c in g.components) KillComponent(c);
        }

        static void KillComponent(Component c)
        {
            // Destroying only sets the flag and stops coroutines; no OnDestroy or OnDisable is
            // sent, which Unity does for destroyed scripts.
            c.destroyed = true;
            if (c is MonoBehaviour mb) Routines.StopAll(mb);
        }

        // Drops destroyed entries from the per-frame lists (only at the end of a frame).
        static void Sweep()
        {
            Routines.Sweep();
            if (!dirty) return;
            dirty = false;
            objects.RemoveAll(x => x.destroyed);
            behaviours.RemoveAll(x => x.destroyed);
            updaters.RemoveAll(x => x.destroyed);
            fixedUpdaters.RemoveAll(x => x.destroyed);
            pendingStart.RemoveAll(x => x.destroyed);
            colliders.RemoveAll(x => x.destroyed);
            bodies.RemoveAll(x => x.destroyed);
            cameras.RemoveAll(x => x.destroyed);
        }
    }
}
