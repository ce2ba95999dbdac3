/*
 * Home screen window that hosts five tabbed pages, each shown or hidden by its Toggle's listener.
 * Start greys the images in imgs when the player is not logged in, refreshes the equip and inbox
 * badges, and opens the page stored in page. Other screens drive the window through the message
 * center ("Msg_HomeShowPage", "Msg_UpdateEquipDot", "Msg_UpdateInboxDot"); these handlers are
 * registered in Awake and removed in OnDidExit. While logged out, turning on any tab other than
 * Match pushes a login prompt and turns the Match toggle on instead. Update shows an interstitial
 * ad after 30 seconds without input, and the next input rearms it.
 */
using DG.Tweening;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/*
 * 游戏首页窗口
 */
public enum HomePageEnum
{
    /// <summary>
    /// Start's default branch opens the Inbox page for any value outside these five members.
    /// </summary>
    Inbox,
    Equip,
    Match,
    Shop,
    Rank
}


public class HomeWindow : BaseWindow
{
    /// <summary>
    /// Static, so every HomeWindow instance shares it; Start resets it to Match.
    /// </summary>
    public static HomePageEnum willGoto= HomePageEnum.Match;
    /// <summary>
    /// Start opens this page, and ShowPage updates it. An unset value is Inbox (the enum's zero),
    /// so a window whose page was never assigned opens on Inbox.
    /// </summary>
    public HomePageEnum page { get; set; }
    /// <summary>
    /// Page roots, one per HomePageEnum value, each made active or inactive by its toggle's
    /// listener or by Start.
    /// </summary>
    [SerializeField] GameObject InboxPage;
    [SerializeField] GameObject EquipPage;
    [SerializeField] GameObject MatchPage;
    [SerializeField] GameObject ShopPage;
    [SerializeField] GameObject RankPage;

    /// <summary>
    /// Awake wires each toggle to its On...PageChange listener, which receives the toggle's new
    /// state.
    /// </summary>
    [SerializeField] Toggle InboxToggle;
    [SerializeField] Toggle EquipToggle;
    [SerializeField] Toggle MatchToggle;
    [SerializeField] Toggle ShopToggle;
    [SerializeField] Toggle RankToggle;

    /// <summary>
    /// Badges whose child Text shows a count; UpdateEquipDot and UpdateInboxDot set them.
    /// </summary>
    [SerializeField] GameObject EquipDot;
    [SerializeField] GameObject InboxDot;

    [SerializeField] GameObject cellPrefab;

    /// <summary>
    /// Items that DoMoveAnim activates, moves to the equip tab and destroys.
    /// </summary>
    List<RectTransform> list=new List<RectTransform>();

    float count = 2 * 60f;

    /// <summary>
    /// Images given a grayscale material in Start when the player is not logged in.
    /// </summary>
    [SerializeField] Image[] imgs;

    public override void Awake()
    {
        base.Awake();
        // Being logged in when this window wakes clears LoginWindow.firstLogin.
        if (HttpNetWork.isLogin)
            LoginWindow.firstLogin = false;

        InboxToggle.onValueChanged.AddListener(OnInboxPageChange);
        EquipToggle.onValueChanged.AddListener(OnEquipPageChange);
        MatchToggle.onValueChanged.AddListener(OnMatchPageChange);
        ShopToggle.onValueChanged.AddListener(OnShopPageChange);
        RankToggle.onValueChanged.AddListener(OnRankPageChange);

        // Remove in OnDidExit passes the same method references, so the two lists must stay in
        // step.
        UnsafeMsgCenter.Instance.Register("Msg_HomeShowPage", ShowPage);
        UnsafeMsgCenter.Instance.Register("Msg_UpdateEquipDot", UpdateEquipDot);
        UnsafeMsgCenter.Instance.Register("Msg_UpdateInboxDot", UpdateInboxDot);
    }

