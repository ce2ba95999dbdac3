/*
 * Drives the settings panel: its sound switches, sharing, Facebook login, rating, contact and
 * other links. Init runs once from Start and does three things: it shows or hides buttons by app
 * channel, SDK switches and Facebook login state, it picks the panel height h, and it syncs the
 * three sound toggles with SoundManager. Flipping a toggle afterwards calls SoundManager directly.
 * Share rewards run as a chain of callbacks: OnShareSuccess fetches a code,
 * OnGetShareVertificationCode stores it and asks for the reward, and OnGetShareReward credits
 * cash. A Waiting window stays up while the chain runs, and each failure offers a Retry that
 * re-enters the chain at the step that failed. The enter and exit animations grow and shrink the
 * background and fade the child content in a fixed order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using I2.Loc;
using UnityEngine.UI;

public class SettingWindow : BaseWindow
{
    public RectTransform Bg;

    public CanvasGroup childPanelCanvas;

    [SerializeField]
    SwapToggle lobbyToggle;
    [SerializeField]
    SwapToggle soundToggle;
    [SerializeField]
    SwapToggle ingameToggle;
    [SerializeField]
    Text version;
    [SerializeField]
    Text channel;
    [SerializeField]
    InputField runLimite;
    [SerializeField]
    InputField entryId;
    [SerializeField]
    Toggle win;
    [SerializeField]
    Toggle draw3;

    [SerializeField]
    GameObject FBshare;
    [SerializeField]
    GameObject Normalshare;
    [SerializeField]
    GameObject log;
    [SerializeField]
    GameObject btnCDKey;
    [SerializeField]
    GameObject btnFansPage;
    [SerializeField]
    GameObject btnAbout;
    [SerializeField]
    GameObject btnContact;
    [SerializeField]
    GameObject btnRate;

    /// <summary>
    /// Target height of the background when the panel is fully open. Init lowers it to 1300 unless
    /// both SDK switches are on, and EnterAnimatoion animates up to it.
    /// </summary>
    float h = 1443;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        // Init runs before the toggle callbacks are assigned, so setting IsOn there fires none of
        // them when the window opens.
        Init();
        lobbyToggle.OnValueChange = OnLobbyMusicValueChange;
        ingameToggle.OnValueChange = OnIngameMusicValueChange;
        soundToggle.OnValueChange = OnSoundValueChange;
    }

    void Update()
    {
    }

    /// <summary>
    /// Clamps the typed number into 1 to 6 before storing it. For example, 9 becomes 6 and 0
    /// becomes 1. Text that is not a number makes int.Parse throw, and nothing is stored.
    /// </summary>
    void OnEndEntryLimimte(string s)
    {
        int i = int.Parse(s);
        if (i < 1)
        {
            i = 1;
        }
        if (i > 6)
        {
            i = 6;
        }
        GameShare.entryIndex = i;
    }

    /// <summary>
    /// Only a lower bound of 1 applies, so values such as -3 become 1 while large values pass
    /// through unchanged.
    /// </summary>
    void OnEndRunLimimte(string s)
    {
        int i = int.Parse(s);
        if (i < 1)
        {
            i = 1;
        }
        GameShare.RunLimite = i;
    }

    void OnWinChange(bool b)
    {
        GameShare.isWin = b;
    }

    void OnDrawChange(bool b)
    {
        GameShare.isDraw = b;
    }

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        // Resets the child panel, the background and the window to their collapsed, invisible
        // state so every opening starts from the same point.
        childPanelCanvas.alpha = 0;
        Bg.sizeDelta = new Vector2(967, 200);
        canvasGroup.alpha = 0;
        // This fade is not awaited, so the window's fade-in overlaps the background growth that
        // starts one frame later.
        canvasGroup.DOFade(1, 0.1f).SetEase(Ease.Linear);
        yield return null;
        yield return Bg.DOSizeDelta(new Vector2(967, h), 0.2f).SetEase(Ease.InOutSine).WaitForCompletion();
        // The child content appears only after the background has reached full height.
        yield return childPanelCanvas.DOFade(1, 0.1f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidEnter()
    {
        canvasGroup.interactable = true;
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
        // Reverses the opening order: content fades first, then the background shrinks back to
        // 200, then the whole window fades out.
        yield return childPanelCanvas.DOFade(0, 0.1f).SetEase(Ease.Linear).WaitForCompletion();
        yield return Bg.DOSizeDelta(new Vector2(967, 200), 0.2f).SetEase(Ease.InSine).WaitForCompletion();
        yield return canvasGroup.DOFade(0, 0.1f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        // Back is ignored while input is off, such as during the animations or while another
        // window is on top, so a back press cannot pop the stack mid-transition.
        if (canvasGroup.interactable)
        {
            OnClickCLose();
        }
    }

    #region OnClick

    public void OnClickCLose()
    {
        UIManager.Instance.PopWindow(true);
    }

    /// <summary>
    /// Switching on plays the "all" effect and also broadcasts OPEN_LobbyBGM through
    /// UnsafeMsgCenter. Switching off only stops the lobby music and plays the effect.
    /// </summary>
    public void OnLobbyMusicValueChange(bool b)
    {
        if (b)
        {
            SoundManager.GetInstance().OpenLobbyBGM();
            SoundManager.GetInstance().PlayEffect("all");
            UnsafeMsgCenter.Instance.RunListener("OPEN_LobbyBGM", null);
        }
        else
        {
            SoundManager.GetInstance().CloseLobbyBGM();
            SoundManager.GetInstance().PlayEffect("all");
        }
    }

    public void OnIngameMusicValueChange(bool b)
    {
        if (b)
        {
            SoundManager.GetInstance().OpenIngameBGM();
            SoundManager.GetInstance().PlayEffect("all");
        }
        else
        {
            SoundManager.GetInstance().CloseIngameBGM();
            SoundManager.GetInstance().PlayEffect("all");
        }
    }

    public void OnSoundValueChange(bool b)
    {
        if (b)
        {
            SoundManager.GetInstance().OpenEffect();
            SoundManager.GetInstance().PlayEffect("all");
        }
        else
        {
            // Unlike the music toggles, turning effects off plays no click sound, because effects
            // were just closed.
            SoundManager.GetInstance().CloseEffect();
        }
    }

    void Init()
    {
        // LORROFEN builds show the gift-code button and hide contact, sharing, login and the fan
        // page. Other channels do the reverse.
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            btnCDKey.SetActive(true);
            btnContact.SetActive(false);
            log.SetActive(false);
            FBshare.SetActive(false);
            Normalshare.SetActive(false);
            btnFansPage.SetActive(false);

            // With both SDK switches on, the About and Rate buttons both show and the panel keeps
            // its full 1443 height. Otherwise the panel is 1300 tall and each button follows its
            // own switch.
            if (SDKManager.SwitchState("kefu") && SDKManager.SwitchState("showMarket"))
            {
                h = 1443;
                btnAbout.SetActive(true);
                btnRate.SetActive(true);
            }
            else
            {
                h = 1300;
                // The version and channel labels are tied to the same switch as the About button.
                if (SDKManager.SwitchState("kefu"))
                {
                    btnAbout.SetActive(true);
                    version.gameObject.SetActive(true);
                    channel.gameObject.SetActive(true);
                }
                else
                {
                    btnAbout.SetActive(false);
                    version.gameObject.SetActive(false);
                    channel.gameObject.SetActive(false);
                }

                if (SDKManager.SwitchState("showMarket"))
                {
                    btnRate.SetActive(true);
                }
                else
                {
                    btnRate.SetActive(false);
                }
            }
        }
        else
        {
            btnContact.SetActive(true);
            btnCDKey.SetActive(false);
            btnAbout.SetActive(false);
            btnFansPage.SetActive(true);
            // Signed-in Facebook users get both share buttons and no login button. Signed-out
            // users get only the login button.
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                log.SetActive(false);
                FBshare.SetActive(true);
                Normalshare.SetActive(true);
            }
            else
            {
                FBshare.SetActive(false);
                Normalshare.SetActive(false);
                log.SetActive(true);
            }
        }

        // Each opening prefixes the SDK-reported version with a fixed label.
        version.text = "版本 " + SDKManager.GetVersion();
        channel.text = SDKManager.GetChannelName();

        // Mirrors SoundManager's stored state onto the toggles. No callback is assigned yet at
        // this point, so no sound plays here.
        if (SoundManager.GetInstance().isLobbyBGMOpen())
        {
            lobbyToggle.IsOn = true;
        }
        else
        {
            lobbyToggle.IsOn = false;
        }
        if (SoundManager.GetInstance().isIngameBGMOpen())
        {
            ingameToggle.IsOn = true;
        }
        else
        {
            ingameToggle.IsOn = false;
        }
        if (SoundManager.GetInstance().isEffectOpen())
        {
            soundToggle.IsOn = true;
        }
        else
        {
            soundToggle.IsOn = false;
        }
    }

    public void ShowProtocol()
    {
        SDKManager.ShowProtocol();
    }

    public void ShowPolicy()
    {
        SDKManager.ShowPolicy();
    }

    /// <summary>
    /// BTN Contact
    /// </summary>
    public void OnClickContact()
    {
        // Without a session, a two-button tip asks the player to log in. Its left button runs
        // OnClickLogin, and Cancel is left to the tip window.
        if (HttpNetWork.isLogin)
        {
            UIManager.Instance.PushWindow(UIWindowName.Contact, true, true);
        }
        else
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
            {
                TipsDoubleButtonWindow tips = (TipsDoubleButtonWindow)win;
                tips.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"), LocalizationManager.GetTermTranslation("Login"), LocalizationManager.GetTermTranslation("Cancel"));
                tips.OnClickLeftButton = OnClickLogin;
            });
        }
    }

    public void OnClickLogin()
    {
        // Broadcasts Msg_ReLogin through UnsafeMsgCenter and leaves it to whatever listens for
        // that message to log the player back in.
        UnsafeMsgCenter.Instance.RunListener("Msg_ReLogin", null);
    }

    /// <summary>
    /// BTN Rate
    /// </summary>
    public void OnClickRate()
    {
        // The PlayerPrefs flag survives restarts, so the Adjust event is sent only on the first
        // tap on this device. SDKManager.Comment runs on every tap.
        if(PlayerPrefs.GetInt("rate", 0) == 0)
        {
            PlayerPrefs.SetInt("rate", 1);
            Statistics.Adjust_Event("cseqwk");
        }

        SDKManager.Comment();
    }

    /// <summary>
    /// Login Facebook
    /// </summary>
    public void OnClickFB()
    {
        // The Facebook login is only started when the game already has a server session. Otherwise
        // the tap does nothing.
        if (HttpNetWork.isLogin)
        {
            List<string> Permissions = new List<string>();
            Permissions.Add("public_profile");
            Permissions.Add("email");
            Permissions.Add("user_friends");
            Permissions.Add("user_gender");
            Permissions.Add("user_birthday");

            Facebook.Unity.FB.LogInWithReadPermissions(Permissions, OnLoginResult);
        }
    }

    public void OnClickFBShare()
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("share");
        SDKManager.Share(UserData.GetInstance().normal_deeplink, "Become an archer now!", "Your friends invite you to play Archery Elite!", ShareResult);
    }

    public void OnClickNormalShare()
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("share");
        SDKManager.ShareNormal(UserData.GetInstance().normal_deeplink, string.Empty, string.Empty);
    }

    void ShareResult(Facebook.Unity.IShareResult res)
    {
        // A share counts as complete only when it has no error and was not cancelled. Both
        // analytics events are sent together.
        if (string.IsNullOrEmpty(res.Error) && !res.Cancelled)
        {

            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("share_complete");
            Statistics.Adjust_Event("3akbdi");
        }
    }

    void OnShareSuccess()
    {
        // The Waiting window pushed here stays up until OnGetShareVertificationCode or
        // OnGetShareReward pops it.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        HttpNetWork.GetInstance().GetVertificationCode(OnGetShareVertificationCode);
    }

    void OnGetShareVertificationCode(NetResponse data)
    {
        if (data.IsError)
        {
            // Pops the Waiting window before showing the tip. Retry runs OnShareSuccess again,
            // which fetches a new code.
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
            {
                TipsDoubleButtonWindow tips = (TipsDoubleButtonWindow)win;
                tips.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                tips.OnClickLeftButton = OnShareSuccess;
                tips.OnClickRightButton = null;
            });
        }
        else
        {
            // Keeps the code in the static HttpNetWork.vertificationCode so a reward retry can
            // reuse it without fetching a new one.
            VertificationData vertificationData = JsonUtility.FromJson<VertificationCondom>(data.Data).data;
            HttpNetWork.vertificationCode = vertificationData.code;
            HttpNetWork.GetInstance().ShareReward(HttpNetWork.vertificationCode, OnGetShareReward);
        }
    }

    void ReGetSahreReward()
    {
        // Retries only the reward request, using the stored code.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        HttpNetWork.GetInstance().ShareReward(HttpNetWork.vertificationCode, OnGetShareReward);
    }

    void OnGetShareReward(NetResponse data)
    {
        if (data.IsError)
        {
            // Pops the Waiting window and offers a retry of the reward request alone.
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
            {
                TipsDoubleButtonWindow tips = (TipsDoubleButtonWindow)win;
                tips.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                tips.OnClickLeftButton = ReGetSahreReward;
                tips.OnClickRightButton = null;
            });
        }
        else
        {
            UIManager.Instance.PopWindow(true);
            CoinShopCondom condom = JsonUtility.FromJson<CoinShopCondom>(data.Data);
            // The request itself succeeded, but any response code other than "200" leads to the
            // same retry tip.
            if (condom.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
                {
                    TipsDoubleButtonWindow tips = (TipsDoubleButtonWindow)win;
                    tips.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                    tips.OnClickLeftButton = ReGetSahreReward;
                    tips.OnClickRightButton = null;
                });
            }
            else
            {
                // Marks the share reward as received and adds share_reward to cash. For example,
                // 100 cash plus a reward of 50 becomes 150, and the AddCurrency window then
                // animates the +50.
                UserData.GetInstance().share_receive = false;
                UserData.GetInstance().SetCash(UserData.GetInstance().GetCash() + UserData.GetInstance().share_reward, false);
                UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, true, (win) =>
                {
                    AddCurrencyWindow tips = (AddCurrencyWindow)win;
                    tips.AnimType = CurrencyAnimType.Cash;
                    tips.AddNum = UserData.GetInstance().share_reward;
                });
            }
        }
    }

    public void OnClickSpecialThanks()
    {
        UIManager.Instance.PushWindow(UIWindowName.SpecialThanks);
    }

    void OnLoginResult(Facebook.Unity.ILoginResult res)
    {
        // Errors and cancels end the login quietly, and the settings window stays as it was.
        if (!GameUtil.IsNullOrEmpty(res.Error))
        {
            return;
        }
        if (res.Cancelled)
        {
            return;
        }
        if (res.AccessToken != null)
        {
            // Stores the new token and its user id, then clears every window and opens Login with
            // AutoLog set, so the game logs in again under the Facebook account.
            Facebook.Unity.AccessToken.CurrentAccessToken = res.AccessToken;
            UserData.GetInstance().facebook_id = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;

            UIManager.Instance.ClearAllWindow();
            UIManager.Instance.PushWindow(UIWindowName.Login, false, true, (win) =>
             {
                 LoginWindow login = (LoginWindow)win;
                 login.AutoLog = true;
             });

        }
    }

    public void OnClickFansPage()
    {
        // The analytics event is recorded before the page opens in the external browser.
        Statistics.GA_DesignEvent("FB_button");
        Application.OpenURL("https://www.facebook.com/example.game.page");
    }

    public void OnClickLanguage()
    {
        UIManager.Instance.PushWindow(UIWindowName.Language);
    }

    public void OnClickCDKey()
    {
        UIManager.Instance.PushWindow(UIWindowName.CDKey);
    }

    public void OnClickAbout()
    {
        UIManager.Instance.PushWindow(UIWindowName.About);
    }

    #endregion
}
