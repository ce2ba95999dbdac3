/*
 * Shows the daily video-chest window: on entry it reads the shared bonus data, colours the panel
 * by the chest item's equipment quality, and shows either an open button, a video-count progress
 * bar or a collected state. The day's target is kept in PlayerPrefs and reset from the bonus data
 * on a new day. Opening sends a request by item id while a Waiting window covers the screen. On
 * success the callback applies the cash, coin and card rewards, broadcasts a video-state change
 * and shows the OpenBox window. On failure it offers a retry that repeats the same request.
 */
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VideoTaskWindow : BaseWindow
{
    [SerializeField] RectTransform Bg;

    /// <summary>
    /// All three coin labels get the same value, as do the three cash labels, so each coloured
    /// variant shows identical numbers.
    /// </summary>
    [SerializeField] Text coinNum1, coinNum2, coinNum3;
    [SerializeField] Text cashNum1, cashNum2, cashNum3;

    /// <summary>
    /// Exactly one of these three is active after Init: open when the target is reached, progress
    /// while counting, got once the chest is no longer receivable.
    /// </summary>
    [SerializeField]
    GameObject 
        OpenObj,
        ProgressObj,
        GotObj;


    [SerializeField] Image VideoBoxImg;
    [SerializeField] Text VideoBoxProgressTxt;
    [SerializeField] Image VideoBoxProgress;

    [SerializeField] GameObject greenObj, blueObj, yellowObj;
    /// <summary>
    /// Indexed by video_box_quality minus one, so quality 1 uses element 0; the array needs one
    /// sprite per quality value.
    /// </summary>
    [SerializeField] Sprite[] VideoBoxSprites;

    /// <summary>
    /// Set from the item's quality in Init (Normal 1, Rare 2, Epic 3) and only used to name the
    /// analytics event after opening.
    /// </summary>
    private  int                level = 1;
    public BonusData bonusData { get; set; }
    public override void Awake()
    {
        base.Awake();
    }
    public override void Start()
    {
        base.Start();
    }
    #region Life period override function

    /*
     * OnEnter -> EnterAnimatoion -> OnDidEnter ->
     * OnPause -> OnResume ->
     * OnExit-> ExitAnimatoion -> OnDidExit ->
     * OnBack
     */
    public override void OnEnter()
    {
        // Input stays blocked until OnDidEnter, after the fade-in finishes.
        canvasGroup.interactable = false;
        // Init reads bonusData, so it must be assigned first.
        bonusData = UserData.GetInstance().bonusData;
        Init();


    }
    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
        Bg.localScale = Vector3.zero;
        // The scale tween is not awaited; both run for 0.3 s, so waiting on the fade covers the
        // pop-in as well.
        Bg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
        yield return canvasGroup.DOFade(1, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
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
        yield break;
    }
    public override void OnDidExit()
    {
        base.OnDidExit();
        UIManager.Instance.RemoveWindow(WindowName);
    }
    public override void OnBack()
    {
        // Back is ignored while the window is animating or paused, since interactable is false
        // then.
        if (canvasGroup.interactable)
        {
            OnClickClose();
        }
    }
    #endregion

    void Init()
    {
        EquipQuality q = GetEquipQuality();
        switch (q)
        {
            case EquipQuality.Normal:
                // The height is 1058 in every case; only the coloured variant and level differ.
                Bg.sizeDelta = new Vector2(Bg.sizeDelta.x,1058f);
                greenObj.SetActive(true);
                blueObj.SetActive(false);
                yellowObj.SetActive(false);
                level = 1;
                break;
            case EquipQuality.Rare:
                Bg.sizeDelta = new Vector2(Bg.sizeDelta.x, 1058f);
                greenObj.SetActive(false);
                blueObj.SetActive(true);
                yellowObj.SetActive(false);
                level = 2;
                break;
            case EquipQuality.Epic:
                Bg.sizeDelta = new Vector2(Bg.sizeDelta.x, 1058f);
                greenObj.SetActive(false);
                blueObj.SetActive(false);
                yellowObj.SetActive(true);
                level = 3;
                break;
            // Any other quality is shown like Normal, with level 1.
            default:
                Bg.sizeDelta = new Vector2(Bg.sizeDelta.x, 1058f);
                greenObj.SetActive(true);
                blueObj.SetActive(false);
                yellowObj.SetActive(false);
                level = 1;
                break;
        }
        coinNum1.text = bonusData.video_box_coin.ToString();
        coinNum2.text = bonusData.video_box_coin.ToString();
        coinNum3.text = bonusData.video_box_coin.ToString();

        cashNum1.text = bonusData.video_box_cash.ToString();
        cashNum2.text = bonusData.video_box_cash.ToString();
        cashNum3.text = bonusData.video_box_cash.ToString();

        // Zero or a missing date means no target was stored yet, so a fresh one is saved.
        int limit = PlayerPrefs.GetInt("VideoTaskLimit", 0);
        string date = PlayerPrefs.GetString("VideoTaskDate", string.Empty);
        if ( limit == 0 || string.IsNullOrEmpty(date) ){
            date = GameUtil.ConvertDateTimeString(DateTime.Now);
            limit = bonusData.video_box_target;
            PlayerPrefs.SetInt("VideoTaskLimit",limit);
            PlayerPrefs.SetString("VideoTaskDate", date);
        }
        else
        {
            DateTime temp = GameUtil.GetTime(date);
            // Only the day of the year is compared: with day 45 stored and today day 46, the
            // target is reset from video_box_target and today's date is saved.
            if(temp.DayOfYear != DateTime.Now.DayOfYear)
            {
                date = GameUtil.ConvertDateTimeString(DateTime.Now);
                limit = bonusData.video_box_target;
                PlayerPrefs.SetInt("VideoTaskLimit", limit);
                PlayerPrefs.SetString("VideoTaskDate", date);
            }
        }


        if (bonusData.video_box_receive)
        {
            VideoBoxImg.sprite = VideoBoxSprites[bonusData.video_box_quality - 1];
            // Rewarded and interstitial ad counts are summed and capped at the limit, so 7 views
            // against a limit of 5 shows "5/5" and a full bar, while 3 of 5 shows "3/5" and a fill
            // of 0.6.
            int count = InterstitialController.OpData.rewardCount + InterstitialController.OpData.interstitialCount;
            count = count <= limit ? count : limit;
            VideoBoxProgressTxt.text = count + "/" + limit ;
            float ratio = (float)count / (float)limit;
            VideoBoxProgress.fillAmount = ratio;

            // Reaching the limit shows the open button; otherwise the progress bar remains.
            if(count >= limit)
            {
                OpenObj.SetActive(true);
                ProgressObj.SetActive(false);
                GotObj.SetActive(false);

            }
            else
            {
                OpenObj.SetActive(false);
                ProgressObj.SetActive(true);
                GotObj.SetActive(false);
            }
        }
        else
        {
            VideoBoxImg.sprite = VideoBoxSprites[bonusData.video_box_quality - 1];
            OpenObj.SetActive(false);
            ProgressObj.SetActive(false);
            GotObj.SetActive(true);

        }
    }

    public void OnClickOpen()
    {
        // The Waiting window stays on top until the response callback pops it.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        HttpNetWork.GetInstance().OpenVideoBox(bonusData.video_box_item_id, OnQuickOpenCard);
    }

    public void OnClickClose()
    {
        UIManager.Instance.PopWindow();
    }

    public void OnRetryOpen()
    {
        OnClickOpen();
    }

    /// <summary>
    /// Both failure paths pop the Waiting window and offer a retry whose left button calls
    /// OnClickOpen again, pushing a new Waiting window and request.
    /// </summary>
    public void OnQuickOpenCard(NetResponse dat)
    {
        if (dat.IsError)
        {
            UIManager.Instance.PopWindow();
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton
                , false
                , true
                , (win) => {
                    TipsDoubleButtonWindow warn = (TipsDoubleButtonWindow)win;
                    warn.SetTipInfo(dat.Error
                        , LocalizationManager.GetTermTranslation("Retry")
                        , LocalizationManager.GetTermTranslation("Cancel"));
                    warn.OnClickLeftButton = OnRetryOpen;
                });
        }
        else
        {
            UIManager.Instance.PopWindow();
            var state = JsonUtility.FromJson<NetBaseData>(dat.Data);
            // Even a transport success is treated as a failure unless the body has code "200" and
            // success "true", both compared as strings.
            if (state.code != "200" || state.success != "true")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton
                    , false
                    , true
                    , (win) => {
                        TipsDoubleButtonWindow warn = (TipsDoubleButtonWindow)win;
                        warn.SetTipInfo(dat.Error
                            , LocalizationManager.GetTermTranslation("Retry")
                            , LocalizationManager.GetTermTranslation("Cancel"));
                        warn.OnClickLeftButton = OnRetryOpen;
                });
            }else
            {
                // Clearing the flag locally makes the next Init show the collected state.
                UserData.GetInstance().bonusData.video_box_receive = false;

                OpenBoxCondom condom = JsonUtility.FromJson<OpenBoxCondom>(dat.Data);
                OpenBoxData boxData = condom.data;

                // Cash is replaced with the server's current total, while coins are added to the
                // local amount.
                UserData.GetInstance().SetCash(boxData.current_cash, true);
                UserData.GetInstance().SetCoin(UserData.GetInstance().GetCoin() + boxData.reward.coin, true);


                // With a Rare chest this records "daily_video_chest_2".
                Statistics.GA_DesignEvent("daily_video_chest_" + level);
                if (boxData.reward.cash > 0)
                {
                    Statistics.GA_SourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source
                        , "cash"
                        , boxData.reward.cash
                        , "cashItem"
                        , "openBox");
                }

                // Each card reward is added by id and count, then the item table is refreshed once
                // after the loop.
                int counts = boxData.reward.cards.Length;
                for (int i = 0; i < counts; i++)
                {
                    int item_id = boxData.reward.cards[i].id;
                    int item_count = boxData.reward.cards[i].count;
                    GameData.GetInstance().AddItem(item_id, item_count);
                }
                GameData.GetInstance().RefreshAndUpdateItemTable();
                UnsafeMsgCenter.Instance.RunListener("Msg_VideoStateChange", null);
                // A second pop follows the earlier one that removed the Waiting window, before
                // OpenBox is pushed.
                UIManager.Instance.PopWindow();
                UIManager.Instance.PushWindow(UIWindowName.OpenBox
                    , false
                    , false
                    , (win) => {
                        OpenBoxWindow open = (OpenBoxWindow)win;
                        // The box colour comes from video_box_quality, not from the item quality
                        // used for level.
                        open.box = GetLevelByQuality(bonusData.video_box_quality);
                        open.rewardData = boxData.reward;
                    });
              
            }

        }
    }
    /// <summary>
    /// get equip quality
    /// </summary>
    public EquipQuality GetEquipQuality()
    {
        // Throws if the item id is not in ItemData, so Init depends on the bonus item being known.
        return GameData.GetInstance().ItemData[bonusData.video_box_item_id].quality;
    }

    /// <summary>
    /// Maps quality 1 to Green, 2 to Blue, 3 to Red and 4 to Yellow; for example 3 gives Red, and
    /// any other value falls back to Green.
    /// </summary>
    BoxLevel GetLevelByQuality(int q)
    {
        if(q == 1)
        {
            return BoxLevel.Green;
        }else if(q == 2)
        {
            return BoxLevel.Blue;
        }else if(q == 3)
        {
            return BoxLevel.Red;
        }else if(q == 4)
        {
            return BoxLevel.Yellow;
        }
        return BoxLevel.Green;
    }
}
