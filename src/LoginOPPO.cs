/*
 * Starts this channel's SDK login and ID request through SDKManager, and forwards the ID result to
 * LoginPlatform as login success or failure.
 */
using UnityEngine;

public class LoginOPPO {

    public static void Login()
    {
        SDKManager.LoginOppo();
    }

    public static void GetOppoID()
    {
        SDKManager.GetOppoId();
    }

    public static void GetOppoIdSuccess()
    {
		LoginPlatform.LoginSuccess ();
    }

    public static void GetOppoIdFailed()
    {
		LoginPlatform.LoginFailed ();
    }
}
