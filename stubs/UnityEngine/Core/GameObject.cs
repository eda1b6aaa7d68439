// Stand-in for UnityEngine's GameObject (Unity engine is not available here): components, activation with
// OnEnable/OnDisable through the hierarchy, Find over active objects, layer, tag, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> eComps = new List<Component>();
        internal bool eLive, eKeep, eDying, eSelf = true;
        internal string eScene;
        public int layer;
        /// <summary>
        /// Any string is accepted here, so setting or comparing an undefined tag raises no error,
        /// unlike Unity, which rejects tags that are not defined.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool live)
        {
            this.name = name;
            transform = new Transform();
            transform.eGo = this;
            eComps.Add(transform);
            this.eLive = live;
            if (live) Engine.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return eSelf; } }
        internal bool eChain { get { return eSelf && (transform.parent == null || transform.parent.gameObject.eChain); } }
        public bool activeInHierarchy { get { return eLive && !eDead && eChain; } }

        public void SetActive(bool value)
        {
            if (eSelf == value) return;
            bool was = activeInHierarchy;
            eSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            // A second Transform can be added here. It joins the component list while transform
            // keeps the first one, whereas Unity refuses to add another Transform and returns
            // null.
            var c = (Component)Activator.CreateInstance(type, true);
            c.eGo = this;
            eComps.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in eComps) if (!c.eDead && c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in eComps) if (!c.eDead && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in eComps) if (!c.eDead && c is T t) l.Add(t);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var a = GetComponentsInChildren<T>(includeInactive);
            return a.Length > 0 ? a[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(this, includeInactive, l);
            return l.ToArray();
        }
        static void Collect<T>(GameObject go, bool inactive, List<T> l)
        {
            if (!inactive && !go.eChain) return;
            foreach (var c in go.eComps) if (!c.eDead && c is T t) l.Add(t);
            foreach (var ch in go.transform.eChildren.ToArray()) Collect(ch.gameObject, inactive, l);
        }
        /// <summary>
        /// Components on inactive objects in the chain are returned too, because only destroyed
        /// components are skipped; Unity's default skips components on inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (var c in eComps.ToArray())
                if (!c.eDead && Engine.CallByName(c, methodName, value)) found = true;
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }

        public static GameObject Find(string name)
        {
            string first = name.TrimStart('/'), rest = null;
            int i = first.IndexOf('/');
            if (i >= 0) { rest = first.Substring(i + 1); first = first.Substring(0, i); }
            foreach (var go in Engine.objects)
            {
                if (go.eDead || go.name != first || !go.activeInHierarchy) continue;
                if (rest == null) return go;
                var t = go.transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }
}
