// Stand-in for the analytics and crash SDKs (GameAnalytics, Adjust, Bugly): each call is recorded and logged, no network.
using UnityEngine;

internal static class AnalyticsLog
{
    internal static void Record(string call)
    {
        Debug.Log(call);
    }
}

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }
    public enum GAResourceFlowType { Undefined, Source, Sink }

    public static class GameAnalytics
    {

        public static void NewDesignEvent(string eventName)
        {
            AnalyticsLog.Record("GameAnalytics design " + eventName);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            AnalyticsLog.Record("GameAnalytics progression " + progressionStatus + " " + progression01);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            AnalyticsLog.Record("GameAnalytics resource " + flowType + " " + currency + " " + amount + " " + itemType + " " + itemId);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            AnalyticsLog.Record("GameAnalytics business " + currency + " " + amount + " " + itemType + " " + itemId);
        }
    }
}

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }
    public enum AdjustLogLevel { Verbose = 1, Debug, Info, Warn, Error, Assert, Suppress }

    public class AdjustConfig
    {
        internal readonly string appToken;
        internal readonly AdjustEnvironment environment;

        /// <summary>
        /// allowSuppressLogLevel is ignored here, whereas the Adjust SDK uses it to allow the
        /// Suppress log level.
        /// </summary>
        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        /// <summary>
        /// These four settings are ignored here, whereas the Adjust SDK applies them to its logging
        /// and event sending.
        /// </summary>
        public void setLogLevel(AdjustLogLevel logLevel) { }
        public void setSendInBackground(bool sendInBackground) { }
        public void setEventBufferingEnabled(bool eventBufferingEnabled) { }
        public void setLaunchDeferredDeeplink(bool launchDeferredDeeplink) { }
    }

    public class AdjustEvent
    {
        internal readonly string eventToken;
        internal double? revenue;
        internal string currency;

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }
    }

    public static class Adjust
    {

        public static void start(AdjustConfig adjustConfig)
        {
            AnalyticsLog.Record("Adjust start " + adjustConfig.appToken + " " + adjustConfig.environment);
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            AnalyticsLog.Record("Adjust event " + adjustEvent.eventToken + (adjustEvent.revenue.HasValue ? " " + adjustEvent.revenue + " " + adjustEvent.currency : ""));
        }
    }
}

public static class BuglyAgent
{

    public static void SetUserId(string userId)
    {
        AnalyticsLog.Record("Bugly user " + userId);
    }
}
