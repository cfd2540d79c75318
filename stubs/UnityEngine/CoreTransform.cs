// Stand-in for the Unity engine: Transform (parent/children in order, local and world position, rotation, scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal List<Transform> kids = new List<Transform>();
        internal Vector3 lp = Vector3.zero, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        protected internal Transform() { }

        // a Transform subclass (RectTransform) replaces the GameObject's Transform, keeping parent, children and local values
        internal void TakeOver(Transform old)
        {
            var g = old.go;
            parentTr = old.parentTr; kids = old.kids; lp = old.lp; lr = old.lr; ls = old.ls;
            old.kids = new List<Transform>(); old.parentTr = null;
            foreach (var k in kids) k.parentTr = this;
            if (!(parentTr is null)) parentTr.kids[parentTr.kids.IndexOf(old)] = this;
            g.tr = this; g.Attach(this);
            old.destroyed = true;
        }

        public Transform parent { get => parentTr; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTr)) return;
            for (var a = p; !(a is null); a = a.parentTr) if (ReferenceEquals(a, this)) return;
            Vector3 wp = position, wsc = lossyScale; Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            if (parentTr is null) Engine.roots.Remove(go); else parentTr.kids.Remove(this);
            parentTr = p;
            if (p is null) { if (!go.isAsset) Engine.roots.Add(go); } else p.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p is null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(wsc.x, ps.x), Div(wsc.y, ps.y), Div(wsc.z, ps.z));
            }
            if (was != go.activeInHierarchy) Engine.ActivationChanged(go, !was);
        }
        static float Div(float a, float b) => b == 0f ? a : a / b;

        public Transform root { get { var t = this; while (!(t.parentTr is null)) t = t.parentTr; return t; } }
        public int childCount => kids.Count;
        public int GetChildCount() => kids.Count;
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list here. Unity
        /// throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => kids[index];
        public int GetSiblingIndex() => parentTr is null ? Engine.roots.IndexOf(go) : parentTr.kids.IndexOf(this);
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform hit = null;
                foreach (var k in t.kids) if (k.go.name == part) { hit = k; break; }
                if (hit is null) return null;
                t = hit;
            }
            return t;
        }
        public IEnumerator GetEnumerator() => new List<Transform>(kids).GetEnumerator();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => parentTr is null ? lp : parentTr.TransformPoint(lp);
            set => lp = parentTr is null ? value : parentTr.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentTr is null ? lr : parentTr.rotation * lr;
            set => lr = parentTr is null ? value : Quaternion.Inverse(parentTr.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentTr is null ? ls : Vector3.Scale(parentTr.lossyScale, ls);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lp + lr * Vector3.Scale(ls, p);
            return parentTr is null ? v : parentTr.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(lr) * ((parentTr is null ? p : parentTr.InverseTransformPoint(p)) - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }
    }
}
