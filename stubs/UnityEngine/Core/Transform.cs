// Stand-in for UnityEngine.Transform and RectTransform (Unity engine, not available here): hierarchy and local/world pose.
// RectTransform.anchoredPosition is taken as the local x/y (anchors and pivot at the parent's centre).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Transform has Rotate, Translate, GetSiblingIndex and SetSiblingIndex, but this stub
    /// has none of them.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp = Vector3.zero, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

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
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale
        {
            get
            {
                var inv = Quaternion.Inverse(rotation);
                return new Vector3((inv * TransformVector(Vector3.right)).x, (inv * TransformVector(Vector3.up)).y,
                    (inv * TransformVector(Vector3.forward)).z);
            }
        }

        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static float Div(float a, float b) => b == 0f ? 0f : a / b;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = lp + lr * Mul(ls, point);
            return parentT is null ? p : parentT.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentT is not null) point = parentT.InverseTransformPoint(point);
            return Div(Quaternion.Inverse(lr) * (point - lp), ls);
        }
        public Vector3 TransformVector(Vector3 vector)
        {
            var v = lr * Mul(ls, vector);
            return parentT is null ? v : parentT.TransformVector(v);
        }
        public Vector3 InverseTransformVector(Vector3 vector)
        {
            if (parentT is not null) vector = parentT.InverseTransformVector(vector);
            return Div(Quaternion.Inverse(lr) * vector, ls);
        }
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public void LookAt(Vector3 worldPosition)
        {
            var dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, Vector3.up);
        }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (!p) p = null;
            if (ReferenceEquals(p, parentT)) return;
            for (var t = p; t is not null; t = t.parentT)
            {
                if (!ReferenceEquals(t, this)) continue;
                Debug.LogError("Cannot parent a Transform to itself or to one of its children.");
                return;
            }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (p is null) gameObject.sceneHandle = root.gameObject.sceneHandle;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                rotation = wr;
                position = wp;
                if (p is null) ls = ws;
                else
                {
                    var inv = Quaternion.Inverse(lr);
                    Vector3 Local(Vector3 v) => inv * p.InverseTransformVector(wr * v);
                    ls = new Vector3(Local(new Vector3(ws.x, 0, 0)).x, Local(new Vector3(0, ws.y, 0)).y, Local(new Vector3(0, 0, ws.z)).z);
                }
            }
            gameObject.ActiveChanged(wasActive);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentT is not null) t = t.parentT;
                return t;
            }
        }
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, whereas Unity
        /// throws its own out-of-bounds exception.
        /// </summary>
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Transform Find(string n) => FindPath(this, n.Split('/'), 0, false);
        internal static Transform FindPath(Transform t, string[] parts, int i, bool activeOnly)
        {
            if (i == parts.Length) return t;
            foreach (var c in t.children)
            {
                if (c.name != parts[i] || activeOnly && !c.gameObject.activeSelf) continue;
                var found = FindPath(c, parts, i + 1, activeOnly);
                if (found is not null) return found;
            }
            return null;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
    }
}