    public override void Start()
    {
        base.Start();

        if (!HttpNetWork.isLogin)
        {
            for (int i = 0; i < imgs.Length; i++)
            {
                // Each image gets its own new material from the UI/Gray shader, with
                // _UseUIGrayScale set to 1 to turn the greying on.
                Material mat = new Material(Shader.Find("UI/Gray"));
                mat.SetFloat("_UseUIGrayScale", 1);
                imgs[i].material = mat;
            }
        }

        SDKManager.SetChallengeEnable(true);

        HomeWindow.willGoto = HomePageEnum.Match;

        // UpdateEquipDot returns early while logged out, so the equip badge then keeps whatever
        // state the prefab gave it.
        UpdateEquipDot();
        UpdateInboxDot();

        // Setting isOn fires the toggle's listener when the value changes. For a logged-out player
        // on any tab except Match, that listener pushes the login prompt and turns the Match
        // toggle on.
        switch (page)
        {
            case HomePageEnum.Inbox:
                InboxPage.SetActive(true);
                InboxToggle.isOn = true;
                break;

            case HomePageEnum.Equip:
                EquipPage.SetActive(true);
                EquipToggle.isOn = true;
                break;

            case HomePageEnum.Match:
                MatchPage.SetActive(true);
                MatchToggle.isOn = true;
                break;

            case HomePageEnum.Shop:
                // The static CoinShopWindow.gotoPage is set before the shop page is activated, so
                // the shop opens at ifShopGotoPos.
                CoinShopWindow.gotoPage = ifShopGotoPos;
                ShopPage.SetActive(true);
                ShopToggle.isOn = true;
                break;

            case HomePageEnum.Rank:
                RankPage.SetActive(true);
                RankToggle.isOn = true;
                break;

            default:
                InboxPage.SetActive(true);
                InboxToggle.isOn = true;
                break;
        }

        // Both stop messages are broadcast every time a home window starts.
        UnsafeMsgCenter.Instance.RunListener("Msg_StopHeartBeat", null);
        UnsafeMsgCenter.Instance.RunListener("Msg_StopServer", null);
    }

    /// <summary>
    /// Staggers the items 0.2 s apart, moves each to the equip toggle's position over 0.8 s, then
    /// destroys it. For example, item 2 starts at 0.4 s and is destroyed at 1.2 s.
    /// </summary>
    void DoMoveAnim()   //播放挑战移动动画
    {
        Sequence sequence = DOTween.Sequence();

        int count = list.Count;

        for (int i = 0; i < count; i++)
        {
            // A for-loop variable is shared across iterations, so this copy gives each destroy
            // callback its own index.
            int index = i;
            list[i].gameObject.SetActive(true);
            sequence.Insert(i * 0.2f, list[i].DOMove(EquipToggle.transform.position, 0.8f));
            sequence.InsertCallback(i * 0.2f + 0.8f, () =>
             {
                 Destroy(list[index].gameObject);
             });
        }
    }

    /// <summary>
    /// Idle time in seconds. A value of -1 means the ad for the current idle stretch has been
    /// shown, and counting stops until the next input.
    /// </summary>
    float noOpCount = 0;

