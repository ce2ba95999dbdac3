/*
 * Drives the home screen's game-selection panel. It slides its two side panels in and restores the
 * carousel page from the static lastIndex. It shows red-dot counts and Spine animations for the
 * bonus and wheel buttons, and routes taps to the single-player map, paid or free PvP matches, the
 * wheels, the bonus window and the rate reward. Most work is driven by messages: Awake registers
 * handlers on UnsafeMsgCenter and OnDestroy removes the same set. Each enable after Start runs a
 * popup chain in order (announcement, purchase restore, then bonus, hot sale or random gift),
 * where each step continues from the previous window's close message. Network calls push a Waiting
 * window first, and their callbacks pop it before showing a result or a retry tip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using I2.Loc;
using Spine.Unity;
using DG.Tweening;

public class HomeGamePanel : MonoBehaviour
{

    /// <summary>
    /// One cell per PvP entry: cell i shows entryData.data[i] once OnEntryInfoSuccess runs, or
    /// MatchDic[i + 1].entry when offline.
    /// </summary>
    [SerializeField]
    SingleEntry[] pvpEntrys;
    /// <summary>
    /// Filled from UserData in OnEntryInfoSuccess. OnClickEntryCell and OnVideoOver index its data
    /// array with the 1-based entry number minus one.
    /// </summary>
    EntryCondom entryData;
    [SerializeField]
    RectTransform leftPanel;
    [SerializeField]
    RectTransform rightPanel;

    #region 轮播关卡

    /// <summary>
    /// OnEnable turns this carousel to lastIndex.
    /// </summary>
    [SerializeField]
    UIPageView page;

    #endregion

    #region PVP红点

    /// <summary>
    /// Red dot on the bonus button. leftDotTxt counts how many of the daily reward and the bonus
    /// are pending.
    /// </summary>
    [SerializeField]
    GameObject leftDot;
    [SerializeField]
    Text leftDotTxt;

    #endregion

    #region 转盘红点

    /// <summary>
    /// Wheel button container, shown in Start only when SDKManager reports the wheel as open.
    /// </summary>
    [SerializeField]
    GameObject rightObj;

    /// <summary>
    /// Shown by InitDot only while a free spin is available.
    /// </summary>
    [SerializeField]
    GameObject rightDot;
    [SerializeField]
    Text rightDotTxt;

    #endregion

    #region free按钮

    /// <summary>
    /// Active only while the current language is English; see OnLocalize.
    /// </summary>
    [SerializeField]
    GameObject freeObj;

    #endregion 

    /// <summary>
    /// Loops "animation" while a daily reward or bonus is pending; otherwise it is frozen at the
    /// setup pose.
    /// </summary>
    public SkeletonGraphic spineBonus;
    /// <summary>
    /// Loops "breath" while a free spin is available; otherwise it is frozen at the setup pose.
    /// </summary>
    public SkeletonGraphic spineWheel;

    [SerializeField]
    GameObject btnConnect;

    [SerializeField]
    GameObject btnRate;

    [SerializeField]
    GameObject btnMore;

    /// <summary>
    /// Wheel name passed in by Msg_Jump2Wheel. OnGetSpinInfo reads it to force a wheel and clears
    /// it after using a known name.
    /// </summary>
    string jump2wheel = string.Empty;

    /// <summary>
    /// Static flag read once in Start. It grants 50 cash with an animation and is cleared right
    /// away, so the award runs a single time.
    /// </summary>
    public static bool showAward = false;

    /// <summary>
    /// True from the Start award until Msg_RewardAnimOver. While it is set, the popup chain waits
    /// for the animation to finish.
    /// </summary>
    public bool showAwarding = false;

    /// <summary>
    /// Handed to AllBonusWindow to mark an automatic open from GiftLogic, then reset so a later
    /// manual tap opens normally.
    /// </summary>
    bool autoJump = false;

    /// <summary>
    /// Carousel page to restore. It is static, so it outlives any one panel. Entry cells set it to
    /// entry + 1, single player to 0 and the search button to 1.
    /// </summary>
    public static int lastIndex = 2;

    /// <summary>
    /// Unity runs OnEnable before Start on first activation, so that first call skips the dot
    /// refresh and popup chain. Start sets this flag and then calls OnEnable itself, or lets
    /// OnAnimOver do it.
    /// </summary>
    bool started = false;

    /// <summary>
    /// GiftLogic sets this just before it requests hot-sale info, so OnGetHotInfo reacts only to
    /// completions this panel asked for.
    /// </summary>
    public static bool HomeRequstHot = false;

    /// <summary>
    /// While true, the next GiftLogic pass skips its automatic jump to the bonus window. That pass
    /// clears it at the end.
    /// </summary>
    public static bool lorrofenForbidden = false;

    /// <summary>
    /// Offline players start on carousel page 1. Every handler registered here has a matching
    /// removal in OnDestroy; keep the two lists paired, or the message center will go on calling a
    /// destroyed panel.
    /// </summary>
    private void Awake()
    {

        if (!HttpNetWork.isLogin)
        {
            lastIndex = 1;
        }

        UnsafeMsgCenter.Instance.Register(MsgType.Msg_ClickEntryCell, OnClickEntryCell);

        UnsafeMsgCenter.Instance.Register(MsgType.Msg_InitDot, InitDot);

        UnsafeMsgCenter.Instance.Register(MsgType.Msg_GetEnryInfoSuccess, OnEntryInfoSuccess);

        UnsafeMsgCenter.Instance.Register(MsgType.Msg_GetEnryInfoFail, OnEntryInfoFaild);

        UnsafeMsgCenter.Instance.Register(MsgType.Msg_VideoOver, OnVideoOver);

        UnsafeMsgCenter.Instance.Register(MsgType.Msg_RequestHotInfoComplete, OnGetHotInfo);

        UnsafeMsgCenter.Instance.Register(MsgType.Msg_RewardAnimOver, OnAnimOver);

        UnsafeMsgCenter.Instance.Register(MsgType.Msg_AnnouncementClose, OnAnnoucementClose);

        UnsafeMsgCenter.Instance.Register(MsgType.Msg_RestoreClose, OnRestoreClose);

        UnsafeMsgCenter.Instance.Register(MsgType.Msg_Jump2Wheel, OnJumpWheel);

        UnsafeMsgCenter.Instance.Register(MsgType.Msg_PopWheel, OnPopWheel);

        UnsafeMsgCenter.Instance.Register(MsgType.Msg_RateResult, OnRateResult); 

        LocalizationManager.OnLocalizeEvent += OnLocalize;

    }

    /// <summary>
    /// InitDot also calls this, so the badge is right even before any language-change event fires.
    /// </summary>
    void OnLocalize()
    {

        if (LocalizationManager.CurrentLanguage == "English")
        {
            freeObj.SetActive(true);
        }
        else
        {
            freeObj.SetActive(false);
        }
    }

    /// <summary>
    /// Requests hot-sale info only when logged in. It does not set HomeRequstHot, so OnGetHotInfo
    /// ignores that reply.
    /// </summary>
    void RequestInfo()
    {
        if (HttpNetWork.isLogin)
        {
            UnsafeMsgCenter.Instance.RunListener(MsgType.Msg_RequestHotInfo, null);
        }
    }

    /// <summary>
    /// Handles the hot-sale reply that GiftLogic waits for behind a Waiting window. data is a bool
    /// success flag. An inactive panel or an unset HomeRequstHot means this panel did not ask, so
    /// nothing is popped.
    /// </summary>
    void OnGetHotInfo(object data)
    {

        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }

        if (!HomeRequstHot)
        {
            return;
        }

        // Cleared before the reply is handled, so a later completion from another requester is
        // ignored.
        HomeRequstHot = false;

        bool result = (bool)data;

        if (result)
        {

            // With the pay_estimate switch off, no offer is shown. The Waiting window is popped
            // only if it is still the current window.
            if (!SDKManager.SwitchState(SDKSwitch.pay_estimate))
            {
                if (UIManager.Instance.CurWindow == UIWindowName.Waiting)
                {
                    UIManager.Instance.PopWindow(true);
                }
                return;
            }

            // Removes the Waiting window that GiftLogic pushed.
            UIManager.Instance.PopWindow(true);
            // An empty or missing list is logged as an error, and no offer is shown.
            if (UserData.GetInstance().specialDataList == null || UserData.GetInstance().specialDataList.list == null
                || UserData.GetInstance().specialDataList.list.Length == 0)
            {
                Debug.LogError("服务器让我弹，但是返给我空的列表！！！");

                return;
            }

            // The first entry's frame chooses the window: 4 opens SpecialGiftWindow and any other
            // value opens SpecialHotSaleWindow. Either way list[0] is handed over as sData.
            if (UserData.GetInstance().specialDataList.list[0].frame == 4)
            {
                UIManager.Instance.PushWindow(UIWindowName.SpecialGiftWindow, false, true, (win) =>
                {
                    SpecialGiftWindow sWin = (SpecialGiftWindow)win;
                    sWin.sData = UserData.GetInstance().specialDataList.list[0];
                });
            }
            else
            {
                UIManager.Instance.PushWindow(UIWindowName.SpecialHotSaleWindow, false, true, (win) =>
                {
                    SpecialGiftWindow sWin = (SpecialGiftWindow)win;
                    sWin.sData = UserData.GetInstance().specialDataList.list[0];
                });
            }


        }
        else
        {

            // On failure only the Waiting window is removed, and no error tip is shown.
            if (UIManager.Instance.CurWindow == UIWindowName.Waiting)
            {
                UIManager.Instance.PopWindow(true);
            }
        }

    }

    void OnDestroy()
    {

        UnsafeMsgCenter.Instance.Remove(MsgType.Msg_ClickEntryCell, OnClickEntryCell);

        UnsafeMsgCenter.Instance.Remove(MsgType.Msg_InitDot, InitDot);

        UnsafeMsgCenter.Instance.Remove(MsgType.Msg_GetEnryInfoSuccess, OnEntryInfoSuccess);

        UnsafeMsgCenter.Instance.Remove(MsgType.Msg_GetEnryInfoFail, OnEntryInfoFaild);

        UnsafeMsgCenter.Instance.Remove(MsgType.Msg_VideoOver, OnVideoOver);

        UnsafeMsgCenter.Instance.Remove(MsgType.Msg_RequestHotInfoComplete, OnGetHotInfo);

        UnsafeMsgCenter.Instance.Remove(MsgType.Msg_RewardAnimOver, OnAnimOver);

        UnsafeMsgCenter.Instance.Remove(MsgType.Msg_AnnouncementClose, OnAnnoucementClose);

        UnsafeMsgCenter.Instance.Remove(MsgType.Msg_RestoreClose, OnRestoreClose);

        UnsafeMsgCenter.Instance.Remove(MsgType.Msg_Jump2Wheel, OnJumpWheel);

        UnsafeMsgCenter.Instance.Remove(MsgType.Msg_PopWheel, OnPopWheel);

        UnsafeMsgCenter.Instance.Remove(MsgType.Msg_RateResult, OnRateResult);

        LocalizationManager.OnLocalizeEvent -= OnLocalize;

    }

    private void OnEnable()
    {

        // Each enable moves the panels one width off-screen, the left one leftward and the right
        // one rightward, then tweens them linearly to x 94 and -94 over 0.5 s. Example: a 300-wide
        // left panel resting at 94 jumps to -206 and slides back.
        if (leftPanel != null && rightPanel != null)
        {
            leftPanel.anchoredPosition -= new Vector2(leftPanel.sizeDelta.x, 0);
            rightPanel.anchoredPosition += new Vector2(rightPanel.sizeDelta.x, 0);

            leftPanel.DOAnchorPosX(94, 0.5f).SetEase(Ease.Linear);
            rightPanel.DOAnchorPosX(-94, 0.5f).SetEase(Ease.Linear);


            page.SetCurrentPage(lastIndex);
        }

        if (started)
        {

            InitDot();

            if (HttpNetWork.isLogin)
            {

                // The announcement goes first only when it has not been shown yet, the server asks
                // for it and the server is not stopped. Otherwise the chain starts at purchase
                // restore.
                if (!UserData.GetInstance().normalAnnoucementPoped && UserData.GetInstance().announcementData.show_announcement && !UserData.GetInstance().announcementData.stop_server)
                {
                    AnnouncementLogic();
                }
                else
                {
                    RestorePurchaseLogic();
                }
            }

        }


    }

    void AnnouncementLogic()
    {
        UIManager.Instance.PushWindow(UIWindowName.Announcement);
    }

    /// <summary>
    /// Continues the popup chain once the announcement window reports it has closed.
    /// </summary>
    void OnAnnoucementClose(object data)
    {

        RestorePurchaseLogic();

    }

    void OnRestoreClose(object data)
    {
        GiftLogic();
    }

    /// <summary>
    /// With any purchase record the restore window opens, and GiftLogic waits for Msg_RestoreClose.
    /// With none, the chain goes straight to GiftLogic.
    /// </summary>
    void RestorePurchaseLogic()
    {
        if (UserData.GetInstance().purchaseRecordList.list.Length > 0)
        {
            UIManager.Instance.PushWindow(UIWindowName.PurchaseRestore);
        }
        else
        {
            GiftLogic();
        }
    }

    /// <summary>
    /// Last step of the popup chain, run once per pass and only when logged in. A guide that has
    /// just finished consumes its flag and ends the pass with no popup. Otherwise the automatic
    /// bonus jump is tried first. If it does not fire, a due special offer is requested from the
    /// server, or else an active day shows the random gift.
    /// </summary>
    void GiftLogic()
    {

        if (HttpNetWork.isLogin)
        {
            if (GuideWindow.justGuide)
            {
                GuideWindow.justGuide = false;
                return;
            }

            if (UserData.GetInstance().HomeAutoJump2Bonus)
            {

                // With HomeAutoJump2Bonus set, a pending bonus, an available "main" rewarded ad or
                // a daily reward all open the bonus window. Without it, only the daily reward
                // does. Either way lorrofenForbidden blocks the jump.
                if (lorrofenForbidden == false && (UserData.GetInstance().bonus || SDKManager.IsRewardADAvailable("main") || UserData.GetInstance().dailyRewardReceive))
                {
                    autoJump = true;
                    OnCliclAllBonus();
                }
                else
                {
                    if (UserData.GetInstance().shouldPopSpecial())
                    {
                        // Marks the request so OnGetHotInfo, which pops this Waiting window, acts
                        // on the reply.
                        HomeRequstHot = true;
                        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
                        UnsafeMsgCenter.Instance.RunListener(MsgType.Msg_RequestHotInfo, null);
                    }
                    else if (UserData.GetInstance().day_active)
                    {
                        UIManager.Instance.PushWindow(UIWindowName.RandomGift);
                    }
                }
            }
            else
            {
                if (lorrofenForbidden == false && UserData.GetInstance().dailyRewardReceive)
                {
                    autoJump = true;
                    OnCliclAllBonus();
                }
                else
                {
                    if (UserData.GetInstance().shouldPopSpecial())
                    {
                        HomeRequstHot = true;
                        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
                        UnsafeMsgCenter.Instance.RunListener(MsgType.Msg_RequestHotInfo, null);
                    }
                    else if (UserData.GetInstance().day_active)
                    {
                        UIManager.Instance.PushWindow(UIWindowName.RandomGift);
                    }
                }
            }
            // lorrofenForbidden holds for one pass of the popup chain only.
            lorrofenForbidden = false; 
        }
    }

    /// <summary>
    /// Refreshes the free badge, the two red dots and their Spine animations from UserData.
    /// Offline, only the badge updates. Runs on enable, on Msg_InitDot and from Update when the
    /// spin timer runs out.
    /// </summary>
    void InitDot(object data = null)
    {
        OnLocalize();

        if (!HttpNetWork.isLogin)
        {
            return;
        }

        // Example: a ready daily reward plus a pending bonus shows "2"; just one of them shows
        // "1".
        if (UserData.GetInstance().dailyRewardReceive || UserData.GetInstance().bonus)
        {
            leftDot.SetActive(true);
            if (UserData.GetInstance().dailyRewardReceive && UserData.GetInstance().bonus)
            {
                leftDotTxt.text = "2";
            }
            else
            {
                leftDotTxt.text = "1";
            }

            Debug.Log("NULL______________0");

            // Unfreezes the skeleton and restarts it at normal speed, undoing SetUpSkeleton.
            spineBonus.freeze = false;
            spineBonus.AnimationState.TimeScale = 1;
            spineBonus.AnimationState.SetAnimation(0, "animation", true);
        }
        else
        {
            leftDot.SetActive(false);
            SetUpSkeleton(spineBonus);
        }

        Debug.Log("NULL______________1");

        // freeSpin alone drives the wheel dot, and its count is always 1.
        if (UserData.GetInstance().freeSpin)
        {
            rightDot.SetActive(true);
            rightDotTxt.text = "1";
            spineWheel.freeze = false;
            spineWheel.AnimationState.TimeScale = 1;
            spineWheel.AnimationState.SetAnimation(0, "breath", true);
        }
        else
        {
            Debug.Log("NULL______________5");

            rightDot.SetActive(false);
            SetUpSkeleton(spineWheel);
        }
    }

    /// <summary>
    /// data is the 1-based entry number carried by Msg_ClickEntryCell. Example: entry 2 sets
    /// pvpEntry 2, lastIndex 3 and curEntry = entryData.data[1]. entryData must already be filled
    /// by OnEntryInfoSuccess.
    /// </summary>
    public void OnClickEntryCell(object data)
    {
        OneVsOneGameConfig.pvpEntry = (int)data;

        lastIndex = (int)data + 1; 

        OneVsOneGameConfig.curEntry = entryData.data[OneVsOneGameConfig.pvpEntry - 1];
        // Enough coins for the fee opens matchmaking as a paid match with FreeMatch false.
        // Otherwise the player is steered toward the coin shop.
        if (UserData.GetInstance().GetCoin() >= OneVsOneGameConfig.curEntry.fee)
        {
            UIManager.Instance.PopWindowUtil(UIWindowName.Bg, true);
            UIManager.Instance.PushWindow(UIWindowName.Match, false, true, (win) =>
            {
                MatchWindow mWin = (MatchWindow)win;
                mWin.FreeMatch = false;
            });
        }
        else//如果硬币小于入場費
        { 
            // NoTipJump2Shop skips the prompt. gotoPage is set first, so the shop the home screen
            // shows opens on its coin page.
            if (UserData.GetInstance().NoTipJump2Shop)
            {
                CoinShopWindow.gotoPage = ShopPageEnum.Coin;
                UnsafeMsgCenter.Instance.RunListener(MsgType.Msg_HomeShowPage, HomePageEnum.Shop); 
            }
            else
            { 
                UIManager.Instance.PushWindow(UIWindowName.GotoCoinShop);
            } 
        }
    }

    /// <summary>
    /// Handles a rewarded-video result, where data is a bool success flag. Only the two arena
    /// positions are handled, and each starts a free match (FreeMatch true) in a fixed entry.
    /// clickedVideo is cleared before the result is checked, so it resets whether or not the video
    /// paid out.
    /// </summary>
    void OnVideoOver(object data)
    {
        bool result = (bool)data;

        if (SDKManager.videoPos == "video_arena1")
        {
            SingleEntry.clickedVideo = false;
            if (!result)
            {
                return;
            }
            OneVsOneGameConfig.pvpEntry = 1;

            lastIndex = 2;

            OneVsOneGameConfig.curEntry = entryData.data[OneVsOneGameConfig.pvpEntry - 1];
            UIManager.Instance.PopWindowUtil(UIWindowName.Bg, true);
            UIManager.Instance.PushWindow(UIWindowName.Match, false, true, (win) =>
            {
                MatchWindow mWin = (MatchWindow)win;
                mWin.FreeMatch = true;
            });
        }
        else if (SDKManager.videoPos == "video_arena2")
        {
            SingleEntry.clickedVideo = false;
            if (!result)
            {
                return;
            }
            OneVsOneGameConfig.pvpEntry = 2;

            lastIndex = 3;

            OneVsOneGameConfig.curEntry = entryData.data[OneVsOneGameConfig.pvpEntry - 1];
            UIManager.Instance.PopWindowUtil(UIWindowName.Bg, true);
            UIManager.Instance.PushWindow(UIWindowName.Match, false, true, (win) =>
            {
                MatchWindow mWin = (MatchWindow)win;
                mWin.FreeMatch = true;
            });

            // Only the second arena starts the free-match cooldown: it stores the fixed value and
            // records the Time.time of the claim in TimeManager.
            UserData.GetInstance().freeMatchCoolDown = 86400;
            TimeManager.GetFreeMatchMoment = Time.time;

        }
    }

    // Use this for initialization
    void Start()
    {
        // Both skeletons start frozen at the setup pose until InitDot decides to animate them.
        SetUpSkeleton(spineBonus);
        SetUpSkeleton(spineWheel);

        if (HttpNetWork.isLogin)
        {
            btnConnect.SetActive(false);
            // Online, the entry cells wait for the reply to Msg_GetEnryInfo. btnMore appears only
            // when the channel name contains the checked string.
            UnsafeMsgCenter.Instance.RunListener(MsgType.Msg_GetEnryInfo, null);

            if (SDKManager.GetChannelName().Contains("oppo"))
            {
                btnMore.SetActive(true);
            }
            else
            {
                btnMore.SetActive(false);
            }
        }
        else
        {
            btnConnect.SetActive(true);
            btnMore.SetActive(false);
            // Offline, the cells are filled at once from local match config keyed from 1, so cell
            // 0 gets MatchDic[1].
            for (int i = 0; i < pvpEntrys.Length; i++)
            {
                pvpEntrys[i].Init(GameData.GetInstance().MatchDic[i + 1].entry);
            }
        }

        if (SDKManager.IsWheelOpen())
        {
            rightObj.SetActive(true);
        }
        else
        {
            rightObj.SetActive(false);
        }


        // The rate button is shown only on the LORROFEN channel with the market switch on and before
        // the rate reward has been claimed.
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN && SDKManager.SwitchState(SDKSwitch.showMarket) && UserData.GetInstance().rate_reward_got == false)
        {
            btnRate.SetActive(true);
        }
        else
        {
            btnRate.SetActive(false);
        }


        // Set before the award branch, so the OnEnable called below or from OnAnimOver takes its
        // full path.
        started = true;

        // A pending award adds 50 cash and shows the cash animation, and the popup chain waits for
        // OnAnimOver. Otherwise OnEnable runs now, because Unity's own first OnEnable came before
        // started was set.
        if (showAward)
        {
            showAward = false;
            showAwarding = true;

            UserData.GetInstance().SetCash(UserData.GetInstance().GetCash() + 50, false);

            UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, true, (win) =>
            {
                AddCurrencyWindow oWin = (AddCurrencyWindow)win;
                oWin.AddNum = 50;
                oWin.AnimType = CurrencyAnimType.Cash;
            });
        }
        else
        {
            OnEnable();
        }



    }

    /// <summary>
    /// Stops the animation and resets the bones to the setup pose, the idle look of a button with
    /// nothing pending.
    /// </summary>
    public void SetUpSkeleton(SkeletonGraphic graphic)
    {
        graphic.freeze = true;
        graphic.Skeleton.SetToSetupPose();
    }

    /// <summary>
    /// Coroutine that resets the skeleton to the setup pose, waits one frame, then sets the
    /// animation time scale to 0.
    /// </summary>
    public IEnumerator ResumeSkeleton(SkeletonGraphic graphic, string anim)
    {
        graphic.Skeleton.SetToSetupPose();
        yield return null;
        graphic.AnimationState.TimeScale = 0;
    }

    /// <summary>
    /// Resumes the popup chain after the Start award animation. Other reward animations change
    /// nothing, because showAwarding is false for them.
    /// </summary>
    void OnAnimOver(object data)
    {
        if (showAwarding)
        {
            showAwarding = false;
            OnEnable();
        }
    }

    /// <summary>
    /// Polls the wheel video timer every frame. Example: spinResetTime 300 with 300.7 s elapsed
    /// floors to 300, leaving 0, so the timer is cleared and the dots refresh once. A timer of 0 is
    /// skipped from then on.
    /// </summary>
    private void Update()
    {
        if (UserData.GetInstance().spinResetTime > 0)
        {
            int leftSpinTime = UserData.GetInstance().spinResetTime - Mathf.FloorToInt(TimeManager.GetLuckyWheelThroughTime());
            if (leftSpinTime <= 0)
            {
                UserData.GetInstance().spinResetTime = 0;
                InitDot();
            }
        }
    }

    public void OnClickMorefun()
    {
        SDKManager.JumpSubject();
    }

    /// <summary>
    /// Remembers page 1, logs the PvP click event, and opens the search window above the Bg window.
    /// </summary>
    public void OnClickWIFI()
    {
        lastIndex = 1;
        Statistics.GA_DesignEvent("pvp_button_click_times");
        UIManager.Instance.PopWindowUtil(UIWindowName.Bg, true);
        UIManager.Instance.PushWindow(UIWindowName.HomeSearch);
    }

    /// <summary>
    /// Broadcasts CLOSE_MENU, builds the AR scene from its Resources prefab, and makes it the
    /// current scene controller under CurScene. It then clears every window and opens only the AR
    /// window.
    /// </summary>
    public void OnClickAR()
    {
        UnsafeMsgCenter.Instance.RunListener("CLOSE_MENU", null);
        GameObject arSceneObj = Instantiate(Resources.Load("prefab/gamelogic/ar")) as GameObject;
        ManagerScene.CurSceneController = arSceneObj;
        arSceneObj.transform.SetParent(ManagerScene.CurScene, true);
        UIManager.Instance.ClearAllWindow();
        UIManager.Instance.PushWindow(UIWindowName.AR);
    }

    public void OnClickLogin()
    {
        UnsafeMsgCenter.Instance.RunListener(MsgType.Msg_ReLogin, null);
    }

    /// <summary>
    /// Both branches do the same thing: remember page 0, pop the current window and open the map.
    /// </summary>
    public void OnClickSingle()
    {

        if (!HttpNetWork.isLogin)
        {
            lastIndex = 0;
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.Map);
        }
        else
        {

            lastIndex = 0;

            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.Map);
        }
    }

    /// <summary>
    /// Pushes Waiting and requests star info with 0.
    /// </summary>
    void RequestStarInfo()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        HttpNetWork.GetInstance().GetStarInfo(0, OnGetStarInfo);
    }

    /// <summary>
    /// On success it pops twice, removing Waiting and the window beneath it, before opening the
    /// map. On error it asks again with GameShare.CurMode - 1.
    /// </summary>
    void OnGetStarInfo(NetResponse data)
    {
        if (data.IsError)
        {
            HttpNetWork.GetInstance().GetStarInfo(GameShare.CurMode - 1, OnGetStarInfo);
        }
        else
        {
            UserData.GetInstance().starData = JsonUtility.FromJson<StarInfoCondom>(data.Data).data;
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.Map);
        }
    }


    /// <summary>
    /// A failed entry request is sent again at once.
    /// </summary>
    void OnEntryInfoFaild(object data)
    {
        UnsafeMsgCenter.Instance.RunListener(MsgType.Msg_GetEnryInfo, null);
    }

    /// <summary>
    /// Copies the entry data from UserData and gives cell i the i-th entry. The data array must
    /// hold at least as many entries as there are cells.
    /// </summary>
    public void OnEntryInfoSuccess(object data)
    {
        entryData = UserData.GetInstance().entryData;


        for (int i = 0; i < pvpEntrys.Length; i++)
        {
            pvpEntrys[i].Init(entryData.data[i]);
        }
    }

    /// <summary>
    /// Opens the wheel flow only while the panel is showing.
    /// </summary>
    void OnPopWheel(object data)
    {
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }

        OnClickLuckyWheel();

    }

    /// <summary>
    /// data must be a string naming the wheel. Unlike OnPopWheel, this handler does not check
    /// whether the panel is active.
    /// </summary>
    void OnJumpWheel(object data)
    {
        string wheel = (string)data;
        jump2wheel = wheel;
        OnClickLuckyWheel();
    }

    /// <summary>
    /// Online, it pushes Waiting and requests spin info, which OnGetSpinInfo handles. Offline, it
    /// shows a two-button tip whose right button starts a re-login.
    /// </summary>
    public void OnClickLuckyWheel()
    {
        if (HttpNetWork.isLogin)
        {
            UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
            HttpNetWork.GetInstance().GetSpinInfo(OnGetSpinInfo);
        }
        else
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
            {
                TipsDoubleButtonWindow tWin = (TipsDoubleButtonWindow)win;
                tWin.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"),
                    LocalizationManager.GetTermTranslation("Cancel"),
                    LocalizationManager.GetTermTranslation("Login"));
                tWin.OnClickRightButton = OnClickLogin;
            });
        }
    }

    /// <summary>
    /// Daily data is fetched only while UserData.dailyData is null; later opens reuse it.
    /// OnGetDailyInfo pops the Waiting window pushed here.
    /// </summary>
    public void OnCliclAllBonus()
    {
        if (HttpNetWork.isLogin)
        {
            if (UserData.GetInstance().dailyData == null)
            {
                UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
                HttpNetWork.GetInstance().GetDailyInfo(OnGetDailyInfo);
            }
            else
            {
                UIManager.Instance.PushWindow(UIWindowName.AllBonus, true, true, (win) =>
                {
                    AllBonusWindow bWin = (AllBonusWindow)win;
                    bWin.autoJump = autoJump;

                    autoJump = false;
                });
            }
        }
        else
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
            {
                TipsDoubleButtonWindow tWin = (TipsDoubleButtonWindow)win;
                tWin.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"),
                    LocalizationManager.GetTermTranslation("Cancel"),
                    LocalizationManager.GetTermTranslation("Login"));
                tWin.OnClickRightButton = OnClickLogin;
            });
        }
    }

    /// <summary>
    /// Every path pops the Waiting window first. With no network at all it closes silently. Other
    /// errors show a tip whose left Retry button calls OnCliclAllBonus again. A reply code other
    /// than "200" gets a single-button tip. Success stores the data, so later clicks skip the
    /// request, and opens AllBonus.
    /// </summary>
    public void OnGetDailyInfo(NetResponse data)
    {
        if (data.IsError)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                UIManager.Instance.PopWindow(true);
                return;
            }
            else
            {
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
                {
                    TipsDoubleButtonWindow tWin = (TipsDoubleButtonWindow)win;

                    tWin.SetTipInfo(data.Error,
                        LocalizationManager.GetTermTranslation("Retry"),
                        LocalizationManager.GetTermTranslation("Cancel"));
                    tWin.OnClickLeftButton = OnCliclAllBonus;
                    tWin.OnClickRightButton = null;
                });
            }
        }
        else
        {
            UIManager.Instance.PopWindow(true);

            NetBaseData netData = JsonUtility.FromJson<NetBaseData>(data.Data);
            if (netData.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (win) =>
                {
                    TipsSingleButtonWindow tWin = (TipsSingleButtonWindow)win;
                    tWin.SetTipInfo(data.Error,
                        LocalizationManager.GetTermTranslation("Continue"));
                    tWin.OnClickButton = null;
                });
            }
            else
            {
                DailyData dData = JsonUtility.FromJson<DailyCondom>(data.Data).data;
                UserData.GetInstance().dailyData = dData;

                UIManager.Instance.PushWindow(UIWindowName.AllBonus, true, true, (win) =>
                {
                    AllBonusWindow bWin = (AllBonusWindow)win;
                    bWin.autoJump = autoJump;

                    autoJump = false;
                });
            }
        }
    }

    /// <summary>
    /// Offline errors offer a login. Other errors offer Retry through OnClickLuckyWheel, which
    /// pushes a fresh Waiting window.
    /// </summary>
    public void OnGetSpinInfo(NetResponse data)
    {
        if (data.IsError)
        {
            if (!HttpNetWork.isConnect)
            {
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (win) =>
                {
                    TipsSingleButtonWindow tWin = (TipsSingleButtonWindow)win;
                    tWin.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"),
                    LocalizationManager.GetTermTranslation("Continue"));
                    tWin.OnClickButton = OnClickLogin;
                });
            }
            else
            {
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
                {
                    TipsDoubleButtonWindow tWin = (TipsDoubleButtonWindow)win;

                    tWin.SetTipInfo(data.Error,
                        LocalizationManager.GetTermTranslation("Cancel"),
                        LocalizationManager.GetTermTranslation("Retry"));
                    tWin.OnClickLeftButton = null;
                    tWin.OnClickRightButton = OnClickLuckyWheel;
                });
            }
        }
        else
        {
            UIManager.Instance.PopWindow(true);

            NetBaseData netData = JsonUtility.FromJson<NetBaseData>(data.Data);
            if (netData.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (win) =>
                {
                    TipsSingleButtonWindow tWin = (TipsSingleButtonWindow)win;
                    tWin.SetTipInfo(data.Error,
                        LocalizationManager.GetTermTranslation("Continue"));
                    tWin.OnClickButton = null;
                });
            }
            else
            {
                // Stores the wheel data and restarts the video countdown that Update and the
                // choice below both read.
                LuckyWheelData wheelData = JsonUtility.FromJson<LuckyWheelCondom>(data.Data).data;
                UserData.GetInstance().wheelData = wheelData;
                UserData.GetInstance().spinResetTime = wheelData.video_time;
                TimeManager.GetWheelVideoMoment = Time.realtimeSinceStartup;

                // The wheel takes Home's place: this second pop closes Home, and the wheels push it
                // again when they close.
                UIManager.Instance.PopWindow(true);
                if (string.IsNullOrEmpty(jump2wheel))
                {
                    // With no forced wheel, a cost of 0 opens the lucky wheel. Otherwise the lucky
                    // wheel opens only when the countdown has run out and a "main" rewarded ad is
                    // ready; if not, the super wheel opens. Example: video_time 600 with 650 s
                    // elapsed gives -50, so with an ad ready the lucky wheel opens.
                    if (wheelData.cost == 0)
                    {
                        UIManager.Instance.PushWindow(UIWindowName.LuckyWheel, true, true);
                    }
                    else
                    {
                        int leftSpinTime = UserData.GetInstance().wheelData.video_time - Mathf.FloorToInt(TimeManager.GetLuckyWheelThroughTime());
                        if (leftSpinTime <= 0 && SDKManager.IsRewardADAvailable("main"))
                        {
                            UIManager.Instance.PushWindow(UIWindowName.LuckyWheel, true, true);
                        }
                        else
                        {
                            UIManager.Instance.PushWindow(UIWindowName.SuperWheel, true, true);
                        }
                    }
                }
                else
                {
                    if (jump2wheel == "lucky_wheel")
                    {
                        jump2wheel = string.Empty;
                        UIManager.Instance.PushWindow(UIWindowName.LuckyWheel, true, true);
                    }
                    else if (jump2wheel == "super_wheel")
                    {
                        jump2wheel = string.Empty;
                        UIManager.Instance.PushWindow(UIWindowName.SuperWheel, true, true);
                    }
                }

            }
        }
    }

    public void OnClickRate()
    {
        SDKManager.Comment();
    }

    public void OnClickCLoseRate()
    {
        btnRate.SetActive(false);
    }


    /// <summary>
    /// Runs when the rate result arrives. It hides the button, then fetches a verification code
    /// before claiming the reward.
    /// </summary>
    void OnRateResult(object data)
    {
        btnRate.SetActive(false);

        GetVertificationCode();
    }

    /// <summary>
    /// The Waiting window pushed here stays up through both the code request and the reward
    /// request; OnGetRateReward pops it.
    /// </summary>
    void GetVertificationCode()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        HttpNetWork.GetInstance().GetVertificationCode(OnGetVertificationCode);
    }

    void OnGetVertificationCode(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
            {
                TipsDoubleButtonWindow tWin = (TipsDoubleButtonWindow)win;

                tWin.SetTipInfo(data.Error,
                    LocalizationManager.GetTermTranslation("Cancel"),
                    LocalizationManager.GetTermTranslation("Retry"));
                tWin.OnClickLeftButton = null;
                tWin.OnClickRightButton = GetVertificationCode;
            });
        }
        else
        {
            // The code is stored on HttpNetWork before the reward is requested. That request
            // pushes no new Waiting window.
            VertificationData rData = JsonUtility.FromJson<VertificationCondom>(data.Data).data;
            HttpNetWork.vertificationCode = rData.code;

            HttpNetWork.GetInstance().RequestRateReward(OnGetRateReward);
        }
    }


    /// <summary>
    /// Retry entry point. It pushes its own Waiting window, because the failed reply already popped
    /// the earlier one.
    /// </summary>
    void GetRateReward()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        HttpNetWork.GetInstance().RequestRateReward(OnGetRateReward);
    }

    void OnGetRateReward(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
            {
                TipsDoubleButtonWindow tWin = (TipsDoubleButtonWindow)win;

                tWin.SetTipInfo(data.Error,
                    LocalizationManager.GetTermTranslation("Cancel"),
                    LocalizationManager.GetTermTranslation("Retry"));
                tWin.OnClickLeftButton = null;
                tWin.OnClickRightButton = GetRateReward;
            });
        }
        else
        {
            UIManager.Instance.PopWindow(true);
            NetBaseData rData = JsonUtility.FromJson<NetBaseData>(data.Data);

            // success is compared as the text "true", not as a bool.
            if (rData.success != "true")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
                {
                    TipsDoubleButtonWindow tWin = (TipsDoubleButtonWindow)win;

                    tWin.SetTipInfo(data.Error,
                        LocalizationManager.GetTermTranslation("Cancel"),
                        LocalizationManager.GetTermTranslation("Retry"));
                    tWin.OnClickLeftButton = null;
                    tWin.OnClickRightButton = GetRateReward;
                });
            }
            else
            {

                // Adds 3000 coins and plays the coin animation for the same amount.
                UserData.GetInstance().SetCoin(UserData.GetInstance().GetCoin() + 3000, false);

                UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, false, (win) =>
                {
                    AddCurrencyWindow oWin = (AddCurrencyWindow)win;
                    oWin.AddNum = 3000;
                    oWin.AnimType = CurrencyAnimType.Coin;
                });
            }
        }
    }
}
