/*
 * Bridges game code to native platform services for sign-in, payments, rewarded and interstitial
 * ads, sharing, device info and channel-specific analytics, with one lazily created instance that
 * persists across scenes. On Android each bridge call gets UnityPlayer.currentActivity and invokes
 * a static Java method on it. On iOS it uses the "__Internal" imports or CppBridge, and other
 * platforms get fixed fallback values. The one-string instance methods such as OnPaySuccess or
 * OnVideoHide store their argument in fields or UserData and broadcast it through UnsafeMsgCenter.
 * Buy raises the static purchasing flag, which only OnPaySuccess and OnPayFailed lower, and
 * CountPayEvent reads the signature, order and JSON fields that the OnPaySuccess* setters fill.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class SDKManager : MonoBehaviour
{
    public delegate void FBCallBack();

    public static int winNUm = 0;
    public static int PvpWinNum = 0;
    public static int RemoveAD = 0;
    /// <summary>
    /// Blocks a second Buy while one is pending. Buy sets it, and only OnPaySuccess and OnPayFailed
    /// clear it, so until one of them runs every Buy call returns at once.
    /// </summary>
    public static bool purchasing = false;
    /// <summary>
    /// True from OnVideoShow until OnVideoHide; neither OnVideoFailToShow nor OnComplete changes
    /// it.
    /// </summary>
    public static bool isPlayingVideo = false;

    /// <summary>
    /// Held only through GetInstance, which builds it on first use.
    /// </summary>
    private static SDKManager _instance = null;
    /// <summary>
    /// Static, so one TimeManager is shared however many times BindTimeManager runs, and QuitCase
    /// forwards to it.
    /// </summary>
    private static TimeManager _time = null;

    public int curPayItemId = 0;
    /// <summary>
    /// Raised when a rewarded video hides, completes or ends incomplete. Update lowers it after 15
    /// seconds of scaled time.
    /// </summary>
    public static bool justPlayVideo = false;
    public static string videoPos = "coin";
    /// <summary>
    /// Counts unscaled seconds and wraps to 0 at 10; OnVideoAvailable also sets it back to 0.
    /// </summary>
    private float counter = 0;
    /// <summary>
    /// Scaled-time stopwatch for the justPlayVideo window; every path that raises justPlayVideo
    /// resets it to 0.
    /// </summary>
    private float justCounter = 0;
    /// <summary>
    /// Time.realtimeSinceStartup taken in OnVideoShow; OnIncomplete subtracts it to get how long
    /// the video ran.
    /// </summary>
    private float startshowMoment = 0;
    public static bool ready2Pic = true;

    public static string curReqPic = "me";


    /// <summary>
    /// These imports bind to functions linked into the iOS player. Each call site in this class
    /// first checks for IPhonePlayer, because on other platforms the symbols would not resolve.
    /// </summary>
    [DllImport("__Internal")]
    private static extern bool IsProductAvailable();

    [DllImport("__Internal")]
    private static extern void RequstProductInfo(string s);

    [DllImport("__Internal")]
    private static extern void BuyProduct(string s);

    [DllImport("__Internal")]
    private static extern void Restore();

    [DllImport("__Internal")]
    private static extern void InitIAPManager();

    /// <summary>
    /// Cached by IsRewardADAvailable on Android and iOS, and cleared by the video end and failure
    /// callbacks.
    /// </summary>
    private static bool hasVideo = false;
    /// <summary>
    /// False while a video plays, because OnVideoShow disables challenge entry and OnVideoHide
    /// enables it again.
    /// </summary>
    private static bool canEnterChallenge = true;

    /// <summary>
    /// CountPayEvent uses it as a key into GameData.CashData, so it must name an existing entry
    /// before that runs.
    /// </summary>
    public int curPayId = 1;

    /// <summary>
    /// Filled by the OnPaySuccess* setters. CountPayEvent and CountPaySpecial read the signature,
    /// order and JSON values, so those setters have to run before the report does.
    /// </summary>
    public string curPayIdentifier = string.Empty;
    public string curPaySignature = string.Empty;
    public string curPayOder = string.Empty;
    public string curPayJson = string.Empty;

    /// <summary>
    /// Cached platform constants compared against Application.platform throughout; plat is Android
    /// and platIOS is iPhone.
    /// </summary>
    private static RuntimePlatform plat = RuntimePlatform.Android;
    private static RuntimePlatform platIOS = RuntimePlatform.IPhonePlayer;

    /// <summary>
    /// Set by OnNetWorkShow. OnIncomplete compares it with "facebook" when deciding whether an
    /// unfinished video still pays out.
    /// </summary>
    public string videoNetwork = string.Empty;
    /// <summary>
    /// ShouldShowAD needs both flags true. IsAdPackage may change AdPackage on LORROFEN Android;
    /// otherwise both stay true.
    /// </summary>
    public bool AdPackage = true;
    public bool AdOpen = true;

    /// <summary>
    /// Lazy singleton. The first call creates a GameObject named "sdkmanager", adds this component,
    /// keeps it across scene loads and runs Init once. Later calls return the same component.
    /// </summary>
    public static SDKManager GetInstance()
    {
        // Unity's overloaded equality treats a destroyed component as null, so if the instance has
        // been destroyed a fresh GameObject is built and Init runs again.
        if (_instance == null)
        {
            GameObject go = new GameObject();
            _instance = go.AddComponent<SDKManager>();
            go.name = "sdkmanager";
            DontDestroyOnLoad(go);
            _instance.Init();
        }
        return _instance;
    }

    /// <summary>
    /// Adds the TimeManager at most once. Until this runs, QuitCase does nothing.
    /// </summary>
    public void BindTimeManager()
    {
        if (_time == null)
        {
            _time = gameObject.AddComponent<TimeManager>();
        }
    }

    void OnDestroy()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Runs two independent timers: a wrapping 10-second counter and the expiry of the post-video
    /// window.
    /// </summary>
    void Update()
    {
        // Unscaled time keeps this counter moving even when Time.timeScale is 0.
        counter += Time.unscaledDeltaTime;
        if (counter >= 10.0f)
        {
            counter = 0;
        }

        if (justPlayVideo)
        {
            // Scaled time, so the 15-second window stretches with timeScale; at timeScale 0.5 it
            // lasts 30 real seconds, and at 0 justPlayVideo never expires.
            justCounter += Time.deltaTime;
            if (justCounter >= 15.0f)
            {
                justPlayVideo = false;
                justCounter = 0;
            }
        }
    }

    /// <summary>
    /// Only iOS needs native IAP setup here; on every other platform Init does nothing.
    /// </summary>
    public void Init()
    {
        if (Application.platform == platIOS)
        {
            InitIAPManager();
        }
    }

    public static bool CanEnterChallenge()
    {
        return canEnterChallenge;
    }

    /// <summary>
    /// Each call, whether enabling or disabling, also clears any pending deeplink race data on the
    /// native side.
    /// </summary>
    public static void SetChallengeEnable(bool b)
    {
        canEnterChallenge = b;
        ResetDeeplinkRaceId();
    }

    // Oppo登录
    public static void LoginOppo()
    {
        // Shared bridge pattern: fetch the current activity from UnityPlayer, call a static Java
        // method on its class, and let the using blocks release both JNI references. There is no
        // platform check here, so this must only be called on Android.
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj_Activity.CallStatic("loginOppo");
            }
        }
    }

    public static void GetOppoId()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj_Activity.CallStatic("getOppoId");
            }
        }
    }

    /// <summary>
    /// Returns the native value on Android and an empty string on every other platform.
    /// </summary>
    public static string GetBroadcastIp()
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    string s = obj_Activity.CallStatic<string>("GetBroadcastIp");
                    return s;
                }
            }
        }

        return string.Empty;
    }

    public void OnGetOppoToken(string result)
    {
        UserData.GetInstance().oppoToken = result;
    }

    /// <summary>
    /// The literal "false" marks failure and leaves oppoSsoid unchanged; any other string, even an
    /// empty one, is stored as the ssoid and reported as success.
    /// </summary>
    public void OnGetOppoId(string result)
    {
        if (result == "false")
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_OnGetOppoID", false);
        }
        else
        {
            UserData.GetInstance().oppoSsoid = result;
            UnsafeMsgCenter.Instance.RunListener("Msg_OnGetOppoID", true);
        }
    }

    public void OppoLoginResult(string result)
    {
        // Only the exact string "true" counts as success; anything else, including an empty string
        // or "TRUE", reports false.
        if (result == "true")
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_OppoLoginResult", true);
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_OppoLoginResult", false);
        }
    }

    /// <summary>
    /// Shares a link through the Facebook SDK and passes no photo; the callback receives the
    /// IShareResult.
    /// </summary>
    public static void Share(string url, string title, string desc, Facebook.Unity.FacebookDelegate<Facebook.Unity.IShareResult> callback)
    {
        // ShareDialogMode is a global setting on FB.Mobile, so later share dialogs also open in
        // WEB mode.
        Facebook.Unity.FB.Mobile.ShareDialogMode = Facebook.Unity.ShareDialogMode.WEB;

        // System.Uri throws UriFormatException for a relative or malformed url before the dialog
        // opens.
        Facebook.Unity.FB.ShareLink(new System.Uri(url), title, desc, null, callback);
    }

    /// <summary>
    /// On iOS desc is dropped and only url and title reach CppBridge. On platforms other than
    /// Android and iOS the call does nothing.
    /// </summary>
    public static void ShareNormal(string url, string title, string desc)
    {
        if (Application.platform == platIOS)
        {
            CppBridge.Share(url, title);
        }
        else if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("Share", url, title, desc);
                }
            }
        }
    }

    /// <summary>
    /// Returns the native country code on device and the fixed "CN" on any other platform, such as
    /// the editor.
    /// </summary>
    public static string GetCountry()
    {
        if (Application.platform == platIOS)
        {
            return CppBridge.GetCountry();
        }
        else if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    return obj_Activity.CallStatic<string>("getCountry");
                }
            }
        }

        return "CN";
    }

    /// <summary>
    /// Returns the native offset on device and a fixed 8 on any other platform.
    /// </summary>
    public static int GetTimeZoneOffset()
    {
        if (Application.platform == platIOS)
        {
            return CppBridge.GetTimeZone();
        }
        if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    return obj_Activity.CallStatic<int>("GetTimeZoneOffset");
                }
            }
        }

        return 8;
    }

    /// <summary>
    /// Only iOS asks CppBridge; Android and every other platform use Unity's
    /// SystemInfo.deviceUniqueIdentifier.
    /// </summary>
    public static string GetDeviceId()
    {
        if (Application.platform == platIOS)
        {
            return CppBridge.GetUDID();
        }

        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// On Android it reads the token first and fetches and stores the id only when the token is
    /// non-empty, so an empty token leaves both cached values untouched. On iOS nothing is stored
    /// here.
    /// </summary>
    public static void GetSignalId()
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    string token = obj_Activity.CallStatic<string>("GetSignalToken");
                    if (!GameUtil.IsNullOrEmpty(token))
                    {
                        UserData.GetInstance().signalToken = token;
                        UserData.GetInstance().signalId = obj_Activity.CallStatic<string>("GetSignalId");
                    }
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            CppBridge.GetSignalId();
        }
    }

    /// <summary>
    /// Android always asks the activity for a fresh token; every other platform returns whatever is
    /// cached in UserData.signalToken.
    /// </summary>
    public static string GetSignal_Android()
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    return obj_Activity.CallStatic<string>("GetSignalToken");
                }
            }
        }

        return UserData.GetInstance().signalToken;
    }

    /// <summary>
    /// Starts a purchase. It raises purchasing, logs an analytics event, then dispatches by
    /// platform and, on Android, by channel. The result comes back only through OnPaySuccess or
    /// OnPayFailed.
    /// </summary>
    public static void Buy(string identifier, string proName, string proDesc, int amount)
    {
        if (purchasing)
            return;

        purchasing = true;
        string productId = identifier;

        // Logged before the platform branch, so it fires on every attempt that gets past the
        // purchasing guard.
        Statistics.Adjust_Event("r0srub");

        if (Application.platform == platIOS)
        {
            BuyProduct(productId);
        }
        else if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // OPPO's pay takes the product's name, description and amount. LORROFEN's
                    // takes a JSON blob, and the default channel takes only the identifier.
                    if (GameData.GetInstance().GetChannel() == AppChannel.OPPO)
                        obj_Activity.CallStatic("pay", productId, proName, proDesc, amount);
                    else if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
                    {
                        // The config is read from PurchaseData by the same identifier, then given
                        // the current cash balance and an order string before it is serialized.
                        PurchaseConfig cfg = GameData.GetInstance().PurchaseData[identifier];
                        cfg.OwnCash = UserData.GetInstance().GetCash().ToString();
                        // The order combines user_id with Facebook's TotalSeconds of local
                        // DateTime.Now, so two purchases in the same second by one user get the
                        // same value.
                        cfg.order = UserData.GetInstance().user_id + Facebook.Unity.Utilities.TotalSeconds(System.DateTime.Now);
                        // productId now holds the whole serialized config, not the bare
                        // identifier, and that JSON is what the native pay receives.
                        productId = JsonUtility.ToJson(cfg);
                        obj_Activity.CallStatic("pay", productId);
                    }
                    else
                        obj_Activity.CallStatic("pay", productId);
                }
            }
        }
    }

    /// <summary>
    /// Only iOS restores purchases; on other platforms this does nothing.
    /// </summary>
    public static void RestoreProduct()
    {
        if (Application.platform == platIOS)
        {
            Restore();
        }
    }

    /// <summary>
    /// Reports a completed cash purchase described by CashData[curPayId]. It sends a GameAnalytics
    /// source event with the platform's product id, a design event for the price tier, revenue and
    /// PayEvent, a first-purchase event, and cumulative-spend milestones kept in PlayerPrefs.
    /// </summary>
    public void CountPayEvent()
    {
        CashConfig cfg = GameData.GetInstance().CashData[curPayId];
        float price = (float)cfg.price;
        int num = cfg.realNum;
        if (Application.platform == RuntimePlatform.Android)
        {
            Statistics.GA_SourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "cash", num, "cashItem", cfg.androidId);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Statistics.GA_SourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "cash", num, "cashItem", cfg.iosId);
        }

        // Prices are matched to tiers within 0.1 to absorb float error. For example 4.99 gives
        // |4.99 - 4.99| < 0.1 and sends "pay_4.99", while 2.99 matches no tier and sends no design
        // event.
        if (Mathf.Abs(price - 1.99f) < 0.1f)
        {
            Statistics.GA_DesignEvent("pay_1.99");
        }
        else if (Mathf.Abs(price - 4.99f) < 0.1f)
        {
            Statistics.GA_DesignEvent("pay_4.99");
        }
        else if (Mathf.Abs(price - 9.99f) < 0.1f)
        {
            Statistics.GA_DesignEvent("pay_9.99");
        }
        else if (Mathf.Abs(price - 19.99f) < 0.1f)
        {
            Statistics.GA_DesignEvent("pay_19.99");
        }
        else if (Mathf.Abs(price - 49.99f) < 0.1f)
        {
            Statistics.GA_DesignEvent("pay_49.99");
        }
        else if (Mathf.Abs(price - 99.99f) < 0.1f)
        {
            Statistics.GA_DesignEvent("pay_99.99");
        }

        // The revenue and PayEvent calls run on every channel. PayEvent itself acts only for
        // LORROFEN.
        Statistics.Adjust_RevenueEvent("4fwllr", price);
        PayEvent(price, num, curPayOder);
        // OPPO and LORROFEN purchases send no GameAnalytics revenue event.
        if (GameData.GetInstance().GetChannel() != AppChannel.OPPO && GameData.GetInstance().GetChannel() != AppChannel.LORROFEN)
        {
            Statistics.GA_RevenueEvent("USD", price, "cash", cfg.androidId, curPayJson, curPaySignature);
            Statistics.GA_RevenueEvent("USD", price, "cash", cfg.androidId, curPayJson, curPaySignature);
        }

        // The "pay" flag in PlayerPrefs makes the first-purchase event fire once for as long as
        // the stored prefs last.
        if (PlayerPrefs.GetInt("pay", 0) == 0)
        {
            PlayerPrefs.SetInt("pay", 1);
            Statistics.Adjust_Event("7qt1zg");
        }

        Statistics.Adjust_Event("k7xqc1");
        // Running total spent, kept as a float under "amount"; the sum is computed in double and
        // written back as float.
        double total = PlayerPrefs.GetFloat("amount", 0f);
        double curcost = GameData.GetInstance().CashData[curPayId].price;
        PlayerPrefs.SetFloat("amount", (float)(total + curcost));

        // Only the highest threshold not yet flagged fires on each call. Example with empty prefs:
        // a 49.99 purchase fails 300, 200 and 99.99, then fires the 49.99 milestone. A later 1.99
        // makes 51.98, skips the flagged 49.99 and fires the 19.99 one, leaving 1.99 for a third
        // purchase.
        if (total + curcost >= 300d && PlayerPrefs.GetInt("amount300", 0) == 0)
        {
            Statistics.Adjust_Event("9gvcqx");
            PlayerPrefs.SetInt("amount300", 1);
        }
        else if (total + curcost >= 200d && PlayerPrefs.GetInt("amount200", 0) == 0)
        {
            Statistics.Adjust_Event("jbctht");
            PlayerPrefs.SetInt("amount200", 1);
        }
        else if (total + curcost >= 99.99d && PlayerPrefs.GetInt("amount9999", 0) == 0)
        {
            Statistics.Adjust_Event("h8adev");
            PlayerPrefs.SetInt("amount9999", 1);
        }
        else if (total + curcost >= 49.99d && PlayerPrefs.GetInt("amount4999", 0) == 0)
        {
            Statistics.Adjust_Event("w0a9hy");
            PlayerPrefs.SetInt("amount4999", 1);
        }
        else if (total + curcost >= 19.99d && PlayerPrefs.GetInt("amount1999", 0) == 0)
        {
            Statistics.Adjust_Event("xg5x5c");
            PlayerPrefs.SetInt("amount1999", 1);
        }
        else if (total + curcost >= 1.99d && PlayerPrefs.GetInt("amount199", 0) == 0)
        {
            Statistics.Adjust_Event("c1phfz");
            PlayerPrefs.SetInt("amount199", 1);
        }
    }

    /// <summary>
    /// Reports a purchase that has no CashData entry. The caller gives the price (4.99 by default),
    /// the coin count is fixed at 1, and identifier is the GameAnalytics product id.
    /// </summary>
    public void CountPaySpecial(string identifier, float p = 4.99f)
    {
        float price = p;
        Statistics.GA_DesignEvent("pay_special");
        Statistics.Adjust_RevenueEvent("4fwllr", price);
        PayEvent(price, 1, curPayOder);
        if (GameData.GetInstance().GetChannel() != AppChannel.OPPO && GameData.GetInstance().GetChannel() != AppChannel.LORROFEN)
            Statistics.GA_RevenueEvent("USD", price, "cash", identifier, curPayJson, curPaySignature);

        if (PlayerPrefs.GetInt("pay", 0) == 0)
        {
            PlayerPrefs.SetInt("pay", 1);
            Statistics.Adjust_Event("7qt1zg");
        }

        Statistics.Adjust_Event("k7xqc1");
        // Uses the same "amount" key and milestone flags as CountPayEvent, so normal and special
        // purchases add to one running total.
        double total = PlayerPrefs.GetFloat("amount", 0f);
        double curcost = price;
        PlayerPrefs.SetFloat("amount", (float)(total + curcost));

        // Same highest-unflagged-first chain as CountPayEvent; change the thresholds or keys in
        // both methods together.
        if (total + curcost >= 300d && PlayerPrefs.GetInt("amount300", 0) == 0)
        {
            Statistics.Adjust_Event("9gvcqx");
            PlayerPrefs.SetInt("amount300", 1);
        }
        else if (total + curcost >= 200d && PlayerPrefs.GetInt("amount200", 0) == 0)
        {
            Statistics.Adjust_Event("jbctht");
            PlayerPrefs.SetInt("amount200", 1);
        }
        else if (total + curcost >= 99.99d && PlayerPrefs.GetInt("amount9999", 0) == 0)
        {
            Statistics.Adjust_Event("h8adev");
            PlayerPrefs.SetInt("amount9999", 1);
        }
        else if (total + curcost >= 49.99d && PlayerPrefs.GetInt("amount4999", 0) == 0)
        {
            Statistics.Adjust_Event("w0a9hy");
            PlayerPrefs.SetInt("amount4999", 1);
        }
        else if (total + curcost >= 19.99d && PlayerPrefs.GetInt("amount1999", 0) == 0)
        {
            Statistics.Adjust_Event("xg5x5c");
            PlayerPrefs.SetInt("amount1999", 1);
        }
        else if (total + curcost >= 1.99d && PlayerPrefs.GetInt("amount199", 0) == 0)
        {
            Statistics.Adjust_Event("c1phfz");
            PlayerPrefs.SetInt("amount199", 1);
        }
    }

    public void OnPaySuccessSign(string s)
    {
        curPaySignature = s;
    }

    public void OnPaySuccessOrder(string s)
    {
        curPayOder = s;
    }

    public void OnPaySuccessJson(string s)
    {
        curPayJson = s;
    }

    /// <summary>
    /// The listener runs before purchasing is cleared, so a listener that calls Buy straight away
    /// is still turned away by the guard.
    /// </summary>
    public void OnPaySuccess(string s)
    {
        curPayIdentifier = s;
        UnsafeMsgCenter.Instance.RunListener("Msg_PaySuccess", s);
        purchasing = false;
    }

    /// <summary>
    /// Logs the failure event, broadcasts the raw string, then clears purchasing, in the same order
    /// as OnPaySuccess.
    /// </summary>
    public void OnPayFailed(string s)
    {
        Statistics.Adjust_Event("9x5y5i");
        UnsafeMsgCenter.Instance.RunListener("Msg_PayFailed", s);
        purchasing = false;
    }

    /// <summary>
    /// Opens the app-rating flow: commentApp on Android, CppBridge.GoToRate on iOS, nothing
    /// elsewhere.
    /// </summary>
    public static void Comment()
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("commentApp");
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            CppBridge.GoToRate();
        }
    }

    /// <summary>
    /// Runs QuitCase first, then calls the activity's Exit. There is no platform check, so this
    /// must only be called on Android.
    /// </summary>
    public static void Exit()
    {
        SDKManager.GetInstance().QuitCase();
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj_Activity.CallStatic("Exit");
            }
        }
    }

    /// <summary>
    /// Runs QuitCase, then quits. Android uses Application.Quit, and every other platform, the
    /// editor included, goes to CppBridge.Quit.
    /// </summary>
    public static void Quit()
    {
        SDKManager.GetInstance().QuitCase();
        if (Application.platform == RuntimePlatform.Android)
            Application.Quit();
        else
            CppBridge.Quit();
    }

    /// <summary>
    /// Forwards to the TimeManager only if BindTimeManager has attached one; otherwise it does
    /// nothing.
    /// </summary>
    public void QuitCase()
    {
        if (_time != null)
        {
            _time.QuitCase();
        }
    }

    /// <summary>
    /// Android and iOS ask native code; any other platform returns a fixed URL string.
    /// </summary>
    public static string GetIp()
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    string s = obj_Activity.CallStatic<string>("GetIp");
                    return s;
                }
            }
        }
        if (Application.platform == platIOS)
        {
            return CppBridge.GetIP();
        }

        string path = "http://192.168.4.41/Archery/";
        return path;
    }

    public void CloseSignalNotification()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("CloseNotification");
                }
            }
        }
    }

    public void OnGetSignalId(string id)
    {
        UserData.GetInstance().signalId = id;
    }

    /// <summary>
    /// The literal "false" sends Msg_GetSignalIdFail and keeps the old token; any other string
    /// replaces signalToken.
    /// </summary>
    public void OnGetSignalToken(string id)
    {
        if (id == "false")
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_GetSignalIdFail", null);
            return;
        }

        UserData.GetInstance().signalToken = id;
    }

    /// <summary>
    /// Only Android can return a price; iOS and other platforms return an empty string.
    /// </summary>
    public static string GetSkuPrice(string sku)
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    string result = obj_Activity.CallStatic<string>("GetSkuPrice", sku);
                    return result;
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            return string.Empty;
        }

        return string.Empty;
    }

    /// <summary>
    /// The Android method is GetDeeplinkRaceData even though this method returns a race id; other
    /// platforms get an empty string.
    /// </summary>
    public static string GetDeeplinkRaceId()
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    string result = obj_Activity.CallStatic<string>("GetDeeplinkRaceData");
                    return result;
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            return CppBridge.GetDeeplinkRaceId();
        }

        return string.Empty;
    }

    public static string GetDeeplinkUserId()
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    string result = obj_Activity.CallStatic<string>("GetDeeplinkUserId");
                    return result;
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            return CppBridge.GetDeeplinkUserId();
        }

        return string.Empty;
    }

    /// <summary>
    /// SetChallengeEnable calls this on every change, so whatever deeplink race data is pending is
    /// cleared whenever a video starts or ends.
    /// </summary>
    public static void ResetDeeplinkRaceId()
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("ResetDeeplinkRaceData");
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            CppBridge.ResetDeeplinkData();
        }
    }

    /// <summary>
    /// A native result of 0 means unavailable and anything else means available, and the result is
    /// also cached in hasVideo. iOS ignores s, and other platforms return false without touching
    /// hasVideo.
    /// </summary>
    public static bool IsRewardADAvailable(string s)
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    int ret = obj_Activity.CallStatic<int>("IsRewardADAvailable", s);
                    if (ret == 0)
                    {
                        hasVideo = false;
                        return false;
                    }

                    hasVideo = true;
                    return true;
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            int ret = CppBridge.IsRewardAdAvailable();
            if (ret == 0)
            {
                hasVideo = false;
                return false;
            }
            hasVideo = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only Android can report true; iOS and every other platform return false.
    /// </summary>
    public static bool IsInterstitialAdAvailable()
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    int ret = obj_Activity.CallStatic<int>("IsInterstitialAdAvailable");
                    if (ret == 0)
                    {
                        return false;
                    }

                    return true;
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            return false;
        }

        return false;
    }

    /// <summary>
    /// The placement tag s reaches Android only; iOS shows a rewarded ad without it.
    /// </summary>
    public static void ShowRewardVideo(string s)
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("ShowRewardVideo", s);
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            CppBridge.ShowRewardAd();
        }
    }

    public static void ShowInterstitialAd(string s)
    {
        // Checked first, and calling GetInstance here creates the singleton if needed; if ads are
        // switched off nothing is shown on any platform.
        if (!SDKManager.GetInstance().ShouldShowAD())
            return;

        if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("ShowInterstitialAd", s);
                }
            }
        }
        else if (Application.platform == platIOS)
        {

        }
    }

    public static void FetchVideo()
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("FetchVideo");
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            CppBridge.FetchVideo();
        }
    }

    /// <summary>
    /// Holds the network name until OnIncomplete compares it with "facebook".
    /// </summary>
    public void OnNetWorkShow(string network)
    {
        videoNetwork = network;
    }

    /// <summary>
    /// Marks the video as playing, blocks challenge entry (which also resets deeplink data),
    /// timestamps the start, pauses background music and logs analytics. The "watchvideo" flag
    /// limits the first-video event to once.
    /// </summary>
    public void OnVideoShow(string tag)
    {
        isPlayingVideo = true;
        SetChallengeEnable(false);

        // realtimeSinceStartup ignores timeScale, so OnIncomplete's 10-second check counts real
        // seconds.
        startshowMoment = Time.realtimeSinceStartup;

        SoundManager.GetInstance().PauseBGM();
        if (PlayerPrefs.GetInt("watchvideo", 0) == 0)
        {
            PlayerPrefs.SetInt("watchvideo", 1);
            Statistics.Adjust_Event("1a8diw");
        }

        Statistics.Adjust_Event("m0tynf");
    }

    /// <summary>
    /// Undoes what OnVideoShow set up and opens the 15-second justPlayVideo window, then lets
    /// listeners refresh through Msg_VideoStateChange.
    /// </summary>
    public void OnVideoHide(string tag)
    {
        isPlayingVideo = false;
        SetChallengeEnable(true);

        justPlayVideo = true;
        justCounter = 0;

        hasVideo = false;
        SingleEntry.clickedVideo = false;

        SoundManager.GetInstance().ResumeBGM();

        Debug.Log("VVVVVVVVV----------HIDE!!!!!!!!!!!!!!!!!!!!!!!");
        UnsafeMsgCenter.Instance.RunListener("Msg_VideoStateChange", null);
    }

    /// <summary>
    /// Unlike OnVideoHide, it leaves isPlayingVideo, challenge entry and background music as they
    /// are, and only clears the availability and click flags.
    /// </summary>
    public void OnVideoFailToShow(string tag)
    {
        hasVideo = false;
        SingleEntry.clickedVideo = false;
        UnsafeMsgCenter.Instance.RunListener("Msg_VideoStateChange", null);
    }

    /// <summary>
    /// Resets the 10-second counter and asks listeners to refresh their video state.
    /// </summary>
    public void OnVideoAvailable(string tag)
    {
        counter = 0;
        UnsafeMsgCenter.Instance.RunListener("Msg_VideoStateChange", null);
    }

    public void OnFailedToFetch(string tag)
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_VideoStateChange", null);
    }

    public void OnAudioStarted()
    {
    }

    public void OnAudioFinished()
    {
    }

    /// <summary>
    /// Full view: state-change listeners run first, then Msg_VideoOver with true.
    /// </summary>
    public void OnComplete(string tag)
    {
        InterstitialController.RewardVideoShown();
        SingleEntry.clickedVideo = false;
        justPlayVideo = true;
        justCounter = 0;

        hasVideo = false;
        UnsafeMsgCenter.Instance.RunListener("Msg_VideoStateChange", null);
        UnsafeMsgCenter.Instance.RunListener("Msg_VideoOver", true);
        Debug.Log("VVVVVVVVV----------COMPLETE!!!!!!!!!!!!!!!!!!!!!!!");
    }

    /// <summary>
    /// An unfinished video normally sends Msg_VideoOver with false. The one exception is the
    /// AppStore channel with the facebook network after at least 10 real seconds: a show at 100.0
    /// ending at 112.5 gives 12.5 and true, while one ending at 105.0 gives 5.0 and false.
    /// </summary>
    public void OnIncomplete(string tag)
    {
        SingleEntry.clickedVideo = false;
        justPlayVideo = true;
        justCounter = 0;
        hasVideo = false;

        UnsafeMsgCenter.Instance.RunListener("Msg_VideoStateChange", null);

        if (GameData.GetInstance().GetChannel() == AppChannel.AppStore)
        {
            if (videoNetwork == "facebook")
            {
                if (Time.realtimeSinceStartup - startshowMoment >= 10.0f)
                {
                    UnsafeMsgCenter.Instance.RunListener("Msg_VideoOver", true);
                }
                else
                {
                    UnsafeMsgCenter.Instance.RunListener("Msg_VideoOver", false);
                }
            }
            else
            {
                UnsafeMsgCenter.Instance.RunListener("Msg_VideoOver", false);
            }
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_VideoOver", false);
        }

        Debug.Log("VVVVVVVVV----------INCOMPLETE!!!!!!!!!!!!!!!!!!!!!!!");
    }

    #region 云步
    /**
     * 云布内容
     */

    // 云布登录
    public static void LoginLorroFen()
    {
        // Like the other LORROFEN bridge calls that lack a channel or platform check, this must
        // only run on Android.
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj_Activity.CallStatic("LoginLorroFen");
            }
        }
    }

    /// <summary>
    /// Only a native 1 means agreed; 0 or any other value reads as not agreed.
    /// </summary>
    public static bool IsAgreePolicy()
    {
        int ret = 0;
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                ret = obj_Activity.CallStatic<int>("isAgreePolicy");
            }
        }
        if (ret == 1)
        {
            return true;
        }

        return false;
    }

    public static void AgreePolicy()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj_Activity.CallStatic("agreePolicy");
            }
        }
    }

    public static void ShowPolicy()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj_Activity.CallStatic("showPolicy");
            }
        }
    }

    public static void ShowProtocol()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj_Activity.CallStatic("showProtocol");
            }
        }
    }

    public void OnGetLorrofenToken(string result)
    {
        UserData.GetInstance().lorrofenToken = result;
    }

    public void OnGetLorrofenId(string result)
    {
        UserData.GetInstance().lorrofenId = result;
    }

    /// <summary>
    /// Stores the name as both facebook_name and user_name before adding it to fbNames.
    /// </summary>
    public void OnGetLorrofenName(string result)
    {
        UserData.GetInstance().facebook_name = result;
        UserData.GetInstance().user_name = result;
        // The name is keyed by whatever OnGetLorrofenId stored last, so the id callback has to arrive
        // before this one.
        UserData.GetInstance().fbNames.Add(UserData.GetInstance().lorrofenId, result);
    }

    /// <summary>
    /// Only four exact strings are handled: "false", "true", "switch" and "logout". Any other
    /// result is ignored.
    /// </summary>
    public void LorrofenLoginResult(string result)
    {
        if (result == "false")
        {
            LoginLORROFEN.LoginFailed();
        }
        else if (result == "true")
        {
            LoginLORROFEN.LoginSuccess();
        }
        else if (result == "switch")
        {
            // 切换账号
            UnsafeMsgCenter.Instance.RunListener("Msg_SwitchAcount", null);
        }
        else if (result == "logout")
        {
            // 注销
            UnsafeMsgCenter.Instance.RunListener("Msg_LogoutAcount", null);
        }
    }

    /// <summary>
    /// Does nothing outside the LORROFEN channel.
    /// </summary>
    public static void CallPhone(string number)
    {
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("CallPhone", number);
                }
            }
        }
    }

    /// <summary>
    /// Returns the native result for LORROFEN and 0 on every other channel.
    /// </summary>
    public static int CallQQ(string number)
    {
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // The Java method must return int and take one String, because
                    // AndroidJavaObject builds the JNI signature from these argument and return
                    // types.
                    return obj_Activity.CallStatic<int>("joinQQGroup", number);
                }
            }
        }
        return 0;
    }

    public static void CopyWechat()
    {
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("CopyWechatString");
                }
            }
        }
    }

    public static void GotoWechat()
    {
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("GotoWechat");
                }
            }
        }
    }

    public static void GotoEmail()
    {
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("GotoEmail");
                }
            }
        }
    }

    /// <summary>
    /// Turns the native report into a Msg_NoWechat broadcast with no payload.
    /// </summary>
    public void NoWechat()
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_NoWechat", null);
    }

    public static void UseCDKey(string key)
    {
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("UseCDKey", key);
                }
            }
        }
    }

    /// <summary>
    /// Both branches forward the same string, so listeners receive "false" or the raw result and
    /// must tell them apart themselves.
    /// </summary>
    public void OnCDKeyResult(string result)
    {
        if (result == "false")
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_CDKeyResult", "false");
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_CDKeyResult", result);
        }
    }

    /// <summary>
    /// AdPackage changes only on LORROFEN Android, where 1 turns it on and any other value turns it
    /// off. Elsewhere it keeps its current value, true by default.
    /// </summary>
    public static void IsAdPackage()
    {
        int state = 0;
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN && Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    state = obj_Activity.CallStatic<int>("IsAdOpen");
                }
            }
            if (state == 1)
            {
                SDKManager.GetInstance().AdPackage = true;
            }
            else
            {
                SDKManager.GetInstance().AdPackage = false;
            }
        }
    }

    /// <summary>
    /// Both flags must be true; ShowInterstitialAd checks this before touching native code.
    /// </summary>
    public bool ShouldShowAD()
    {
        return AdPackage && AdOpen;
    }

    /// <summary>
    /// Off LORROFEN or off Android every switch reports open. On LORROFEN Android only a native 1 means
    /// open.
    /// </summary>
    public static bool SwitchState(string key)
    {
        int state = 0;
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN && Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    state = obj_Activity.CallStatic<int>("SwitchState", key);
                }
            }

            // Logs the switch key and whether the native state equals 1.
            Debug.Log("开关类型：" + key + "  开关状态：" + (state == 1).ToString());
            return state == 1;
        }
        return true;
    }

    // 轮盘开关
    public static bool IsWheelOpen()
    {
        // The wheel is always open outside LORROFEN.
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            return SwitchState("littlegame");
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Pays the rating reward once: rate_reward_got is set before the broadcast, so later results
    /// do nothing. The id argument is not used.
    /// </summary>
    public void RateResult(string id)
    {
        if (!UserData.GetInstance().rate_reward_got)
        {
            UserData.GetInstance().rate_reward_got = true;
            UnsafeMsgCenter.Instance.RunListener("Msg_RateResult", null);
        }
    }

    /// <summary>
    /// Level start, fail and finish reports go to native code only on the LORROFEN channel;
    /// elsewhere they do nothing.
    /// </summary>
    public static void StartLevel(string level)
    {
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("StartLevel", level);
                }
            }
        }
    }

    public static void FailLevel(string level)
    {
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("FailLevel", level);
                }
            }
        }
    }

    public static void FinishLevel(string level)
    {
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("FinishLevel", level);
                }
            }
        }
    }

    /// <summary>
    /// Forwards the purchase to native analytics only on the LORROFEN channel. Elsewhere it does
    /// nothing.
    /// </summary>
    public static void PayEvent(double money, double coin, string orderId)
    {
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // AndroidJavaObject builds the JNI signature from these argument types, so the
                    // Java Pay must take (double, double, String); CountPayEvent's int coin count
                    // arrives as a double.
                    obj_Activity.CallStatic("Pay", money, coin, orderId);
                }
            }
        }
    }

    /// <summary>
    /// Sends a custom event name to native analytics on LORROFEN only.
    /// </summary>
    public static void UMEvent(string eve)
    {
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.CallStatic("OnEvent", eve);
                }
            }
        }
    }

    /// <summary>
    /// LORROFEN reads the native package code. Other channels use the version name from GameData.
    /// </summary>
    public static string GetVersion()
    {
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    return obj_Activity.CallStatic<string>("packageCode");
                }
            }
        }

        return GameData.GetInstance().GetVersionName();
    }

    /// <summary>
    /// Empty outside LORROFEN.
    /// </summary>
    public static string GetChannelName()
    {
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    return obj_Activity.CallStatic<string>("getChannelName");
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Unlike the neighbouring LORROFEN calls it checks neither channel nor platform, so it must
    /// only be called on Android.
    /// </summary>
    public static void JumpSubject()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj_Activity.CallStatic("jumpSubject");
            }
        }
    }
    #endregion
}
