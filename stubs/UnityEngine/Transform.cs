// Stand-in for Unity's UnityEngine.Transform and RectTransform (engine), for the console player.
// Rotation is kept but not applied to positions.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform par;
        internal List<Transform> kids = new List<Transform>();
        internal Vector3 lp;
        internal Vector3 ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }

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

        public Transform parent { get { return par; } set { SetParent(value, true); } }
        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            for (Transform t = p; t != null; t = t.par)
                if (t == this)
                    return;
            Vector3 wp = position, ws = lossyScale;
            Detach();
            par = p;
            if (par != null)
                par.kids.Add(this);
            else if (!go.assetRoot)
                Engine.roots.Add(go);
            if (worldPositionStays)
            {
                position = wp;
                Vector3 s = p == null ? Vector3.one : p.lossyScale;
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

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform k in t.kids)
                    if (k.go.name == part)
                    {
                        next = k;
                        break;
                    }
                if (next == null)
                    return null;
                t = next;
            }
            return t;
        }

        public int GetSiblingIndex() { return par == null ? Engine.roots.FindIndex(g => ReferenceEquals(g, go)) : par.kids.FindIndex(t => ReferenceEquals(t, this)); }

        public void SetSiblingIndex(int index)
        {
            if (par == null)
                return;
            Engine.RemoveRef(par.kids, this);
            par.kids.Insert(System.Math.Max(0, System.Math.Min(index, par.kids.Count)), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        internal virtual void CopyTo(Transform t)
        {
            t.lp = lp;
            t.ls = ls;
            t.lr = lr;
        }

        // AddComponent<RectTransform> on a plain object replaces its Transform, as Unity does.
        internal void ConvertToRect()
        {
            RectTransform r = new RectTransform();
            CopyTo(r);
            r.par = par;
            if (par != null)
                par.kids[par.kids.FindIndex(t => ReferenceEquals(t, this))] = r;
            r.kids = kids;
            foreach (Transform k in kids)
                k.par = r;
            go.SetTransform(r);
            destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(lp.x, lp.y); }
            set { lp = new Vector3(value.x, value.y, lp.z); }
        }

        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

        internal override void CopyTo(Transform t)
        {
            base.CopyTo(t);
            if (t is RectTransform r)
            {
                r.sizeDelta = sizeDelta;
                r.pivot = pivot;
            }
        }
    }
}
