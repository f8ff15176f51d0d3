// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): records each call with its values in RecordedEvents (cleared by EngineHost.Reset); nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType { Source = 1, Sink = 2 }

    public class GameAnalytics : MonoBehaviour
    {
        // Each call: Key = the method's name, Value = its arguments in order.
        public static readonly List<KeyValuePair<string, object[]>> RecordedEvents = new List<KeyValuePair<string, object[]>>();

        static GameAnalytics() { EngineHost.Resetting += RecordedEvents.Clear; }

        static void Record(string method, params object[] args) { RecordedEvents.Add(new KeyValuePair<string, object[]>(method, args)); }

        public static void NewDesignEvent(string eventName) { Record("NewDesignEvent", eventName); }
        public static void NewDesignEvent(string eventName, float eventValue) { Record("NewDesignEvent", eventName, eventValue); }
        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record("NewResourceEvent", flowType, currency, amount, itemType, itemId);
        }
        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Record("NewBusinessEventGooglePlay", currency, amount, itemType, itemId, cartType, receipt, signature);
        }
        public static void SetCustomDimension01(string customDimension) { Record("SetCustomDimension01", customDimension); }
        public static void SetCustomDimension02(string customDimension) { Record("SetCustomDimension02", customDimension); }
        public static void SetCustomDimension03(string customDimension) { Record("SetCustomDimension03", customDimension); }
    }
}
