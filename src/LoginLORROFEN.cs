/*
 * Starts this channel's login through SDKManager and forwards its success or failure callbacks to
 * LoginPlatform, logging each step.
 */
using UnityEngine;

public class LoginLORROFEN{
	
	public static void Login(){

		Debug.Log ("LORROFEN:调用云步登陆");
		SDKManager.LoginLorroFen();
	}

	public static void LoginFailed(){
		Debug.Log ("LORROFEN:云步登陆失败");
		LoginPlatform.LoginFailed ();
	}

	public static void LoginSuccess(){
		Debug.Log ("LORROFEN:云步登陆成功");
		LoginPlatform.LoginSuccess ();
	}
}
