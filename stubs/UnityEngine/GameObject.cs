// Stand-in for Unity's UnityEngine.GameObject (engine), for the console player.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool selfActive = true, hierActive, assetRoot;

        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, (Type[])null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            SetTransform(rect ? new RectTransform() : new Transform());
            Engine.roots.Add(this);
            Engine.Refresh(this);
            if (components != null)
                foreach (Type t in components)
                    AddComponent(t);
        }

        // A detached object for Instantiate; the caller puts it in the scene.
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            SetTransform(transform);
        }

        internal void SetTransform(Transform t)
        {
            t.go = this;
            if (tr == null)
                comps.Insert(0, t);
            else
                comps[comps.FindIndex(c => ReferenceEquals(c, tr))] = t;
            tr = t;
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy { get { return hierActive; } }

        public void SetActive(bool value)
        {
            if (destroyed || selfActive == value)
                return;
            selfActive = value;
            Engine.Refresh(this);
        }

        public bool CompareTag(string t) { return tag == t; }

        public T GetComponent<T>()
        {
            foreach (Component c in comps)
                if (c is T t && !c.destroyed)
                    return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in comps)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in comps)
                if (c is T t && !c.destroyed)
                    list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, bool inactive, List<T> list)
        {
            if (!inactive && !g.hierActive)
                return;
            foreach (Component c in g.comps)
                if (c is T t && !c.destroyed)
                    list.Add(t);
            foreach (Transform k in g.tr.kids)
                Collect(k.go, inactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.par)
            {
                if (!t.go.hierActive)
                    continue;
                T c = t.go.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform))
                    tr.ConvertToRect();
                return tr;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            Engine.Added(c);
            return c;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject g in Engine.SceneObjects())
            {
                if (!g.hierActive)
                    continue;
                if (name.IndexOf('/') < 0 ? g.name == name : Engine.PathMatches(g, name.TrimStart('/'), name.StartsWith("/")))
                    return g;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject g in Engine.SceneObjects())
                if (g.hierActive && g.tag == tag)
                    return g;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject g in Engine.SceneObjects())
                if (g.hierActive && g.tag == tag)
                    list.Add(g);
            return list.ToArray();
        }
    }
}
