/*
 * Wraps analytics calls to Adjust and GameAnalytics in static methods that drop events for some
 * channels or for test devices. Adjust calls are gated by channel and, for events, by running in
 * the macOS editor. GameAnalytics calls are gated only by UserData's isTestDevice flag. The UM_
 * methods run the test-device check and then return while openUmeng is false.
 */
using UnityEngine;
using com.adjust.sdk;
using GameAnalyticsSDK;

public class Statistics{

    static bool openUmeng = false;

    /// <summary>
    /// Returns false on devices flagged as test devices in UserData; this suppresses every GA_ and
    /// UM_ call but none of the Adjust ones.
    /// </summary>
    static bool shouldSendEnvent()
    {
        if (UserData.GetInstance().isTestDevice)
        {
            return false;
        }
        return true;
    }

	public static void StartAdjust(){
		// The LORROFEN channel never starts Adjust, and the event methods below skip it too.
		if (GameData.GetInstance ().GetChannel () == AppChannel.LORROFEN) {
			return;
		}
        // Uses the production environment with error-only logging; events are buffered and may be
        // sent while the app is in the background.
        AdjustEnvironment environment = AdjustEnvironment.Production;
        AdjustConfig config = new AdjustConfig("YOUR_ADJUST_APP_TOKEN", environment, false);
        config.setLogLevel(AdjustLogLevel.Error);
        config.setSendInBackground(true);
        config.setEventBufferingEnabled(true);

        // Deferred deep links are launched automatically.
        config.setLaunchDeferredDeeplink(true);
        Adjust.start(config);
	}

	public static void Adjust_Event(string id){
		// Skips LORROFEN and OPPO channels and the macOS editor, so Adjust events never fire there.
		if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN || GameData.GetInstance().GetChannel() == AppChannel.OPPO || Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}
		AdjustEvent adjustEvent = new AdjustEvent(id);
		Adjust.trackEvent(adjustEvent);
	}

	public static void Adjust_RevenueEvent(string id, double price){
		if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN || GameData.GetInstance().GetChannel() == AppChannel.OPPO|| Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}
		AdjustEvent adjustEvent = new AdjustEvent(id);
		// The revenue is reported in USD exactly as given, with no conversion.
		adjustEvent.setRevenue (price, "USD");
		Adjust.trackEvent(adjustEvent);
	}

    public static void GA_DesignEvent (string id) {
        if (!shouldSendEnvent())
        {
            return;
        }
        GameAnalytics.NewDesignEvent(id);
	}

    public static void GA_ProgressionEvent(GameAnalyticsSDK.GAProgressionStatus progressionStatus, string progression01) {
        if (!shouldSendEnvent())
        {
            return;
        }
        GameAnalytics.NewProgressionEvent(progressionStatus, progression01);
	}

	public static void GA_RevenueEvent (string currency, double price, string sourceType,  string identifier, string receipt, string signature) {
        if (!shouldSendEnvent())
        {
            return;
        }
        // The price becomes integer cents by truncating cast, so 2.5 gives 250 and 0.019 gives 1;
        // the receipt data sent is SDKManager's current purchase JSON and signature.
        GameAnalytics.NewBusinessEventGooglePlay(currency, (int)(price*100), sourceType, identifier, "", SDKManager.GetInstance().curPayJson, SDKManager.GetInstance().curPaySignature);
	}

    public static void GA_SourceEvent(GameAnalyticsSDK.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) {
        if (!shouldSendEnvent())
        {
            return;
        }
        GameAnalytics.NewResourceEvent(flowType, currency, amount, itemType, itemId); 
	}

	public static void UM_Event(string id){
        if (!shouldSendEnvent())
        {
            return;
        }
        // Returns here while openUmeng is false; each UM_ method below opens with the same two
        // checks.
        if (openUmeng == false)
        {
            return;
        }

	}

	public static void UM_StartLevelEvent(string level){
        if (!shouldSendEnvent())
        {
            return;
        }
        if (openUmeng == false)
        {
            return;
        }

	}

	public static void UM_FinishLevelEvent(string level){
        if (!shouldSendEnvent())
        {
            return;
        }
        if (openUmeng == false)
        {
            return;
        }
   
	}

	public static void UM_FailLevelEvent(string level){
        if (!shouldSendEnvent())
        {
            return;
        }
        if (openUmeng == false)
        {
            return;
        }
 
	}

	
}
