// Stand-in for Unity's UnityEngine.GameObject (engine), for the console player.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool selfActive = true, hierActive, assetRoot;

        public string tag { get; set; } = "Untagged";

        public GameObject(string name, params Type[] components)
            : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform())
        {
            Engine.roots.Add(this);
            Engine.Refresh(this);
            foreach (Type t in components)
                AddComponent(t);
        }

        // A detached object for Instantiate; the caller puts it in the scene.
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            tr = transform;
            tr.go = this;
            comps.Add(tr);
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

        public T GetComponent<T>()
        {
            foreach (Component c in comps)
                if (c is T t)
                    return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return comps.OfType<T>().ToArray();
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
                if (c is T t)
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

        // A RectTransform is made with the object (new GameObject(name, typeof(RectTransform))).
        public Component AddComponent(Type type)
        {
            // This returns the object's existing Transform, whichever kind it is. Unity instead
            // replaces a plain Transform with a RectTransform when one is added.
            if (type == typeof(RectTransform))
                return tr;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            Engine.Added(c);
            return c;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject g in Engine.SceneObjects())
                if (g.hierActive && Engine.PathMatches(g, name))
                    return g;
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
    }
}
