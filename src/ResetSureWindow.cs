/*
 * Shows a confirmation dialog with a fixed price of 100. The caller sets OnClickContinueButton
 * before showing it. The callback runs from OnDidExit, after the exit fade and after RemoveWindow.
 * It runs only if Continue set clickSure. Cancel and Back close the dialog without calling it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;


public class ResetSureWindow : BaseWindow
{
    [SerializeField] RectTransform Bg;
    [SerializeField] Text price;

    /// <summary>
    /// May stay null. OnDidExit checks it before calling it.
    /// </summary>
    public Action OnClickContinueButton;


	// Use this for initialization
    public override void Awake()
    {
        base.Awake();
    }

	public override void Start ()
    {
        base.Start();
        // The price text is a fixed number and does not come from any data.
        price.text = 100.ToString();
	}
	
	// Update is called once per frame
	void Update ()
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
        // This exit fade takes 0.2 s, while the entrance takes 0.3 s.
        yield return canvasGroup.DOFade(0, 0.2f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(WindowName);
        // The callback runs only after the window has been removed, so anything it opens appears
        // with this dialog already gone.
        if (clickSure)
        {
            if (OnClickContinueButton != null)
                OnClickContinueButton();
        }
    }

    public override void OnBack()
    {
        if(canvasGroup.interactable)
        {
             OnClickCancel();
        }
    }


    public void OnClickCancel()
    {
        UIManager.Instance.PopWindow(true);
    }

    /// <summary>
    /// Only OnClickContinue sets this. OnDidExit reads it to decide whether the callback runs.
    /// </summary>
    bool clickSure = false;

    public void OnClickContinue()
    {
        clickSure = true;
        UIManager.Instance.PopWindow(true);
    }
}
