// Stand-in for the Unity engine (UnityEngine): Transform, the parent/child hierarchy with local and world values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform par;
        internal List<Transform> kids = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 position
        {
            get { return par == null ? lp : par.TransformPoint(lp); }
            set { lp = par == null ? value : par.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return par == null ? lr : par.rotation * lr; }
            set { lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
        }
        public Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);
        public Transform parent { get => par; set => SetParent(value, true); }
        public int childCount => kids.Count;
        public Transform GetChild(int i) => kids[i];
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
        public bool IsChildOf(Transform p) => this == p || (par != null && par.IsChildOf(p));

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lp + lr * Vector3.Scale(ls, p);
            return par == null ? v : par.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(lr) * ((par == null ? p : par.InverseTransformPoint(p)) - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        private static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == par || (p != null && p.IsChildOf(this)))
            {
                return;
            }
            bool was = go.activeInHierarchy;
            Vector3 wp = position, s = lossyScale;
            Quaternion wr = rotation;
            if (par != null) par.kids.Remove(this);
            par = p;
            if (p != null) p.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
            }
            Engine.Switch(go, was);
        }
        /// <summary>
        /// A root transform gives 0 here, whereas Unity returns its index among the scene's root
        /// objects.
        /// </summary>
        public int GetSiblingIndex() => par == null ? 0 : par.kids.IndexOf(this);
    }
}