    private void Update()
    {
        if (SDKManager.GetInstance().ShouldShowAD())
        {
            // Any key press or touch resets the timer to 0, which also rearms it after an ad has
            // been shown.
            if (Input.anyKeyDown || Input.touchCount > 0)
            {
                noOpCount = 0;
            }
            else if (noOpCount >= 0)
            {
                noOpCount += Time.deltaTime;

                // Once idle time passes 30 s, the ad is requested and the timer parks at -1, so it
                // is shown only once per idle stretch.
                if(noOpCount>30)
                {
                    noOpCount = -1;
                    SDKManager.ShowInterstitialAd("noaction");
                }
            }
        }
    }

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    /// <summary>
    /// Unlike the fade-out on exit, entry makes the window fully visible at once and then waits 1 s
    /// before OnDidEnter enables input.
    /// </summary>
    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 1;
        yield return new WaitForSeconds(1);
    }

    public override void OnDidEnter()
    {
        canvasGroup.interactable = true;
        // Msg_HomeResume goes out both on first entry and, from OnResume, when a covering window
        // is closed.
        UnsafeMsgCenter.Instance.RunListener("Msg_HomeResume", null);
    }

    public override void OnPause()
    {
        canvasGroup.interactable = false;
    }

    public override void OnResume()
    {
        canvasGroup.interactable = true;
        UnsafeMsgCenter.Instance.RunListener("Msg_HomeResume", null);
    }

    public override void OnExit()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator ExitAnimatoion()
    {
        yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.InOutQuad).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        // Unregisters the three handlers from Awake before the window is removed, so messages sent
        // after exit no longer reach it.
        UnsafeMsgCenter.Instance.Remove("Msg_HomeShowPage", ShowPage);
        UnsafeMsgCenter.Instance.Remove("Msg_UpdateEquipDot", UpdateEquipDot);
        UnsafeMsgCenter.Instance.Remove("Msg_UpdateInboxDot", UpdateInboxDot);

        UIManager.Instance.RemoveWindow(WindowName);
    }

    /// <summary>
    /// Checks the pages in tab order and acts on the first active one. From Match, back exits
    /// through SDKManager.Exit only while input is enabled. The rank page first handles back itself
    /// and falls back to Match only when its OnBack returns false.
    /// </summary>
    public override void OnBack()
    {
        if (InboxPage.activeInHierarchy)
        {
            //解决点返回不能再点返回的问题
            ShowPage(HomePageEnum.Match);
        }
        else if (EquipPage.activeInHierarchy)
        {
            ShowPage(HomePageEnum.Match);
        }
        else if (MatchPage.activeInHierarchy)
        {
            if (canvasGroup.interactable)
                SDKManager.Exit();
        }
        else if (ShopPage.activeInHierarchy)
        {
            ShowPage(HomePageEnum.Match);
        }
        else if (RankPage.activeInHierarchy)
        {
            if (!RankPage.GetComponent<RankWindow>().OnBack())
            {
                ShowPage(HomePageEnum.Match);
            }
        }
    }

    void OnClickExit()
    {
        SDKManager.Quit();
    }

    /// <summary>
    /// Inbox, Equip and Rank share this pattern. Turning on shows the page only when logged in;
    /// otherwise it pushes a two-button login prompt and turns Match on. Turning off always hides
    /// the page.
    /// </summary>
    public void OnInboxPageChange(bool b)
    {
        if (b)
        {
            if (HttpNetWork.isLogin)
                InboxPage.SetActive(b);
            else
            {
                // The callback receives the pushed window, which is cast to TipsDoubleButtonWindow
                // to set its localized texts; its left button triggers a re-login.
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
                {
                    TipsDoubleButtonWindow window = (TipsDoubleButtonWindow)win;
                    window.SetTipInfo(I2.Loc.LocalizationManager.GetTermTranslation("Lose connection,please login!"),I2.Loc.LocalizationManager.GetTermTranslation("Login"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                    window.OnClickLeftButton = OnClickLogin;
                });

                MatchToggle.isOn = true;
            }
        }
        else
            InboxPage.SetActive(b);
    }

    public void OnEquipPageChange(bool b)
    {
        if (b)
        {
            if (HttpNetWork.isLogin)
                EquipPage.SetActive(b);
            else
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
                {
                    TipsDoubleButtonWindow window = (TipsDoubleButtonWindow)win;
                    window.SetTipInfo(I2.Loc.LocalizationManager.GetTermTranslation("Lose connection,please login!"), I2.Loc.LocalizationManager.GetTermTranslation("Login"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                    window.OnClickLeftButton = OnClickLogin;
                });

                MatchToggle.isOn = true;
            }
        }
        else
            EquipPage.SetActive(b);
    }

    /// <summary>
    /// Match has no login check, which is why the other listeners fall back to it.
    /// </summary>
    public void OnMatchPageChange(bool b)
    {
        MatchPage.SetActive(b);
    }

    public void OnShopPageChange(bool b)
    {
        if (b)
        {
            //商城开放
            if (HttpNetWork.isLogin)
            {
                // When the "pay_estimate" switch is off, the shop stays closed: the flag on
                // HomeGamePanel is set, a single-button notice is shown and the tab returns to
                // Match.
                if (!SDKManager.SwitchState("pay_estimate"))
                {
                    HomeGamePanel.lorrofenForbidden = true;

                    UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton,false,true,(win)=>
                    {
                        TipsSingleButtonWindow window = (TipsSingleButtonWindow)win;
                        window.SetTipInfo("该功能暂未开放！","确定");
                    });
                    MatchToggle.isOn = true;
                }
                else
                {
                    // When ShowPage opened the shop, outMsg is consumed and gotoPage is left
                    // unchanged. A plain tab click instead sets gotoPage from ifShopGotoPos.
                    if (outMsg)
                    {
                        outMsg = false; 
                        ShopPage.SetActive(b);
                    }
                    else
                    {
                        CoinShopWindow.gotoPage = ifShopGotoPos;
                        ShopPage.SetActive(b);
                    }
                }
            }
            else
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
                {
                    TipsDoubleButtonWindow window = (TipsDoubleButtonWindow)win;
                    window.SetTipInfo(I2.Loc.LocalizationManager.GetTermTranslation("Lose connection,please login!"), I2.Loc.LocalizationManager.GetTermTranslation("Login"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                    window.OnClickLeftButton = OnClickLogin;
                });

                MatchToggle.isOn = true;
            }
        }
        else
            ShopPage.SetActive(b);
    }

    public void OnRankPageChange(bool b)
    {
        if (b)
        {
            if (HttpNetWork.isLogin)
                RankPage.SetActive(b);
            else
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
                {
                    TipsDoubleButtonWindow window = (TipsDoubleButtonWindow)win;
                    window.SetTipInfo(I2.Loc.LocalizationManager.GetTermTranslation("Lose connection,please login!"), I2.Loc.LocalizationManager.GetTermTranslation("Login"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                    window.OnClickLeftButton = OnClickLogin;
                });

                MatchToggle.isOn = true;
            }
        }
        else
            RankPage.SetActive(b);
    }

    /// <summary>
    /// Static shop section handed to CoinShopWindow.gotoPage when the shop opens from Start or a
    /// tab click.
    /// </summary>
    public static ShopPageEnum ifShopGotoPos;

    /// <summary>
    /// Set by ShowPage for Shop and cleared by the next shop activation.
    /// </summary>
    bool outMsg = false;  //是不是从消息里跳转过去的

    public void OnClickLogin()
    {
        // Left-button handler of the login prompts; the re-login itself is left to the Msg_ReLogin
        // listeners.
        UnsafeMsgCenter.Instance.RunListener("Msg_ReLogin", null);
    }

    /// <summary>
    /// Handler for Msg_HomeShowPage. data is unboxed to HomePageEnum, so it must hold that enum or
    /// its underlying int. Each toggle is set on or off by whether it matches the page, and this
    /// fires the listeners with their login checks.
    /// </summary>
    public void ShowPage(object data)
    {
        page = (HomePageEnum)data;
        if (page == HomePageEnum.Inbox)
        {
            InboxToggle.isOn = true;
        }
        else
        {
            InboxToggle.isOn = false;
        }
        if (page == HomePageEnum.Equip)
        {
            EquipToggle.isOn = true;
        }
        else
        {
            EquipToggle.isOn = false;
        }
        if (page == HomePageEnum.Match)
        {
            MatchToggle.isOn = true;
        }
        else
        {
            MatchToggle.isOn = false;
        }
        if (page == HomePageEnum.Shop)
        {
            outMsg = true;
            // An already-active shop toggle would not change value or fire its listener, so
            // CoinShopWindow.JumpTo is called directly. Otherwise turning the toggle on runs
            // OnShopPageChange, which consumes outMsg.
            if (ShopPage.activeSelf)
            {
                ShopPage.GetComponent<CoinShopWindow>().JumpTo();
            }
            else
            {
                ShopToggle.isOn = true;
            }
        }
        else
        {
            ShopToggle.isOn = false;
        }
        if (page == HomePageEnum.Rank)
        {
            RankToggle.isOn = true;
        }
        else
        {
            RankToggle.isOn = false;
        }
    }

    public void OnClickSetting()
    {
        UIManager.Instance.PushWindow(UIWindowName.Setting, true, true, null);
    }

    /// <summary>
    /// Shows the total from dotRecord on the badge and hides the badge at zero. The object
    /// parameter lets the method be registered as a message handler.
    /// </summary>
    void UpdateEquipDot(object data=null)
    {
        if (!HttpNetWork.isLogin)
            return;

        int total = UserData.GetInstance().dotRecord.GetTotalDots();

        if (total > 0)
        {
            EquipDot.SetActive(true);
            EquipDot.GetComponentInChildren<Text>().text = total.ToString();
        }
        else
        {
            EquipDot.SetActive(false);
        }
    }

    /// <summary>
    /// While inboxData is null, the badge uses the unreadEmails count; once it is loaded,
    /// GenarateUnreadEmailNumber counts instead. For example, 3 shows "3" and 0 hides the badge.
    /// </summary>
    void UpdateInboxDot(object data=null)
    {
        if(UserData.GetInstance().inboxData==null)
        {
            if (UserData.GetInstance().unreadEmails > 0)
            {
                InboxDot.SetActive(true);
                InboxDot.GetComponentInChildren<Text>().text = UserData.GetInstance().unreadEmails.ToString();
            }
            else
            {
                InboxDot.SetActive(false);
            }
        }
        else
        {
            int unread = UserData.GetInstance().GenarateUnreadEmailNumber();
            if (unread > 0)
            {
                InboxDot.SetActive(true);
                InboxDot.GetComponentInChildren<Text>().text = unread.ToString();
            }
            else
            {
                InboxDot.SetActive(false);
            }
        }


    }
}
