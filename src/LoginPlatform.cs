/*
 * Routes login by app channel and reports the outcome as a boolean on the Msg_PlatformLoginResult
 * message.
 */
using UnityEngine;

public class LoginPlatform
{

    public static void Login()
    {
        // Only the case that calls LoginOPPO waits for an SDK callback; every other case,
        // including LORROFEN and the default, reports success at once.
        switch (GameData.GetInstance().GetChannel())
        {
            case AppChannel.AppStore:
                LoginPlatform.LoginSuccess();
                break;
            case AppChannel.GooglePlay:
                LoginPlatform.LoginSuccess();
                break;
            case AppChannel.OPPO:
                LoginOPPO.Login();
                break;
			case AppChannel.LORROFEN:
				LoginPlatform.LoginSuccess();
				break;
            default:
                LoginPlatform.LoginSuccess();
                break;
        }
    }

    public static void LoginSuccess()
    {
		UnsafeMsgCenter.Instance.RunListener ("Msg_PlatformLoginResult", true);
    }

    public static void LoginFailed()
    {
		UnsafeMsgCenter.Instance.RunListener ("Msg_PlatformLoginResult", false);
    }
}
