// A plain stand-in for the Unity engine (state only), written for the game's scripts in src/:
// Transform hierarchy (local/world position, rotation, scale) and RectTransform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Transform keeps local position, rotation and scale and the parent and child links, and works
    /// out world values by walking up the parents. SetParent can keep the world pose while it moves
    /// the transform and then refreshes which objects are active.
    /// </summary>
    public class Transform : Component
    {
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }

        public Vector3 position
        {
            get => parentT is null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT is null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT is null ? lr : parentT.rotation * lr;
            set => lr = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        /// <summary>
        /// This is internal here, while Unity's lossyScale is public.
        /// </summary>
        internal Vector3 lossyScale => parentT is null ? ls : Vector3.Scale(parentT.lossyScale, ls);

        // Setting forward turns the transform to look along it, its up as close to world up as it can be.
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        // A direct child by name ("a/b" walks down a path).
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.gameObject.name == part) { next = c; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            for (var a = p; !(a is null); a = a.parentT) if (ReferenceEquals(a, this)) return;
            Vector3 wp = position, wsc = lossyScale;
            Quaternion wr = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = p is null ? wsc : Divide(wsc, p.lossyScale);
            }
            Host.RefreshActive(gameObject);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = lr * new Vector3(ls.x * p.x, ls.y * p.y, ls.z * p.z);
            Vector3 w = new Vector3(lp.x + r.x, lp.y + r.y, lp.z + r.z);
            return parentT is null ? w : parentT.TransformPoint(w);
        }

        internal Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 l = parentT is null ? w : parentT.InverseTransformPoint(w);
            return Divide(Quaternion.Inverse(lr) * (l - lp), ls);
        }

        static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);

        // In its own space (rotation only, as Unity's Space.Self).
        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
        public void Rotate(float xAngle, float yAngle, float zAngle) => lr = lr * Quaternion.Euler(xAngle, yAngle, zAngle);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        internal override void CopyFrom(Component s)
        {
            var t = (Transform)s;
            lp = t.lp; lr = t.lr; ls = t.ls;
        }
    }

    public class RectTransform : Transform
    {
        internal RectTransform() { }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }

        internal override void CopyFrom(Component s)
        {
            base.CopyFrom(s);
            if (s is RectTransform r) { anchorMin = r.anchorMin; anchorMax = r.anchorMax; }
        }
    }
}
