// Stand-in for Unity's object cloning and serialized-field defaults (Unity engine is not available here):
// Instantiate of a hierarchy with references inside it remapped, the blank filling of null serialized fields,
// and the plain-text prefab format read by Resources.Load.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly Assembly stubs = typeof(Object).Assembly;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly MethodInfo shallow = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Dictionary<Type, FieldInfo[]> copyFields = new Dictionary<Type, FieldInfo[]>(), fillFields = new Dictionary<Type, FieldInfo[]>();

        // ---- Instantiate
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.eGo;
            if (src == null)
            {
                // An object outside any hierarchy, such as an AnimationClip, is copied field by
                // field with MemberwiseClone. Its reference-typed fields, such as a clip's event
                // list, therefore point to the same objects as the original's. Unity instead
                // copies the asset's serialized data.
                var copy = (Object)shallow.Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(src, map, pairs);
            foreach (var (a, b) in pairs)
                foreach (var f in CopyFields(a.GetType())) f.SetValue(b, CloneValue(f.GetValue(a), map, 0));
            root.name = src.name + "(Clone)";
            if (position.HasValue) { root.transform.localPosition = position.Value; root.transform.localRotation = rotation.Value; }
            if (root.activeInHierarchy) Activate(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, true) { layer = src.layer, tag = src.tag, eSelf = src.eSelf, hideFlags = src.hideFlags };
            Transform t = go.transform, st = src.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[src] = go; map[st] = t;
            foreach (var c in src.eComps)
            {
                if (c == st || c.eDead) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.eGo = go;
                if (c is Behaviour b) ((Behaviour)d).eOn = b.eOn;
                go.eComps.Add(d);
                comps.Add(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var ch in st.eChildren) if (!ch.eDead) CloneTree(ch.eGo, map, pairs).transform.Attach(t);
            return go;
        }

        // Fields copied to a clone: all fields of the stand-in libraries' classes; of the game's own classes only
        // what Unity serializes (the rest keep the values a fresh instance gets, as in Unity).
        static FieldInfo[] CopyFields(Type type)
        {
            if (copyFields.TryGetValue(type, out var r)) return r;
            var l = new List<FieldInfo>();
            for (var x = type; x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component); x = x.BaseType)
                l.AddRange(x.GetFields(Fields).Where(f => x.Assembly == stubs || Serialized(f) && UnityType(f.FieldType)));
            return copyFields[type] = l.ToArray();
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsNotSerialized && !f.IsInitOnly && !f.IsLiteral
                && (f.IsPublic || f.GetCustomAttributes(true).Any(a => a.GetType().Name == "SerializeField"));
        }

        static bool UnityType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && UnityType(t.GetElementType());
            if (IsList(t)) return UnityType(t.GetGenericArguments()[0]);
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            return t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            // a callback on a component of the cloned hierarchy calls the clone's component (NGUI's EventDelegate)
            if (v is Delegate d && d.Target is Object to && map.TryGetValue(to, out var tn)) return Delegate.CreateDelegate(d.GetType(), tn, d.Method);
            var t = v.GetType();
            if (v is Array a && a.Rank == 1)
            {
                if (t.GetElementType().IsValueType) return a.Clone();
                var c = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) c.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                return c;
            }
            if (IsList(t))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) l.Add(CloneValue(x, map, depth));
                return l;
            }
            // Nested [Serializable] objects are copied only while depth is below 4. A record held
            // by a field is depth 0, its own records depth 1, and so on, so a record at depth 4 is
            // returned as is and stays shared between the original and the clone.
            if (t.IsClass && t.IsSerializable && !(v is Delegate) && t.Assembly != typeof(object).Assembly && depth < 4)
            {
                var c = shallow.Invoke(v, null);
                for (var x = t; x != null; x = x.BaseType)
                    foreach (var f in x.GetFields(Fields)) f.SetValue(c, CloneValue(f.GetValue(v), map, depth + 1));
                return c;
            }
            return v;
        }

        // ---- blank defaults for null serialized fields (what the prefab or scene would have held)
        public static void ApplySerializedDefaults(GameObject go)
        {
            var all = new List<GameObject>();
            Tree(go, all);
            foreach (var g in all) Fill(g, 0, g.eComps.Select(c => c.GetType()).ToList());
        }

        static FieldInfo[] FillFields(Type type)
        {
            if (fillFields.TryGetValue(type, out var r)) return r;
            var l = new List<FieldInfo>();
            for (var x = type; x != null && x.Assembly != stubs; x = x.BaseType) l.AddRange(x.GetFields(Fields).Where(Serialized));
            return fillFields[type] = l.ToArray();
        }

        static void Fill(GameObject go, int depth, List<Type> path)
        {
            foreach (var c in go.eComps.ToArray())
                foreach (var f in FillFields(c.GetType()))
                {
                    if (f.GetValue(c) != null) continue;
                    object v = Blank(go, c, f.FieldType, f.Name, depth, path);
                    if (v != null) f.SetValue(c, v);
                }
        }

        static object Blank(GameObject go, Component owner, Type t, string name, int depth, List<Type> path)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            // Unlike Unity, which leaves an unset object reference null, a GameObject or Transform
            // field is pointed at the child named like the field. If there is no such child, an
            // empty one is made under the object.
            if (t == typeof(GameObject)) return go.transform.Find(name)?.gameObject ?? Child(go, name);
            if (t == typeof(Transform)) return go.transform.Find(name) ?? Child(go, name).transform;
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (t.IsAbstract || typeof(Transform).IsAssignableFrom(t)) return null;
                // A component of that very class on the object itself is the one meant (e.g. its Animation).
                var own = go.eComps.FirstOrDefault(k => k.GetType() == t && k != owner && !k.eDead);
                if (own != null) return own;
                // A component field with no match on the object gets a child named like the field,
                // holding a component of that class, which is added if absent. Filling goes on
                // down such children only while depth + 1 < 3 and while the class is not already
                // on the path. So children made from the root (depth 1) and their children (depth
                // 2) are filled, but those made at depth 3 are not, and a class never fills a
                // child of its own class again.
                var ch = go.transform.Find(name)?.gameObject ?? Child(go, name);
                var comp = ch.GetComponent(t) ?? ch.AddComponent(t);
                if (depth + 1 < 3 && !path.Contains(t)) Fill(ch, depth + 1, new List<Type>(path) { t });
                return comp;
            }
            // A null asset field gets a fresh, empty asset named after the field, where Unity
            // would leave the field null.
            if (t == typeof(Sprite) || t == typeof(Texture) || t == typeof(Texture2D) || t == typeof(AudioClip) || t == typeof(Material))
            {
                var a = (Object)Activator.CreateInstance(t, true);
                a.name = name;
                return a;
            }
            // Unity also makes an instance of each [Serializable] class field (AnimationCurve, Gradient, ...).
            if (t.IsClass && t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && t.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(t);
            return null;
        }

        static GameObject Child(GameObject parent, string name)
        {
            var ch = new GameObject(name, parent.eLive) { layer = parent.layer };
            ch.transform.Attach(parent.transform);
            return ch;
        }

        // ---- prefab files: one component class name a line; "clip NAME LENGTH [METHOD@TIME ...]" adds an
        // animation clip (a METHOD without @TIME is called at the clip's end; METHOD:TEXT passes TEXT to it),
        // "state NAME LENGTH [METHOD@TIME ...]" a state of the root's Animator (the first is the one it plays);
        // "child PATH Class ..." adds a child (inactive where PATH starts with !)
        // object (a/b for deeper ones) with those components, which a serialized field of that name then points to;
        // "set [PATH:]FIELD VALUE" sets a field (or a property such as enabled) of a component of the root (or of that child): a number, bool,
        // enum name, text, @Resources/path for an asset, or for an object field a child's path (from the object
        // holding the field; a comma list of paths or @assets for an array or list, of texts for a string array; for an array or list of [Serializable]
        // records, a comma list of records, each its fields' values in their declared order, space-separated, e.g.
        // "obj_a 8, obj_b 28" for UnlockFunction (obj_unlock, unlockLevel)); blank lines and # comments skipped.
        internal static GameObject LoadPrefab(string file)
        {
            var go = new GameObject(Path.GetFileNameWithoutExtension(file), false);
            var sets = new List<string[]>();
            foreach (var raw in File.ReadAllLines(file))
            {
                var p = raw.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0 || p[0].StartsWith("#")) continue;
                if (p[0] == "set" && p.Length >= 3) { sets.Add(new[] { p[1], string.Join(" ", p.Skip(2)) }); continue; }
                if (p[0] == "child" && p.Length >= 2)
                {
                    var at = go.transform;
                    foreach (var n in p[1].TrimStart('!').Split('/')) at = at.Find(n) ?? Child(at.gameObject, n).transform;
                    foreach (var c in p.Skip(2)) { var ct = FindType(c); if (ct != null && at.GetComponent(ct) == null) at.gameObject.AddComponent(ct); }
                    if (p[1].StartsWith("!")) at.gameObject.SetActive(false);
                    continue;
                }
                if ((p[0] == "clip" || p[0] == "state") && p.Length >= 3)
                {
                    var clip = new AnimationClip { name = p[1], length = float.Parse(p[2], CultureInfo.InvariantCulture) };
                    foreach (var ev in p.Skip(3))
                    {
                        int at = ev.LastIndexOf('@'), arg = ev.IndexOf(':');
                        string fn = at < 0 ? ev : ev.Substring(0, at);
                        clip.AddEvent(new AnimationEvent
                        {
                            functionName = arg < 0 ? fn : fn.Substring(0, arg),
                            stringParameter = arg < 0 ? null : fn.Substring(arg + 1),
                            time = at < 0 ? clip.length : float.Parse(ev.Substring(at + 1), CultureInfo.InvariantCulture)
                        });
                    }
                    if (p[0] == "state") { (go.GetComponent<Animator>() ?? go.AddComponent<Animator>()).eStates.Add(clip); continue; }
                    var anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
                    anim.AddClip(clip, clip.name);
                    if (anim.clip == null) anim.clip = clip;
                    continue;
                }
                var t = FindType(p[0]);
                if (t == null || !typeof(Component).IsAssignableFrom(t)) Debug.LogError("Prefab " + file + ": unknown component class " + p[0]);
                else if (t != typeof(Transform)) go.AddComponent(t);
            }
            // The set lines are applied only after every line has been read. This lets a field
            // name a child from a "child" line further down. ApplySerializedDefaults then gives
            // blanks to whatever is still null, which Unity never does for a loaded prefab.
            foreach (var kv in sets) SetField(go, kv[0], kv[1], file);
            ApplySerializedDefaults(go);
            return go;
        }

        static void SetField(GameObject go, string key, string text, string file)
        {
            int colon = key.IndexOf(':');
            var target = colon < 0 ? go.transform : go.transform.Find(key.Substring(0, colon));
            string name = key.Substring(colon + 1);
            foreach (var c in target == null ? new Component[0] : target.gameObject.eComps.ToArray())
            {
                FieldInfo f = null;
                for (var x = c.GetType(); x != null && f == null; x = x.BaseType) f = x.GetField(name, Fields);
                var pr = f == null ? c.GetType().GetProperty(name) : null;
                if (pr != null && pr.CanWrite) { pr.SetValue(c, Convert.ChangeType(text, pr.PropertyType, CultureInfo.InvariantCulture)); return; }
                if (f == null) continue;
                var ft = f.FieldType;
                var et = ft.IsArray ? ft.GetElementType() : IsList(ft) ? ft.GetGenericArguments()[0] : typeof(object);
                object v = typeof(Object).IsAssignableFrom(et) || et.IsClass && et != typeof(object) && et != typeof(string) ? Items(target, et, ft, text)
                    : ft == typeof(string[]) ? text.Split(',') : text.StartsWith("@") ? Resources.Load(text.Substring(1), ft == typeof(GameObject) ? typeof(Object) : ft) : typeof(Object).IsAssignableFrom(ft) ? Ref(target, ft, text) : ft.IsEnum ? Enum.Parse(ft, text) : ft == typeof(string) ? text : Convert.ChangeType(text, ft, CultureInfo.InvariantCulture);
                f.SetValue(c, v);
                return;
            }
            Debug.LogError("Prefab " + file + ": no field " + key);
        }

        static object Items(Transform at, Type et, Type ft, string text)
        {
            var l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
            foreach (var p in text.Split(',')) l.Add(typeof(Object).IsAssignableFrom(et) ? Ref(at, et, p.Trim()) : Record(at, et, p));
            if (!ft.IsArray) return l;
            var a = Array.CreateInstance(et, l.Count);
            l.CopyTo(a, 0);
            return a;
        }

        // A [Serializable] record: its public fields' values in their declared order, space-separated.
        static object Record(Transform at, Type t, string text)
        {
            var r = Activator.CreateInstance(t);
            var fs = t.GetFields(BindingFlags.Public | BindingFlags.Instance);
            var vs = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < fs.Length && i < vs.Length; i++)
                fs[i].SetValue(r, typeof(Object).IsAssignableFrom(fs[i].FieldType) ? Ref(at, fs[i].FieldType, vs[i]) : Convert.ChangeType(vs[i], fs[i].FieldType, CultureInfo.InvariantCulture));
            return r;
        }

        static object Ref(Transform at, Type t, string path)
        {
            if (path.StartsWith("@")) return Resources.Load(path.Substring(1), t == typeof(GameObject) ? typeof(Object) : t);
            var c = at.Find(path);
            return c == null ? null : t == typeof(GameObject) ? c.gameObject : (object)c.GetComponent(t);
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static bool referencesLoaded;

        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t) && t != null) return t;
            if (!referencesLoaded)
            {
                referencesLoaded = true;
                foreach (var an in Assembly.GetEntryAssembly()?.GetReferencedAssemblies() ?? new AssemblyName[0])
                    try { Assembly.Load(an); } catch (Exception) { }
            }
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = asm.GetType(name);
                if (t != null) break;
            }
            if (t == null)
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] all;
                    try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                    // If no full name matches, the first Component class in any loaded assembly
                    // with that simple name is taken. Which one wins when two share a name depends
                    // on the order of the assemblies. Unity resolves a prefab's scripts by asset
                    // reference instead.
                    t = all.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                    if (t != null) break;
                }
            return types[name] = t;
        }
    }
}
