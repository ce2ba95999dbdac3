/*
 * Popup that offers to jump to the coin page of the shop or to earn coins by watching a rewarded
 * video. The video path runs in order: fetch a verification code, show the video, wait for
 * "Msg_VideoOver", claim free coins, then show the AddCurrency window. SDKManager.videoPos tags
 * the flow so that video results from other places are ignored. The video listener is registered
 * in Awake and removed in OnDidExit. Closing with Goto sets CoinShopWindow.gotoPage to Coin and
 * raises "Msg_HomeShowPage".
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class GotoCoinShopWindow : BaseWindow
{
    [SerializeField]
    private RectTransform Bg;

    [SerializeField]
    private Button video;

    [SerializeField]
    private Text num;

    private bool gotoShop = false;    

    public override void Awake()
    {
        base.Awake();
        // Removed again in OnDidExit rather than OnDestroy, so the listener stops as soon as the
        // window exits.
        UnsafeMsgCenter.Instance.Register("Msg_VideoOver", OnVideoOver);
    }

    public override void Start()
    {
        base.Start();
        Init();
    }

    void Update()
    {

    }

    #region WindowSystem
    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }


    public override IEnumerator EnterAnimatoion()
    {
        this.canvasGroup.alpha = 0f;
        Bg.localScale = Vector3.zero;
        Bg.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
        yield return this.canvasGroup.DOFade(1, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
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
        UnsafeMsgCenter.Instance.Remove("Msg_VideoOver", OnVideoOver);
        UIManager.Instance.RemoveWindow(WindowName);
        if (gotoShop)
        {
            CoinShopWindow.gotoPage = ShopPageEnum.Coin;
            UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage", HomePageEnum.Shop);
        }
    }

    private void Init()
    {
        // With no bonus data, or no rewarded ad ready, the video button is disabled and grayed
        // through the "UI/Gray" shader flag set to 1. A ready ad sets the flag to 0 and enables
        // the button. Each call creates a new material.
        if (UserData.GetInstance().bonusData == null)
        {
            video.interactable = false;
            Material material = new Material(Shader.Find("UI/Gray"));
            material.SetFloat("_UseUIGrayScale", 1);
            video.GetComponent<Image>().material = material;
        }
        else
        {
            // N0 adds group separators and no decimals; for example, 12500 shows as "12,500" in an
            // English culture.
            num.text = string.Format("{0:N0}", UserData.GetInstance().bonusData.video_coin);
            if (SDKManager.IsRewardADAvailable("main"))
            {
                video.interactable = true;
                Material material = new Material(Shader.Find("UI/Gray"));
                material.SetFloat("_UseUIGrayScale", 0);
                video.GetComponent<Image>().material = material;
            }
            else
            {
                video.interactable = false;
                Material material = new Material(Shader.Find("UI/Gray"));
                material.SetFloat("_UseUIGrayScale", 1);
                video.GetComponent<Image>().material = material;
            }
        }

        // Checked last, so it hides the button even when the checks above enabled it.
        if (SDKManager.GetInstance().ShouldShowAD()==false)
        {
            video.gameObject.SetActive(false);
        }
    }


    public override void OnBack()
    {
        if (canvasGroup.interactable)
        {
            OnClickClose();
        }

    }
    #endregion
    public void OnClickGoto()
    {
        gotoShop = true;
        UIManager.Instance.PopWindow(true);
    }

    public void OnClickClose()
    {
        UIManager.Instance.PopWindow(true);
    }

    public void OnClickVideoCoin()
    {
        // The tag is set before the request so that ShowVideo and OnVideoOver know this window
        // started the video.
        SDKManager.videoPos = "coin_not_video";
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetVertificationCode(OnGetVertificationCode);
    }

    /// <summary>
    /// Retry path used by the error dialog; it does not reset videoPos and keeps the tag set
    /// earlier.
    /// </summary>
    private void ReClickVideo()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetVertificationCode(OnGetVertificationCode);
    }

    private void OnGetVertificationCode(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, delegate (BaseWindow win)
            {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                // Shows the server's error text, with Retry on the left calling ReClickVideo.
                window.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"),I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                window.OnClickLeftButton = ReClickVideo;
                window.OnClickRightButton = null;
            }
            );
        }
        else
        {
            // The code is stored in a static on HttpNetWork, where later requests can read it.
            VertificationData vertificationData = JsonUtility.FromJson<VertificationCondom>(data.Data).data;
            HttpNetWork.vertificationCode = vertificationData.code;
            ShowVideo();
        }
    }

    private void ShowVideo()
    {
        // Goes ahead only if the tag is still this window's. It pops the waiting window before the
        // video starts.
        if (SDKManager.videoPos == "coin_not_video")
        {
            UIManager.Instance.PopWindow(true);
            SDKManager.ShowRewardVideo("main");
            Statistics.GA_DesignEvent("coin_not_video");
        }
    }

    public void OnVideoOver(object data)
    {
        // Ignores videos started elsewhere. The payload must be a boxed bool that is true only
        // when the video was watched to the end.
        if(SDKManager.videoPos != "coin_not_video")
        {
            return;
        }

        bool isFinish = (bool)data;
        if (!isFinish)
        {
            return;
        }
        
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        Statistics.GA_DesignEvent("coin_not_video_complete");
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetFreecoin(1, OnGetVideoCoin);
    }

    /// <summary>
    /// Called by name through Invoke for retries, so renaming it breaks the retry.
    /// </summary>
    private void GetVideoCoin()
    {
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetFreecoin(1, OnGetVideoCoin);
    }

    private void OnGetVideoCoin(NetResponse data)
    {
        if (data.IsError)
        {
            // Network errors retry every 0.5 s with no limit, and the waiting window stays up.
            Invoke("GetVideoCoin", 0.5f);
        }
        else
        {
            UIManager.Instance.PopWindow(true);
            NetBaseData netData = JsonUtility.FromJson<NetBaseData>(data.Data);
            // Both fields must match ("200" and "true"). Otherwise the waiting window is popped
            // and a one-button tip shows the response's error text.
            if(netData.code!="200" || netData.success != "true")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, delegate (BaseWindow win) {
                    TipsSingleButtonWindow window = win as TipsSingleButtonWindow;
                    window.SetTipInfo(data.Error, "Continue");
                    window.OnClickButton = null;
                }
                );
                return;
            }

            BonusData bonusData = JsonUtility.FromJson<BonusCondom>(data.Data).data;
            // The coin total is set to the server's current_coin rather than increased locally.
            UserData.GetInstance().SetCoin(bonusData.current_coin, false);
            
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, true, delegate (BaseWindow win) {
                AddCurrencyWindow window = win as AddCurrencyWindow;
                // The amount animated is the configured video_coin value from the stored bonus
                // data, not a value from this response.
                window.AddNum = UserData.GetInstance().bonusData.video_coin;
                window.AnimType = CurrencyAnimType.Coin;
            }
            );
            UnsafeMsgCenter.Instance.RunListener("Msg_InitDot", null);
        }
    }
}
