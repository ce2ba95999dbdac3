/*
 * Offers a way to keep playing after a single-player level is won, either by spending 30 cash
 * through a server call or by watching a rewarded video. Success sets willContinue and pops this
 * window. OnDidExit then either adds one hit and resumes play, or counts the win, calculates the
 * result and replaces the window below with the win screen. Video completion arrives as a
 * broadcast message filtered by the requesting position; the listener is registered in Awake and
 * removed in OnDidExit.
 */
using DG.Tweening;
using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SingleWinMoreArrowWindow : BaseWindow
{
    /// <summary>
    /// True only after a paid or watched continue succeeds; while it is false, closing the window
    /// leads to the win screen.
    /// </summary>
    private bool willContinue;
    [SerializeField]
    private Button videoBtn;
    public override void Awake()
    {
        base.Awake();
        UnsafeMsgCenter.Instance.Register("Msg_VideoOver", OnVideoOver);
    }

    public override void Start()
    {
        base.Start();
        // The video button stays visible here; when no rewarded ad is ready, it is disabled and
        // grayed.
        if (SDKManager.IsRewardADAvailable("success"))
        {
            videoBtn.interactable = true;
        }
        else
        {
            videoBtn.interactable = false;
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
        // Runs after the window has left the stack, so give up, back and both continue paths all
        // end here.
        if (willContinue)
        {
            SingleGameConfig.GetInstance().AddHit(1);
            UnsafeMsgCenter.Instance.RunListener("Msg_ContinueGame", null);
        }
        else
        {
            // Pops the window now on top and counts the win. The result is calculated before the
            // win screen is pushed, and the level is then reported as complete.
            UIManager.Instance.PopWindow(true);
            SDKManager.winNUm++;
            SingleGameConfig.GetInstance().CalResult();
            UIManager.Instance.PushWindow(UIWindowName.SingleWin, false, true);
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "level_" + SingleGameConfig.config.levelId);

        }
    }

    public override void OnBack()
    {
        if (canvasGroup.interactable == true)
            OnClickGiveup();
    }

    public void OnClickGiveup()
    {
        // Closes with willContinue still false, so OnDidExit leads to the win screen.
        UIManager.Instance.PopWindow(true);


    }

    public void OnClickContinue()
    {
        // With under 30 cash only a tip is shown. Otherwise a waiting window covers the screen
        // while the server request runs, and OnDecrease handles the reply.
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
        // Tags this window as the video requester, so OnVideoOver ignores videos started
        // elsewhere.
        SDKManager.videoPos = "singlewin";
        SingleGame.inVideo = true;
        SDKManager.ShowRewardVideo("success");
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("single_no3_video");
    }

    public void OnDecrease(NetResponse data)
    {
        // A request error removes the waiting window and shows a retry dialog that runs
        // OnClickContinue again.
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
            // A code other than 200 leaves this window open and shows a single-button tip.
            if (dataObj.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, win =>
                {
                    ((TipsSingleButtonWindow)win).SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Continue"));
                    ((TipsSingleButtonWindow)win).OnClickButton = null;
                });
                return;
            }
            // The local balance drops by 30 only after the server accepts, and then this window
            // pops to continue the game.
            UserData.GetInstance().SetCash(UserData.GetInstance().GetCash() - 30, true);
            willContinue = true;
            UIManager.Instance.PopWindow(true);
        }

    }

    void OnVideoOver(object data)
    {
        // Continues only for a completed video (payload true) that was requested from this window.
        if (SDKManager.videoPos != "singlewin" || !(bool)data)
            return;
        willContinue = true;
        UIManager.Instance.PopWindow(true);

    }

}
