/*
 * Popup that redeems a code typed into an input field, in two network steps. A tap on obtain hands
 * the code to SDKManager.UseCDKey and waits behind a Waiting window. The answer comes back as a
 * "Msg_CDKeyResult" message, which is registered in Awake and removed in OnDidExit. A result other
 * than "false" is kept in pro and sent to RequestCDKeyReward. That callback retries failed server
 * codes on a timer, offers a manual retry on network errors, and on success grants the rewards and
 * opens the reward window.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using GameAnalyticsSDK;

public class CDKeyWindow : BaseWindow
{
    [SerializeField]
    private RectTransform Bg;
    [SerializeField]
    private InputField _inputField;
    /// <summary>
    /// Counts automatic reward retries after a non-200 server code; it is reset to 0 only on
    /// success, and its limit is retryLimite.
    /// </summary>
    private int retryCount = 0;
    private int retryLimite = 5;
    /// <summary>
    /// Holds the value from the last CDKey result that was not "false"; both the manual and the
    /// timed retries resend this value, not the input text.
    /// </summary>
    private string pro = string.Empty;

    public override void Awake()
    {
        base.Awake();
        UnsafeMsgCenter.Instance.Register("Msg_CDKeyResult", OnCDKeyResult);
    }

    public override void Start()
    {
        base.Start();
    }

    void Update()
    {

    }

    #region INTFACE_METHOD

    public override void OnEnter()
    {
        // Input stays blocked while the enter tween plays; OnDidEnter turns it back on.
        canvasGroup.interactable = false;
    }
    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
        Bg.localScale = Vector3.zero;

        // The scale tween is not awaited, but both tweens last 0.3 s, so waiting on the fade
        // covers the scale as well.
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
        yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.OutCubic).WaitForCompletion();
    }
    public override void OnDidExit()
    {
        // Unregisters the listener added in Awake before the window is removed.
        UnsafeMsgCenter.Instance.Remove("Msg_CDKeyResult", OnCDKeyResult);
        UIManager.Instance.RemoveWindow(WindowName);
    }
    public override void OnBack()
    {
        // The back key closes the window only while it accepts input, so it is ignored during the
        // enter and exit animations and while paused.
        if (canvasGroup.interactable)
        {
            OnClickClose();
        }
    }
    #endregion

    #region OnClick
    public void OnClickClose()
    {
        UIManager.Instance.PopWindow();
    }

    public void OnClickObtain()
    {
        string key = _inputField.text;
        // An empty code shows a one-button tip and sends nothing.
        if (GameUtil.IsNullOrEmpty(key))
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (BaseWindow win) =>
            {
                TipsSingleButtonWindow window = win as TipsSingleButtonWindow;
                window.SetTipInfo("请输入兑换码！", "确定");
            });
        }
        else
        {
            // The Waiting window pushed here is popped later by OnCDKeyResult on a rejected code,
            // or by OnGetCDKeyReward.
            UIManager.Instance.PushWindow(UIWindowName.Waiting);
            HttpNetWork.cdk = key;
            SDKManager.UseCDKey(key);
        }
    }

    #endregion

    private void OnCDKeyResult(object data)
    {
        // The message payload must be a string; the literal "false" means the code was rejected,
        // and anything else is forwarded as the reward key.
        string pwd = (string)data;
        if (pwd == "false")
        {
            // 兑换码错误
            UIManager.Instance.PopWindow();
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (BaseWindow win) =>
            {
                TipsSingleButtonWindow window = win as TipsSingleButtonWindow;
                window.SetTipInfo("兑换码错误！", "确定");
            });
            return;
        }
        else
        {
            // 兑换码正确，获取奖励
            pro = pwd;
            HttpNetWork.GetInstance().RequestCDKeyReward(pwd, OnGetCDKeyReward);
        }
    }
    /// <summary>
    /// Retry-button handler: it pushes a new Waiting window because the error path already popped
    /// the old one.
    /// </summary>
    private void GetCDKeyReward()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting);
        HttpNetWork.GetInstance().RequestCDKeyReward(pro, OnGetCDKeyReward);
    }
    /// <summary>
    /// Timed retry: the Waiting window from the first request is still shown, so no new one is
    /// pushed.
    /// </summary>
    private void GetCDKeyRewardNoWait()
    {
        HttpNetWork.GetInstance().RequestCDKeyReward(pro, OnGetCDKeyReward);
    }
    private void OnGetCDKeyReward(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow();
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) =>
            {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                window.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Retry"));
                window.OnClickLeftButton = null;
                window.OnClickRightButton = new System.Action(GetCDKeyReward);
            });
            return;
        }

        // A successful network call still needs the JSON code field to equal "200" before any
        // rewards are granted.
        CDKeyWrapper wraper = JsonUtility.FromJson<CDKeyWrapper>(data.Data);
        if (wraper.code != "200")
        {
            //兑换码错误
            if (retryCount < retryLimite)
            {
                retryCount++;
                // Invoke finds the method by name, so a rename must keep this string in step. With
                // a limit of 5, failures 1 to 5 each schedule another request 0.8 s later, and the
                // sixth failure shows the dialog.
                Invoke("GetCDKeyRewardNoWait", 0.8f);
            }
            else
            {
                // Once the limit is reached, the Waiting window is closed and a Cancel/Retry
                // dialog is shown; Retry goes through GetCDKeyReward.
                UIManager.Instance.PopWindow();
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) =>
                {
                    TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                    window.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Retry"));
                    window.OnClickLeftButton = null;
                    window.OnClickRightButton = new System.Action(GetCDKeyReward);
                });
            }
            return;
        }
        UIManager.Instance.PopWindow();
        retryCount = 0;
        // The rewards are copied into one List, which is both granted to the user and handed to
        // the GetReward window.
        List<RewardData> rewards = wraper.data.list.ToList();
        UserData.GetInstance().GetAllReward(rewards);
        UIManager.Instance.PushWindow(UIWindowName.GetReward, false, true, (BaseWindow win) =>
        {
            GetRewardWindow window = win as GetRewardWindow;
            window.rewardList = rewards;
        });
    }
}
