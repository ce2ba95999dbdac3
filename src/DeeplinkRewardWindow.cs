/*
 * A window that fades in over 0.3 s from alpha 0, then fades out over 0.3 s, and accepts input
 * only between the two. OnEnter, OnPause and OnExit disable interaction, while OnDidEnter and
 * OnResume re-enable it. OnDidExit removes the window from UIManager once the fade-out ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DeeplinkRewardWindow : BaseWindow
{
    public override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }

    void Update()
    {

    }

    #region life cycle回调
    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
        yield return canvasGroup.DOFade(1, 0.3f).SetEase (Ease.Linear).WaitForCompletion();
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
        yield return canvasGroup.DOFade(0, 0.3f).SetEase (Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        // Removal happens only after ExitAnimatoion finishes.
        UIManager.Instance.RemoveWindow(WindowName);
    }

    /// <summary>
    /// Left empty, so back input does nothing while this window is open.
    /// </summary>
    public override void OnBack()
    {

    }
    #endregion
}
