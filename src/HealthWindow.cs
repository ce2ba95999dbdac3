/*
 * A timed splash window fades in, stays for `stayT` seconds, then pops itself and, once removed,
 * pushes the Login window. On entry the outer canvas fades in over 0.1s, then after a 0.3s wait
 * the container fades in over `enterT`. On exit this is reversed: the container fades out over
 * `exitT`, then the canvas over 0.3s. Back presses do nothing, so the timer is the only way out.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class HealthWindow : BaseWindow {
    [SerializeField] private CanvasGroup container;
    [SerializeField] private float stayT;
    [SerializeField] private float enterT;
    [SerializeField] private float exitT;            

    public override void Awake()
    {
        base.Awake();
    }
    public override void Start()
    {
        base.Start();
    }
    void Update ()
    {
    }
    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }
    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0.0f;
        container.alpha = 0.0f;
        canvasGroup.DOFade(1, 0.1f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.3f);

        yield return container.DOFade(1, enterT).SetEase(Ease.Linear).WaitForCompletion();
    }
    public override void OnDidEnter()
    {
        canvasGroup.interactable = true;
        // Invoke finds EnterLogin by name after `stayT` seconds, so renaming that method would
        // silently stop the transition.
        Invoke("EnterLogin", stayT);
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
        yield return container.DOFade(0, exitT).SetEase(Ease.Linear).WaitForCompletion();
        yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }
    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(WindowName);

        // Login is pushed only from here, after the exit fades and removal, so it appears once the
        // splash is gone.
        UIManager.Instance.PushWindow(UIWindowName.Login, false, true);
    }
    public override void OnBack()
    {
    }

    public void EnterLogin()
    {
        // Popping starts the exit sequence, which ends in OnDidExit.
        UIManager.Instance.PopWindow();
    }
}
