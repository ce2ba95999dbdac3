/*
 * Feedback form window that collects a name, an email and a message, checks the email and the
 * message as the user finishes editing each field, and sends all three through the HttpNetWork
 * singleton. It plugs into the UIManager window stack by overriding BaseWindow's lifecycle hooks,
 * and keeps the canvas group non-interactable during enter, pause and exit. The two validity flags
 * are the shared state: the end-edit handlers set them, OnClickContact reads them, and a
 * successful send clears the content flag. Sending pushes a Waiting window, and OnFeedBack pops it
 * before showing a result tip whose Retry button calls OnClickContact again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System.Text.RegularExpressions;

public class ContactWindow : BaseWindow
{
    [SerializeField]
    private RectTransform bg;
    [SerializeField]
    private GameObject btnBack;
    [SerializeField]
    private GameObject btnSend;
    [SerializeField]
    private InputField nameField;
    [SerializeField]
    private InputField emailField;
    [SerializeField]
    private InputField contentField;
    [SerializeField]
    private Text emailWarn;
    [SerializeField]
    private Text contentWarn;
    [SerializeField]
    private RectTransform contentTxt;

    /// <summary>
    /// Both flags start false and change only in the end-edit handlers and OnSendSuccess;
    /// OnClickContact trusts them instead of checking the field text again.
    /// </summary>
    private bool emailOK;
    private bool contentOK;

    //-----------------------------------------------------------
    //-----------------------------------------------------------

    public override void Awake()
    {
        base.Awake();

        // Checking happens on end edit, so a field the user never edited and left keeps its flag
        // false.
        emailField.onEndEdit.AddListener(OnEndEditEmail);
        contentField.onEndEdit.AddListener(OnEndEditContent);
    }

    public override void Start()
    {
        base.Start();
    }

    //-----------------------------------------------------------
    //-----------------------------------------------------------

    private void Update()
    {
        
    }

    //-----------------------------------------------------------
    // override methods
    //-----------------------------------------------------------

    public override void OnEnter()
    {
        // Input stays blocked from entry until OnDidEnter, so clicks cannot land while the enter
        // animation runs.
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        // The buttons stay hidden until the fade below completes.
        btnBack.SetActive(false);
        btnSend.SetActive(false);

        canvasGroup.alpha = 0;
        // This slide is not awaited and lasts 0.5 s against the 0.3 s fade, so it is still moving
        // briefly after the buttons reappear.
        bg.DOAnchorPosY(-51, 0.5f).SetEase(Ease.Linear);
        yield return canvasGroup.DOFade(1, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
        btnBack.SetActive(true);
        btnSend.SetActive(true);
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
        // The interactable flag works as a lifecycle guard: it is false during enter, pause and
        // exit, so a back press at those times is ignored.
        if (canvasGroup.interactable)
        {
            OnClickClose();
        }
    }

    //-----------------------------------------------------------
    // private methods
    //-----------------------------------------------------------

    public void OnClickContact()
    {
        // Content is checked first, and an empty message gets a one-button tip with no extra
        // action. If the content is filled but the email flag is false, the method returns with no
        // tip, and only the emailWarn text set on end edit tells the user why.
        if (!contentOK)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) => {
                TipsSingleButtonWindow twin = (TipsSingleButtonWindow)win;
                twin.SetTipInfo(I2.Loc.LocalizationManager.GetTermTranslation("please enter your feedback!"), I2.Loc.LocalizationManager.GetTermTranslation("Continue"));
                twin.OnClickButton = null;
            });

            return;
        }

        //submit feedback after user input 
        if (emailOK && contentOK)
        {
            // The Waiting window is pushed before the request starts, and OnFeedBack pops it when
            // the response arrives.
            UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
            BaseAllSceneSingleton<HttpNetWork>.GetInstance().FeedBack(nameField.text, emailField.text, contentField.text, OnFeedBack);
        }
    }

    //on click close, remove the contact window , enter last window
    public void OnClickClose()
    {
        UIManager.Instance.PopWindow(true);
    }

    private void OnEndEditEmail(string s)
    {
        var regexVem  = new Regex(@"^\s*([A-Za-z0-9_-]+(\.\w+)*@(\w+\.)+\w{2,5})\s*$"); //确认邮箱格式是否合法

        //if email is empty or is not valid email type, show warnning and can't submit feedback
        if (string.IsNullOrEmpty(s))
        {
            emailWarn.text = I2.Loc.LocalizationManager.GetTermTranslation("Invalid email!");
            emailOK = false;
        }
        else if (!regexVem.IsMatch(s))
        {
            emailWarn.text = I2.Loc.LocalizationManager.GetTermTranslation("Invalid email!");
            emailOK = false;
        }
        else
        {
            emailWarn.text = string.Empty;
            emailOK = true;
        }
    }

    private void OnEndEditContent(string s)
    {
        //if feedback content is empty, change the warnning, can't submit feedback
        if (string.IsNullOrEmpty(s))
        {
            // Only null or empty text fails, so a message of spaces alone sets contentOK to true.
            contentWarn.text = I2.Loc.LocalizationManager.GetTermTranslation("please enter your feedback!");
            contentOK = false;
        }
        else
        {
            contentWarn.text = string.Empty;
            contentOK = true;
        }
    }

    private void OnFeedBack(NetResponse data)
    {
        // The Waiting window is popped before any result tip is pushed, so the tip does not stack
        // over the waiting indicator.
        UIManager.Instance.PopWindow(true);

        if (data.IsError)
        {
            // On a transport error, the tip shows data.Error. Retry re-runs OnClickContact, which
            // re-reads the flags and sends the current text again. Cancel has no extra action.
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) => {
                TipsDoubleButtonWindow twin = (TipsDoubleButtonWindow)win;
                twin.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                twin.OnClickLeftButton = OnClickContact;
                twin.OnClickRightButton = null;
            });
        }
        else
        {
            NetBaseData res = JsonUtility.FromJson<NetBaseData>(data.Data);
            // Both fields are compared as strings, and success needs code "200" and success "true"
            // together. Anything else gets the same retry tip as a transport error.
            if (res.code != "200" || res.success!="true")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) => {
                    TipsDoubleButtonWindow twin = (TipsDoubleButtonWindow)win;
                    twin.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                    twin.OnClickLeftButton = OnClickContact;
                    twin.OnClickRightButton = null;
                });
            }
            else
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (win) => {
                    TipsSingleButtonWindow twin = (TipsSingleButtonWindow)win;
                    twin.SetTipInfo(I2.Loc.LocalizationManager.GetTermTranslation("Send success!"), I2.Loc.LocalizationManager.GetTermTranslation("Continue"));
                    // Continue runs OnSendSuccess, which clears only the message, so the name and
                    // the email stay filled for another send.
                    twin.OnClickButton = OnSendSuccess;
                });

                // The "contact" PlayerPrefs key is set to 1 before the statistics event and is
                // never reset here, so the event fires only on the first successful send on this
                // device.
                if (PlayerPrefs.GetInt("contact", 0) == 0)
                {
                    PlayerPrefs.SetInt("contact", 1);
                    Statistics.Adjust_Event("ADJUST_EVENT_TOKEN");
                }
            }
        }
    }

    private void OnSendSuccess()
    {
        contentField.text = string.Empty;
        contentOK = false;
    }
}
