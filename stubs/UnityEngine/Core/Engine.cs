// Stand-in for the Unity player loop (Unity engine is not available here): the host/test API (Frame, Run,
// scenes, Pause, Reset) and the life cycle: messages found by name by reflection, coroutines, Invoke, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> comps = new List<Component>();
        internal static readonly List<(Object o, double due)> pendingDestroys = new List<(Object, double)>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<Routine> routines = new List<Routine>();
        static bool inFrame;
        static double fixedSteps;

        internal class PendingInvoke { public MonoBehaviour b; public string name; public double due; }
        internal class Routine
        {
            public MonoBehaviour owner; public IEnumerator e; public string name;
            public int wait, frame; public double until; public AsyncOperation op; public Routine waitingOn; public bool done;
            public readonly List<Routine> waiters = new List<Routine>();
        }
        const int WFrame = 0, WSec = 1, WFixed = 2, WEnd = 3, WRoutine = 4, WOp = 5;

        public static bool QuitRequested { get; internal set; }
        public static IEnumerable<GameObject> AllObjects { get { return objects.Where(g => !g.eDead).ToArray(); } }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Frame(); }

        public static void Frame()
        {
            inFrame = true;
            try
            {
                RunSceneOps();
                RunStarts();
                fixedSteps += Time.timeScale;
                // FixedUpdate here is counted in frames scaled by Time.timeScale, with at most 8
                // steps in one frame; Unity instead runs it against elapsed time in steps of
                // Time.fixedDeltaTime.
                for (int n = 0; fixedSteps >= 0.9999 && n < 8; n++) { fixedSteps -= 1; Broadcast(LifeMessage.FixedUpdate); Resume(WFixed); }
                Broadcast(LifeMessage.Update);
                RunInvokes();
                Resume(WFrame);
                Broadcast(LifeMessage.LateUpdate);
                Resume(WEnd);
                RunDestroys();
            }
            finally { inFrame = false; }
            comps.RemoveAll(c => c.eDead);
            objects.RemoveAll(g => g.eDead);
            routines.RemoveAll(r => r.done);
            Time.Advance();
            Input.EndFrame();
        }

        public static void Pause(bool paused)
        {
            foreach (var c in comps.ToArray())
                if (!c.eDead && c.eAwoken && c.eGo.activeInHierarchy) CallByName(c, "OnApplicationPause", paused, false);
            foreach (var c in comps.ToArray())
                if (!c.eDead && c.eAwoken && c.eGo.activeInHierarchy) CallByName(c, "OnApplicationFocus", !paused, false);
        }

        // As on the phone, the app leaves the foreground (pause and focus messages) before it quits.
        internal static void Quit()
        {
            Pause(true);
            foreach (var c in comps.ToArray()) if (!c.eDead && c.eAwoken) CallByName(c, "OnApplicationQuit", null, false);
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (!go.eDead && go.transform.parent == null) DestroyNow(go);
            objects.Clear(); comps.Clear(); routines.Clear(); invokes.Clear(); pendingDestroys.Clear();
            sceneOps.Clear(); builders.Clear(); loaded.Clear(); building = activeScene = null;
            Resources.Clear();
            Time.Reset(); Input.Reset(); PlayerPrefs.Forget(); Application.ClearLog();
            QuitRequested = false; fixedSteps = 0;
        }

        // ---- messages
        enum LifeMessage { Awake, OnEnable, OnDisable, Start, Update, LateUpdate, FixedUpdate, OnDestroy }
        static readonly Dictionary<Type, MethodInfo[]> life = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type t, string name, int argc)
        {
            var key = (t, name, argc);
            if (methods.TryGetValue(key, out var m)) return m;
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var x = t; x != null && m == null; x = x.BaseType)
                m = x.GetMethods(f).FirstOrDefault(c => c.Name == name && !c.IsGenericMethodDefinition && c.GetParameters().Length == argc);
            return methods[key] = m;
        }

        internal static object Invoke(Component c, MethodInfo m, object[] args)
        {
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogError((e.InnerException ?? e).ToString()); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
            return null;
        }

        // A message or Invoke that returns an IEnumerator runs as a coroutine, as in Unity.
        static void Fire(Component c, MethodInfo m, object[] args)
        {
            if (Invoke(c, m, args) is IEnumerator e && c is MonoBehaviour mb) StartRoutine(mb, e, m.Name);
        }

        static void Call(Component c, LifeMessage msg)
        {
            if (!life.TryGetValue(c.GetType(), out var ms))
                life[c.GetType()] = ms = Enum.GetNames(typeof(LifeMessage)).Select(n => FindMethod(c.GetType(), n, 0)).ToArray();
            var m = ms[(int)msg];
            if (m != null) Fire(c, m, null);
        }

        // SendMessage: a one-parameter method taking the value, else a parameterless one.
        internal static bool CallByName(Component c, string name, object value, bool preferNoArg = true)
        {
            var t = c.GetType();
            MethodInfo m1 = FindMethod(t, name, 1), m0 = FindMethod(t, name, 0);
            if (m1 != null && value != null && !m1.GetParameters()[0].ParameterType.IsInstanceOfType(value)) m1 = null;
            var m = value == null && preferNoArg ? m0 ?? m1 : m1 ?? m0;
            if (m == null) return false;
            Fire(c, m, m == m1 ? new[] { value } : null);
            return true;
        }

        // ---- life cycle
        internal static void Register(GameObject go) { go.eScene = building ?? activeScene; objects.Add(go); }

        static bool On(Component c) { return !(c is Behaviour b) || b.eOn; }

        internal static void Added(Component c)
        {
            if (!c.eGo.eLive) return;
            comps.Add(c);
            if (c.eGo.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.eDead) return;
            if (!c.eAwoken) { c.eAwoken = true; Call(c, LifeMessage.Awake); }
            if (!c.eDead && !c.eEnabled && On(c) && c.eGo.activeInHierarchy) { c.eEnabled = true; Call(c, LifeMessage.OnEnable); }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.eGo == null || b.eDead || !b.eAwoken || !b.eGo.activeInHierarchy) return;
            if (b.eOn && !b.eEnabled) { b.eEnabled = true; Call(b, LifeMessage.OnEnable); }
            else if (!b.eOn && b.eEnabled) { b.eEnabled = false; Call(b, LifeMessage.OnDisable); }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (go.eDead || go.activeInHierarchy == was) return;
            if (was) { var stopped = new HashSet<Component>(); Deactivate(go, stopped); StopRoutines(r => stopped.Contains(r.owner)); }
            else Activate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (var c in go.eComps.ToArray()) { if (!go.activeInHierarchy) return; Wake(c); }
            foreach (var ch in go.transform.eChildren.ToArray()) if (ch.eGo.activeInHierarchy) Activate(ch.eGo);
        }

        static void Deactivate(GameObject go, HashSet<Component> stopped)
        {
            foreach (var c in go.eComps.ToArray())
            {
                stopped.Add(c);
                if (c.eEnabled) { c.eEnabled = false; Call(c, LifeMessage.OnDisable); }
            }
            foreach (var ch in go.transform.eChildren.ToArray()) if (ch.eGo.eSelf) Deactivate(ch.eGo, stopped);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (var c in comps.ToArray())
                    if (!c.eStarted && c.eAwoken && !c.eDead && On(c) && c.eGo.activeInHierarchy) { c.eStarted = true; any = true; Call(c, LifeMessage.Start); }
                if (!any) break;
            }
        }

        static void Broadcast(LifeMessage msg)
        {
            foreach (var c in comps.ToArray())
                if (c.eStarted && !c.eDead && On(c) && c.eGo.activeInHierarchy) Call(c, msg);
        }

        // ---- destroy
        static void Tree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var ch in go.transform.eChildren) Tree(ch.eGo, all);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.eDead) return;
            if (o is Transform) { Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead."); return; }
            var cs = new List<Component>();
            if (o is GameObject go)
            {
                if (go.eDying) return;
                var all = new List<GameObject>();
                Tree(go, all);
                foreach (var g in all) { g.eDying = true; cs.AddRange(g.eComps); }
            }
            else if (o is Component c) cs.Add(c);
            else { o.eDead = true; return; }
            foreach (var c in cs) if (c.eEnabled && !c.eDead) { c.eEnabled = false; Call(c, LifeMessage.OnDisable); }
            foreach (var c in cs) if (c.eAwoken && !c.eDead) Call(c, LifeMessage.OnDestroy);
            var set = new HashSet<Component>(cs);
            StopRoutines(r => set.Contains(r.owner));
            invokes.RemoveAll(i => set.Contains(i.b));
            foreach (var c in cs) c.eDead = true;
            if (o is GameObject g0)
            {
                g0.transform.Attach(null);
                foreach (var c in cs) c.eGo.eDead = true;
            }
            else ((Component)o).eGo.eComps.Remove((Component)o);
        }

        static void RunDestroys()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                var due = pendingDestroys.Where(p => p.due <= Time.now + 1e-4).ToList();
                if (due.Count == 0) break;
                pendingDestroys.RemoveAll(p => p.due <= Time.now + 1e-4);
                foreach (var p in due) DestroyNow(p.o);
            }
        }

        // ---- Invoke
        static void RunInvokes()
        {
            foreach (var i in invokes.Where(i => i.due <= Time.now + 1e-4).OrderBy(i => i.due).ToList())
            {
                if (!invokes.Remove(i) || !i.b) continue;
                var m = FindMethod(i.b.GetType(), i.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.b.GetType().Name + "." + i.name + " couldn't be called.");
                else Fire(i.b, m, null);
            }
        }

        // ---- coroutines
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e, string name)
        {
            if (e == null) return null;
            if (!owner || !owner.eGo.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.eGo?.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, e = e, name = name };
            routines.Add(r);
            Step(r);
            return new Coroutine { r = r };
        }

        internal static void StopRoutines(Predicate<Routine> p)
        {
            foreach (var r in routines) if (!r.done && p(r)) r.done = true;
        }

        static void Resume(int kind)
        {
            foreach (var r in routines.ToArray())
            {
                if (r.done) continue;
                bool ready = kind != WFrame ? r.wait == kind
                    : r.wait == WFrame && r.frame < Time.frameCount || r.wait == WSec && Time.now >= r.until - 1e-4 || r.wait == WOp && r.op.isDone;
                if (ready) Step(r);
            }
        }

        static void Step(Routine r)
        {
            while (!r.done)
            {
                if (!r.owner || !r.owner.eGo.activeInHierarchy) { r.done = true; return; }
                bool more;
                try { more = r.e.MoveNext(); }
                catch (Exception ex) { Debug.LogError(ex.ToString()); more = false; }
                if (r.done) return;
                if (!more)
                {
                    r.done = true;
                    foreach (var w in r.waiters.ToArray()) if (!w.done && w.wait == WRoutine && w.waitingOn == r) Step(w);
                    return;
                }
                object y = r.e.Current;
                if (y is IEnumerator ie) y = StartRoutine(r.owner, ie, null);
                if (y is Coroutine c)
                {
                    if (c.r.done) continue;
                    r.wait = WRoutine; r.waitingOn = c.r; c.r.waiters.Add(r);
                    return;
                }
                r.frame = inFrame ? Time.frameCount : Time.frameCount - 1;
                r.wait = y is WaitForSeconds ? WSec : y is WaitForFixedUpdate ? WFixed : y is WaitForEndOfFrame ? WEnd : y is AsyncOperation ? WOp : WFrame;
                if (y is WaitForSeconds ws) r.until = Time.now + ws.seconds;
                r.op = y as AsyncOperation;
                return;
            }
        }

        // ---- scenes
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<string> loaded = new List<string>();
        static readonly List<(string name, LoadSceneMode? mode, AsyncOperation op)> sceneOps = new List<(string, LoadSceneMode?, AsyncOperation)>();
        static string building, activeScene;

        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        internal static void LoadScene(string name, LoadSceneMode mode)
        {
            // A scene with no registered builder only writes a plain log message and loads
            // nothing; Unity reports an error for a scene that is not in the build.
            if (!builders.TryGetValue(name, out var build)) { Debug.Log("Scene '" + name + "' has no builder; nothing loaded."); return; }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in objects.ToArray())
                    if (!go.eDead && go.transform.parent == null && !go.eKeep) DestroyNow(go);
                loaded.Clear();
                activeScene = name;
            }
            loaded.Add(name);
            string prev = building;
            building = name;
            try { build(); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
            finally { building = prev; }
        }

        internal static void UnloadScene(string name)
        {
            foreach (var go in objects.ToArray())
                if (!go.eDead && go.transform.parent == null && !go.eKeep && go.eScene == name) DestroyNow(go);
            loaded.Remove(name);
        }

        internal static AsyncOperation QueueScene(string name, LoadSceneMode? mode)
        {
            var op = new AsyncOperation();
            sceneOps.Add((name, mode, op));
            return op;
        }

        static void RunSceneOps()
        {
            var ops = sceneOps.ToArray();
            sceneOps.Clear();
            foreach (var s in ops)
            {
                if (s.mode.HasValue) LoadScene(s.name, s.mode.Value); else UnloadScene(s.name);
                // Each queued load or unload finishes whole at the start of the next Frame, with
                // no progress in between, where Unity's asynchronous scene operations can span
                // several frames.
                s.op.done = true;
            }
        }
    }
}
