/*
 * Offers a second chance after a single-player run fails: the player can spend 30 cash through a
 * server call or watch a rewarded video to keep playing. The choice is stored in willContinue, and
 * every outcome ends by popping this window. OnDidExit then reads the flag and either adds one hit
 * and resumes the game, or replaces the window below with the loss screen. The video result
 * arrives as a broadcast message, so the listener is registered in Awake and removed in OnDidExit.
 * The lifecycle overrides fade the window and gate its buttons.
 */
using DG.Tweening;
using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SingleMoreArrowWindow : BaseWindow
{

    /// <summary>
    /// Set only after a paid or watched continue succeeds; while it is false, closing this window
    /// leads to the loss screen.
    /// </summary>
    private bool willContinue;
    [SerializeField]
    private Button videoBtn;
    public override void Awake()
    {
        base.Awake();
        MicData data = new MicData("fail", false);
        UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", data);
        UnsafeMsgCenter.Instance.Register("Msg_VideoOver", OnVideoOver);
    }

    public override void Start()
    {
        base.Start();
        if (!SDKManager.GetInstance().ShouldShowAD())
        {
            videoBtn.gameObject.SetActive(false);
            return;
        }
        if (SDKManager.IsRewardADAvailable("fail"))
        {
            videoBtn.interactable = true;
        }
        else
        {
            videoBtn.interactable = false;
            // With no rewarded ad ready, the button stays visible but is disabled and given a
            // grayscale material.
            Material material = new Material(Shader.Find("UI/Gray"));
            material.SetFloat("_UseUIGrayScale", 1);
            videoBtn.GetComponent<Image>().material = material;
        }
    }


    void Update()
    {

    }

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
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
        yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_VideoOver", OnVideoOver);
        UIManager.Instance.RemoveWindow(WindowName);
        // Read after the window has already left the stack, so every path that closes it (give up,
        // back, paid or video continue) ends here.
        if (willContinue)
        {
            SingleGameConfig.GetInstance().AddHit(1);
            UnsafeMsgCenter.Instance.RunListener("Msg_ContinueGame", null);
        }
        else
        {
            // This pops the window that is now on top, then pushes the loss screen and reports a
            // failed level to analytics.
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.SingleLose, false, true);
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "level_" + SingleGameConfig.config.levelId);
        }
    }

    public override void OnBack()
    {
        if (canvasGroup.interactable == true)
            OnClickGiveup();
    }

    public void OnClickGiveup()
    {
        // Closes with willContinue still false, so OnDidExit shows the loss screen.
        UIManager.Instance.PopWindow(true);


    }
    /// <summary>
    /// 花30cash继续
    /// </summary>
    public void OnClickContinue()
    {
        // The local balance is checked against the cost first. With enough cash, a waiting window
        // covers the screen while the server request runs, and OnDecrease handles the reply.
        if (UserData.GetInstance().GetCash() < 30)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
            {
                TipsSingleButtonWindow w = (TipsSingleButtonWindow)win;
                w.SetTipInfo(LocalizationManager.GetTermTranslation("You don't have enough cash!"), LocalizationManager.GetTermTranslation("OK"));
                w.OnClickButton = null;
            });
        }
        else
        {
            UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
            HttpNetWork.GetInstance().DecreaseCurrency(1, 30, OnDecrease);
        }
    }

    public void OnClickVideo()
    {
        // videoPos tags which window asked for the video, so OnVideoOver can ignore completions
        // meant for another window.
        SDKManager.videoPos = "singlelose";
        SingleGame.inVideo = true;
        SDKManager.ShowRewardVideo("fail");
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("single_lose_video");
    }

    public void OnDecrease(NetResponse data)
    {
        // A failed request removes the waiting window and offers a retry that runs OnClickContinue
        // again from the start.
        if (data.IsError)
        {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, win =>
            {
                ((TipsDoubleButtonWindow)win).SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                ((TipsDoubleButtonWindow)win).OnClickLeftButton = OnClickContinue;
                ((TipsDoubleButtonWindow)win).OnClickRightButton = null;
            });


        }
        else
        {
            UIManager.Instance.PopWindow(true);
            var dataObj = JsonUtility.FromJson<NetBaseData>(data.Data);
            // Any code other than 200 keeps this window open and shows the response error in a
            // single-button tip.
            if (dataObj.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, win =>
                {
                    ((TipsSingleButtonWindow)win).SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Continue"));
                    ((TipsSingleButtonWindow)win).OnClickButton = null;
                });
                return;
            }
            // Cash is deducted locally only after the server accepts. Then this window is popped,
            // so OnDidExit continues the game.
            UserData.GetInstance().SetCash(UserData.GetInstance().GetCash() - 30, true);
            willContinue = true;
            UIManager.Instance.PopWindow(true);
        }

    }

    /// <summary>
    /// 弹窗中间播过激励视频
    /// </summary>
    /// <param name="data"></param>
    void OnVideoOver(object data)
    {
        // The broadcast payload is a bool telling whether the video was completed. Only a true
        // result for this window's video position closes it with a continue.
        if (SDKManager.videoPos != "singlelose" || !(bool)data)
            return;
        willContinue = true;
        UIManager.Instance.PopWindow(true);
    }

}
