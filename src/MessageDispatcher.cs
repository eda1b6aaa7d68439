/*
 * Game-wide messages without arguments: observers are kept per RSMessageType in the order they
 * were added, an observer already listed for a type is not added twice, and PostMessage calls the
 * observers listed when it starts, so one may remove itself while it runs.
 */
using System;
using System.Collections.Generic;

public static class MessageDispatcher
{
    private static Dictionary<RSMessageType, List<Action>> observers = new Dictionary<RSMessageType, List<Action>>();

    public static void AddObserver(Action observer, RSMessageType type)
    {
        List<Action> list;
        if (!observers.TryGetValue(type, out list))
        {
            list = new List<Action>();
            observers.Add(type, list);
        }
        if (!list.Contains(observer))
        {
            list.Add(observer);
        }
    }

    public static void RemoveObserver(Action observer, RSMessageType type)
    {
        List<Action> list;
        if (observers.TryGetValue(type, out list))
        {
            list.Remove(observer);
        }
    }

    public static void PostMessage(RSMessageType type)
    {
        List<Action> list;
        if (!observers.TryGetValue(type, out list))
        {
            return;
        }
        Action[] current = list.ToArray();
        for (int i = 0; i < current.Length; i++)
        {
            current[i]();
        }
    }
}
