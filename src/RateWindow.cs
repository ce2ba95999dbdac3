/*
 * Shows a rating prompt window that follows the BaseWindow lifecycle. Input is blocked during the
 * enter and exit animations and while the window is paused. Continue calls SDKManager.Comment and
 * then pops the window, while Cancel and Back only pop it. OnDidExit removes the window from
 * UIManager once the exit animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;


public class RateWindow : BaseWindow
{
    [SerializeField] RectTransform Bg;



    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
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
        Bg.localScale = Vector3.zero;
        // The scale tween is not awaited. It runs alongside the fade, and both take 0.3 s.
        Bg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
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
        
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        // A back press is ignored while input is blocked, which covers the animations and the
        // paused state.
        if(canvasGroup.interactable)
        {
            OnClickCancel();
        }
    }


    public void OnClickContinue()
    {
        SDKManager.Comment();

        UIManager.Instance.PopWindow(true);
    }


    public void OnClickCancel()
    {
        UIManager.Instance.PopWindow(true);
    }
}
