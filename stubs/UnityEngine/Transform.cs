// Stand-in for Unity's UnityEngine.Transform and RectTransform (engine), for the console player.
// Rotation is kept but not applied to positions.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform par;
        internal readonly List<Transform> kids = new List<Transform>();
        internal Vector3 lp;
        internal Vector3 ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }

        /// <summary>
        /// The scale is the plain product of the parents' scales; Unity's lossyScale also allows
        /// for rotation.
        /// </summary>
        public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }

        public Vector3 position
        {
            get { return par == null ? lp : par.TransformPoint(lp); }
            set { lp = par == null ? value : par.InverseTransformPoint(value); }
        }

        internal Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, d = p - position;
            return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Transform parent { get { return par; } }
        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }

        /// <summary>
        /// Unlike Unity, which takes a null parent as the scene root, p must be a transform here.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 wp = position, ws = lossyScale;
            Detach();
            par = p;
            p.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                Vector3 s = p.lossyScale;
                ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
            }
            Engine.Refresh(go);
        }

        internal void Detach()
        {
            if (par != null)
                Engine.RemoveRef(par.kids, this);
            else
                Engine.RemoveRef(Engine.roots, go);
        }

        // The child of that name (the scripts pass no paths).
        public Transform Find(string n) { return kids.Find(k => k.go.name == n); }

        public void SetAsFirstSibling()
        {
            Engine.RemoveRef(par.kids, this);
            par.kids.Insert(0, this);
        }

        public void SetAsLastSibling()
        {
            Engine.RemoveRef(par.kids, this);
            par.kids.Add(this);
        }

        internal virtual void CopyTo(Transform t)
        {
            t.lp = lp;
            t.ls = ls;
            t.lr = lr;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        // Every pivot is in the middle here.
        public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }

        internal override void CopyTo(Transform t)
        {
            base.CopyTo(t);
            ((RectTransform)t).sizeDelta = sizeDelta;
        }
    }
}
