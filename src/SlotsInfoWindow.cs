/*
 * Shows one box slot's coin amount, card count and name, and lets the player start unlocking it,
 * pay cash to open it at once, or watch a reward video to cut its cooldown. Init chooses the
 * layout from slot.data.start_at and the remaining cooldown. While the slot counts down, Update
 * refreshes the countdown and cash price each frame and calls Init again when time runs out. Each
 * server action pushes the Waiting window and calls HttpNetWork with a callback; the callback pops
 * Waiting, then either offers a retry dialog or updates the slot and UserData.boxs and re-runs
 * slot.Init and Init. The message handlers registered in Awake are removed in OnDidExit.
 */
using DG.Tweening;
using GameAnalyticsSDK;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SlotsInfoWindow : BaseWindow
{
    /// <summary>
    /// Must be assigned by whoever opens the window before Start runs, since Start, Update and the
    /// message handlers read slot and slot.data without a null check.
    /// </summary>
    public SingleSlot slot { get; set; }

    [SerializeField]
    private RectTransform Bg;
    [SerializeField]
    private Text fieldName;
    [SerializeField]
    private Text coinNum;
    [SerializeField]
    private Text cardsNum;
    [SerializeField]
    private GameObject countingObj;
    [SerializeField]
    private GameObject anotherCountingObj;
    [SerializeField]
    private GameObject OpenBtnObj;
    [SerializeField]
    private GameObject UnlockBtnObj;
    [SerializeField]
    private Text timeTxt;
    [SerializeField]
    private Text priceTxt;
    [SerializeField]
    private GameObject videoObj;
    [SerializeField]
    private Button video;
    [SerializeField]
    private Text videoTxt;

    private float count;

    /// <summary>
    /// Cash price for an instant open, computed as ceil(remaining cooldown / FastUnlockFactor) by
    /// Init and Update; OnClickOpen checks it against the player's cash and sends it to the server.
    /// </summary>
    private int cashNum;

    public override void Awake()
    {
        base.Awake();
        // Both handlers stay registered for the window's lifetime and are removed in OnDidExit.
        UnsafeMsgCenter.Instance.Register("Msg_VideoStateChange", InitVideo);
        UnsafeMsgCenter.Instance.Register("Msg_VideoOver", OnVideoOver);
    }

    /// <summary>
    /// Puts the video button into one of four states: hidden when ads are off; shown in color and
    /// clickable when cooldown remains and a "gift" reward ad is available; shown greyed out,
    /// disabled and with loading text when cooldown remains but no ad is ready; hidden when the
    /// cooldown is over.
    /// </summary>
    private void InitVideo(object data)
    {
        if (!SDKManager.GetInstance().ShouldShowAD()) {
            videoObj.SetActive(false);
        }
        else if (slot.data.coolDown - TimeManager.GetCardThroughTime() > 0 && SDKManager.IsRewardADAvailable("gift"))
        {
            // A new material is created on every call; a grayscale value of 0 keeps the button in
            // color.
            Material mat = new Material(Shader.Find("UI/Gray"));
            mat.SetFloat("_UseUIGrayScale", 0.0f);
            video.GetComponent<Image>().material = mat;

            videoObj.SetActive(true);
            video.interactable = true;
            videoTxt.text = LocalizationManager.GetTermTranslation("1hour");
        }
        else if (slot.data.coolDown - TimeManager.GetCardThroughTime() > 0)
        {
            Material mat = new Material(Shader.Find("UI/Gray"));
            // A grayscale value of 1 greys the button to match its disabled state.
            mat.SetFloat("_UseUIGrayScale", 1.0f);
            video.GetComponent<Image>().material = mat;

            videoObj.SetActive(true);
            video.interactable = false;
            videoTxt.text = LocalizationManager.GetTermTranslation("Videon in loading");
        }
        else
        {
            videoObj.SetActive(false);
        }
    }

    public override void Start()
    {
        base.Start();
        Init();
    }

    private void Update()
    {
        // The live countdown and price refresh only while the slot is counting down. Otherwise
        // the texts keep the values Init wrote.
        if (slot.state == SlotsState.CountDown)
        {
            float time = slot.data.coolDown - TimeManager.GetCardThroughTime();

            // Once the cooldown reaches zero, Init takes its expired branch and pops this window;
            // the return skips writing a non-positive time to the text.
            if (time <= 0)
            {
                cashNum = 0;
                Init();

                return;
            }
            else
            {
                // With a factor of 60, for example, 125 remaining gives ceil(2.08) = 3 cash.
                cashNum = Mathf.CeilToInt(time / ProjectConst.FastUnlockFactor);
                priceTxt.text = cashNum.ToString();
            }

            // Rounded up, so 0.2 remaining shows as 1 rather than 0.
            timeTxt.text = GameUtil.ConvertToTimeStr(Mathf.CeilToInt(slot.data.coolDown - TimeManager.GetCardThroughTime()));
        }
    }

    public void OnClickVideo()
    {
        GetVertification();
    }

    /// <summary>
    /// First step of the video flow. videoPos is set to "losecd" so that ShowVideo and OnVideoOver
    /// act only for a video started here, then a verification code is requested behind the Waiting
    /// window.
    /// </summary>
    private void GetVertification()
    {
        SDKManager.videoPos = "losecd";
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetVertificationCode(this.OnGetVertificationCode);
    }

    private void ShowVideo()
    {
        // Plays the video only if videoPos still holds the value set in GetVertification.
        if (SDKManager.videoPos == "losecd")
        {
            SDKManager.ShowRewardVideo("gift");
            GameAnalytics.NewDesignEvent("box_time_video");
        }
    }

    /// <summary>
    /// On a network error, Waiting is popped and a dialog offers a retry through GetVertification,
    /// while Cancel has no handler. On success, the code is stored in the static
    /// HttpNetWork.vertificationCode, Waiting is popped only if it is still the current window, and
    /// the video plays.
    /// </summary>
    private void OnGetVertificationCode(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow(true);

            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
            {
                TipsDoubleButtonWindow w = (TipsDoubleButtonWindow)win;
                w.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                w.OnClickLeftButton = GetVertification;
                w.OnClickRightButton = null;
            });
        }
        else
        {
            VertificationData info = JsonUtility.FromJson<VertificationCondom>(data.Data).data;

            HttpNetWork.vertificationCode = info.code;

            if (UIManager.Instance.CurWindow == UIWindowName.Waiting)
            {
                UIManager.Instance.PopWindow(true);
            }

            ShowVideo();
        }
    }

    /// <summary>
    /// The payload is a bool. A true value sends the VideoCoolDown request for this slot's
    /// position, and false only refreshes the video button. Messages arrive only through the
    /// centre, so videoPos filters out videos started elsewhere.
    /// </summary>
    public void OnVideoOver(object data)
    {
        bool priseFail = (bool)data;

        if (SDKManager.videoPos == "losecd")
        {
            if (!priseFail)
            {
                InitVideo(null);
                return;
            }

            UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
            BaseAllSceneSingleton<HttpNetWork>.GetInstance().VideoCoolDown(slot.data.position.ToString(), this.OnGetVideoRes);
        }
    }

    /// <summary>
    /// Retry target for the OnGetVideoRes dialogs; it sends the same request as OnVideoOver but
    /// skips the videoPos check.
    /// </summary>
    private void ReGetVideoRes()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().VideoCoolDown(slot.data.position.ToString(), this.OnGetVideoRes);
    }

    /// <summary>
    /// A transport error or a reply whose code is not "200" or whose success is not "true" shows a
    /// retry dialog. On success, the server's new coolDown is written into slot.data, the matching
    /// UserData.boxs entry is replaced, and both the slot and this window are rebuilt.
    /// </summary>
    private void OnGetVideoRes(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow(true);

            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
            {
                TipsDoubleButtonWindow w = (TipsDoubleButtonWindow)win;
                w.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                w.OnClickLeftButton = ReGetVideoRes;
                w.OnClickRightButton = null;
            });

            return;
        }

        UIManager.Instance.PopWindow(true);

        CoolDownDataCondom videoRes = JsonUtility.FromJson<CoolDownDataCondom>(data.Data);

        if (videoRes.code != "200" || videoRes.success != "true")
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
            {
                TipsDoubleButtonWindow w = (TipsDoubleButtonWindow)win;
                w.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                w.OnClickLeftButton = ReGetVideoRes;
                w.OnClickRightButton = null;
            });
            return;
        }

        CoolDownData cData = videoRes.data;

        slot.data.coolDown = cData.coolDown;

        // Copies the boxes into a list, swaps the entry with the same position for slot.data, and
        // writes the array back. If no position matches, the contents stay the same.
        int length = UserData.GetInstance().boxs.Length;

        List<PvpBoxData> tempList = new List<PvpBoxData>();

        tempList.AddRange(UserData.GetInstance().boxs);

        for (int i = 0; i < length; i++)
        {
            if (tempList[i].position == slot.data.position)
            {
                tempList[i] = slot.data;
                break;
            }
        }

        UserData.GetInstance().boxs = tempList.ToArray();

        slot.Init();
        Init();
    }

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    /// <summary>
    /// The background scales up from zero with an OutBack overshoot while the alpha fades in over
    /// the same 0.3 s. The coroutine waits only on the fade, which finishes at the same time.
    /// </summary>
    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
        Bg.localScale = Vector3.zero;

        Bg.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
        yield return canvasGroup.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    /// <summary>
    /// Input stays off from OnEnter until the entry animation has finished.
    /// </summary>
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
        yield break;
    }

    public override void OnDidExit()
    {
        // Removes exactly the two handlers that Awake registered, then drops the window from
        // UIManager.
        UnsafeMsgCenter.Instance.Remove("Msg_VideoStateChange", InitVideo);
        UnsafeMsgCenter.Instance.Remove("Msg_VideoOver", OnVideoOver);

        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        // Back is ignored while input is disabled, such as during the entry animation or while
        // another window covers this one.
        if (canvasGroup.interactable)
        {
            OnClickClose();
        }
    }

    /// <summary>
    /// Three layouts. If start_at is empty, the box has not started: the price comes from the full
    /// cooldown, the video row is hidden and the short 716 background is used. The Open button
    /// replaces Unlock when CardsWindow.IsAnyCardCounting is true for this position. If start_at is
    /// set and time remains, the counting layout shows, with a taller 828 background when ads are
    /// on to fit the video row. If time has run out, the window closes.
    /// </summary>
    private void Init()
    {
        coinNum.text = slot.data.coin;
        cardsNum.text = "x" + slot.data.total;
        fieldName.text = LocalizationManager.GetTermTranslation(slot.data.name);

        if (string.IsNullOrEmpty(slot.data.start_at))
        {
            cashNum = Mathf.CeilToInt(slot.data.coolDown / ProjectConst.FastUnlockFactor);
            priceTxt.text = cashNum.ToString();

            videoObj.SetActive(false);

            Bg.sizeDelta = new Vector2(Bg.sizeDelta.x, 716);

            if (CardsWindow.IsAnyCardCounting(slot.data.position))
            {
                countingObj.SetActive(false);
                anotherCountingObj.SetActive(true);

                OpenBtnObj.SetActive(true);
                UnlockBtnObj.SetActive(false);
            }
            else
            {
                countingObj.SetActive(false);
                anotherCountingObj.SetActive(false);

                OpenBtnObj.SetActive(false);
                UnlockBtnObj.SetActive(true);
            }
        }
        else
        {
            if (slot.data.coolDown - TimeManager.GetCardThroughTime() > 0)
            {
                if (SDKManager.GetInstance().ShouldShowAD())
                {
                    Bg.sizeDelta = new Vector2(Bg.sizeDelta.x, 828);
                }
                else
                {
                    Bg.sizeDelta = new Vector2(Bg.sizeDelta.x, 716);
                }

                countingObj.SetActive(true);
                anotherCountingObj.SetActive(false);

                OpenBtnObj.SetActive(true);
                UnlockBtnObj.SetActive(false);

                InitVideo(null);

                // Asks the "PLAY_EFFECT" listener to play the "unlocking" effect each time the
                // counting layout is built.
                MicData msg = new MicData("unlocking", false);
                UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", msg);
            }
            else
            {
                Bg.sizeDelta = new Vector2(Bg.sizeDelta.x, 716);
                UIManager.Instance.PopWindow(true);
                videoObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Starts the cooldown on the server. This is also the Retry action for OnUnlockCard's dialogs.
    /// </summary>
    public void OnClickUnlock()
    {
        if (SoundManager.GetInstance().isEffectOpen())
        {
            UnlockBtnObj.GetComponent<AudioSource>().clip = SoundManager.GetInstance().GetAudioClip("start_unlock");
            UnlockBtnObj.GetComponent<AudioSource>().Play();
        }

        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().UnlockBox(slot.data.position, OnUnlockCard);
    }

    /// <summary>
    /// With enough cash, sends cashNum to QuikOpenBox. Otherwise this window closes, and the player
    /// goes straight to the cash page of the shop when NoTipJump2Shop is set, or sees the
    /// GotoCashShop prompt when it is not.
    /// </summary>
    public void OnClickOpen()
    {
        if (UserData.GetInstance().GetCash() >= cashNum)
        {
            if (SoundManager.GetInstance().isEffectOpen())
            {
                UnlockBtnObj.GetComponent<AudioSource>().clip = SoundManager.GetInstance().GetAudioClip("unlock_use_money");
                UnlockBtnObj.GetComponent<AudioSource>().Play();
            }

            UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
            BaseAllSceneSingleton<HttpNetWork>.GetInstance().QuikOpenBox(slot.data.position, cashNum, this.OnQuickOpenCard);
        }
        else
        {
            if (SoundManager.GetInstance().isEffectOpen())
            {
                UnlockBtnObj.GetComponent<AudioSource>().clip = SoundManager.GetInstance().GetAudioClip("tap");
                UnlockBtnObj.GetComponent<AudioSource>().Play();
            }

            UIManager.Instance.PopWindow(true);

            if (UserData.GetInstance().NoTipJump2Shop)
            {
                CoinShopWindow.gotoPage = ShopPageEnum.Cash;

                UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage", HomePageEnum.Shop);
            }
            else
            {
                UIManager.Instance.PushWindow(UIWindowName.GotoCashShop, false, true, null);
            }
        }
    }

    public void OnClickClose()
    {
        UIManager.Instance.PopWindow(true);
    }

    /// <summary>
    /// The first error branch pops Waiting itself, while the second runs after Waiting was already
    /// popped. Both reuse OnClickUnlock as Retry.
    /// </summary>
    public void OnUnlockCard(NetResponse dat)
    {
        if (dat.IsError)
        {
            UIManager.Instance.PopWindow(true);

            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
            {
                TipsDoubleButtonWindow w = (TipsDoubleButtonWindow)win;
                w.SetTipInfo(dat.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                w.OnClickLeftButton = OnClickUnlock;
            });

            return;
        }

        UIManager.Instance.PopWindow(true);

        NetBaseData preDat = JsonUtility.FromJson<NetBaseData>(dat.Data);
        if (preDat.code != "200" || preDat.success != "true")
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
            {
                TipsDoubleButtonWindow w = (TipsDoubleButtonWindow)win;
                w.SetTipInfo(dat.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                w.OnClickLeftButton = OnClickUnlock;
            });
            return;
        }

        slot.state = SlotsState.CountDown;

        // Any non-empty value sends Init to its started branch, where the remaining cooldown
        // decides the layout.
        slot.data.start_at = "now";

        TimeManager.ServerSetCardTime();

        slot.Init();
        Init();
    }

    /// <summary>
    /// On success, the slot is emptied and its box removed from UserData.boxs by position. The
    /// server's reward is then applied, and the OpenBox window is shown.
    /// </summary>
    public void OnQuickOpenCard(NetResponse dat)
    {
        if (dat.IsError)
        {
            UIManager.Instance.PopWindow(true);

            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
            {
                TipsDoubleButtonWindow w = (TipsDoubleButtonWindow)win;
                w.SetTipInfo(dat.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                w.OnClickLeftButton = OnClickOpen;
            });
            return;
        }

        UIManager.Instance.PopWindow(true);

        NetBaseData preDat = JsonUtility.FromJson<NetBaseData>(dat.Data);
        if (preDat.code != "200" || preDat.success != "true")
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
            {
                TipsDoubleButtonWindow w = (TipsDoubleButtonWindow)win;
                w.SetTipInfo(dat.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                w.OnClickLeftButton = OnClickOpen;
            });
            return;
        }

        slot.state = SlotsState.Empty;

        // Read before slot.data is cleared below, because the OpenBox window callback needs it
        // afterward.
        int quality = slot.data.quality;

        int length = UserData.GetInstance().boxs.Length;

        List<PvpBoxData> tempList = new List<PvpBoxData>();

        tempList.AddRange(UserData.GetInstance().boxs);

        for (int i = 0; i < length; i++)
        {
            if (tempList[i].position == slot.data.position)
            {
                // Only the first box with this position is removed; if none matches, the array is
                // unchanged.
                tempList.RemoveAt(i);
                break;
            }
        }

        UserData.GetInstance().boxs = tempList.ToArray();

        slot.data = null;
        slot.Init();

        OpenBoxData boxData = JsonUtility.FromJson<OpenBoxCondom>(dat.Data).data;

        // Cash takes the server's current balance instead of a local subtraction, while coins are
        // added to the local value.
        UserData.GetInstance().SetCash(boxData.current_cash, true);
        UserData.GetInstance().SetCoin(UserData.GetInstance().GetCoin() + boxData.reward.coin, true);

		//Analytics
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "cash", cashNum, "cashItem", "openBox");
		if (boxData.reward.cash > 0)
		{
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "cash", boxData.reward.cash, "cashItem", "openBox");
		}

        //奖励处理
        length = boxData.reward.cards.Length;

        // Adds each rewarded card id and count to the inventory, then rebuilds the item table once
        // after the loop.
        for (int i = 0; i < length; ++i)
        {
            int id = boxData.reward.cards[i].id;
            int count = boxData.reward.cards[i].count;

            GameData.GetInstance().AddItem(id, count);
        }

        GameData.GetInstance().RefreshAndUpdateItemTable();

        // Waiting was popped earlier, so this second pop closes this info window before OpenBox is
        // pushed.
        UIManager.Instance.PopWindow(true);

        UIManager.Instance.PushWindow(UIWindowName.OpenBox, true, false, (win) =>
        {

            OpenBoxWindow w = (OpenBoxWindow)win;
            w.box = GetLevelByQuality(quality);
            w.rewardData = boxData.reward;
        });
    }

    /// <summary>
    /// Maps quality 1 to 4 to Green, Blue, Red and Yellow; any other value, such as 0 or 5, falls
    /// back to Green.
    /// </summary>
    private BoxLevel GetLevelByQuality(int q)
    {
        if (q == 1)
        {
            return BoxLevel.Green;
        }
        else if (q == 2)
        {
            return BoxLevel.Blue;
        }
        else if (q == 3)
        {
            return BoxLevel.Red;
        }
        else if (q == 4)
        {
            return BoxLevel.Yellow;
        }

        return BoxLevel.Green;
    }
}
