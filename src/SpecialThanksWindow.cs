/*
 * A window that fades in and out and is pushed through UIManager. Input is switched off through
 * the canvas group's interactable flag during transitions and while the window is paused or
 * exiting. The contact button opens the Contact window when HttpNetWork.isLogin is set. Otherwise
 * it shows a two-button tip whose left button sends the "Msg_ReLogin" message. Closing pops the
 * window, and the window removes itself from UIManager by WindowName once the exit fade has
 * finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Core;
using I2.Loc;
public class SpecialThanksWindow : BaseWindow
{
    
    public SpecialThanksWindow()
    {

    }

    public override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {

    }

    #region Animation
    /// <summary>
    /// Input stays off from here until OnDidEnter, so clicks cannot land while the fade-in is
    /// running.
    /// </summary>
    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }
    public override IEnumerator EnterAnimatoion()
    {
        // Alpha is reset to 0 so the fade always starts from fully transparent.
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
        // Removal waits for OnDidExit so the 0.3 second fade-out is fully shown first.
        UIManager.Instance.RemoveWindow(WindowName);
    }
    #endregion

    public override void OnBack()
    {
        // Back is ignored while interactable is false, which covers transitions and the paused
        // state, so a back press cannot pop twice.
        if (canvasGroup.interactable)
        {
            OnClickClose();
        }
    }

    public void OnClickContact()
    {
        if (HttpNetWork.isLogin)
        {
            UIManager.Instance.PushWindow(UIWindowName.Contact, true, true, null);
        }
        else
        {
            // The tip window is set up in the callback passed to PushWindow. Its left ("Login")
            // action runs in that window's OnDidExit, after it has closed.
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false,
                (BaseWindow win) =>
                {
                    TipsDoubleButtonWindow window = (TipsDoubleButtonWindow)win;
                    window.SetTipInfo(I2.Loc.LocalizationManager.GetTermTranslation("Lose connection,please login!"),
                        I2.Loc.LocalizationManager.GetTermTranslation("Login"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                    window.OnClickLeftButton = OnClickLogin;
                }
                );
        }
    }

    public void OnClickLogin()
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_ReLogin", null);
    }

    public void OnClickClose()
    {
        UIManager.Instance.PopWindow(true);
    }
}
