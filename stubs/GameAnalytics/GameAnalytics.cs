// Stand-in for the GameAnalytics Unity SDK (not available here): each event is kept in GameAnalytics.Events,
// as "kind:field:field...", and logged to standard error.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public enum GAResourceFlowType { Undefined, Source, Sink }

    public static class GameAnalytics
    {
        public static readonly List<string> Events = new List<string>();

        /// <summary>
        /// Nothing is checked or sent here. The real SDK needs Initialize first and drops events
        /// whose fields break its rules.
        /// </summary>
        static void Add(params object[] fields)
        {
            string e = string.Join(":", Array.ConvertAll(fields, f => Convert.ToString(f, CultureInfo.InvariantCulture)));
            Events.Add(e);
            Console.Error.WriteLine("[GameAnalytics] " + e);
        }

        public static void NewDesignEvent(string eventName) { Add("design", eventName); }
        public static void NewDesignEvent(string eventName, float eventValue) { Add("design", eventName, eventValue); }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01) { Add("progression", status, progression01); }
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02) { Add("progression", status, progression01, progression02); }
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, string progression03) { Add("progression", status, progression01, progression02, progression03); }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Add("business", currency, amount, itemType, itemId, cartType);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Add("business", currency, amount, itemType, itemId, cartType, receipt, signature);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Add("resource", flowType, currency, amount, itemType, itemId);
        }
    }
}
