// Stand-in for the Unity engine (UnityEngine): Transform hierarchy (parents, children, paths, local/world positions).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        /// <summary>
        /// Not a Unity method: it moves this transform's object, parent, children and local values
        /// onto t, puts t in this transform's place in the parent's child list and in the object's
        /// component list, points each child at t, and marks this transform destroyed.
        /// </summary>
        internal Transform Upgrade(Transform t)
        {
            t.go = go; t.parentT = parentT; t.children = children; t.lp = lp; t.lr = lr; t.ls = ls;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = t;
            foreach (Transform c in children) c.parentT = t;
            go.components[go.components.IndexOf(this)] = t;
            destroyed = true;
            return t;
        }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 position
        {
            get { return parentT == null ? lp : parentT.TransformPoint(lp); }
            set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? lr : parentT.rotation * lr; }
            set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        /// <summary>
        /// Multiplies the scales axis by axis and ignores any parent rotation, unlike Unity, whose
        /// lossy scale comes from the full world matrix and so changes when a scaled parent is
        /// rotated.
        /// </summary>
        public Vector3 lossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lp + lr * Vector3.Scale(ls, p);
            return parentT == null ? v : parentT.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(lr) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public void Rotate(float x, float y, float z) { lr = lr * Quaternion.Euler(x, y, z); }
        public void Translate(Vector3 t) { position += rotation * t; }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        internal bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentT) if (t == p) return true; return false; }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT) || (p != null && p.IsChildOf(this))) return;
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = position, sc = lossyScale;
            Quaternion wr = rotation;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(sc.x, ps.x), Div(sc.y, ps.y), Div(sc.z, ps.z));
            }
            if (wasActive != go.activeInHierarchy) Engine.RefreshTree(go);
        }
        /// <summary>A child by name or path ("a/b/c"); on a placeholder a missing child is made once as a blank placeholder.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Transform next = t.children.Find(c => c.go.name == part && !c.destroyed);
                if (next == null)
                {
                    if (!t.go.isPlaceholder) return null;
                    next = Resources.PlaceholderObject(part, t.go.inScene, t.go.placeholderDepth).transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    public partial class RectTransform : Transform { }
}
