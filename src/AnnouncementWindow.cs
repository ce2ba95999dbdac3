/*
 * Shows the announcement text from UserData.announcementData, with buttons chosen by its
 * stop_server flag. During maintenance, Exit quits through SDKManager and Offline pops the window
 * and posts Msg_LoginContinue. Otherwise only OK is shown; it pops the window and posts
 * Msg_AnnouncementClose.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AnnouncementWindow : BaseWindow
{
    [SerializeField] private Text content = null;
    [SerializeField] private GameObject btnOK = null;
    [SerializeField] private GameObject btnExit = null;
    [SerializeField] private GameObject btnOffline = null;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        Init();
    }


    void Update()
    {
    }

    #region override

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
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
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        // The back key does what the shown button does: Play offline during maintenance, OK
        // otherwise.
        if (canvasGroup.interactable)
        {
            if (UserData.GetInstance().announcementData.stop_server)
                OnClickOffline();
            else
                OnClickOK();
        }
    }

    #endregion

    /// <summary>
    /// Reads announcementData each time it runs, so the data must be filled in before the window
    /// starts.
    /// </summary>
    void Init()
    {
        content.text = UserData.GetInstance().announcementData.content;
        if (UserData.GetInstance().announcementData.stop_server)
        {
            btnOK.SetActive(false);
            btnExit.SetActive(true);
            btnOffline.SetActive(true);
        }
        else
        {
            // The normal announcement counts as shown as soon as it is displayed, not when it is
            // dismissed.
            UserData.GetInstance().normalAnnoucementPoped = true;
            btnOK.SetActive(true);
            btnExit.SetActive(false);
            btnOffline.SetActive(false);
        }
    }

    public void OnClickExit()
    {
        // Quits without popping the window or posting any message.
        SDKManager.Quit();
    }

    public void OnClickOffline()
    {
        UIManager.Instance.PopWindow(true);
        UnsafeMsgCenter.Instance.RunListener("Msg_LoginContinue", null);
    }

    public void OnClickOK()
    {
        UIManager.Instance.PopWindow(true);
        UnsafeMsgCenter.Instance.RunListener("Msg_AnnouncementClose", null);
    }
}
