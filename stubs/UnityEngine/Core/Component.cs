// Stand-in for UnityEngine's Component and Behaviour (Unity engine is not available here): the parts of a
// GameObject; the engine (Engine.cs) sends them their messages by name.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject eGo;
        internal bool eAwoken, eStarted, eEnabled;

        public GameObject gameObject { get { return eGo; } }
        public Transform transform { get { return eGo?.transform; } }
        public string tag { get { return eGo.tag; } set { eGo.tag = value; } }
        public bool CompareTag(string tag) { return eGo.CompareTag(tag); }

        public T GetComponent<T>() { return eGo.GetComponent<T>(); }
        public Component GetComponent(Type type) { return eGo.GetComponent(type); }
        public T[] GetComponents<T>() { return eGo.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return eGo.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return eGo.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return eGo.GetComponentInParent<T>(); }

        /// <summary>
        /// Only these three overloads exist. Unity's Component also has SendMessage(string,
        /// SendMessageOptions).
        /// </summary>
        public void SendMessage(string methodName) { eGo.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { eGo.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { eGo.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool eOn = true;
        public bool enabled
        {
            get { return eOn; }
            set { if (eOn != value) { eOn = value; Engine.EnabledChanged(this); } }
        }
        public bool isActiveAndEnabled { get { return eOn && eGo != null && eGo.activeInHierarchy; } }
    }
}
