/*
 * A popup with one message and one button. The caller supplies both strings through SetTipInfo and
 * may assign OnClickButton. Input is blocked from the moment the window enters until its enter
 * animation ends, and again while it is paused or exiting. Pressing the button, or going back
 * while the window accepts input, sets clicked and pops the window. Once the exit has finished,
 * the window removes itself from UIManager and runs the callback only if clicked is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using DG.Tweening.Plugins;

public class TipsSingleButtonWindow : BaseWindow
{
    #region Inspector Variables  
    [SerializeField]
    private RectTransform Bg;

    [SerializeField]
    private Text contentTxt;

    [SerializeField]
    private Text ButtonTxt;
    #endregion

    #region Member Variables  
    public Action OnClickButton;
    private string buttonString;
    private string contentString;
    /// <summary>
    /// Set only by OnClick, which OnBack also reaches. A pop from anywhere else leaves it false, so
    /// OnDidExit skips the callback.
    /// </summary>
    private bool clicked = false;
    #endregion

    #region Unity Event
    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        ButtonTxt.text = buttonString;
        contentTxt.text = contentString;
    }

    void Update()
    {

    }
    #endregion

    #region Window Event
    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
        // Bg grows from zero to full scale with an OutBack overshoot while the group fades in over
        // the same 0.3 s. Only the fade is awaited.
        Bg.localScale = Vector3.zero;
        Bg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
        yield return canvasGroup.DOFade(1, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
        // The strings are assigned again after the fade, so text given through SetTipInfo after
        // Start still shows.
        ButtonTxt.text = buttonString;
        contentTxt.text = contentString;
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
        yield return canvasGroup.DOFade(0, 0.5f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        // The callback runs only after the window has been removed and UIManager's check has run.
        UIManager.Instance.RemoveWindow(WindowName);
        UIManager.Instance.CheckWindowTypeAndPR();
        if(clicked)
        {
            if (OnClickButton != null)
            {
                OnClickButton();
            }
        }

    }

    public override void OnBack()
    {
        // Back is ignored during the enter and exit animations and while paused, because
        // canvasGroup is not interactable then.
        if (canvasGroup.interactable)
        {
            OnClick();
        }
    }
    #endregion

    #region Tool Methods  
    public void OnClick()
    {
        clicked = true;
        UIManager.Instance.PopWindow();
    }

    public void SetTipInfo(string cs, string bs)
    {
        contentString = cs;
        buttonString = bs;
    }
    #endregion
}
