/*
 * Popup shown when cash runs short, offering a rewarded video that pays cash. Init hides, enables
 * or grays the video button according to the ad checks. A tap stores "cash_not_video" in
 * SDKManager.videoPos, fetches a verification code, and then plays the video. The "Msg_VideoOver"
 * listener, registered in Awake and removed in OnDidExit, acts only when videoPos still holds that
 * tag and the payload is true. It then requests the cash, retries network errors every 0.5 s, sets
 * the new balance and shows the AddCurrency popup.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using GameAnalyticsSDK;

public class CashNotEnoughWindow : BaseWindow
{
    [SerializeField]
    private RectTransform Bg;
    [SerializeField]
    private Button video;

    public override void Awake()
    {
        base.Awake();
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

    #region INTFACE_METHOD

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }
    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
        Bg.localScale = Vector3.zero;

        Bg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
        yield return canvasGroup.DOFade(1, 0.3f).SetEase(Ease.OutCubic).WaitForCompletion();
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
        // There is no exit tween, so the window goes away at once.
        yield break;
    }
    public override void OnDidExit()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_VideoOver", OnVideoOver);
        UIManager.Instance.RemoveWindow(WindowName);
    }
    public override void OnBack()
    {
        if (canvasGroup.interactable)
        {
            OnClickClose();
        }
    }
    #endregion

    #region OnClick
    /// <summary>
    /// Pops twice, removing this window and the one pushed before it.
    /// </summary>
    public void OnClickClose()
    {
        UIManager.Instance.PopWindow();
        UIManager.Instance.PopWindow();
    }

    public void OnClickVideoCash()
    {
        // ShowVideo and OnVideoOver both check the tag set here, so a video started by another
        // window does not pay out here.
        SDKManager.videoPos = "cash_not_video";
        UIManager.Instance.PushWindow(UIWindowName.Waiting);
        HttpNetWork.GetInstance().GetVertificationCode(OnGetVertificationCode);
    }

    /// <summary>
    /// Retry handler for a failed code request; it repeats the request without resetting the tag,
    /// which is still set.
    /// </summary>
    private void ReClickVideo()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting);
        HttpNetWork.GetInstance().GetVertificationCode(OnGetVertificationCode);
    }

    private void OnGetVertificationCode(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow();
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) =>
            {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                window.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                window.OnClickLeftButton = ReClickVideo;
                window.OnClickRightButton = null;
            });
            return;
        }
        VertificationCondom condom = JsonUtility.FromJson<VertificationCondom>(data.Data);
        VertificationData vertification = condom.data;
        // The code is stored in HttpNetWork.vertificationCode before the video starts.
        HttpNetWork.vertificationCode = vertification.code;
        ShowVideo();
    }

    private void ShowVideo()
    {
        // The Waiting window is popped and the video shown only while the tag still belongs to
        // this window; otherwise nothing happens.
        if (SDKManager.videoPos == "cash_not_video")
        {
            UIManager.Instance.PopWindow();
            SDKManager.ShowRewardVideo("main");
            Statistics.GA_DesignEvent("cash_not_video");
        }
    }

    #endregion

    private void Init()
    {
        // The button has three states: with ads off it is hidden; with a reward ad available it is
        // enabled and in color; otherwise it stays visible but disabled and grayscale.
        if(!SDKManager.GetInstance().ShouldShowAD())
        {
            video.gameObject.SetActive(false);
        } else if (SDKManager.IsRewardADAvailable("main"))
        {
            video.interactable = true;
            Material mat = new Material(Shader.Find("UI/Gray"));
            mat.SetFloat("_UseUIGrayScale", 0);
            video.GetComponent<Image>().material = mat;
        }
        else
        {
            video.interactable = false;
            Material mat = new Material(Shader.Find("UI/Gray"));
            mat.SetFloat("_UseUIGrayScale", 1);
            video.GetComponent<Image>().material = mat;
        }
    }

    public void OnVideoOver(object data)
    {
        if (SDKManager.videoPos != "cash_not_video")
            return;
        // A false payload means the video did not finish, so no reward is requested.
        bool get = (bool)data;
        if (!get)
            return;
        UIManager.Instance.PushWindow(UIWindowName.Waiting);
        Statistics.GA_DesignEvent("cash_not_video_complete");
        HttpNetWork.GetInstance().GetFreecoin(2, OnGetVideoCash);
    }
    private void GetVideoCash()
    {
        HttpNetWork.GetInstance().GetFreecoin(2, OnGetVideoCash);
    }

    private void OnGetVideoCash(NetResponse data)
    {
        if (data.IsError)
        {
            // Network errors reschedule GetVideoCash by name after 0.5 s, with no count kept,
            // while the Waiting window stays up.
            Invoke("GetVideoCash", 0.5f);
            return;
        }
        // Pops the Waiting window; if the code or success flag shows a failure, a one-button tip
        // is shown instead of a reward.
        UIManager.Instance.PopWindow();
        NetBaseData basedata = JsonUtility.FromJson<NetBaseData>(data.Data);
        if (basedata.code != "200" || basedata.success != "true")
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (BaseWindow win) =>
            {
                TipsSingleButtonWindow window = win as TipsSingleButtonWindow;
                window.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
                window.OnClickButton = null;
            });
            return;
        }
        BonusCondom condom = JsonUtility.FromJson<BonusCondom>(data.Data);
        BonusData bonusData = condom.data;
        // The balance is set to the server's current_cash rather than added to, with false passed
        // as the second argument.
        UserData.GetInstance().SetCash(bonusData.current_cash, false);
        // A second pop follows before the AddCurrency popup, which is told to animate 2 cash, the
        // same number sent to GetFreecoin.
        UIManager.Instance.PopWindow();
        UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, true, (BaseWindow win) =>
        {
            AddCurrencyWindow window = win as AddCurrencyWindow;
            window.AddNum = 2;
            window.AnimType = CurrencyAnimType.Cash;
        });
    }
}
