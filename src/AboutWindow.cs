/*
 * The settings' About page, which shows the version and channel from SDKManager and sends the
 * policy, agreement, WeChat and email buttons to SDKManager. Input is off while the window fades
 * in, is paused, or is leaving, and it comes back only when a transition ends. The Msg_NoWechat
 * listener is registered in Awake and removed when the window has exited. When that message
 * arrives, a single-button tip saying WeChat is missing is pushed over the page.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// About page of the settings (shown on channels with customer service): version, channel, the
/// privacy policy and user agreement, and the ways to reach the makers.
/// </summary>
public class AboutWindow : BaseWindow
{
    [SerializeField]
    private Text version;
    [SerializeField]
    private Text channel;

    public override void Awake()
    {
        base.Awake();
        UnsafeMsgCenter.Instance.Register("Msg_NoWechat", OnNoWechat);
    }

    public override void Start()
    {
        base.Start();
        version.text = "版本 " + SDKManager.GetVersion();
        channel.text = SDKManager.GetChannelName();
    }

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        // The alpha is reset so that every entry fades in from transparent.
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
        UnsafeMsgCenter.Instance.Remove("Msg_NoWechat", OnNoWechat);
        // The window is dropped from UIManager only after its exit animation has finished.
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        // Back is ignored during transitions and while another window covers this one.
        if (canvasGroup.interactable)
        {
            OnClickClose();
        }
    }

    public void OnClickClose()
    {
        UIManager.Instance.PopWindow(true);
    }

    public void ShowPolicy()
    {
        SDKManager.ShowPolicy();
    }

    public void ShowProtocol()
    {
        SDKManager.ShowProtocol();
    }

    public void OnClickCopyWechat()
    {
        SDKManager.CopyWechat();
    }

    public void OnClickGotoWechat()
    {
        SDKManager.GotoWechat();
    }

    public void OnClickEmail()
    {
        SDKManager.GotoEmail();
    }

    /// <summary>
    /// The phone answers GotoWechat with this when WeChat is not installed.
    /// </summary>
    private void OnNoWechat(object data)
    {
        // The tip window's text is filled in the callback, once the window exists.
        UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (BaseWindow win) =>
        {
            TipsSingleButtonWindow w = win as TipsSingleButtonWindow;
            w.SetTipInfo(LocalizationManager.GetTermTranslation("WeChat is not installed!"), LocalizationManager.GetTermTranslation("Continue"));
        });
    }
}
