// Stand-in for UnityEngine's MonoBehaviour and yield instructions (Unity engine is not available here):
// coroutines and Invoke, run by the engine loop in Engine.cs.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal Engine.Routine r; }
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone { get { return done; } }
        /// <summary>
        /// Progress is 0 until done and then 1, with no values in between; in Unity it rises while
        /// the operation runs.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Engine.FindMethod(GetType(), methodName, 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + GetType().Name);
                return null;
            }
            var e = (IEnumerator)Engine.Invoke(this, m, m.GetParameters().Length == 0 ? null : new[] { value });
            return e == null ? null : Engine.StartRoutine(this, e, methodName);
        }
        public void StopCoroutine(string methodName) { Engine.StopRoutines(r => r.owner == this && r.name == methodName); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopRoutines(r => r.owner == this && r.e == routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopRoutines(r => r == routine.r); }
        public void StopAllCoroutines() { Engine.StopRoutines(r => r.owner == this); }

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.PendingInvoke { b = this, name = methodName, due = Time.time + time }); }
        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.b == this); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.b == this && i.name == methodName); }
        public bool IsInvoking(string methodName) { return Engine.invokes.Exists(i => i.b == this && i.name == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
