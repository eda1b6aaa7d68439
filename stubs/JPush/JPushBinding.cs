// Stand-in for the JPush Unity plugin (not available here): local notifications are kept in a list and logged to
// standard error, nothing is shown.
using System;
using System.Collections.Generic;

namespace JPush
{
    public class LocalNotification
    {
        public int BuilderId, NotificationId, BroadcastTime;
        public string Content, Title, Extras;
    }

    public static class JPushBinding
    {
        public static readonly List<LocalNotification> LocalNotifications = new List<LocalNotification>();
        public static bool Debug;
        public static string GameObjectName;   // set by initJPush; null until then

        public static void setDebug(bool enable) { Debug = enable; }

        public static void initJPush(string gameObjectName, string tag) { GameObjectName = gameObjectName; }

        // broadcastTime: seconds from now until it is shown.
        public static void addLocalNotification(int builderId, string content, string title, int notificationId, int broadcastTime, string extrasStr)
        {
            LocalNotifications.Add(new LocalNotification { BuilderId = builderId, Content = content, Title = title, NotificationId = notificationId, BroadcastTime = broadcastTime, Extras = extrasStr });
            Console.Error.WriteLine("[JPush] local notification in " + broadcastTime + "s: " + title + " - " + content);
        }

        public static void clearLocalNotifications() { LocalNotifications.Clear(); }
    }
}
