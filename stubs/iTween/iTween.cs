// Stand-in for iTween (the iTween Unity plugin is not available here): MoveTo/RotateTo/ScaleTo/ValueTo add an iTween
// component to the target that runs over game time (Time.deltaTime) from the current value to the hashtable's target,
// then sends "oncomplete" to "oncompletetarget" (or the target) and removes itself. Keys are matched without regard to case.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only these five of iTween's many ease types exist in this stub.
    /// </summary>
    public enum EaseType { easeInQuad, easeOutSine, easeOutCirc, easeOutExpo, linear }

    enum Kind { Move, Rotate, Scale, Value }

    Kind kind;
    Hashtable args;
    EaseType ease = EaseType.easeOutExpo;
    float time = 1f, delay, elapsed;
    bool islocal, started;
    Vector3 from, to;
    Vector3[] path;     // Catmull-Rom control points, padded at both ends
    float fromValue, toValue;
    bool floatValue;

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }

    static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        Hashtable a = new Hashtable();
        // Any key not read below is ignored in this stub, while iTween also acts on keys such as
        // looptype, onstart and ignoretimescale.
        foreach (DictionaryEntry e in args) a[((string)e.Key).ToLowerInvariant()] = e.Value;
        if (kind == Kind.Value && !(a.Contains("from") && a.Contains("to") && a.Contains("onupdate")))
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
            return;
        }
        foreach (iTween old in target.GetComponents<iTween>())
            if (old.kind == kind) Destroy(old);     // a newer tween of the same kind takes over, as iTween's conflict check does
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = a;
        if (a.Contains("easetype")) t.ease = (EaseType)a["easetype"];
        if (a.Contains("delay")) t.delay = Convert.ToSingle(a["delay"]);
        if (a.Contains("islocal")) t.islocal = (bool)a["islocal"];
    }

    void Update()
    {
        if (!started)
        {
            if (delay > 0) { delay -= Time.deltaTime; return; }
            Begin();
        }
        elapsed += Time.deltaTime;
        float p = time > 0 ? Math.Min(1f, elapsed / time) : 1f;
        Apply(p >= 1f ? 1f : Ease(p));
        if (p < 1f) return;
        Destroy(this);
        Send("oncomplete", "oncompletetarget", args["oncompleteparams"]);
    }

    void Begin()
    {
        started = true;
        Transform tr = transform;
        float distance = 0;
        if (kind == Kind.Value)
        {
            // Only Vector3 and values that convert to float are handled here, while iTween's
            // ValueTo also tweens Color, Vector2 and Rect values.
            floatValue = !(args["from"] is Vector3);
            if (floatValue) { fromValue = Convert.ToSingle(args["from"]); toValue = Convert.ToSingle(args["to"]); distance = Math.Abs(toValue - fromValue); }
            else { from = (Vector3)args["from"]; to = (Vector3)args["to"]; distance = (to - from).magnitude; }
        }
        else
        {
            string key = kind == Kind.Move ? "position" : kind == Kind.Rotate ? "rotation" : "scale";
            from = kind == Kind.Move ? (islocal ? tr.localPosition : tr.position)
                 : kind == Kind.Rotate ? (islocal ? tr.localEulerAngles : tr.eulerAngles)
                 : tr.localScale;
            to = from;
            object target = args[key];
            if (target is Transform)
            {
                Transform t = (Transform)target;
                to = kind == Kind.Move ? t.position : kind == Kind.Rotate ? t.eulerAngles : t.localScale;
            }
            else if (target is Vector3) to = (Vector3)target;
            if (args.Contains("x")) to.x = Convert.ToSingle(args["x"]);
            if (args.Contains("y")) to.y = Convert.ToSingle(args["y"]);
            if (args.Contains("z")) to.z = Convert.ToSingle(args["z"]);
            if (kind == Kind.Rotate) to = new Vector3(Near(from.x, to.x), Near(from.y, to.y), Near(from.z, to.z));
            distance = (to - from).magnitude;
            if (kind == Kind.Move && args["path"] is Vector3[]) distance = MakePath((Vector3[])args["path"]);
        }
        if (args.Contains("time")) time = Convert.ToSingle(args["time"]);
        else if (args.Contains("speed")) time = distance / Convert.ToSingle(args["speed"]);
    }

    // The path starts at the current position; returns its length.
    float MakePath(Vector3[] points)
    {
        List<Vector3> p = new List<Vector3>();
        p.Add(from);
        foreach (Vector3 v in points) if (p[p.Count - 1] != v) p.Add(v);
        if (p.Count < 2) p.Add(from);
        p.Insert(0, p[0] + (p[0] - p[1]));
        p.Add(p[p.Count - 1] + (p[p.Count - 1] - p[p.Count - 2]));
        path = p.ToArray();
        to = path[path.Length - 2];
        float length = 0;
        Vector3 prev = from;
        int steps = points.Length * 20;
        for (int i = 1; i <= steps; i++)
        {
            Vector3 v = OnPath((float)i / steps);
            length += (v - prev).magnitude;
            prev = v;
        }
        return length;
    }

    Vector3 OnPath(float t)
    {
        int sections = path.Length - 3;
        int i = Math.Min((int)Math.Floor(t * sections), sections - 1);
        float u = t * sections - i;
        Vector3 a = path[i], b = path[i + 1], c = path[i + 2], d = path[i + 3];
        return .5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    void Apply(float e)
    {
        Transform tr = transform;
        Vector3 v = path != null ? (e >= 1f ? to : OnPath(e)) : from + (to - from) * e;
        switch (kind)
        {
            case Kind.Move: if (islocal) tr.localPosition = v; else tr.position = v; break;
            case Kind.Rotate: if (islocal) tr.localEulerAngles = v; else tr.eulerAngles = v; break;
            case Kind.Scale: tr.localScale = v; break;
            case Kind.Value: Send("onupdate", "onupdatetarget", floatValue ? (object)(fromValue + (toValue - fromValue) * e) : v); break;
        }
    }

    void Send(string nameKey, string targetKey, object param)
    {
        string method = args[nameKey] as string;
        if (string.IsNullOrEmpty(method)) return;
        GameObject receiver = args[targetKey] as GameObject;
        if (receiver == null) receiver = gameObject;
        if (param == null) receiver.SendMessage(method); else receiver.SendMessage(method, param);
    }

    float Ease(float t)
    {
        switch (ease)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            case EaseType.easeOutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
            case EaseType.easeOutExpo: return 1f - (float)Math.Pow(2, -10 * t);
            default: return t;
        }
    }

    // The angle equal to 'to' (mod 360) nearest to 'from', so rotations take the short way.
    static float Near(float from, float to)
    {
        float d = (to - from) % 360f;
        if (d > 180f) d -= 360f; else if (d < -180f) d += 360f;
        return from + d;
    }
}
