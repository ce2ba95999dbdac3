/*
 * Sends the game's client requests to its HTTP servers as form POSTs and passes each outcome to a
 * callback supplied by the caller. Nearly every public method builds an AEForm, usually stamps it
 * with the player, device and build fields from PutUserId, appends its own fields, and starts
 * HttpCoroutine with a URL and a timeout in seconds. HttpCoroutine is the one place that waits for
 * the reply. It maps transport failures, non-200 statuses and server result codes to a
 * NetResponse, and raises "Msg_BreakConnect" when the session must end. Main-server calls build
 * their URLs from SDKManager.GetIp(), while the room and match calls in the PVP2 region use the
 * static localIP and shorter timeouts. The static vertificationCode, cdk and localIP are only read
 * in this file.
 */
using System;
using AE.Net;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Coroutines are started on the instance that BaseAllSceneSingleton supplies, so they run only
/// while this component is active, and StopAllRequest cancels all of them together.
/// </summary>
public class HttpNetWork : BaseAllSceneSingleton<HttpNetWork> {
	/// <summary>
	/// When true, HttpCoroutine treats a lost network after any reply as a disconnect: it
	/// broadcasts Msg_BreakConnect and skips the callback.
	/// </summary>
	public static bool isLogin = false;
	/// <summary>
	/// Checked by HttpCoroutine before it invokes a callback. StopAllRequest sets it, but each new
	/// HttpCoroutine resets it to false on entry.
	/// </summary>
	private bool stop = false;
	/// <summary>
	/// Maps server result codes, compared as exact strings, to message text or localization terms.
	/// HttpCoroutine looks a code up here only when the reply's code is outside its success set.
	/// </summary>
	private Dictionary<string,string> errCode;
	public static bool isConnect = true;
	/// <summary>
	/// Sent in the "code" field by SpinResult, GetFreecoin, VideoCoolDown, OpenRandomGift and
	/// RequestRateReward. It is read at call time and sent even while empty. GetVertificationCode
	/// fetches a code but leaves storing it to its callback.
	/// </summary>
	public static string vertificationCode = string.Empty;
	/// <summary>
	/// Sent as cdk_code by RequestCDKeyReward, so it must be set before that call.
	/// </summary>
	public static string cdk = string.Empty;
	/// <summary>
	/// Base for every PVP2 room and game URL. Each path is appended with a leading slash, so a base
	/// B gives B/room/create.
	/// </summary>
	public static string localIP = string.Empty;

	/// <summary>
	/// Most values here are localization terms that HttpCoroutine passes through I2 Localization.
	/// The entries for 18, 19 and 21 are returned as written, with no translation. Codes 1001 and
	/// 1002 count as success in HttpCoroutine, so their entries are never chosen there.
	/// </summary>
	public HttpNetWork ():base(){
		errCode = new Dictionary<string, string> ();
		errCode.Add ("1", "You already claimed this!");
		errCode.Add ("2", "Not enough Cash");
		errCode.Add ("3", "Chest not ready");
		errCode.Add ("4", "Not enough Coins");
		errCode.Add ("500", "Verification weitongguo");
		errCode.Add ("6", "Equipment doesn't exist");
		errCode.Add ("7", "You can't unlock right now");
		errCode.Add ("8", "Unable to upgrade equipment");
		errCode.Add ("9", "Unable to upload data");
		errCode.Add ("10", "Unable to claim");
		errCode.Add("13", "Duplicate order");
		errCode.Add ("14", "Verification failed");
		errCode.Add ("18", "购买错误！");
		//兑换码错误的返回码19
		errCode.Add("19", "兑换码错误！");
		//创建角色时昵称重复返回的状态码21
		errCode.Add ("21", "角色名已存在！");
		errCode.Add ("1001", "room_not_exist");
		//房间已满
		errCode.Add ("1002", "room_full");
		//请求超时
		errCode.Add ("1003", "time out");
		//第几回合有问题，并非回合数超过数值
		errCode.Add ("1004", "error round");
		//比赛结束
		errCode.Add("1005", "game over");

	}
	/// <summary>
	/// Cancels every coroutine on this component, pending requests included, so their callbacks
	/// never run. A request started afterwards resets stop and proceeds normally.
	/// </summary>
	public void StopAllRequest(){
		stop = true;
		StopAllCoroutines ();
	}
	//检测版本
	public void GetVersion(Action<NetResponse> action){
		// PutUserId is told to leave out user_id here, but the rest of the common identity block
		// is still sent.
		AEForm form = new AEForm ();
		// Paths are joined to SDKManager.GetIp() with no separator, so that base must end where a
		// path can follow directly. The same holds for every main-server URL below.
		string url = SDKManager.GetIp () + "version";
		PutUserId (form, false);
		form.AddField ("branch", GameData.GetInstance().GetChannel().ToString());
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}

