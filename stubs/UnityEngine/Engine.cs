// Stand-in for the Unity engine's player loop and scene (objects, messages, frames, destroy, Instantiate), for the console player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static partial class Engine
    {
        internal const float FrameTime = 1f / 30f, FixedTime = 0.02f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        static readonly List<Posted> posted = new List<Posted>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static int frameCount = -1;
        internal static double now, fixedTime;
        internal static bool inFixed, quitRequested;

        class Posted
        {
            public Action action;
            public double at;
            public int frame;
        }

        // ---- scene ----

        internal static IEnumerable<GameObject> SceneObjects()
        {
            Stack<Transform> stack = new Stack<Transform>();
            for (int i = roots.Count - 1; i >= 0; i--)
                stack.Push(roots[i].tr);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t.go;
                for (int i = t.kids.Count - 1; i >= 0; i--)
                    stack.Push(t.kids[i]);
            }
        }

        internal static string PathOf(GameObject g)
        {
            return g.tr.par == null ? g.name : PathOf(g.tr.par.go) + "/" + g.name;
        }

        // Whether the object's name is the given one, or its path ends with the given "a/b/c".
        internal static bool PathMatches(GameObject g, string path)
        {
            string[] parts = path.Split('/');
            Transform t = g.tr;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.par)
                if (t == null || t.go.name != parts[i])
                    return false;
            return true;
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0)
                list.RemoveAt(i);
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (GameObject g in SceneObjects())
            {
                if (!g.hierActive)
                    continue;
                foreach (Component c in g.comps)
                    if (type.IsInstanceOfType(c))
                        return c;
            }
            return null;
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methods.TryGetValue(key, out MethodInfo m))
                return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == args)
                    {
                        m = mi;
                        break;
                    }
            methods[key] = m;
            return m;
        }

        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null)
                return;
            try
            {
                m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void SendToAll(string name, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.go.hierActive)
                    Call(mb, name, args);
        }

        // ---- activation ----

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                Sync(mb);
            }
            else if (c is Collider2D col)
                colliders.Add(col);
        }

        // Brings a behaviour's Awake / OnEnable / OnDisable in line with its state.
        internal static void Sync(MonoBehaviour mb)
        {
            if (mb.destroyed)
                return;
            if (!mb.awoken && !mb.dying && mb.go.hierActive)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            bool want = mb.awoken && !mb.dying && mb.en && mb.go.hierActive;
            if (want == mb.live)
                return;
            mb.live = want;
            if (want && !mb.started)
                pendingStart.Add(mb);
            Call(mb, want ? "OnEnable" : "OnDisable");
        }

        internal static void Refresh(GameObject g)
        {
            Transform p = g.tr.par;
            bool active = !g.destroyed && g.selfActive && (p == null ? !g.assetRoot : p.go.hierActive);
            if (active == g.hierActive)
                return;
            g.hierActive = active;
            foreach (Component c in g.comps.ToArray())
                if (c is MonoBehaviour mb)
                {
                    if (!active)
                        StopCoroutines(mb, x => true);
                    Sync(mb);
                }
            foreach (Transform k in g.tr.kids.ToArray())
                Refresh(k.go);
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                MonoBehaviour[] list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour mb in list)
                    if (mb.live && !mb.started)
                    {
                        mb.started = true;
                        Call(mb, "Start");
                    }
            }
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null)
                return;
            destroys.Add(new KeyValuePair<Object, double>(obj, now + t));
        }

        static void RunDestroys()
        {
            List<KeyValuePair<Object, double>> due = destroys.FindAll(d => d.Value <= now + 1e-6);
            destroys.RemoveAll(d => d.Value <= now + 1e-6);
            foreach (var d in due)
            {
                if (d.Key is GameObject g)
                {
                    if (!g.destroyed)
                    {
                        g.tr.Detach();
                        DestroyTree(g);
                    }
                }
                else
                    DestroyComponent((Component)d.Key);
            }
            behaviours.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            invokes.RemoveAll(i => i.mb.destroyed);
        }

        static void DestroyTree(GameObject g)
        {
            foreach (Transform k in g.tr.kids.ToArray())
                DestroyTree(k.go);
            foreach (Component c in g.comps.ToArray())
                DestroyComponent(c);
            g.destroyed = true;
            g.hierActive = false;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
                return;
            if (c is MonoBehaviour mb)
            {
                mb.dying = true;
                StopCoroutines(mb, x => true);
                Sync(mb);
                if (mb.awoken)
                    Call(mb, "OnDestroy");
            }
            c.destroyed = true;
            // A Transform is marked destroyed here but stays in its object's component list. Unity
            // refuses to destroy a Transform and logs an error instead.
            if (!(c is Transform))
                RemoveRef(c.go.comps, c);
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original)
        {
            // This stub accepts only a GameObject, since the cast throws for anything else.
            // Unity's Instantiate also takes a component, clones that component's whole GameObject
            // and returns the matching component of the copy.
            GameObject src = (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(src, null, map);
            copy.name = src.name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, pair.Value, map, c.GetType());
            roots.Add(copy);
            foreach (object o in map.Values)
                if (o is Component c)
                    Added(c);
            Refresh(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            Transform t = src.tr is RectTransform ? new RectTransform() : new Transform();
            src.tr.CopyTo(t);
            GameObject g = new GameObject(src.name, t) { tag = src.tag, selfActive = src.selfActive };
            map[src] = g;
            map[src.tr] = t;
            if (parent != null)
            {
                t.par = parent;
                parent.kids.Add(t);
            }
            foreach (Component c in src.comps)
            {
                if (c is Transform)
                    continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                if (c is Behaviour b)
                    ((Behaviour)n).en = b.en;
                g.comps.Add(n);
                map[c] = n;
            }
            foreach (Transform k in src.tr.kids)
                CloneTree(k.go, t, map);
            return g;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        // Copies the fields that Unity would serialize (of any visibility here), re-pointing objects of the copied tree
        // and the listeners that the scene set-up added for them (as Unity's persistent calls).
        static void CopyFields(object src, object dst, Dictionary<object, object> map, Type type)
        {
            for (Type t = type; t != null && !IsEngineBase(t) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && Copyable(f.FieldType))
                        f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map));
        }

        static bool Copyable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Copyable(t.GetGenericArguments()[0]);
            string ns = t.Namespace ?? "";
            return t.IsClass && !t.IsAbstract && !ns.StartsWith("System") && (t.IsDefined(typeof(SerializableAttribute), false) || ns.StartsWith("UnityEngine"));
        }

        static object Copy(object v, Type type, Dictionary<object, object> map)
        {
            // A null field of a plain serializable class stays null in the clone here. Unity's
            // serializer gives that field a new instance with default values.
            if (v == null || v is string || type.IsValueType)
                return v;
            if (map.TryGetValue(v, out object done))
                return done;
            if (v is Object)
                return v;
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate one in d.GetInvocationList())
                    result = Delegate.Combine(result, one.Target != null && map.TryGetValue(one.Target, out object target)
                        ? Delegate.CreateDelegate(one.GetType(), target, one.Method) : one);
                return result;
            }
            if (v is Array a)
            {
                Type et = type.GetElementType();
                Array na = Array.CreateInstance(et, a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++)
                    na.SetValue(Copy(a.GetValue(i), et, map), i);
                return na;
            }
            if (v is IList list)
            {
                Type et = type.GetGenericArguments()[0];
                IList nl = (IList)Activator.CreateInstance(v.GetType());
                map[v] = nl;
                foreach (object o in list)
                    nl.Add(Copy(o, et, map));
                return nl;
            }
            // A plain class instance is copied once, and every field that shared it points to that
            // single copy through the map. Unity's serializer, without [SerializeReference], gives
            // each field its own separate copy.
            Type rt = v.GetType();
            object n = Activator.CreateInstance(rt, true);
            map[v] = n;
            CopyFields(v, n, map, rt);
            return n;
        }
    }
}
