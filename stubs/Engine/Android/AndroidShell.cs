// Stand-in for the phone's Android shell: the UnityPlayer activity answering SDKManager's calls, replying via SendMessage to "sdkmanager".
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class AndroidShell
    {
        internal const string PlayerClass = "com.unity3d.player.UnityPlayer";
        internal const string PolicyKey = "android_shell_agree_policy";
        // The challenge link the phone was opened with (race id and sharer's user id), kept with PlayerPrefs until the game resets it.
        internal const string DeeplinkKey = "android_shell_deeplink_";
        static int orders;

        // The phone is opened with a challenge link (its race_id and user_id), as the shell keeps it for the game to read.
        public static void OpenLink(string url)
        {
            var q = System.Web.HttpUtility.ParseQueryString(new Uri(url).Query);
            PlayerPrefs.SetString(DeeplinkKey + "race", q["race_id"] ?? "");
            PlayerPrefs.SetString(DeeplinkKey + "user", q["user_id"] ?? "");
            PlayerPrefs.Save();
        }

        // Set only by a test: the next purchase is answered paid, with a receipt.
        public static bool PaidForTest;

        internal static object GetStatic(string className, string field, Type type)
        {
            // For UnityPlayer.currentActivity this gives an object whose calls land in Call's
            // switch below, unlike Unity, where it wraps the running Android activity.
            if (className == PlayerClass && field == "currentActivity") return new AndroidJavaObject(PlayerClass + ".activity");
            Debug.Log("AndroidShell: unknown static " + className + "." + field);
            return Default(type);
        }

        internal static object Call(string className, string method, object[] args, Type type)
        {
            args = args ?? new object[0];
            string call = method + (args.Length > 0 ? " " + string.Join(" ", args) : "");
            Debug.Log("AndroidShell: " + call);
            string a0 = args.Length > 0 ? Convert.ToString(args[0], CultureInfo.InvariantCulture) : "";
            switch (method)
            {
                case "GetIp": return Environment.GetEnvironmentVariable("GAME_SERVER") ?? "";
                case "GetBroadcastIp": return "127.255.255.255";
                case "getCountry": return Country();
                case "GetTimeZoneOffset": return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
                case "isAgreePolicy": return PlayerPrefs.GetInt(PolicyKey, 0);
                case "agreePolicy": PlayerPrefs.SetInt(PolicyKey, 1); PlayerPrefs.Save(); return null;
                case "pay": Pay(a0); return null;
                case "IsRewardADAvailable": return 1;
                case "ShowRewardVideo": PlayRewardVideo(a0); return null;
                case "FetchVideo": Reply("OnVideoAvailable", a0); return null;
                case "loginOppo": Reply("OppoLoginResult", "true"); return null;
                case "getOppoId": Reply("OnGetOppoToken", "local-token"); Reply("OnGetOppoId", "oppo-" + SystemInfo.deviceUniqueIdentifier.Substring(0, 12)); return null;
                case "LoginLorroFen": Reply("LorrofenLoginResult", "false"); return null;
                case "commentApp": Reply("RateResult", ""); return null;
                case "UseCDKey": Reply("OnCDKeyResult", "false"); return null;
                case "Exit": Application.Quit(); return null;
                case "GetDeeplinkRaceData": return PlayerPrefs.GetString(DeeplinkKey + "race", "");
                case "GetDeeplinkUserId": return PlayerPrefs.GetString(DeeplinkKey + "user", "");
                case "ResetDeeplinkRaceData": PlayerPrefs.DeleteKey(DeeplinkKey + "race"); PlayerPrefs.DeleteKey(DeeplinkKey + "user"); PlayerPrefs.Save(); return null;
            }
            // A method the switch doesn't name only logs and returns the type's default ("" for a
            // string, null for void or a reference type), as GetStatic does for an unknown field,
            // where Unity throws an AndroidJavaException for a Java method or field that doesn't
            // exist.
            return Default(type);
        }

        static object Default(Type type)
        {
            if (type == typeof(string)) return "";
            return type == typeof(void) || !type.IsValueType ? null : Activator.CreateInstance(type);
        }

        static string Country()
        {
            try
            {
                string c = RegionInfo.CurrentRegion.TwoLetterISORegionName;
                if (c.Length == 2 && c != "IV") return c;
            }
            catch (ArgumentException) { }
            return "US";
        }

        // The store answers unpaid unless a test set PaidForTest.
        static void Pay(string productId)
        {
            if (!PaidForTest)
            {
                Reply("OnPayFailed", productId);
                return;
            }
            PaidForTest = false;
            string order = "GPA.LOCAL-" + (++orders);
            string receipt = "{\"orderId\":\"" + order + "\",\"productId\":\"" + productId + "\",\"purchaseTime\":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ",\"purchaseState\":0,\"purchaseToken\":\"local-token-" + orders + "\"}";
            Reply("OnPaySuccessSign", "local-signature-" + orders);
            Reply("OnPaySuccessOrder", order);
            Reply("OnPaySuccessJson", receipt);
            Reply("OnPaySuccess", productId);
        }

        // A reward video shows next frame and plays to its end on the frame after.
        static void PlayRewardVideo(string tag)
        {
            NextFrame.Post(() =>
            {
                Send("OnVideoShow", tag);
                NextFrame.Post(() => { Send("OnComplete", tag); Send("OnVideoHide", tag); });
            });
        }

        static void Reply(string method, string arg)
        {
            NextFrame.Post(() => Send(method, arg));
        }

        static void Send(string method, string arg)
        {
            GameObject go = GameObject.Find("sdkmanager");
            if (go == null) { Debug.Log("AndroidShell: no sdkmanager for " + method); return; }
            go.SendMessage(method, arg);
        }
    }
}
