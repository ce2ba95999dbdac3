/*
 * Runs the seven-day daily reward panel. Init sets the plain-claim and video-double buttons to
 * grayscale or normal, enabled or disabled, from UserData flags and ad availability, then fills
 * six DailyCell entries and one DailyCell7 from the shared DailyData list. A plain claim sends
 * GetDailyReward with claimType 0. A doubled claim first plays a rewarded video, and OnVideoOver
 * sends claimType 1 after the "Msg_VideoOver" message arrives. OnGetRewardSuccess pops the Waiting
 * window, offers a Retry tip on failure, and on success clears the claim flags, re-runs Init and
 * credits coins, cash or an item with a matching popup.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using GameAnalyticsSDK;
using I2.Loc;

public class DailyWindow : MonoBehaviour
{
    [SerializeField]
    private Image btnGet;
    [SerializeField]
    private Image btnVideo;
    [SerializeField]
    private Button buttonVideo;
    [SerializeField]
    private DailyCell7 cell7;
    public Sprite greenBg;
    public Sprite blueBg;
    public Sprite yellowBg;
    public Sprite bowSp;
    public Sprite arrowSp;
    public Sprite sightSp;
    [SerializeField]
    private List<DailyCell> cells = new List<DailyCell>();
    [SerializeField]
    private GameObject btnVideoObj;

    private DailyData data;
    int tryTime = 0;
    /// <summary>
    /// Holds 0 for a plain claim and 1 for a video-doubled claim, so Retry resends the same type.
    /// </summary>
    int claimType;
    float count;


    public void Awake()
    {
        data = UserData.GetInstance().dailyData;
        // The handler is registered in Awake and removed in OnDestroy, so it lives only as long as
        // this component.
        UnsafeMsgCenter.Instance.Register("Msg_VideoOver", OnVideoOver);
    }

    void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_VideoOver", OnVideoOver);
    }

    // Use this for initialization
    public void Start()
    {
        Init();
    }

    void Update()
    {

    }

    void Init()
    {
        // Only shows or hides the video button's object; its material and interactable state are
        // still set below.
        if (!SDKManager.GetInstance().ShouldShowAD())
        {
            btnVideoObj.SetActive(false);
        }
        else
        {
            btnVideoObj.SetActive(true);
        }
        // When this flag is true a claim is available. _UseUIGrayScale 0 goes with enabled buttons
        // and 1 with disabled ones. The video button is enabled only if a "main" rewarded ad is
        // available.
        if (UserData.GetInstance().dailyRewardReceive)
        {
            var mat = new Material(Shader.Find("UI/Gray"));
            mat.SetFloat("_UseUIGrayScale", 0);
            btnGet.material = mat;
            btnGet.GetComponent<Button>().interactable = true;
            if (SDKManager.IsRewardADAvailable("main"))
            {
                btnVideo.material = mat;
                buttonVideo.interactable = true;
            }
            else
            {
                var mat1 = new Material(Shader.Find("UI/Gray"));
                mat1.SetFloat("_UseUIGrayScale", 1);
                btnVideo.material = mat1;
                buttonVideo.interactable = false;
            }
        }
        else
        {
            var mat = new Material(Shader.Find("UI/Gray"));
            mat.SetFloat("_UseUIGrayScale", 1);
            btnGet.material = mat;
            btnGet.GetComponent<Button>().interactable = false;
            btnVideo.material = mat;
            buttonVideo.interactable = false;
        }

        RefreshCells();
    }

    public void RefreshCells()
    {
        // Assumes cells has at least 6 entries and data.list at least 7. Indices 0–5 fill the
        // regular cells and index 6 fills cell7. CurrentDay is zero-based.
        for (int i = 0; i < 6; i++)
        {
            cells[i].data = data.list[i];
            cells[i].CurrentDay = i;
            cells[i].Init();
        }
        cell7.data = data.list[6];
        cell7.CurrentDay = 6;
        cell7.Init();
    }

    public void OnClickObtain()
    {
        claimType = 0;
        // The Waiting window stays up until OnGetRewardSuccess pops it, whatever the result.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        HttpNetWork.GetInstance().GetDailyReward(claimType, OnGetRewardSuccess);
    }

    public void Retry()
    {
        // Reuses the claimType from the last attempt, so a failed doubled claim is retried as
        // doubled.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        HttpNetWork.GetInstance().GetDailyReward(claimType, OnGetRewardSuccess);
    }

    public void OnClickVideo()
    {
        claimType = 1;
        // Tags the ad so OnVideoOver ignores videos started elsewhere. No request is sent here;
        // the claim waits for the video result.
        SDKManager.videoPos = "7day_double_video";
        Statistics.GA_DesignEvent("7day_double_video");
        SDKManager.ShowRewardVideo("main");
    }

    private void OnVideoOver(object data)
    {
        if (SDKManager.videoPos == "7day_double_video")
        {
            // The message payload is a bool. A failed video sends no request and leaves the
            // buttons unchanged.
            bool success = (bool)data;
            if (success)
            {
                Statistics.GA_DesignEvent("7day_double_video_complete");
                UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
                HttpNetWork.GetInstance().GetDailyReward(claimType, OnGetRewardSuccess);
            }
        }
    }

    public void OnClickLogin()
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_ReLogin", null);
    }

    public void OnGetRewardSuccess(NetResponse res)
    {
        if (res.IsError)
        {
            // Cancel gets no handler, and the right button calls Retry.
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
             {
                 var window = (TipsDoubleButtonWindow)win;
                 window.SetTipInfo(res.Error, LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Retry"));
                 window.OnClickLeftButton = null;
                 window.OnClickRightButton = Retry;
             });
            return;
        }
        UIManager.Instance.PopWindow(true);
        var baseData = JsonUtility.FromJson<NetBaseData>(res.Data);
        // The same response body is parsed twice: first for its code, then below in full. The
        // Waiting window was already popped just above.
        if (baseData.code != "200")
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
             {
                 var window = (TipsDoubleButtonWindow)win;
                 window.SetTipInfo(res.Error, LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Retry"));
                 window.OnClickLeftButton = null;
                 window.OnClickRightButton = Retry;
             });
            return;
        }
        var condom = JsonUtility.FromJson<DailyRewardCondom>(res.Data);
        var dd = condom.data;
        // Clearing the flags before Init sends Init down its else branch, graying and disabling
        // both buttons so the day can't be claimed twice. "Msg_InitDot" lets listeners refresh
        // their own state.
        this.data.receive = false;
        UserData.GetInstance().dailyData.receive = false;
        UserData.GetInstance().dailyRewardReceive = false;
        UnsafeMsgCenter.Instance.RunListener("Msg_InitDot", null);
        Init();
        if (dd.reward.item_id == 800)//coin
        {
            // Credits locally by adding the reward to the current balance, for example 100 + 50 =
            // 150 coins.
            UserData.GetInstance().SetCoin(UserData.GetInstance().GetCoin() + dd.reward.count);
            UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, false, (win) =>
            {
                var aw = (AddCurrencyWindow)win;
                aw.AddNum = dd.reward.count;
                aw.AnimType = CurrencyAnimType.Coin;
            });
        }
        else if (dd.reward.item_id == 900)//cash
        {
            // The analytics source event is logged before the cash balance changes.
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "cash", dd.reward.count, "cashItem", "daily");
            UserData.GetInstance().SetCash(UserData.GetInstance().GetCash() + dd.reward.count);
            UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, false, (win) =>
            {
                var aw = (AddCurrencyWindow)win;
                aw.AddNum = dd.reward.count;
                aw.AnimType = CurrencyAnimType.Cash;
            });
        }
        else
        {
            // Any other item_id goes to the inventory. The popup gets the whole reward object, and
            // the item table is refreshed after adding.
            UIManager.Instance.PushWindow(UIWindowName.GetItem, false, false, (win) =>
            {
                GetItemWindow gw = (GetItemWindow)win;
                gw.reward = dd.reward;
            });
            GameData.GetInstance().AddItem(dd.reward.item_id, dd.reward.count);
            GameData.GetInstance().RefreshAndUpdateItemTable();
        }
    }
}
