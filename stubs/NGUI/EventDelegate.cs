// Stand-in for NGUI's EventDelegate and the AnimationOrTween.Direction enum (NGUI is not available here):
// a list of callbacks that Execute runs in order; Add skips a callback already in the list. Serializable as in NGUI,
// so a clone's lists call the clone's own components.
using System;
using System.Collections.Generic;

namespace AnimationOrTween
{
    public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
}

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public Callback callback;
    public bool oneShot;

    public EventDelegate(Callback call) { callback = call; }

    public bool isValid { get { return callback != null; } }

    public bool Execute()
    {
        if (callback == null) return false;
        callback();
        return true;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null || callback == null) return null;
        foreach (EventDelegate d in list)
            if (d != null && Equals(d.callback, callback)) return d;
        EventDelegate ed = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(ed);
        return ed;
    }

    public static void Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return;
        list.Clear();
        Add(list, callback);
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        int i = list.FindIndex(d => d != null && Equals(d.callback, callback));
        if (i < 0) return false;
        list.RemoveAt(i);
        return true;
    }

    // Runs each delegate in order; a delegate that removes itself (or others) while running is handled.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            EventDelegate d = list[i];
            if (d != null)
            {
                d.Execute();
                if (i >= list.Count) break;
                if (list[i] != d) continue;
                if (d.oneShot) { list.RemoveAt(i); continue; }
            }
            ++i;
        }
    }
}
