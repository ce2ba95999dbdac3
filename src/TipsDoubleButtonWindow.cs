/*
 * A confirmation dialog with a message and two buttons. SetTipInfo stores the texts, which are
 * copied into the Text fields in Start and again after the enter animation. A button click records
 * its side in clickDir and pops the window. The matching OnClickLeftButton or OnClickRightButton
 * action runs only in OnDidExit, after the fade-out and after the window is removed from
 * UIManager. Back acts as the left button while input is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Core;
using I2.Loc;
using System;

public class TipsDoubleButtonWindow : BaseWindow
{
    [SerializeField] private RectTransform Bg;
    [SerializeField] private Text contentTxt;
    [SerializeField] private Text leftButtonTxt;
    [SerializeField] private Text rightButtonTxt;

    public Action OnClickLeftButton;//点击确定按钮
    public Action OnClickRightButton;//点击取消按钮

    private string leftString;//左边按钮文字
    private string rightString;//右边按钮文字
    private string contentString;//内容文字

    /// <summary>
    /// -1 means no button was chosen, so a close by any other route runs neither action.
    /// </summary>
    private int clickDir = -1;
    public TipsDoubleButtonWindow()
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
        // Texts are written here and again at the end of EnterAnimatoion, so values that
        // SetTipInfo stores after Start still appear.
        leftButtonTxt.text = leftString;
        rightButtonTxt.text = rightString;
        contentTxt.text = contentString;
    }

    // Update is called once per frame
    void Update()
    {
    }

    #region Animation
    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }
    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
        // The panel grows from zero with an OutBack overshoot. This tween is not awaited; it runs
        // alongside the 0.3 second fade, which sets the coroutine's pace.
        Bg.localScale = Vector3.zero;
        Bg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
        yield return canvasGroup.DOFade(1, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
        leftButtonTxt.text = leftString;
        rightButtonTxt.text = rightString;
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
        // Fade-out takes 0.5 seconds, longer than the 0.3 second fade-in, and the chosen action
        // waits for it.
        yield return canvasGroup.DOFade(0, 0.5f).SetEase(Ease.Linear).WaitForCompletion();
    }
    public override void OnDidExit()
    {
        // The window is removed before the action runs, so an action that opens another window
        // does so with this dialog already gone.
        UIManager.Instance.RemoveWindow(WindowName);
        if (clickDir == 0 && OnClickLeftButton != null)
        {
            OnClickLeftButton();
        }
        else if (clickDir == 1 && OnClickRightButton != null)
        {
            OnClickRightButton();
        }
    }
    #endregion

    public override void OnBack()
    {
        if (canvasGroup.interactable)
        {
            // Back goes through the left button path, so clickDir becomes 0 and OnClickLeftButton
            // fires after exit.
            OnClickLeft();
        }
    }

    /// <summary>
    /// 点击左边按钮
    /// </summary>
    public void OnClickLeft()
    {
        clickDir = 0;
        UIManager.Instance.PopWindow(true);

    }

    /// <summary>
    /// 点击右边按钮
    /// </summary>
    public void OnClickRight()
    {
        clickDir = 1;
        UIManager.Instance.PopWindow(true);
    }

    /// <summary>
    /// The parameters are content, left label and right label, in that order. They are only stored
    /// here and are shown by Start or EnterAnimatoion.
    /// </summary>
    public void SetTipInfo(string cs, string ls, string rs)
    {
        contentString = cs;
        leftString = ls;
        rightString = rs;
    }
}
