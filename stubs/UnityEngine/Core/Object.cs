// Stand-in for UnityEngine's Object (Unity engine is not available here): name, Unity-like fake null
// (a destroyed object == null and converts to false), Instantiate, Destroy, DontDestroyOnLoad.
using System;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontSave = 52 }

    public class Object
    {
        string _name;
        internal bool eDead;
        public HideFlags hideFlags;

        public string name
        {
            get { return this is Component c ? c.gameObject?.name : _name; }
            set { if (this is Component c) { if (c.gameObject != null) c.gameObject.name = value; } else _name = value; }
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.eDead; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Clone(original, position, rotation);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) Engine.pendingDestroys.Add((obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity applies this only to root objects or components on them, and warns otherwise.
            // This stub marks the root of a child's hierarchy instead, which keeps the whole
            // hierarchy.
            if (go != null) go.transform.root.gameObject.eKeep = true;
        }
    }
}
