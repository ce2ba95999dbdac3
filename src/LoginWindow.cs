/*
 * Drives the login screen, from first display to handing the player off to the next window or
 * scene. Awake registers three message handlers, preloads the Home or Guide window, stops
 * heartbeat and server listeners, and clears cached session data in UserData and HttpNetWork.
 * After the fade-in, OnDidEnter starts a chain of calls: fetch the announcement, check the
 * version, then JudgeLogin picks Facebook, platform, automatic or offline login from the channel
 * and the firstLogin, AutoLog and OfflineLog flags. A successful server login in OnLogin fills
 * UserData, uploads any stored PVP result, and then EnterLogic opens Home, the guide game or a
 * deeplinked challenge. Every network failure along the way pushes a tips dialog whose buttons
 * re-enter this chain. OnDidExit removes the handlers that Awake registered.
 */
using DG.Tweening;
using Facebook.Unity;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each asynchronous step reports back through a callback on this instance, so the instance must
/// stay alive until one of the hand-off paths runs PopWindow, ClearAllWindow or OnClickOffline.
/// </summary>
public class LoginWindow :BaseWindow
{
 /// <summary>
 /// Loading indicator. Every login attempt shows it and hides BtnFB and BtnGuest, and every failure
 /// path that lets the player choose again hides it and shows the buttons.
 /// </summary>
 public GameObject circle;

    public GameObject BtnFB;

    public GameObject BtnGuest;

    private Vector2 logoTxtPos = new Vector2(37,13);

    private Vector2 logoArrowPos = new Vector2(-3, 217);

    private int retryTime;

    /// <summary>
    /// Counts failed server logins in OnLogin. The third and later failures switch the dialog from
    /// Play offline/Retry to Exit/Play offline.
    /// </summary>
    private int reconnectTime;

    /// <summary>
    /// Read only by JudgeLogin, and only when firstLogin is false. AutoLog is checked before
    /// OfflineLog, so it wins when both are set.
    /// </summary>
    public bool AutoLog;

    public bool OfflineLog;

    /// <summary>
    /// Static, so its value outlives this window instance. While it is true, JudgeLogin always
    /// starts a platform login instead of using AutoLog, OfflineLog or the buttons.
    /// </summary>
    public static bool firstLogin = true;

    /// <summary>
    /// The handlers registered here must be removed with the same delegates in OnDidExit. Otherwise
    /// a later message could call into a login window that has already been removed.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        UnsafeMsgCenter.Instance.Register("Msg_AcceptLicense", OnAccept);
        UnsafeMsgCenter.Instance.Register("Msg_LoginContinue", OnContinueLogin);
        //云步登陆回调监听
        UnsafeMsgCenter.Instance.Register("Msg_PlatformLoginResult", OnPlatformLogin);

        // When CompleteGuide is 1 the guide is finished, and EnterLogic will push Home. Otherwise
        // it loads the guide game, so this preloads the window that will likely be needed next.
        if (PlayerPrefs.GetInt("CompleteGuide", 0) == 1)
        {
            UIManager.Instance.Preload(UIWindowName.Home);
        }
        else
        {
            UIManager.Instance.Preload(UIWindowName.Guide);
        }

        GameShare.player1Tex = null;

