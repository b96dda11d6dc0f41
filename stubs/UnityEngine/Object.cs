// Stand-in for Unity's UnityEngine.Object (engine), for the console player.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName = "";

        /// <summary>
        /// A destroyed object still gives its name here, where Unity throws.
        /// </summary>
        public virtual string name { get { return objName; } set { objName = value; } }

        // A destroyed object compares equal to null, as in Unity.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null)
                return IsNull(this);
            return other is Object o && this == o;
        }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original); }

        public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }

        public static void DestroyObject(Object obj) { Engine.Destroy(obj, 0f); }

        public static Object FindObjectOfType(Type type) { return Engine.FindObjectOfType(type); }

        // There is only one scene: nothing is unloaded.
        public static void DontDestroyOnLoad(Object target) { }
    }
}
