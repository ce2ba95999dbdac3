/*
 * Asks the player to accept the protocol and privacy policy before continuing. The agree toggle
 * enables or disables the continue button and greys it through its material. Accepting calls
 * SDKManager.AgreePolicy and pops the window. OnAccept runs after the exit animation, in
 * OnDidExit, and is then cleared. Back does nothing on this screen.
 */
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LicenseWindow : BaseWindow
{
    [SerializeField] Toggle agree;
    /// <summary>
    /// Holds the toggle's last reported value.
    /// </summary>
    bool _isAgree = true;

    [SerializeField] Button btnContinue;

    /// <summary>
    /// Callback run once after the window has fully exited.
    /// </summary>
    public Action OnAccept;

    public override void Awake()
    {
        base.Awake();
        agree.onValueChanged.AddListener(OnToggleChange);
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
        yield return canvasGroup.DOFade(1, 0.3f).SetEase(Ease.InOutQuad).WaitForCompletion();            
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
        yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.InOutQuad).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(WindowName);
        if(OnAccept!=null)
        {
            OnAccept();
            // Cleared after the call so a later exit does not run it again.
            OnAccept = null;
        }
    }

    public override void OnBack()
    {

    }

    public void OnToggleChange(bool b)
    {
        _isAgree = b;
        if(!b)
        {
            btnContinue.interactable = false;
            // _UseUIGrayScale set to 1 greys the disabled button, and setting it to 0 below
            // restores its colour.
            btnContinue.GetComponent<Image>().material.SetFloat("_UseUIGrayScale", 1);
        }
        else
        {
            btnContinue.interactable = true;
            btnContinue.GetComponent<Image>().material.SetFloat("_UseUIGrayScale", 0f);
        }
    }

    public void ShowProtocol()
    {
        SDKManager.ShowProtocol();
    }

    public void ShowPolicity()
    {
        SDKManager.ShowPolicy();
    }

    public void OnClickAccept()
    {        
        // The agreement is recorded before the window closes, so OnAccept runs only after it.
        SDKManager.AgreePolicy();
        UIManager.Instance.PopWindow(true);
    }
}
