// A plain stand-in for the Unity engine (state only), written for the game's scripts in src/:
// Animator (parameters and host-attached animation events), renderers, materials, meshes, audio,
// particles, canvas groups and the blank art placeholders. Nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        struct Pending { public Animator animator; public string function; public double due; public int epoch; }

        static readonly List<Pending> pending = new List<Pending>(), due = new List<Pending>();
        Dictionary<string, bool> values = new Dictionary<string, bool>();
        Dictionary<string, int> counts = new Dictionary<string, int>();
        List<(string parameter, string function, float delay)> events = new List<(string, string, float)>();
        internal int epoch;   // bumped on deactivation: drops the pending events

        public bool GetBool(string name) => values.TryGetValue(name, out var v) && v;

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            values[name] = value;
            if (value && !was) Fire(name);
        }

        // A trigger reads true (GetBool) once set.
        public void SetTrigger(string name)
        {
            // The trigger stays true until something sets it false, whereas Unity clears a trigger
            // once a transition consumes it.
            values[name] = true;
            counts[name] = TriggerCount(name) + 1;
            Fire(name);
        }

        public void AddEvent(string parameter, string function, float delay = 0f) => events.Add((parameter, function, delay));

        public int TriggerCount(string name) => counts.TryGetValue(name, out var n) ? n : 0;

        // Schedules the events attached to `parameter` (null: to the object becoming active).
        internal void Fire(string parameter)
        {
            if (destroyed || gameObject is null || !gameObject.activeH) return;
            foreach (var e in events)
                if (e.parameter == parameter)
                    pending.Add(new Pending { animator = this, function = e.function, due = Time.timeD + e.delay, epoch = epoch });
        }

        internal static void ClearEvents() => pending.Clear();

        // Calls the due events' functions on every MonoBehaviour of the animator's object.
        internal static void RunEvents()
        {
            due.Clear();
            for (int i = pending.Count - 1; i >= 0; i--)
            {
                var p = pending[i];
                bool dead = p.animator.destroyed || !p.animator.gameObject.activeH || p.epoch != p.animator.epoch;
                if (!dead && Time.timeD + 1e-5 < p.due) continue;
                pending.RemoveAt(i);
                if (!dead) due.Add(p);
            }
            for (int i = due.Count - 1; i >= 0; i--)
            {
                var p = due[i];
                var g = p.animator.gameObject;
                if (p.animator.destroyed || !g.activeH || p.epoch != p.animator.epoch) continue;
                var cs = g.components;
                for (int j = 0; j < cs.Count; j++)
                {
                    if (!(cs[j] is MonoBehaviour mb) || mb.destroyed) continue;
                    var m = Messages.Named(mb.GetType(), p.function);
                    if (m != null) Host.Call(m, mb);
                }
            }
        }

        internal override void CopyFrom(Component s)
        {
            base.CopyFrom(s);
            var o = (Animator)s;
            values = new Dictionary<string, bool>(o.values);
            counts = new Dictionary<string, int>(o.counts);
            events = new List<(string, string, float)>(o.events);
        }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// Reading material when none is set gives a fresh white Material; Unity instead returns a
        /// copy of the shared material.
        /// </summary>
        Material own;
        // This renderer's own material.
        public Material material { get => own ??= new Material(); set => own = value; }

        internal override void CopyFrom(Component s)
        {
            var o = (Renderer)s;
            own = o.own is null ? null : new Material(o.own);
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;

        internal override void CopyFrom(Component s)
        {
            base.CopyFrom(s);
            var o = (SpriteRenderer)s;
            color = o.color;
        }
    }

    // Colours by property name; `color` is "_Color" (white until set).
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors;
        public Vector2 mainTextureOffset { get; set; }

        public Material() { colors = new Dictionary<string, Color> { ["_Color"] = Color.white }; }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            mainTextureOffset = source.mainTextureOffset;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out var c) ? c : default;
        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;
    }

    public class Mesh : Object
    {
        public Vector2[] uv { get; set; } = new Vector2[0];
    }

    // mesh and sharedMesh are the same reference here.
    public class MeshFilter : Component
    {
        /// <summary>
        /// Unity duplicates a shared mesh on the first read of mesh, so edits to it don't reach
        /// other filters. Here both properties hand out the one mesh.
        /// </summary>
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
        internal override void CopyFrom(Component s) => mesh = ((MeshFilter)s).mesh;
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play sets isPlaying even with no clip, and it stays true until Pause. In Unity a missing
        /// clip or a clip that has ended leaves isPlaying false.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;

        internal override void CopyFrom(Component s)
        {
            base.CopyFrom(s);
            var o = (AudioSource)s;
            clip = o.clip; isPlaying = o.isPlaying;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true from Play until Stop, whereas a non-looping Unity system stops by
        /// itself once its particles are done.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        internal override void CopyFrom(Component s) => isPlaying = ((ParticleSystem)s).isPlaying;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;

        internal override void CopyFrom(Component s)
        {
            base.CopyFrom(s);
            var o = (CanvasGroup)s;
            alpha = o.alpha; interactable = o.interactable; blocksRaycasts = o.blocksRaycasts;
        }
    }
}