	/// <summary>
	/// Appends the identity block that main-server requests carry. It holds an optional user_id,
	/// profile name, build version, platform channel and package, branch, OS string, local address,
	/// the adjust_* and signal_* identifiers, time-zone offset, profile details and connection_id.
	/// The fields are added in place on the caller's form.
	/// </summary>
	public void PutUserId(AEForm form,bool sendId = true){
		// In this file only GetVersion and Login pass false; every other caller that uses this
		// block sends user_id.
		if(sendId){
			form.AddField ("user_id", UserData.GetInstance ().user_id);
		}
		form.AddField ("user_name", UserData.GetInstance().facebook_name);
		form.AddField ("version", GameData.GetInstance ().GetVersionName ());
		// Any platform other than Android, the editor included, reports itself as IOS with the iOS
		// package name.
		if (Application.platform == RuntimePlatform.Android) {
			form.AddField ("channel", "Android");
			form.AddField ("package", "archery.elite.shooting.free.game.android");
		}else{
			form.AddField ("channel", "IOS");
			form.AddField ("package", "archery.elite.shooting.free.game.ios");
		}
		form.AddField ("branch", GameData.GetInstance ().GetChannel ().ToString ());
		form.AddField ("device_info", SystemInfo.operatingSystem);
		// Uses the address that Unity's legacy Network.player reports for this device.
		string ipAddress = Network.player.ipAddress;

		form.AddField ("ip_address", ipAddress);
		form.AddField ("adjust_adid", UserData.GetInstance().Adid);
		form.AddField ("adjust_idfa", UserData.GetInstance().Idfa);
		form.AddField ("adjust_gps_adid", UserData.GetInstance().GpsAdid);
		// The int offset from SDKManager is sent in decimal text, so an offset of 8 goes out as
		// "8".
		int timeZoneOffset = SDKManager.GetTimeZoneOffset();
		string offSetString = timeZoneOffset.ToString ();
		form.AddField ("timezone", offSetString);
		form.AddField ("signal_id", UserData.GetInstance ().signalId);
		form.AddField ("signal_token", UserData.GetInstance ().signalToken);
		form.AddField ("sex", UserData.GetInstance ().Sex);
		form.AddField ("age", UserData.GetInstance ().Age);
		form.AddField ("email", UserData.GetInstance ().Email);
		form.AddField ("connection_id", UserData.GetInstance ().connection_id);
	}
	/// <summary>
	/// Coroutine that the caller must start itself. It fetches a public web page with a 15-second
	/// timeout and only writes the body to the log, leaving localIP unchanged.
	/// </summary>
	public IEnumerator GetLocalIp(){
		string userIp = string.Empty;
		UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Get("https://www.whatismyip.com");
		www.timeout = 15;
		yield return www.Send();
		Debug.Log("%%%%%%%" + www.downloadHandler.text);
	}
	/// <summary>
	/// Posts the form, waits for the reply, then reports one NetResponse to action. It does not do
	/// so if the request is cancelled, the callback is rejected, or the session is ended. A
	/// delegate whose Target is null, as for a static method, is never invoked. Each path that runs
	/// to its end aborts and disposes the request before leaving.
	/// </summary>
	private IEnumerator HttpCoroutine(string ip,AEForm form, Action<NetResponse> action,int timeOut = 15){
		// Cleared on every start, so an earlier StopAllRequest does not suppress this request's
		// callback.
		stop = false;
		WebRequest getData = WebRequest.Post (ip, form);
		// The timeout is in seconds. Main-server calls pass 15, most match calls pass 3 or 2, and
		// CreateRoom and GetRoomInfo keep 15.
		getData.timeout = timeOut;

		// Suspends until the request finishes or the timeout elapses.
		yield return getData.Send();

		//非WIFI对战无网络则自动断开游戏
		if (Application.internetReachability == NetworkReachability.NotReachable && isLogin) {
			UnsafeMsgCenter.Instance.RunListener ("Msg_BreakConnect", true);
			getData.Abort ();
			getData.Dispose ();
			yield break;
		}

		// Three outcomes follow: a transport error, an HTTP status other than 200, and a 200 reply
		// whose body is parsed. The first two differ only in NetResponse's last flag: true for the
		// transport error, false for the bad status.
		if (!stop && action != null && action.Target != null) {
			if (getData.isError) {
				Debug.LogError (getData.error);
				// Transport failure reports the translated "Connection error" with an empty body
				// and the last flag true.
				action (new NetResponse (true, I2.Loc.LocalizationManager.GetTermTranslation ("Connection error"), string.Empty, true));
			} else if (getData.responseCode != 200) {
				//超时细分了一下错误类型
				if (getData.responseCode == 408) {
					Debug.LogError ("TimeOut_Error: user_id: " + UserData.GetInstance ().user_id + "  interface: " + ip);
			
				} 

				// Any non-200 status, 408 included, reports the translated "Connection error" with
				// the last flag false.
				action (new NetResponse (true, I2.Loc.LocalizationManager.GetTermTranslation ("Connection error"), string.Empty, false));
			} else {
				string errorMessage = string.Empty;

				//响应体有问
				NetBaseData data = null;
				try {
					// A body that is not valid JSON throws. A null result is turned into an
					// exception so that both cases share the handler below.
					data = JsonUtility.FromJson<NetBaseData> (getData.text);
					if(data == null){
						throw new System.Exception("消息为空！！！！！！！！");
					}
				}  catch (Exception) {
					// Logs the sent form data and getData.Encrypt_Text, then reports failure with
					// the raw body attached and the last flag true.
					Debug.LogError ("Json_Error: user_id: " + UserData.GetInstance ().user_id + "  interface: " + ip
						+ "  SendData: " + getData.data + "  ReceiveData: " + getData.Encrypt_Text
					);

					action (new NetResponse (true, I2.Loc.LocalizationManager.GetTermTranslation ("Connection error"), getData.text, true));



					// This early exit skips the cleanup at the end of the method, so the request
					// is released here.
					getData.Abort ();
					getData.Dispose ();
					yield break;
				}
				// Result codes 200, 201, 1001, 1002 and 1007 count as success and leave
				// errorMessage empty. Any other code goes through the branches below before the
				// callback runs.
				if (data.code != "200"
					&& data.code != "201"
					&& data.code != "1001"
					&& data.code != "1002"
					&& data.code != "1007") {
					// Code 20 ends the session: Msg_BreakConnect is raised with null, and action
					// is never called. The connectivity path above passes true instead.
					if (data.code == "20") {
						UnityEngine.Debug.Log ("!!!!!!!!!!!!!!!!!!!!!!!!!!" + ip);
						UnsafeMsgCenter.Instance.RunListener ("Msg_BreakConnect", null);
						getData.Abort ();
						getData.Dispose ();
						yield break;
					} else if (data.code == "19" || data.code == "18" || data.code=="21") {
						errorMessage = errCode [data.code];
					} else {if (errCode.ContainsKey (data.code)) {
							errorMessage = I2.Loc.LocalizationManager.GetTermTranslation (errCode [data.code]);
						} else {
							errorMessage = I2.Loc.LocalizationManager.GetTermTranslation ("Connection error");
						}
					}
					// Logged only for codes outside the success set, after errorMessage is chosen.
					// Code 20 never reaches this line.
					Debug.LogError ("Reseponse_Error: user_id: " + UserData.GetInstance ().user_id + "  interface: " + ip
						+ "  SendData: " + getData.data + "  ReceiveData: " + getData.Encrypt_Text
						+ "  ReseponseCode: " + data.code);
				}

				// Server-level errors are still reported with the first flag false, so within
				// NetResponse only a non-empty message sets them apart from a success. The raw
				// body is passed in both cases.
				action (new NetResponse (false, errorMessage, getData.text, false));
			}
		} 

		// Normal completion, including when the callback was skipped because of stop or a null
		// target.
		getData.Abort ();
		getData.Dispose ();

	}
	//上传语言
	public void UploadLanguage(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "upload/localLanguage";
		PutUserId (form);
		// Sends the current language name from I2's LocalizationManager.
		form.AddField ("language", I2.Loc.LocalizationManager.CurrentLanguage);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//登陆发送的请求
	public void Login(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "login";
		// The OPPO channel logs in through its own path and also sends its token and ssoid.
		// LORROFEN uses the same path as the default.
		if (GameData.GetInstance().GetChannel() == AppChannel.OPPO) {
			// This channel gets its own login path and later adds its token fields. Every other
			// channel keeps the default path.
			url = SDKManager.GetIp () + "oppo/login";
		} else if (GameData.GetInstance ().GetChannel () == AppChannel.LORROFEN) {
			url = SDKManager.GetIp () + "login";
		}
		// No user_id is sent. The facebook_id, country, platform name and device_id fields are
		// added instead.
		PutUserId(form,false);
		form.AddField ("facebook_id", UserData.GetInstance().facebook_id);
		form.AddField ("country", SDKManager.GetCountry());
		// Sends the RuntimePlatform enum name, for example "Android" or "IPhonePlayer".
		form.AddField ("platform", Application.platform.ToString());
		// The same channel test as above decides whether the two channel token fields are added,
		// so they travel only with the alternate login URL.
		if (GameData.GetInstance().GetChannel() == AppChannel.OPPO) {
			form.AddField ("oppo_token", UserData.GetInstance().oppoToken);
			form.AddField ("oppo_ssoid", UserData.GetInstance().oppoSsoid);
		}
		form.AddField ("device_id", SDKManager.GetDeviceId());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//跨日登陆发送的请求
	public void GetDailyInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "reward/day/info";
		PutUserId(form);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//领取跨日登陆奖励
	public void GetDailyReward(int typ,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "reward/day/receive";
		PutUserId(form);
		form.AddField ("type", typ.ToString ());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//获取轮盘数据
	public void GetSpinInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "spin/info";
		PutUserId(form);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//回复轮盘结果
	public void SpinResult(int typr,int resource_id,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "spin";
		PutUserId(form);
		form.AddField ("type", typr.ToString ());
		form.AddField ("resource_id", resource_id.ToString ());
		// Reads the shared vertificationCode at call time, even when it is still empty.
		form.AddField ("code", HttpNetWork.vertificationCode);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//自己更改国家码
	public void CountryReplace(string country,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "country/replace";
		PutUserId(form);
		form.AddField ("country", country);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//获取五星好评信息	
	public void GetStarInfo(int t,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "star/info";
		PutUserId(form);
		form.AddField ("type", t.ToString ());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//领取五星好评奖励
	public void GetStarReward(int t,int level,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "star/receive";
		PutUserId(form);
		form.AddField ("type", t.ToString ());
		form.AddField ("level", level.ToString ());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//解锁装备
	public void UnlockEquip(int id,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "item/unLock";
		PutUserId(form);
		form.AddField ("item_id", id.ToString ());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//更换装备
	public void ChangeEquip(int id,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "item/replace";
		PutUserId(form);
		form.AddField ("item_id",id.ToString());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//强化装备
	public void UpgradeEquip(int id,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "item/levelUp";
		PutUserId(form);
		form.AddField ("item_id",id.ToString());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//金币货币解锁为解锁结果
	public void DecreaseCurrency(int id,int count,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "cash/decrement";
		PutUserId(form);
		// The id parameter goes out as the "type" field, not as an item id.
		form.AddField ("type", id.ToString ());
		form.AddField ("count",count.ToString());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//提交oppo钻石购买请求
	public void BuyCashOppo(Action<NetResponse> action,string itemId = ""){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "purchase/oppo/verification";
		PutUserId(form);
		// The order number is taken from SDKManager's current purchase state, which the purchase
		// flow must already have set.
		form.AddField("partnerOrder",SDKManager.GetInstance ().curPayOder);
		// item_id is added only when itemId is non-empty, so the default "" leaves the field out.
		if (!GameUtil.IsNullOrEmpty (itemId)) {
			form.AddField ("item_id", itemId);
		}
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//钻石购买通用接口
	public void BuyCashNormal(string rec,Action<NetResponse> action,string itemId = ""){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "purchase/cash";
		PutUserId(form);

		if (!GameUtil.IsNullOrEmpty (itemId)) {
			form.AddField ("item_id", itemId);
		}
		// On iPhone, every "+" in the receipt is replaced by "(" before sending, so "ab+c" becomes
		// "ab(c". The transaction id and a sand_box value fixed at "false" are sent with it. Other
		// platforms send the identifier and the receipt unchanged.
		if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer) {
			form.AddField ("transaction_id", SDKManager.GetInstance ().curPayOder);
			form.AddField ("identifier", SDKManager.GetInstance().curPayIdentifier);
			form.AddField ("receipt",rec.Replace ("+", "("));
			form.AddField ("sand_box", "false");
		} else {
			form.AddField ("identifier", SDKManager.GetInstance().curPayIdentifier);
			form.AddField ("receipt",rec);
		}
		// Logging only; these lines do not change the form.
		UnityEngine.Debug.Log ("user_id:" + UserData.GetInstance ().user_id);
		if (UnityEngine.Application.platform == RuntimePlatform.Android) {
			UnityEngine.Debug.Log ("channel:Android");
		} else {
			UnityEngine.Debug.Log ("channel:IOS");
		}
		UnityEngine.Debug.Log ("receipt:" + rec);
		UnityEngine.Debug.Log ("identifier:" + SDKManager.GetInstance().curPayIdentifier);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//渠道购买接口
	public void BuyCashLorrofen(Action<NetResponse> action, string itemId = ""){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "lorrofen/purchase";
		PutUserId(form);

		if (!GameUtil.IsNullOrEmpty (itemId)) {
			form.AddField ("item_id", itemId);
		}
		// Both values come from SDKManager's current purchase, not from parameters, so they must
		// be set before this call.
		form.AddField ("identifier", SDKManager.GetInstance().curPayIdentifier);
		form.AddField ("order_id", SDKManager.GetInstance().curPayOder);
		UnityEngine.Debug.Log ("identifier:" + SDKManager.GetInstance().curPayIdentifier);
		UnityEngine.Debug.Log ("orderid:" + SDKManager.GetInstance().curPayOder);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}

	/// <summary>
	/// Picks the purchase path from the app channel. The receipt argument is only used on the
	/// default path. OPPO and LORROFEN rely on SDKManager's current order and identifier.
	/// </summary>
	public void BuyCash(string rec,Action<NetResponse> action,string itemId = ""){
		if (GameData.GetInstance().GetChannel() == AppChannel.OPPO) {
			BuyCashOppo (action, itemId);
		} else if (GameData.GetInstance ().GetChannel () == AppChannel.LORROFEN) {
			BuyCashLorrofen (action, itemId);
		} else {
			BuyCashNormal (rec, action, itemId);
		}
	}
	//购买金币接口
	public void BuyCoin(int id,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "purchase/coin";
		PutUserId(form);
		form.AddField ("purchase_id", id.ToString ());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//单挑比赛入口请求
	public void EntryInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "match/info";
		PutUserId(form);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//获取单挑比赛积分
	public void GetMatchResult(int field,bool isfree,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "battle/match";
		PutUserId(form);
		form.AddField ("field", field.ToString ());
		// bool.ToString() yields "True" or "False" with a capital letter. UploadPvpResult instead
		// lowercases its result flag.
		form.AddField ("is_free",isfree.ToString());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//获取生涯积分信息
	public void GetCareerInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "career/info";
		PutUserId(form);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//获取生涯排行榜别人的数据
	public void GetRankCareerInfo(string id,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "career/playerInfo";
		PutUserId(form);
		form.AddField ("player_id",id);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//重置生成积分信息
	public void ResetCareerInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "career/reset";
		PutUserId(form);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}

	//下载特别行业商店消息
	public void GetSpecialInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "purchase/activity/info";
		PutUserId(form);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//万圣箱子相关
	public void GetHalloweenBoxInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "halloween/chest/info";
		PutUserId(form);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	public void GetCashShopInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "purchase/information";
		PutUserId(form);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}

	//获取商店折扣卡片信息	
	public void GetShopCardInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "purchase/card/info";
		PutUserId(form);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//购买商店折扣卡片
	public void BuyShopCard(int id,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "purchase/card/purchase";
		PutUserId(form);
		form.AddField ("id", id.ToString ());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	public void BuyHalloweenBox(int id,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "halloween/chest/purchase";
		PutUserId(form);
		form.AddField ("id", id.ToString ());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//获取四个箱子的消息
	public void GetBoxInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "chest/info";
		PutUserId(form);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//获取前十名的排行榜
	public void GetRankInfo(int typ,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "rank/info";
		PutUserId(form);
		form.AddField ("type", typ.ToString ());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//开启自由箱子
	public void OpenFreeMasterBox(int typ,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "chest/receive";
		PutUserId(form);
		form.AddField ("type", typ.ToString ());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//单挑箱子赢取奖励
	public void OpenMatchBox(int position,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "chest/unlock/reward";
		PutUserId(form);
		form.AddField ("position_id", position.ToString ());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//快速解锁箱子
	public void QuickOpenBox(int chest_id, int cash,Action<NetResponse> action){
		AEForm form = new AEForm ();
		// This differs from QuikOpenBox below. It posts chest_id and cash to box/unlock/atOnce,
		// while QuikOpenBox posts position and cash to chest/unlock/atOnce.
		string url = SDKManager.GetIp () + "box/unlock/atOnce";
		PutUserId(form);
		form.AddField ("cash", cash.ToString());
		form.AddField ("chest_id", chest_id.ToString ());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//开启视频箱子
	public void OpenVideoBox(int itemid,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "reward/videoBox/receive";
		PutUserId(form);
		form.AddField ("item_id", itemid.ToString ());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//解锁箱子倒计时更改为0
	public void UnlockBox(int position,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "chest/coolDown";
		PutUserId(form);
		form.AddField ("position", position.ToString ());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//解锁箱子快速的请求
	public void QuikOpenBox(int position,int cash,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "chest/unlock/atOnce";
		PutUserId(form);
		form.AddField ("position", position.ToString ());
		form.AddField ("cash", cash.ToString ());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//开局传的结果
	public void UploadPvpOneRoundResult(string s,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "battle/upload";
		PutUserId(form);
		// s is sent as given under data, so serialising it is the caller's job.
		form.AddField ("data", s);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//单挑结果
	public void UploadPvpResult(string code,int match_id,bool win,int round,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "battle/result/upload";
		PutUserId(form);
		form.AddField ("round",round.ToString());
		form.AddField ("match_id", match_id.ToString ());
		// Lowercased so the server receives "true" or "false".
		form.AddField ("result",win.ToString().ToLower());
		form.AddField ("code", code);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//获取免费获取金币的信息
	public void GetFreecoinInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "reward/freeCoin/info";
		PutUserId(form);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//领取免费获取的金币
	public void GetFreecoin(int t,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "reward/freeCoin";
		PutUserId(form);
		form.AddField ("type", t.ToString ());
		// Like SpinResult, this reads vertificationCode at call time.
		form.AddField ("code", HttpNetWork.vertificationCode);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//获取邮件消息
	public void GetInboxInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "reward/inbox/info";
		PutUserId(form);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//领取邮件奖励
	public void GetInboxReward(string id,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "reward/inbox/receive";
		PutUserId(form);
		form.AddField ("id", id);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//跨日登录与推送后的重置
	public void GetLevelInfo(int t,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "checkpoint/info";
		PutUserId(form);
		form.AddField ("type", t.ToString ());
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//上传关卡信息
	public void UploadLevelInfo(int t,string data,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "checkpoint/upload";
		PutUserId(form);
		form.AddField ("type", t.ToString ());
		form.AddField ("data", data);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//关卡结算的请求
    public void UploadFail(Action<NetResponse> action)
    {
        AEForm form = new AEForm();
        string url = SDKManager.GetIp() + "checkpoint/upload/fail";
        PutUserId(form);
        StartCoroutine(HttpCoroutine(url, form, action, 15));
    }
	//上传反馈
	public void FeedBack(string name,string email,string content,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "feedback";
		PutUserId(form);
		form.AddField ("name", name);
		form.AddField ("email", email);
		form.AddField ("content", content);
		StartCoroutine(HttpCoroutine (url, form, action, 15));
	}
	//心跳接口
	public void HeartBeat(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "heartbeat";
		PutUserId(form);
		StartCoroutine(HttpCoroutine(url, form, action, 15));
	}

	/// <summary>
	/// Fetches a new code. The reply goes only to action, so storing it in vertificationCode is
	/// left to the callback.
	/// </summary>
	public void GetVertificationCode(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "verificationCode";
		PutUserId(form);
		StartCoroutine(HttpCoroutine(url, form, action, 15));
	}

	//单挑结束看视频
	public void PvpOverVideo(string code,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "reward/match/freeCoin";
		PutUserId(form);
		form.AddField ("code", code);
		StartCoroutine(HttpCoroutine(url, form, action, 15));
	}
	//职业箱子
	public void SingleVideo(string code,Action<NetResponse> action){
		// Builds exactly the same request as PvpOverVideo: the same endpoint and the same fields.
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "reward/match/freeCoin";
		PutUserId(form);
		form.AddField ("code", code);
		StartCoroutine(HttpCoroutine(url, form, action, 15));
	}
	//分享视频
	public void ShareReward(string code,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "reward/deeplink";
		PutUserId(form);
		form.AddField ("code", code);
		StartCoroutine(HttpCoroutine(url, form, action, 15));
	}
	//钻石解锁视频冷却
	public void VideoCoolDown(string pos,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "chest/coolDown/video";
		PutUserId(form);
		// code here is the shared vertificationCode, while pos is sent unchanged under position.
		form.AddField ("code", vertificationCode);
		form.AddField ("position", pos);
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}
	//上传头像
	public void UploadHead(int headId,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "head/image/upload";
		PutUserId(form);
		form.AddField ("head_id", headId.ToString ());
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}

	//打开随机礼包
	public void OpenRandomGift(int typ,int cash,string item_id,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "reward/random/receive";
		PutUserId(form);
		form.AddField ("code", vertificationCode);
		form.AddField ("type", typ.ToString ());
		form.AddField ("item_id", item_id);
		// cash is sent under the name cost_cash.
		form.AddField ("cost_cash", cash.ToString ());
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}

	//弹出活动给出时间内弹出
	public void UploadSpecialPop(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "special/chest";
		PutUserId(form);
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}

	//获取随机礼包数据
	public void GetRandomGiftInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "chest/dayActive/info";
		PutUserId(form);
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}
	//公告远程化
	public void GetAnnouncementInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "notice/info";
		// Adds the current I2 language before the common PutUserId block.
		form.AddField ("language", I2.Loc.LocalizationManager.CurrentLanguage);
		PutUserId(form);
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}
	//公共化远程邮件
	public void GetEmailListInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "email/info";
		form.AddField ("language", I2.Loc.LocalizationManager.CurrentLanguage);
		PutUserId(form);
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}
	//删除邮件
	public void DeleteEmail(string list,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "email/delete";
		PutUserId(form);
		// list is passed through unchanged; its format is whatever the caller built.
		form.AddField ("delete_list", list);
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}
	//读取邮件
	public void ReadEmail(string list,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "email/read";
		PutUserId(form);
		form.AddField ("read_list", list);
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}

	//获取邮件奖励
	public void GetEmailReward(string list,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "email/receive";
		PutUserId(form);
		form.AddField ("receive_list", list);
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}
		
	//WIFI对战数据结算
	public void UploadWifiPvpResult(string winner,string loser,int bet,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "upload/wifpvp/coin";

		// Skips PutUserId and sends only user_id, connection_id and version from the common set,
		// followed by the match fields.
		form.AddField ("user_id",UserData.GetInstance ().user_id.ToString());
		form.AddField ("connection_id",UserData.GetInstance ().connection_id);
		form.AddField ("version",GameData.GetInstance ().GetVersionName());
		form.AddField ("winner_id",winner);
		form.AddField ("lose_id",loser);
		form.AddField ("bet",bet.ToString());
		// Prefers the code already in use in VerifyCodeCache. Only when that is empty does it ask
		// GetCode() for one.
		if (VerifyCodeCache.GetInstance ().usingCode != string.Empty) {
			form.AddField ("code", VerifyCodeCache.GetInstance ().usingCode);
		} else {
			form.AddField ("code", VerifyCodeCache.GetInstance ().GetCode());
		}
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}
	/// <summary>
	/// Like the other challenge calls below, this sends a minimal identity set of user_id, version
	/// and connection_id instead of PutUserId.
	/// </summary>
	public void RequestChallengeCareer(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "challenge/career";
		form.AddField ("user_id",UserData.GetInstance ().user_id.ToString());
		form.AddField ("version",GameData.GetInstance ().GetVersionName());
		form.AddField ("connection_id",UserData.GetInstance ().connection_id);
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}
	public void RequestChallengeResult(string code,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "challenge/info";
		form.AddField ("user_id",UserData.GetInstance ().user_id.ToString());
		form.AddField ("connection_id",UserData.GetInstance ().connection_id);
		form.AddField ("version",GameData.GetInstance ().GetVersionName());
		form.AddField ("challenge_id",code);
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}
	public void UploadShareData(string data,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "upload/challenge/info";
		form.AddField ("user_id",UserData.GetInstance ().user_id.ToString());
		form.AddField ("connection_id",UserData.GetInstance ().connection_id);
		form.AddField ("version",GameData.GetInstance ().GetVersionName());
		form.AddField ("data",data);
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}
	public void UploadChallengeResult(string data,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "upload/challenge/result";
		form.AddField ("user_id",UserData.GetInstance ().user_id.ToString());
		form.AddField ("connection_id",UserData.GetInstance ().connection_id);
		form.AddField ("version",GameData.GetInstance ().GetVersionName());
		// challenge_id is read from OneVsOneGameConfig at call time, not passed in.
		form.AddField ("challenge_id",OneVsOneGameConfig.challenge_id);
		form.AddField ("data",data);
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}

	public void UploadError(string inter,string sendData,string sendEncryptData,string receiveData,Action<NetResponse> action){
	}



	#region PVP2
	//创建房间消息
	public void CreateRoom(int bet,Action<NetResponse> action){
		AEForm form = new AEForm ();
		// Room calls go to localIP rather than the main server, and none of them use PutUserId.
		string url = localIP + "/room/create";


		Debug.Log ("SERVER_IP: " + url);
		form.AddField ("user_id",UserData.GetInstance ().user_id);
		form.AddField ("user_name",UserData.GetInstance().user_name);
		form.AddField ("facebook_id",UserData.GetInstance ().facebook_id);
		form.AddField ("device_id",SDKManager.GetDeviceId());
		form.AddField ("bow",UserData.GetInstance ().EquipedBowId.ToString ());
		form.AddField ("arrow",UserData.GetInstance().EquipedArrowId.ToString());
		form.AddField ("sight",UserData.GetInstance ().EquipedSightId.ToString ());
		form.AddField ("head", UserData.GetInstance ().selectHead.ToString ());
		// The creator always registers as Player1 with index 1, while JoinRoom registers as
		// Player2 with index 2.
		form.AddField ("name", "Player1");
		form.AddField ("player_index","1");
		form.AddField ("total_coin",UserData.GetInstance().GetCoin().ToString());
		form.AddField ("bet",bet.ToString());
		// Reads OneVsOneGameConfig.curEntry, which must be set before a room is created or joined.
		form.AddField ("entry_id",OneVsOneGameConfig.curEntry.id.ToString());
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}
	//获取房间信息
	public void GetRoomInfo(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = localIP + "/room/info";
		form.AddField ("user_id",UserData.GetInstance ().user_id);
		form.AddField ("user_name",UserData.GetInstance().user_name);
		form.AddField ("facebook_id",UserData.GetInstance ().facebook_id);
		form.AddField ("device_id",SDKManager.GetDeviceId());
		form.AddField ("bow",UserData.GetInstance ().EquipedBowId.ToString ());
		form.AddField ("arrow",UserData.GetInstance().EquipedArrowId.ToString());
		form.AddField ("sight",UserData.GetInstance ().EquipedSightId.ToString ());
		form.AddField ("head", UserData.GetInstance ().selectHead.ToString ());
		// From here on, the player's index comes from RealPVPGameData.my_index rather than a fixed
		// value.
		form.AddField ("player_index",RealPVPGameData.my_index.ToString());
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}
	//加入房间
	public void JoinRoom(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = localIP + "/room/join";

		Debug.Log ("SERVER_IP: " + url);
		form.AddField ("user_id",UserData.GetInstance ().user_id);
		form.AddField ("user_name",UserData.GetInstance().user_name);
		form.AddField ("facebook_id",UserData.GetInstance ().facebook_id);
		form.AddField ("device_id",SDKManager.GetDeviceId());
		form.AddField ("bow",UserData.GetInstance ().EquipedBowId.ToString ());
		form.AddField ("arrow",UserData.GetInstance().EquipedArrowId.ToString());
		form.AddField ("sight",UserData.GetInstance ().EquipedSightId.ToString ());
		form.AddField ("head", UserData.GetInstance ().selectHead.ToString ());
		form.AddField ("name", "Player2");
		form.AddField ("player_index","2");
		form.AddField ("total_coin",UserData.GetInstance().GetCoin().ToString());
		form.AddField ("entry_id",OneVsOneGameConfig.curEntry.id.ToString());
		// Joining, quitting, readiness and the room heartbeat use a 3-second timeout, shorter than
		// the 15 seconds used for creation.
		StartCoroutine (HttpCoroutine (url, form, action, 3));

	}
	//退出房间
	public void QuitRoom(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = localIP + "/room/quit";
		form.AddField ("player_index",RealPVPGameData.my_index.ToString());
		// Sends only the player index, with no identity fields.
		StartCoroutine (HttpCoroutine (url, form, action, 3));
	}
	//准备
	public void ReadyRoom(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = localIP + "/room/ready";
		form.AddField ("user_id",UserData.GetInstance ().user_id);
		form.AddField ("user_name",UserData.GetInstance().user_name);
		form.AddField ("facebook_id",UserData.GetInstance ().facebook_id);
		form.AddField ("device_id",SDKManager.GetDeviceId());
		form.AddField ("bow",UserData.GetInstance ().EquipedBowId.ToString ());
		form.AddField ("arrow",UserData.GetInstance().EquipedArrowId.ToString());
		form.AddField ("sight",UserData.GetInstance ().EquipedSightId.ToString ());
		form.AddField ("head", UserData.GetInstance ().selectHead.ToString ());
		form.AddField ("player_index",RealPVPGameData.my_index.ToString());
		StartCoroutine (HttpCoroutine (url, form, action, 3));

	}
	//心跳接口
	public void PvpHeartBeat(Action<NetResponse> action){
		AEForm form = new AEForm ();
		// Carries only user_id, facebook_id, device_id and the player index, without the equipment
		// fields that GetRoomInfo and ReadyRoom send.
		string url = localIP + "/room/heartbeat";
		form.AddField ("user_id",UserData.GetInstance ().user_id);
		form.AddField ("facebook_id",UserData.GetInstance ().facebook_id);
		form.AddField ("device_id",SDKManager.GetDeviceId());
		form.AddField ("player_index",RealPVPGameData.my_index.ToString());

		StartCoroutine (HttpCoroutine (url, form, action, 3));

	}
	//游戏中准备
	public void PvpGameReady(Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = localIP + "/game/ready";
		form.AddField ("user_id",UserData.GetInstance ().user_id);
		form.AddField ("facebook_id",UserData.GetInstance ().facebook_id);
		form.AddField ("device_id",SDKManager.GetDeviceId());
		form.AddField ("player_index",RealPVPGameData.my_index.ToString());


		// In-game calls from here to the end of the region use a 2-second timeout.
		StartCoroutine (HttpCoroutine (url, form, action, 2));

	}
	//单局比赛结果
	public void UploadOneShotGrade(OneRoundShotDataPvP data,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = localIP + "/game/upload";
		// The whole OneRoundShotDataPvP object is serialised by JsonUtility and set as the form
		// data, so only the fields JsonUtility serialises reach the server.
		form.SetData ( JsonUtility.ToJson (data));
		StartCoroutine (HttpCoroutine (url, form, action, 2));
	}

	//获取另外的玩家的比赛结果
	public void GetOtherPlayerData(OneRoundShotDataPvP data,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = localIP + "/game/getPlayerData";
		// Sends the same JSON body shape as UploadOneShotGrade, to a different path.
		form.SetData ( JsonUtility.ToJson (data));
		StartCoroutine (HttpCoroutine (url, form, action, 2));
	}
	//发送表情
	public void SendEmoji(int emoji,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = localIP + "/game/emoji";
		// Sends the emoji id in decimal text along with the player index.
		form.AddField ("player_index", RealPVPGameData.my_index.ToString ());
		form.AddField ("emoji", emoji.ToString ());
		StartCoroutine (HttpCoroutine (url, form, action, 2));
	}
	//那面是否结束
	public void RequestWifiResult(Action<NetResponse> action){
	 	AEForm form = new AEForm ();
		string url = localIP + "/game/isFinished";
		form.AddField ("player_index", RealPVPGameData.my_index.ToString ());
		StartCoroutine (HttpCoroutine (url, form, action, 2));
	}

	#endregion

	/// <summary>
	/// Posts a fixed set of callback fields to the main server's callback path, with the given
	/// identifier and order number filled in. It sets no timeout, and the reply is not read.
	/// </summary>
	public IEnumerator Test_PostOder_Coroutine(string identifier, string oder)
	{
		WWWForm form = new WWWForm ();
		string ip = SDKManager.GetIp () + "lorrofen/callback";

		string s = "{\"sign\": \"a5cf6a986640142fc89beec9ab65b524\", \"extra\": \"archery.elite.shooting.free.game.android.199\", \"channel\": \"oppo\", \"orderId\": \"2893251542986079\", \"notifyId\": \"N201811231514470050868567\", \"signType\": \"MD5\", \"payAmount\": \"12\", \"sdkOrderId\": \"GC201811231514404230500200000\", \"productName\": \"点券礼包\"}";
		form.AddField("sign", "a5cf6a986640142fc89beec9ab65b524");
		form.AddField("extra", identifier);
		form.AddField("channel", "lorrofen");
		form.AddField("orderId", oder);
		form.AddField("notifyId", "N201811231514470050868567");
		form.AddField("signType", "MD5");
		form.AddField("payAmount", "12");
		form.AddField("sdkOrderId", "GC201811231514404230500200000");
		form.AddField("productName", "productName");
		UnityWebRequest req = UnityWebRequest.Post(ip, form);
		yield return req.Send();
	}

	public void Test_PostOder(string identifier, string oder){
		// No callback reports the outcome of this request.
		StartCoroutine(Test_PostOder_Coroutine(identifier, oder));
	}


	//请求CDKey兑换奖励
	public void RequestCDKeyReward(string pro,Action<NetResponse> action) {
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "lorrofen/cdk/reward";
		PutUserId(form);
		// cdk_code comes from the static cdk, while pro is sent as product_id.
		form.AddField ("cdk_code", cdk);
		form.AddField ("product_id", pro);
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}


	//请求给评分
	public void RequestRateReward(Action<NetResponse> action) {
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "lorrofen/star/reward";
		PutUserId (form);
		// Sends the shared vertificationCode as read at call time.
		form.AddField ("code", vertificationCode);
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}

	//请求重命名
	public void RequestRename(string nickName,Action<NetResponse> action){
		AEForm form = new AEForm ();
		string url = SDKManager.GetIp () + "alter/name";
		PutUserId (form);
		// nickName is sent unchanged under name, along with the common PutUserId block.
		form.AddField ("name", nickName);
		StartCoroutine (HttpCoroutine (url, form, action, 15));
	}
}
