// A plain stand-in for the Unity engine (state only), written for the game's scripts in src/:
// messages found by name (cached per type as delegates), the serialized-field rules, the
// serialized defaults and Instantiate's hierarchy cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // TypeAttributes.Serializable / FieldAttributes.NotSerialized: read only, to follow Unity's rules

namespace UnityEngine
{
    /// <summary>
    /// Reflection finds a behaviour's message methods by name, public or private, on its type or a
    /// base class below MonoBehaviour, and caches them per type as delegates; a parameterless
    /// message that returns an IEnumerator is started as a coroutine. Cloner picks the serialized
    /// fields and fills null ones with empty values. For Instantiate, CopyTree first builds the
    /// copied objects and empty components and maps each original to its copy. Field values are
    /// then copied, with references into the hierarchy remapped, and the copies are woken unless a
    /// level is loading.
    /// </summary>
    internal sealed class Messages
    {
        internal Action<MonoBehaviour> Awake, Start, Update, FixedUpdate;
        internal Action<MonoBehaviour, Collision> Enter, Exit;
        internal Action<MonoBehaviour, bool> Pause;

        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string), Action<MonoBehaviour>> named = new Dictionary<(Type, string), Action<MonoBehaviour>>();

        internal static Messages For(Type t)
        {
            if (!cache.TryGetValue(t, out var m))
                cache[t] = m = new Messages
                {
                    Awake = Named(t, "Awake"), Start = Named(t, "Start"), Update = Named(t, "Update"), FixedUpdate = Named(t, "FixedUpdate"),
                    Enter = With<Collision>(Find(t, "OnCollisionEnter", typeof(Collision))),
                    Exit = With<Collision>(Find(t, "OnCollisionExit", typeof(Collision))),
                    Pause = With<bool>(Find(t, "OnApplicationPause", typeof(bool))),
                };
            return m;
        }

        // Public or private, declared on the type or a base class below MonoBehaviour.
        internal static MethodInfo Find(Type t, string name, params Type[] args)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, Declared, null, args, null);
                if (m != null) return m;
            }
            return null;
        }

        // A method without arguments, called as SendMessage would.
        internal static Action<MonoBehaviour> Named(Type t, string name)
        {
            if (named.TryGetValue((t, name), out var a)) return a;
            var m = Find(t, name, Type.EmptyTypes);
            if (m == null) a = null;
            else if (m.ReturnType == typeof(void)) a = (Action<MonoBehaviour>)Generic(nameof(Open0), m, m.DeclaringType);
            else a = b => { if (m.Invoke(b, null) is IEnumerator e) b.StartCoroutine(e); };
            return named[(t, name)] = a;
        }

        /// <summary>
        /// A collision or pause handler that does not return void gives null here, so it is never
        /// called; Unity also runs such a handler when it is a coroutine.
        /// </summary>
        static Action<MonoBehaviour, A> With<A>(MethodInfo m) =>
            m == null || m.ReturnType != typeof(void) ? null : (Action<MonoBehaviour, A>)Generic(nameof(Open1), m, m.DeclaringType, typeof(A));

        static object Generic(string helper, MethodInfo m, params Type[] types) =>
            typeof(Messages).GetMethod(helper, BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(types).Invoke(null, new object[] { m });

        static Action<MonoBehaviour> Open0<T>(MethodInfo m)
        {
            var d = (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), m);
            return b => d((T)(object)b);
        }

        static Action<MonoBehaviour, A> Open1<T, A>(MethodInfo m)
        {
            var d = (Action<T, A>)Delegate.CreateDelegate(typeof(Action<T, A>), m);
            return (b, x) => d((T)(object)b, x);
        }
    }

    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Nesting stops after 8 levels here, while Unity's serialization depth limit is 10.
        /// </summary>
        const int MaxDepth = 8;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // A type of the game's scripts (not of this stand-in).
        internal static bool IsScript(Type t) => t.Assembly != typeof(Object).Assembly;

        // The fields Unity serializes: public or [SerializeField] instance fields, not
        // [NonSerialized], of a type it can serialize (no delegates, dictionaries, abstract classes...).
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && (f.Attributes & FieldAttributes.NotSerialized) == 0
                        && !f.IsInitOnly && Serializable(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(Object).Assembly) return t.IsValueType;
            return Custom(t) || (t.IsValueType && (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly);
        }

        // A [System.Serializable] class of the game (not a UnityEngine.Object, not a system type).
        internal static bool Custom(Type t) =>
            t.IsClass && !t.IsAbstract && !t.IsGenericType && (t.Attributes & TypeAttributes.Serializable) != 0
            && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System")
            && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);

        static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is ConstructorInfo c
                ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);

        // Unity's loader never leaves a serialized string, array, list or [Serializable] class null.
        internal static void FillDefaults(object o, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (var f in Fields(o.GetType()))
            {
                Type ft = f.FieldType;
                if (ft.IsValueType || typeof(Object).IsAssignableFrom(ft)) continue;
                object v = f.GetValue(o);
                if (v == null)
                {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType) v = Activator.CreateInstance(ft);
                    else v = New(ft);
                    f.SetValue(o, v);
                }
                if (Custom(ft)) FillDefaults(v, depth + 1);
            }
        }

        internal static T Clone<T>(T original, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Only GameObjects and components can be cloned in this stub; Unity's Instantiate also
            // copies other objects, such as ScriptableObjects.
            if (src is null) throw new NotSupportedException("Instantiate of a " + original.GetType().Name);
            var map = new Dictionary<Object, Object>();
            var made = new List<GameObject>();
            var sources = new List<Component>();
            var root = CopyTree(src, null, map, made, sources);
            root.name = src.name + "(Clone)";
            root.transform.lp = place ? position : src.transform.position;
            root.transform.lr = place ? rotation : src.transform.rotation;
            foreach (var s in sources)
            {
                var d = (Component)map[s];
                if (!IsScript(s.GetType())) { d.CopyFrom(s); continue; }
                if (d is Behaviour bd) bd.enabled = ((Behaviour)s).enabled;
                foreach (var f in Fields(s.GetType())) f.SetValue(d, Copy(f.GetValue(s), map, 0));
                FillDefaults(d, 0);
            }
            if (!Host.Loading) foreach (var g in made) if (g.activeH) Host.Woke(g);
            return original is GameObject ? (T)(Object)root : (T)map[original];
        }

        static GameObject CopyTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<GameObject> made, List<Component> sources)
        {
            var g = new GameObject(s.name, s.activeSelf, parent, s.transform is RectTransform) { tag = s.tag, layer = s.layer };
            made.Add(g);
            map[s] = g;
            map[s.transform] = g.transform;
            g.transform.CopyFrom(s.transform);
            foreach (var c in s.components)
            {
                if (c is Transform) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(d);
                map[c] = d;
                sources.Add(c);
            }
            foreach (var ch in s.transform.children) CopyTree(ch.gameObject, g.transform, map, made, sources);
            return g;
        }

        // References into the cloned hierarchy are remapped; arrays, lists and [Serializable]
        // class values are copied; assets and outside objects are shared.
        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) list.Add(Copy(e, map, depth + 1));
                    return list;
            }
            Type t = v.GetType();
            if (t.IsValueType || depth > MaxDepth || !Custom(t)) return v;
            object n = New(t);
            foreach (var f in Fields(t)) f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
            return n;
        }
    }
}