        // Network listeners are stopped first and per-session caches are set to null. The next
        // successful login then refills them, and JudgeLogin treats a null announcementData as no
        // server information.
        UnsafeMsgCenter.Instance.RunListener("Msg_StopHeart", null);
        UnsafeMsgCenter.Instance.RunListener("Msg_StopHeartBeat", null);
        UnsafeMsgCenter.Instance.RunListener("Msg_StopServer", null);
        OneVsOneGameConfig.battleData = null;
        HttpNetWork.isLogin = false;
        LobbyWindow.canTouch = true;
        UserData.GetInstance().dailyData = null;
        UserData.GetInstance().day_active = false;
        UserData.GetInstance().randomData = null;
        UserData.GetInstance().normalAnnoucementPoped = false;
        UserData.GetInstance().announcementData = null;
        UserData.GetInstance().inboxData = null;
        // Pending HTTP requests are dropped, so callbacks from an earlier session do not arrive at
        // this new screen.
        HttpNetWork.GetInstance().StopAllRequest();
    }

    public override void Start()
    {
        base.Start();
    }

    void Update()
    {
    }

    /// <summary>
    /// Input stays blocked through the fade-in and is enabled again in OnDidEnter. OnPause,
    /// OnResume and OnExit toggle the same flag.
    /// </summary>
    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        // Alpha is reset to 0, so the 0.3 second linear fade always starts from fully transparent.
        // WaitForCompletion keeps the coroutine, and so OnDidEnter, waiting until the tween ends.
        canvasGroup.alpha = 0;
        yield return canvasGroup.DOFade(1, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidEnter()
    {
        canvasGroup.interactable = true;
        MicData data = new MicData("lobby_bgm",true);
        UnsafeMsgCenter.Instance.RunListener("PLAY_LobbyBGM", data);
        // With a network the chain is announcement, then version, then OnAccept, then JudgeLogin.
        // Without one it jumps to DidGetVersion, and JudgeLogin then shows the network error
        // dialog.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            GetAnnouncementInfo();
        }
        else
        {
            DidGetVersion();
        }
    }

    public override void OnPause()
    {
        canvasGroup.interactable = false;
    }

    public override void OnResume()
    {
        canvasGroup.interactable = true;
    }

    public override void OnExit()
    {
        canvasGroup.interactable = false;
    }
	
	public override IEnumerator ExitAnimatoion()
    {
        yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }
	

    /// <summary>
    /// Mirrors the registrations in Awake, then drops this window from the UI manager's registry.
    /// </summary>
    public override void OnDidExit()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_AcceptLicense", OnAccept);
        UnsafeMsgCenter.Instance.Remove("Msg_LoginContinue", OnContinueLogin);
        UnsafeMsgCenter.Instance.Remove("Msg_PlatformLoginResult", OnPlatformLogin);
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {

    }

    /// <summary>
    /// Entry point for offline play, used by several dialog buttons. It clears the login flag, then
    /// chooses Home or the guide game by IsAgreePolicy, while EnterLogic decides by the
    /// CompleteGuide preference.
    /// </summary>
    public void OnClickOffline()
    {
        if (HttpNetWork.isLogin)
        {
            HttpNetWork.isLogin = false;
        }
        SDKManager.GetInstance().BindTimeManager();
        if (SDKManager.IsAgreePolicy())
        {
            // PopWindow(true) removes this login window before Bg, Top and Home are stacked. The
            // callback opens Home on its Match page.
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.Bg);
            UIManager.Instance.PushWindow(UIWindowName.Top);
            UIManager.Instance.PushWindow(UIWindowName.Home, false, true, (BaseWindow win)=> {
                HomeWindow window = win as HomeWindow;
                window.page = HomePageEnum.Match;
            });
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("CLOSE_MENU", null);
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.ClearAllWindow();
            UIManager.Instance.PushWindow(UIWindowName.Loading);
            // The guide game prefab is instantiated and parented under the current scene root.
            // SetParent with true keeps its world position.
            ManagerScene.CurSceneController = GameObject.Instantiate(Resources.Load("prefab/gamelogic/guideGame")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, true);
        }
    }

    /// <summary>
    /// With a Facebook token already present, the token's user ID is stored and the server login
    /// starts at once. Otherwise the Facebook SDK asks for the five listed read permissions and
    /// answers in OnLoginResult.
    /// </summary>
    public void OnClickFB()
    {
        circle.SetActive(true);
        BtnFB.SetActive(false);
        BtnGuest.SetActive(false);

        if (FB.IsLoggedIn)
        {
            UserData.GetInstance().facebook_id = AccessToken.CurrentAccessToken.UserId;
            HttpNetWork.GetInstance().Login(OnLogin);
        }
        else
        {
            List<string> permissions = new List<string>();
            permissions.Add("public_profile");
            permissions.Add("email");
            permissions.Add("user_friends");
            permissions.Add("user_gender");
            permissions.Add("user_birthday");
            Facebook.Unity.FB.LogInWithReadPermissions(permissions, OnLoginResult);
        }
    }

    /// <summary>
    /// The guest button does not call the game server directly. It starts the platform login, and
    /// the server login follows in GuestLogin once Msg_PlatformLoginResult reports true.
    /// </summary>
    public void OnClickGuest()
    {
        circle.SetActive(true);
        BtnFB.SetActive(false);
        BtnGuest.SetActive(false);
        LogIn();
    }
    /// <summary>
    /// Direct server login. It also serves as the Retry button target in the OnLogin failure
    /// dialogs, which is why it repeats the indicator and button setup.
    /// </summary>
    public void GuestLogin()
    {
        Debug.Log("我们自己的登陆");
        circle.SetActive(true);
        BtnFB.SetActive(false);
        BtnGuest.SetActive(false);
        HttpNetWork.GetInstance().Login(OnLogin);
    }
    public void OnClickCancel()
    {
        SDKManager.Exit();
    }

    /// <summary>
    /// Same result as a license acceptance: it records the preference and runs JudgeLogin.
    /// </summary>
    void DidGetVersion()
    {
        OnAccept(null);
    }

    //获取公告并执行后续操作
    void GetAnnouncementInfo()
    {
        // The response goes to OnGetAnnouncement, which continues the chain or stops on a server
        // shutdown notice.
        HttpNetWork.GetInstance().GetAnnouncementInfo(OnGetAnnouncement);
    }

    /// <summary>
    /// Decision point for how to log in. For example, on channel LORROFEN with firstLogin false,
    /// AutoLog false and OfflineLog true, it calls OnClickOffline. With both flags false, only the
    /// guest button is shown there, while other channels show both buttons.
    /// </summary>
    void JudgeLogin()
    {
        canvasGroup.interactable = true;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // When online, a missing announcement (never fetched since Awake cleared it) or a
            // server stop sends the player offline without trying to log in.
            if (UserData.GetInstance().announcementData == null || UserData.GetInstance().announcementData.stop_server)
            {
                OnClickOffline();
                return;
            }
        }
        else
        {
            // No network: a dialog offers Exit or Play offline, and no login is tried.
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) => {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                window.SetTipInfo(LocalizationManager.GetTermTranslation("Network error!can not connect to server!"), LocalizationManager.GetTermTranslation("Exit"), LocalizationManager.GetTermTranslation("Play offline"));
                window.OnClickLeftButton = OnClickCancel;
                window.OnClickRightButton = OnClickOffline;
            });
            return;
        }
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            if (firstLogin)
            {
                circle.SetActive(true);
                BtnFB.SetActive(false);
                BtnGuest.SetActive(false);
                LogIn();
            }
            else if (AutoLog)
            {
                HttpNetWork.GetInstance().Login(OnLogin);
            }
            else if (OfflineLog)
            {
                OnClickOffline();
            }
            else
            {
                circle.SetActive(false);
                BtnFB.SetActive(false);
                BtnGuest.SetActive(true);
            }
        }
        else
        {
            if (firstLogin)
            {
                circle.SetActive(true);
                BtnFB.SetActive(false);
                BtnGuest.SetActive(false);
                // Both branches end in OnInitComplete. ActivateApp is called only when the SDK was
                // already initialised, because FB.Init calls OnInitComplete itself.
                if (Facebook.Unity.FB.IsInitialized)
                {
                    Facebook.Unity.FB.ActivateApp();
                    OnInitComplete();
                }
                else
                {
                    Facebook.Unity.FB.Init(OnInitComplete, OnHideUnity);
                }
            }
            else if (AutoLog)
            {
                HttpNetWork.GetInstance().Login(OnLogin);
            }
            else if (OfflineLog)
            {
                OnClickOffline();
            }
            else
            {
                circle.SetActive(false);
                BtnFB.SetActive(true);
                BtnGuest.SetActive(true);
            }
        }
       
    }

    /// <summary>
    /// Handler for Msg_LoginContinue. It reruns the login decision from the current flags and
    /// cached announcement.
    /// </summary>
    void OnContinueLogin(System.Object data)
    {
        JudgeLogin();
    }
    void OnAccept(System.Object data)
    {
        // Writes firstinstall as 0 every time, before deciding how to log in.
        PlayerPrefs.SetInt("firstinstall", 0);
        JudgeLogin();
    }
    void OnHideUnity(bool isGameShown)
    {

    }
    /// <summary>
    /// Stores the Facebook user ID when a token exists. Both branches go on to the same platform
    /// login, so an expired or missing token does not stop it.
    /// </summary>
    void OnInitComplete()
    {
        if (FB.IsLoggedIn)
        {
            Debug.Log("FFFFFFF-----InitComplete-----" + AccessToken.CurrentAccessToken.UserId);
            UserData.GetInstance().facebook_id = AccessToken.CurrentAccessToken.UserId;
            LogIn();
        }
        else
        {
            Debug.Log("FFFFFFF-----InitComplete-----" + "过期或者首次登陆");
            LogIn();
        }
    }

    public void LogIn()
    {
        LoginPlatform.Login();
    }
    //云步登陆回调
    void OnPlatformLogin(System.Object data)
    {
        // The message payload must be a boxed bool, or this cast throws. On false, Invoke calls
        // LogIn by name after 0.5 seconds, so renaming LogIn breaks the retry. It repeats as long
        // as the platform keeps reporting failure.
        bool b = (bool)data;
        Debug.Log("LORROFEN:Login " + b);
        if (b)
        {
            GuestLogin();
        }
        else
        {
            Invoke("LogIn", 0.5f);
        }
    }

    /// <summary>
    /// Errors and cancellations return the player to the button choice. Only a successful result
    /// with a live session stores the user ID and starts the server login.
    /// </summary>
    void OnLoginResult(ILoginResult res)
    {
        if (!string.IsNullOrEmpty(res.Error))
        {
            Debug.Log("FFFFFFF-----LOGIN-----" + res.Error);
            circle.SetActive(false);
            BtnFB.SetActive(true);
            BtnGuest.SetActive(true);
            return;
        }
        else if (res.Cancelled)
        {
            Debug.Log("FFFFFFF-----LOGIN-----" + "CANCEL");
            circle.SetActive(false);
            BtnFB.SetActive(true);
            BtnGuest.SetActive(true);
            return;
        }

        if (Facebook.Unity.FB.IsLoggedIn)
        {
            UserData.GetInstance().facebook_id = res.AccessToken.UserId;
            HttpNetWork.GetInstance().Login(OnLogin);
        }
        else
        {
            circle.SetActive(false);
            BtnFB.SetActive(true);
            BtnGuest.SetActive(true);
        }
    }
    /// <summary>
    /// Example of a transport error: the first and second failures set reconnectTime to 1 and 2 and
    /// offer Play offline or Retry (GuestLogin). The third sets it to 3, which is above 2, so only
    /// Exit or Play offline is offered.
    /// </summary>
    void OnLogin(NetResponse data)
    {
        if (data.IsError)
        {
            reconnectTime++;
            if (reconnectTime > 2)
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) => {
                    TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                    window.SetTipInfo(LocalizationManager.GetTermTranslation("Network error!can not connect to server!"), LocalizationManager.GetTermTranslation("Exit"), LocalizationManager.GetTermTranslation("Play offline"));
                    window.OnClickLeftButton = OnClickCancel;
                    window.OnClickRightButton = OnClickOffline;
                });
            }
            else
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) => {
                    TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                    window.SetTipInfo(LocalizationManager.GetTermTranslation("Network error!can not connect to server!"), LocalizationManager.GetTermTranslation("Play offline"), LocalizationManager.GetTermTranslation("Retry"));
                    window.OnClickLeftButton = OnClickOffline;
                    window.OnClickRightButton = GuestLogin;
                });
            }
        }
        else
        {
            NetBaseData notba = JsonUtility.FromJson<NetBaseData>(data.Data);
            // A reply whose code is not "200" offers offline play or a manual Retry.
            if(notba.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) => {
                    TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                    window.SetTipInfo(LocalizationManager.GetTermTranslation("Network error!can not connect to server!"), LocalizationManager.GetTermTranslation("Play offline"), LocalizationManager.GetTermTranslation("Retry"));
                    window.OnClickLeftButton = OnClickOffline;
                    window.OnClickRightButton = GuestLogin;
                });
                return;
            }
            // These steps run only after a code-200 reply. dailyData is cleared before
            // JsonToUserData, so stale daily data from an earlier account is not kept.
            HttpNetWork.isLogin = true;
            UserData.GetInstance().dailyData = null;
            UserData.GetInstance().JsonToUserData(data.Data);
            SDKManager.GetInstance().BindTimeManager();
            BuglyAgent.SetUserId(UserData.GetInstance().user_id);
            // The key holds the user ID, so the event is sent once per account on this device. For
            // example, user_id "42" uses key "start42": the first login reads 0, writes 1 and
            // sends the event, and later logins skip it.
            if (PlayerPrefs.GetInt("start" + UserData.GetInstance().user_id, 0) == 0)
            {
                PlayerPrefs.SetInt("start" + UserData.GetInstance().user_id, 1);
                Statistics.Adjust_Event("b7p6zu");
            }
            // Starts the heartbeat and language upload only now, after isLogin is true and user
            // data is loaded.
            UnsafeMsgCenter.Instance.RunListener("Msg_StartHeart", null);
            UnsafeMsgCenter.Instance.RunListener("Msg_UploadLanguage", null);
            RestorePvpLogic();
        }

    }

    /// <summary>
    /// A PVP result saved on the device blocks the normal entry until it is dealt with. A field of
    /// 0 means nothing is pending. An empty code means one must be fetched first. Otherwise the
    /// stored code is used to upload the result directly.
    /// </summary>
    void RestorePvpLogic()
    {
        if(UserData.GetInstance().pvpRecord.field == 0)
        {
            EnterLogic();
        }
        else if( string.IsNullOrEmpty(UserData.GetInstance().pvpRecord.vertificationCode) )
        {
            GetGetVertification();
        }
        else
        {
            HttpNetWork.GetInstance().UploadPvpResult(
                UserData.GetInstance().pvpRecord.vertificationCode,
                UserData.GetInstance().pvpRecord.field,
                UserData.GetInstance().pvpRecord.win,
                UserData.GetInstance().pvpRecord.round,
                OnUploadRes);
        }
    }

    void GetGetVertification()
    {
        HttpNetWork.GetInstance().GetVertificationCode(OnGetVertificationCode);
    }

    /// <summary>
    /// On error, Retry asks for the code again and Cancel goes to EnterLogic with the record still
    /// stored. On success, the code is saved into the record and written to disk before the upload,
    /// so a later attempt can skip this request.
    /// </summary>
    void OnGetVertificationCode(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) =>
            {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                window.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                window.OnClickLeftButton = GetGetVertification;
                window.OnClickRightButton = OnCancel;
            });
        }
        else
        {
            VertificationCondom condom = JsonUtility.FromJson<VertificationCondom>(data.Data);
            VertificationData vertificationData = condom.data;
            HttpNetWork.vertificationCode = vertificationData.code;
            UserData.GetInstance().pvpRecord.vertificationCode = vertificationData.code;
            UserData.GetInstance().WritePvpRecord();
            HttpNetWork.GetInstance().UploadPvpResult(UserData.GetInstance().pvpRecord.vertificationCode,
                UserData.GetInstance().pvpRecord.field,
                UserData.GetInstance().pvpRecord.win,
                UserData.GetInstance().pvpRecord.round,
                OnUploadRes);
        }
    }

    /// <summary>
    /// Retry target for a failed upload. It reuses the code already stored in the record.
    /// </summary>
    void OnRetry()
    {
        HttpNetWork.GetInstance().UploadPvpResult(UserData.GetInstance().pvpRecord.vertificationCode,
                UserData.GetInstance().pvpRecord.field,
                UserData.GetInstance().pvpRecord.win,
                UserData.GetInstance().pvpRecord.round,
                OnUploadRes);
    }

    /// <summary>
    /// Gives up on the pending step and continues with the normal entry. The stored PVP record is
    /// left as it is.
    /// </summary>
    void OnCancel()
    {
        EnterLogic();
    }

    /// <summary>
    /// Any reply that is not a transport error clears field and saves the record before success is
    /// checked. A rejected upload is therefore not tried again, and the player continues through
    /// OnCancel after the single-button tip.
    /// </summary>
    public void OnUploadRes(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) =>
             {
                 TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                 window.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                 window.OnClickLeftButton = OnRetry;
                 window.OnClickRightButton = OnCancel;
             });
        }
        else
        {
            UserData.GetInstance().pvpRecord.field = 0;
            UserData.GetInstance().WritePvpRecord();

            NetBaseData serData = JsonUtility.FromJson<NetBaseData>(data.Data);

            if (serData.success == "true" && serData.code == "200")
            {
                PvpRewardCondom condom = JsonUtility.FromJson<PvpRewardCondom>(data.Data);
                PvpRewardData rewardData = condom.data;
                UserData.GetInstance().popup = rewardData.popup;
                UserData.GetInstance().special_time = rewardData.special_time;
                TimeManager.ServerSetPopSpecialAgainMoment = Time.realtimeSinceStartup;
                // Counts uploads in steps of ten. For example, a stored 9 becomes 10, which writes
                // 0 and sends one event. The second event is sent only the first time this
                // happens, guarded by totalPvpCounted.
                int totalPvpTime = PlayerPrefs.GetInt("totalPvp", 0) + 1;
                if (totalPvpTime >= 10)
                {
                    PlayerPrefs.SetInt("totalPvp", totalPvpTime - 10);
                    Statistics.Adjust_Event("r27g1f");

                    if (PlayerPrefs.GetInt("totalPvpCounted", 0) == 0)
                    {
                        PlayerPrefs.SetInt("totalPvpCounted", 1);
                        Statistics.Adjust_Event("99e7ch");
                    }
                }
                else
                {
                    PlayerPrefs.SetInt("totalPvp", totalPvpTime);
                }
                // Coins and cash are set to the server's current values from the reply, not
                // incremented locally.
                UserData.GetInstance().SetCoin(rewardData.current_coin, true);
                UserData.GetInstance().SetCash(rewardData.current_cash, true);
                EnterLogic();
            }
            else
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (BaseWindow win) =>
                 {
                     TipsSingleButtonWindow window = win as TipsSingleButtonWindow;
                     window.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
                     window.OnClickButton = OnCancel;
                 });
            }
        }
    }


    /// <summary>
    /// A deeplink challenge is taken only when a race ID exists and its user ID differs from the
    /// logged-in player. A link made by the player themselves is treated as no link.
    /// </summary>
    void EnterLogic()
    {
        string raceId = SDKManager.GetDeeplinkRaceId();
        string userId = SDKManager.GetDeeplinkUserId();
        if (GameUtil.IsNullOrEmpty(raceId) || userId == UserData.GetInstance().user_id)
        {
            if (PlayerPrefs.GetInt("CompleteGuide", 0) == 1)
            {
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.Bg);
                UIManager.Instance.PushWindow(UIWindowName.Top);
                UIManager.Instance.PushWindow(UIWindowName.Home, false, true, (BaseWindow win) => {
                    HomeWindow window = win as HomeWindow;
                    window.page = HomePageEnum.Match;
                });
            }
            else
            {
                UnsafeMsgCenter.Instance.RunListener("CLOSE_MENU", null);
                UIManager.Instance.ClearAllWindow();
                UIManager.Instance.PushWindow(UIWindowName.Loading);
                ManagerScene.CurSceneController = GameObject.Instantiate(Resources.Load("prefab/gamelogic/guideGame")) as GameObject;
                ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, true);
            }
        }
        else
        {
            ChallengeLogic();
        }
    }

    /// <summary>
    /// 链接拉起的挑战逻辑
    /// </summary>
    void ChallengeLogic()
    {
        // The race ID is stored as challenge_id before the request, so the scene loaded later can
        // read it.
        string raceId = SDKManager.GetDeeplinkRaceId();
        OneVsOneGameConfig.challenge_id = raceId;
        HttpNetWork.GetInstance().RequestChallengeResult(raceId,OnGetChallengeData);
    }

    /// <summary>
    /// On error, Cancel gives up and Retry requests again. Both a bad code and a success reset the
    /// deeplink race ID, so a later EnterLogic does not start the same challenge again.
    /// </summary>
    void OnGetChallengeData(NetResponse response)
    {
        if (response.IsError)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) => {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                window.SetTipInfo(response.Error, LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Retry"));
                window.OnClickLeftButton = OnClickGiveupChallenge;
                window.OnClickRightButton = OnClickRetryChallenge;
            });
        }
        else
        {
            Debug.Log("返回的对手数据：" + response.Data);
            LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(response.Data);

            // The status is read through a loose JSON parse first, so a failure reply is not
            // mapped onto ChallengeDataWapper.
            if((string)jsonData["code"] != "200")
            {
                Debug.Log("返回的对手数据错误");
                SDKManager.ResetDeeplinkRaceId();
                OnClickGiveupChallenge();
                return;
            }

            ChallengeDataWapper wapper = LitJson.JsonMapper.ToObject<ChallengeDataWapper>(response.Data);
            Debug.Log(wapper.data);
            SDKManager.ResetDeeplinkRaceId();
            OneVsOneGameConfig.oppRecordData = wapper.data;
            EnterChallenge();
        }
    }

    /// <summary>
    /// 重试
    /// </summary>
    void OnClickRetryChallenge()
    {
        // Reads the deeplink race ID again, which is still set because only success or giving up
        // resets it.
        ChallengeLogic();
    }

    /// <summary>
    /// 放弃挑战
    /// </summary>
    void OnClickGiveupChallenge()
    {
        // PlayerPrefs.GetInt without a default returns 0 for a missing key, so a player who never
        // finished the guide goes to the guide game.
        SDKManager.ResetDeeplinkRaceId();
        if (PlayerPrefs.GetInt("CompleteGuide") == 1)
        {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.Bg);
            UIManager.Instance.PushWindow(UIWindowName.Top);
            UIManager.Instance.PushWindow(UIWindowName.Home, false, true, (BaseWindow win) => {
                HomeWindow window = win as HomeWindow;
                window.page = HomePageEnum.Match;
            });
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("CLOSE_MENU", null);
            UIManager.Instance.ClearAllWindow();
            UIManager.Instance.PushWindow(UIWindowName.Loading);
            ManagerScene.CurSceneController = GameObject.Instantiate(Resources.Load("prefab/gamelogic/guideGame")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, true);
        }
    }

    /// <summary>
    /// 进入链接挑战
    /// </summary>
    void EnterChallenge()
    {
        // Mode 5 and the entry taken from the opponent's record must be set before the DataPvpGame
        // prefab is created. All windows are cleared, so the login window does not receive
        // OnDidExit through a pop here.
        Statistics.GA_DesignEvent("data_pvp_challenge");
        SDKManager.ResetDeeplinkRaceId();
        GameShare.CurMode = 5;
        OneVsOneGameConfig.curEntry = OneVsOneGameConfig.oppRecordData.enrty;
        UnsafeMsgCenter.Instance.RunListener("CLOSE_MENU", null);
        UIManager.Instance.ClearAllWindow();
        UIManager.Instance.PushWindow(UIWindowName.Loading);
        ManagerScene.CurSceneController = GameObject.Instantiate(Resources.Load("prefab/gamelogic/DataPvpGame")) as GameObject;
        ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, true);
    }

    /// <summary>
    /// Compares the server and local version strings as strings. A server value that sorts equal or
    /// lower continues to login. A higher one shows a single-button update prompt, which does not
    /// lead back to login.
    /// </summary>
    void OnGetVersion(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) => {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                window.SetTipInfo(LocalizationManager.GetTermTranslation("Network error!can not connect to server!"), LocalizationManager.GetTermTranslation("Exit"), LocalizationManager.GetTermTranslation("Play offline"));
                window.OnClickLeftButton = OnClickCancel;
                window.OnClickRightButton = OnClickOffline;
            });
        }
        else
        {
            VersionData vData = JsonUtility.FromJson<VersionCondom>(data.Data).data;
            // Correct results depend on GetVersionCompareStr producing strings that sort in
            // version order.
            if (string.Compare(vData.GetVersionCompareStr(), GameData.GetInstance().GetVersionCompareStr()) <= 0)
            {
                DidGetVersion();
            }
            else
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (BaseWindow win) => {
                    TipsSingleButtonWindow singleButtonWindow = win as TipsSingleButtonWindow;
                    singleButtonWindow.SetTipInfo(LocalizationManager.GetTermTranslation("There is a new version of the game, please update it now"), LocalizationManager.GetTermTranslation("OK"));
                    singleButtonWindow.OnClickButton = OnClickUpdate;
                });
            }
        }
    }

    /// <summary>
    /// The announcement is stored in UserData before branching, because JudgeLogin reads
    /// stop_server from there. A non-stopped server goes on to the version check when the network
    /// is still reachable.
    /// </summary>
    void OnGetAnnouncement(NetResponse data)
    {
        if(data.IsError)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) => {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                window.SetTipInfo(LocalizationManager.GetTermTranslation("Network error!can not connect to server!"), LocalizationManager.GetTermTranslation("Exit"), LocalizationManager.GetTermTranslation("Play offline"));
                window.OnClickLeftButton = OnClickCancel;
                window.OnClickRightButton = OnClickOffline;
            });
        }
        else
        {
            AnnouncementData announcement = JsonUtility.FromJson<AnnouncementCondom>(data.Data).data;
            UserData.GetInstance().announcementData = announcement;
            // A stopped server with an announcement shows it and stops here; a stopped server
            // without one continues to JudgeLogin, which sends the player offline.
            if (announcement.stop_server && announcement.show_announcement)
            {
                UIManager.Instance.PushWindow(UIWindowName.Announcement);
            }
            else if (!announcement.stop_server)
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    HttpNetWork.GetInstance().GetVersion(OnGetVersion);
                }
                else
                {
                    DidGetVersion();
                }
            }
            else
            {
                JudgeLogin();
            }
        }
    }

    /// <summary>
    /// Only action of the update prompt. It calls SDKManager.Comment, and login does not continue
    /// from here.
    /// </summary>
    void OnClickUpdate()
    {
        SDKManager.Comment();
    }
}
