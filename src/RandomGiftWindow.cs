/*
 * Shows a daily random chest offer and opens it either by spending cash or by watching a rewarded
 * video. Awake takes the chest data from user data and subscribes to the video messages, and Start
 * fills the panel by chest quality. Both paths first fetch a verification code from the server.
 * The cash path (typ 0) then requests the open directly. The video path (typ 1) plays the ad and
 * requests the open from OnVideoOver once the video completes. OnQuickOpenCard applies the
 * server's cash, coin and card rewards and replaces this window with the box-opening window.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;
using GameAnalyticsSDK;

public class RandomGiftWindow : BaseWindow
{
    /// <summary>
    /// Filled in Awake from the user's random data; Init, GetEquipQuality and every open request
    /// read its cost, coin and item_id.
    /// </summary>
    public RandomBoxData boxData { get; set; }

    [SerializeField]
    private RectTransform Bg;

    [SerializeField]
    private Text coinNum1;

    [SerializeField]
    private Text coinNum2;

    [SerializeField]
    private Text coinNum3;

    [SerializeField]
    private GameObject OpenBtnObj;

    [SerializeField]
    private GameObject greenObj;

    [SerializeField]
    private GameObject blueObj;

    [SerializeField]
    private GameObject yellowObj;

    [SerializeField]
    private Text priceTxt;

    [SerializeField]
    private GameObject videoObj;

    private float count = 0;

    /// <summary>
    /// 0 selects the cash path and 1 the video path; it is set by OnClickOpen or OnClickVideo
    /// before any request, read again by the asynchronous callbacks, and sent to the server as the
    /// open type.
    /// </summary>
    private int typ = 0;

    /// <summary>
    /// 1, 2 or 3 depending on chest quality, chosen in Init; it prefixes analytics event names, so
    /// a Rare chest logs "2lucky_box_show".
    /// </summary>
    private int level = 1;

    public override void Awake()
    {
        base.Awake();
        // Clears the day_active flag as soon as the window is created, before the chest data is
        // read.
        UserData.GetInstance().day_active = false;
        this.boxData = UserData.GetInstance().randomData.day_active_chest;

        // Both listeners stay registered until OnDidExit removes them.
        UnsafeMsgCenter.Instance.Register("Msg_VideoStateChange", InitVideo); //视频状态改变
        UnsafeMsgCenter.Instance.Register("Msg_VideoOver", OnVideoOver);
    }

    void InitVideo(object data)
    {
        // The video button is visible only when ads may be shown and a "gift" reward ad is ready;
        // this runs from Init, on every video state message and after an unfinished video, and
        // ignores its argument.
        if(!SDKManager.GetInstance().ShouldShowAD())
        {
            this.videoObj.SetActive(false);
        }
        else if (SDKManager.IsRewardADAvailable("gift"))
        {
            this.videoObj.SetActive(true);
        }
        else
        {
            this.videoObj.SetActive(false);
        }
    }

    public override void Start()
    {
        base.Start();
        this.Init();
    }

    void Update()
    {
    }

    public void OnClickVideo()
    {
        this.typ = 1;
        // Tags the video so that ShowVideo and OnVideoOver react only to videos started from this
        // window.
        SDKManager.videoPos = "openrandom";
        GetVertification();
    }

    private void GetVertification()
    {
        // The Waiting window pushed here is popped by whichever callback finishes the flow.
        UIManager.Instance.PushWindow(UIWindowName.Waiting);
        HttpNetWork.GetInstance().GetVertificationCode(OnGetVertificationCode);
    }

    private void ShowVideo()
    {
        // Plays the ad only while videoPos still carries this window's tag.
        if (SDKManager.videoPos == "openrandom")
        {
            SDKManager.videoPos = "openrandom";
            SDKManager.ShowRewardVideo("gift");
            GameAnalytics.NewDesignEvent("offer_box_video");
        }
    }

    private void OnGetVertificationCode(NetResponse data)
    {
        if (!data.IsError)
        {
            VertificationCondom condom = JsonUtility.FromJson<VertificationCondom>(data.Data);
            VertificationData vData = condom.data;
            // The code is stored on HttpNetWork before either path continues.
            HttpNetWork.vertificationCode = vData.code;
            // The cash path keeps Waiting on top for OnQuickOpenCard to pop, while the video path
            // pops it before the ad starts.
            if (this.typ == 0)
            {
                HttpNetWork.GetInstance().OpenRandomGift(0, this.boxData.cost, this.boxData.item_id, OnQuickOpenCard);
            }
            else
            {
                UIManager.Instance.PopWindow();
                this.ShowVideo();
            }
        }
        else
        {
            // On a network error Waiting is popped and a dialog offers Retry, which reruns
            // GetVertification with the same typ; Cancel only closes the dialog.
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, win =>
            {
                TipsDoubleButtonWindow win2 = (TipsDoubleButtonWindow)win;
                win2.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                win2.OnClickLeftButton = GetVertification;
                win2.OnClickRightButton = null;
            });
        }
    }

    public void OnVideoOver(object data)
    {
        // The message carries a boxed bool that is true only when the video was watched to the
        // end.
        bool complete = (bool)data;
        if (SDKManager.videoPos == "openrandom")
        {
            // An unfinished video grants nothing: Waiting is removed if it is on top and the video
            // button is re-evaluated.
            if (!complete)
            {
                if (UIManager.Instance.CurWindow == UIWindowName.Waiting)
                {
                    UIManager.Instance.PopWindow();
                }

                InitVideo(null);

                return;
            }

            // Makes sure Waiting is on top, so that the first pop in OnQuickOpenCard removes it
            // rather than this window.
            if (UIManager.Instance.CurWindow != UIWindowName.Waiting)
            {
                UIManager.Instance.PushWindow(UIWindowName.Waiting);
            }

            HttpNetWork.GetInstance().OpenRandomGift(this.typ, this.boxData.cost, this.boxData.item_id, OnQuickOpenCard);
        }
    }

    public override void OnEnter()
    {
        // Input stays off through the enter animation until OnDidEnter, and again while paused or
        // exiting; OnBack relies on this flag.
        this.canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        this.canvasGroup.alpha = 0;
        // The background grows from zero with an overshoot while the panel fades in; both tweens
        // last 0.3 seconds, so waiting only on the fade covers both.
        this.Bg.localScale = Vector3.zero;
        this.Bg.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
        yield return this.canvasGroup.DOFade(1f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
        yield break;
    }

    public override void OnDidEnter()
    {
        this.canvasGroup.interactable = true;
    }

    public override void OnPause()
    {
        this.canvasGroup.interactable = false;
    }

    public override void OnResume()
    {
        this.canvasGroup.interactable = true;
    }

    public override void OnExit()
    {
        this.canvasGroup.interactable = false;
    }

    public override IEnumerator ExitAnimatoion()
    {
        yield break;
    }

    public override void OnDidExit()
    {
        // Mirrors the registrations made in Awake.
        UnsafeMsgCenter.Instance.Remove("Msg_VideoStateChange", InitVideo);
        UnsafeMsgCenter.Instance.Remove("Msg_VideoOver", OnVideoOver);

        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        // Back presses are ignored while the window is animating, paused or exiting.
        if (!this.canvasGroup.interactable)
        {
            return;
        }

        this.OnClickClose();
    }

    private void Init()
    {
        // Chest quality picks which of the three coloured panels is shown and the background
        // height: Rare uses 1058, and every other case uses 880 with the Normal settings as the
        // fallback.
        EquipQuality q = this.GetEquipQuality();
        switch (q)
        {
            case EquipQuality.Normal:
                Bg.sizeDelta = new Vector2(Bg.sizeDelta.x, 880);
                greenObj.SetActive(true);
                blueObj.SetActive(false);
                yellowObj.SetActive(false);
                level = 1;
                break;
            case EquipQuality.Rare:
                Bg.sizeDelta = new Vector2(Bg.sizeDelta.x, 1058);
                greenObj.SetActive(false);
                blueObj.SetActive(true);
                yellowObj.SetActive(false);
                level = 2;
                break;
            case EquipQuality.Epic:
                Bg.sizeDelta = new Vector2(Bg.sizeDelta.x, 880);
                greenObj.SetActive(false);
                blueObj.SetActive(false);
                yellowObj.SetActive(true);
                level = 3;
                break;
            default:
                Bg.sizeDelta = new Vector2(Bg.sizeDelta.x, 880);
                greenObj.SetActive(true);
                blueObj.SetActive(false);
                yellowObj.SetActive(false);
                level = 1;
                break;
        }

        // All three coin labels get the same value, so whichever panel is visible shows it.
        this.coinNum1.text = this.boxData.coin;
        this.coinNum2.text = this.boxData.coin; 
        this.coinNum3.text = this.boxData.coin;
        this.priceTxt.text = this.boxData.cost.ToString();

        InitVideo(null);

        // For example, an Epic chest sends "3lucky_box_show".
        Statistics.GA_DesignEvent(level + "lucky_box_show");
    }

    public void OnClickOpen()
    {
        this.typ = 0;
        // Cash is checked on the client first; when it is short, this window closes and the home
        // screen switches to the shop with the Cash page preselected.
        if (UserData.GetInstance().GetCash() >= this.boxData.cost)
        {
            GameAnalytics.NewDesignEvent("offer_box_cash");
            GetVertification();
        }
        else
        {

            UIManager.Instance.PopWindow();
            // gotoPage must be set before the page message so the shop opens on the cash tab.
            CoinShopWindow.gotoPage = ShopPageEnum.Cash;
            UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage", HomePageEnum.Shop);
        }
    }

    public void OnClickClose()
    {
        UIManager.Instance.PopWindow();
    }

    public void OnRetryOpen()
    {
        // A cash retry restarts the whole flow, including the cash check and a fresh verification
        // code; a video retry resends only the open request, reusing the stored code without
        // replaying the ad.
        if (this.typ == 0)
        {
            this.OnClickOpen();
        }
        else
        {
            UIManager.Instance.PushWindow(UIWindowName.Waiting);
            HttpNetWork.GetInstance().OpenRandomGift(this.typ, this.boxData.cost, this.boxData.item_id, OnQuickOpenCard);
        }

    }

    public void OnQuickOpenCard(NetResponse dat)
    {
        // On a network error Waiting is popped and Retry routes through OnRetryOpen.
        if (dat.IsError)
        {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, win =>
            {
                TipsDoubleButtonWindow win2 = (TipsDoubleButtonWindow)win;
                win2.SetTipInfo(dat.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                win2.OnClickLeftButton = OnRetryOpen;
            });
        }
        else
        {
            // This pop removes Waiting; on success a second pop below then closes this window
            // before OpenBox is pushed.
            UIManager.Instance.PopWindow();
            NetBaseData netData = JsonUtility.FromJson<NetBaseData>(dat.Data);
            // The reply counts as success only when code is "200" and success is "true"; anything
            // else shows the retry dialog with the response's Error text.
            if (netData.code != "200" || netData.success != "true")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, win =>
                {
                    TipsDoubleButtonWindow win2 = (TipsDoubleButtonWindow)win;
                    win2.SetTipInfo(dat.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                    win2.OnClickLeftButton = OnRetryOpen;
                });
            }
            else
            {
                OpenBoxCondom condom = JsonUtility.FromJson<OpenBoxCondom>(dat.Data);
                OpenBoxData boxData = condom.data;
                // Cash is replaced by the server's absolute balance, while coins are added as a
                // delta.
                UserData.GetInstance().SetCash(boxData.current_cash);
                UserData.GetInstance().SetCoin(UserData.GetInstance().GetCoin() + boxData.reward.coin);
                if (this.typ == 0)
                {
                    Statistics.GA_DesignEvent(level + "lucky_box_cash");

                    // The cash spend is logged as a sink only for the cash path; reward cash is
                    // logged as a source only when it is above zero.
                    Statistics.GA_SourceEvent(GAResourceFlowType.Sink, "cash", this.boxData.cost, "cashItem", "openBox");
                }
                else
                {
                    Statistics.GA_DesignEvent(level + "lucky_box_video");
                }

                if (boxData.reward.cash > 0)
                {
                    Statistics.GA_SourceEvent(GAResourceFlowType.Source, "cash", boxData.reward.cash, "cashItem", "openBox");
                }

                // Each rewarded card is added by id and count, and the item table is refreshed
                // once after the loop.
                for (int i = 0; i < boxData.reward.cards.Length; ++i)
                {
                    int itemId = boxData.reward.cards[i].id;
                    int count = boxData.reward.cards[i].count;
                    GameData.GetInstance().AddItem(itemId, count);
                }

                GameData.GetInstance().RefreshAndUpdateItemTable();

                UIManager.Instance.PopWindow();
                // The opening window always receives BoxLevel.Master, whatever the chest quality.
                UIManager.Instance.PushWindow(UIWindowName.OpenBox, true, false, win =>
                {
                    ((OpenBoxWindow)win).box = BoxLevel.Master;
                    ((OpenBoxWindow)win).rewardData = boxData.reward;
                });
            }
        }
    }
    /// <summary>
    /// The first three characters of item_id are parsed as an item index, so "123…" reads
    /// ItemData[123]; Substring throws if item_id is shorter than three characters, and int.Parse
    /// throws on non-digits.
    /// </summary>
    public EquipQuality GetEquipQuality()
    {
        string equipId = this.boxData.item_id.Substring(0, 3);
        return GameData.GetInstance().ItemData[int.Parse(equipId)].quality;
    }
}
