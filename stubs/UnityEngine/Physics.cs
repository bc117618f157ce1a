// A plain stand-in for the Unity engine (state only), written for the game's scripts in src/:
// physics by axis-aligned boxes (collision enter/exit messages, raycasts) and the camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        static int ids;
        internal readonly int id = ++ids;
        internal Vector3 c, h;       // world centre and half size, refreshed by the physics step
        internal bool solid;
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal virtual void Box(out Vector3 centre, out Vector3 half) { centre = transform.position; half = Vector3.zero; }

        internal override void CopyFrom(Component s)
        {
            var o = (Collider)s;
            enabled = o.enabled; isTrigger = o.isTrigger;
        }
    }

    // An axis-aligned box at the object's world position + center; rotation and scale are ignored.
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal override void Box(out Vector3 centre, out Vector3 half)
        {
            centre = transform.position + center;
            half = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
        }

        internal override void CopyFrom(Component s)
        {
            base.CopyFrom(s);
            var o = (BoxCollider)s;
            center = o.center; size = o.size;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        internal override void CopyFrom(Component s) => velocity = ((Rigidbody)s).velocity;
    }

    // Names the other collider of the pair.
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        static Collider[] solids = new Collider[64];
        static float[] keys = new float[64];
        static readonly List<(Collider, Collider)> enters = new List<(Collider, Collider)>(), exits = new List<(Collider, Collider)>();
        static Dictionary<long, (Collider, Collider)> previous = new Dictionary<long, (Collider, Collider)>(), current = new Dictionary<long, (Collider, Collider)>();

        internal static void Clear() { previous.Clear(); current.Clear(); }

        // Each enabled non-trigger collider of an active object with a Rigidbody against every other
        // one; the solid boxes are sorted by centre x so each test only looks at its neighbours.
        internal static void Step()
        {
            int n = 0;
            float maxHalf = 0f;
            foreach (var col in Host.colliders)
            {
                col.solid = !col.destroyed && col.enabled && !col.isTrigger && col.gameObject.activeH;
                if (!col.solid) continue;
                col.Box(out col.c, out col.h);
                if (n == solids.Length) { Array.Resize(ref solids, n * 2); Array.Resize(ref keys, n * 2); }
                solids[n] = col; keys[n++] = col.c.x;
                if (col.h.x > maxHalf) maxHalf = col.h.x;
            }
            Array.Sort(keys, solids, 0, n);
            current.Clear();
            foreach (var rb in Host.bodies)
            {
                if (rb.destroyed || !rb.gameObject.activeH) continue;
                var cs = rb.gameObject.components;
                for (int i = 0; i < cs.Count; i++)
                {
                    if (!(cs[i] is Collider a) || !a.solid) continue;
                    float lo = a.c.x - a.h.x - maxHalf, hi = a.c.x + a.h.x + maxHalf;
                    int j = Array.BinarySearch(keys, 0, n, lo);
                    if (j < 0) j = ~j;
                    while (j > 0 && keys[j - 1] >= lo) j--;
                    for (; j < n && keys[j] <= hi; j++)
                    {
                        var b = solids[j];
                        if (ReferenceEquals(a.gameObject, b.gameObject)) continue;
                        if (Math.Abs(a.c.x - b.c.x) < a.h.x + b.h.x && Math.Abs(a.c.y - b.c.y) < a.h.y + b.h.y && Math.Abs(a.c.z - b.c.z) < a.h.z + b.h.z)
                        {
                            long key = a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
                            if (!current.ContainsKey(key)) current[key] = (a, b);
                        }
                    }
                }
            }
            Array.Clear(solids, 0, n);
            exits.Clear(); enters.Clear();
            foreach (var kv in previous) if (!current.ContainsKey(kv.Key)) exits.Add(kv.Value);
            foreach (var kv in current) if (!previous.ContainsKey(kv.Key)) enters.Add(kv.Value);
            (previous, current) = (current, previous);
            foreach (var (a, b) in exits) { Deliver(a, b, false); Deliver(b, a, false); }
            foreach (var (a, b) in enters) { Deliver(a, b, true); Deliver(b, a, true); }
        }

        // To every MonoBehaviour of a live, active object.
        static void Deliver(Collider self, Collider other, bool enter)
        {
            var g = self.gameObject;
            if (g.destroyed || !g.activeH) return;
            Collision collision = null;
            var cs = g.components;
            for (int i = 0; i < cs.Count; i++)
            {
                if (!(cs[i] is MonoBehaviour mb) || mb.destroyed) continue;
                var m = enter ? mb.msgs.Enter : mb.msgs.Exit;
                if (m == null) continue;
                collision ??= new Collision { collider = other };
                try { m(mb, collision); } catch (Exception e) { Host.LogException(e); }
            }
        }

        // The nearest box hit among enabled colliders of active objects, triggers included.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            Vector3 o = ray.origin, d = ray.direction;
            foreach (var col in Host.colliders)
            {
                if (col.destroyed || !col.enabled || !col.gameObject.activeH) continue;
                col.Box(out var c, out var h);
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                if (!Slab(o.x, d.x, c.x - h.x, c.x + h.x, ref near, ref far) || !Slab(o.y, d.y, c.y - h.y, c.y + h.y, ref near, ref far)
                    || !Slab(o.z, d.z, c.z - h.z, c.z + h.z, ref near, ref far) || near < 0f || near >= best) continue;
                best = near;
                hitInfo = new RaycastHit { point = o + d * near, collider = col };
            }
            return !float.IsPositiveInfinity(best);
        }

        static bool Slab(float o, float d, float lo, float hi, ref float near, ref float far)
        {
            if (Math.Abs(d) < 1e-12f) return o >= lo && o <= hi;
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            near = Math.Max(near, t1);
            far = Math.Min(far, t2);
            return near <= far;
        }
    }

    // Orthographic, looking straight down (-y) from its transform's world position; screen x goes
    // with world +x and screen y with world +z; the screen is Host.Width x Host.Height pixels.
    public class Camera : Behaviour
    {
        /// <summary>
        /// The projection methods below ignore this flag and always project orthographically
        /// looking down. A new Unity camera starts perspective (false) and projects according to
        /// this flag.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;

        public static Camera main
        {
            get
            {
                foreach (var cam in Host.cameras)
                    if (!cam.destroyed && cam.enabled && cam.gameObject.activeH && cam.gameObject.tag == "MainCamera") return cam;
                return null;
            }
        }

        float HalfWidth => orthographicSize * Host.Width / Host.Height;

        public Ray ScreenPointToRay(Vector3 p)
        {
            // The ray starts at the camera's own height. An orthographic Unity camera starts it on
            // the near clip plane, in front of the camera.
            Vector3 c = transform.position;
            float x = c.x + (p.x / Host.Width - 0.5f) * 2f * HalfWidth, z = c.z + (p.y / Host.Height - 0.5f) * 2f * orthographicSize;
            return new Ray(new Vector3(x, c.y, z), new Vector3(0f, -1f, 0f));
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / (2f * HalfWidth) + 0.5f, (p.z - c.z) / (2f * orthographicSize) + 0.5f, c.y - p.y);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Host.Width, v.y * Host.Height, v.z);
        }

        internal override void CopyFrom(Component s)
        {
            base.CopyFrom(s);
            var o = (Camera)s;
            orthographic = o.orthographic; orthographicSize = o.orthographicSize;
        }
    }
}
