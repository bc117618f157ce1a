// A plain stand-in for the Unity engine (state only), written for the game's scripts in src/:
// Object with Unity's null, GameObject, Component, Behaviour, MonoBehaviour and the attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        // A destroyed Object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o is null && destroyed);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj) => Host.DestroyLater(obj);
        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);
        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Clone(original, true, position, rotation);

        // Active objects (and the components of active objects) of the loaded scene.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var g in Host.objects)
            {
                if (!g.activeH) continue;
                if (g is T t) { found.Add(t); continue; }
                foreach (var c in g.components) if (c is T ct) found.Add(ct);
            }
            return found.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            var found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeH;              // active in hierarchy, kept up to date
        bool _activeSelf = true;

        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;

        public GameObject(string name, params Type[] components) : this(name, true, null, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, bool active, Transform parent, bool rect)
        {
            this.name = name;
            _activeSelf = active;
            transform = rect ? new RectTransform() : new Transform();
            if (!(parent is null)) { transform.parentT = parent; parent.children.Add(transform); }
            activeH = active && (parent is null || parent.gameObject.activeH);
            Host.objects.Add(this);
            Attach(transform);
        }

        public void SetActive(bool value)
        {
            if (destroyed || _activeSelf == value) return;
            _activeSelf = value;
            Host.RefreshActive(this);
        }

        public T GetComponent<T>()
        {
            var cs = components;
            for (int i = 0; i < cs.Count; i++) if (cs[i] is T t) return t;
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            if (c.NeedsRect && !(transform is RectTransform)) MakeRect();
            Attach(c);
            if (c is MonoBehaviour mb)
            {
                if (Cloner.IsScript(type)) Cloner.FillDefaults(mb, 0);
                if (!Host.Loading && activeH) Host.Awake(mb);
            }
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Host.Register(c);
        }

        // UI components require a RectTransform: the plain Transform is swapped for one, as Unity does.
        void MakeRect()
        {
            var old = transform;
            var rt = new RectTransform { lp = old.lp, lr = old.lr, ls = old.ls, parentT = old.parentT, gameObject = this };
            rt.children.AddRange(old.children);
            foreach (var ch in rt.children) ch.parentT = rt;
            if (!(old.parentT is null)) { var sib = old.parentT.children; sib[sib.IndexOf(old)] = rt; }
            components[components.IndexOf(old)] = rt;
            transform = rt;
            old.destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject?.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // State copied by Instantiate for the stand-in's own component types.
        internal virtual void CopyFrom(Component source) { }
        internal virtual bool NeedsRect => false;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain property, so setting it calls no OnEnable or OnDisable, which Unity does for
        /// MonoBehaviours.
        /// </summary>
        public bool enabled { get; set; } = true;
        internal override void CopyFrom(Component s) => enabled = ((Behaviour)s).enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        internal Messages msgs;
        internal bool awoken, started;
        internal List<Coroutine> routines;

        public Coroutine StartCoroutine(IEnumerator routine) => Routines.Start(this, routine);

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, Type.EmptyTypes);
            if (m == null) { Debug.Log("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name); return null; }
            return StartCoroutine(m.Invoke(this, null) as IEnumerator);
        }

        public void StopAllCoroutines() => Routines.StopAll(this);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are discarded. Unity's RangeAttribute keeps them in its min and max fields
        /// for the Inspector slider.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard error. Unity's Debug.Log sends them to its Console and player
        /// log as info entries.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
    }
}
