// Stand-in for the GameAnalytics SDK: records each event in a list and logs it.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        /// <summary>
        /// Not in the real SDK, which sends events to its servers instead.
        /// </summary>
        public static readonly List<string> Events = new List<string>();

        public static void Initialize() { Record("initialize"); }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01)
        {
            Record("progression " + status + " " + progression01);
        }

        public static void NewDesignEvent(string eventName) { Record("design " + eventName); }

        static void Record(string e)
        {
            Events.Add(e);
            Debug.Log("GameAnalytics: " + e);
        }
    }
}
