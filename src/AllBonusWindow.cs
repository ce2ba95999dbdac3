/*
 * Tabbed popup that shows either a bonus panel or a daily panel, each with a toggle and a pair of
 * on/off labels. Init runs from Start, hooks up the toggles and picks the opening tab. The daily
 * tab opens first when the user's bonus flag is false and no rewarded ad is available for "main";
 * otherwise the bonus tab opens first. The close button and the back key both pop the window.
 * OnDidExit removes the window and, when autoJump is set, opens the next popup: the hot-info
 * request path when shouldPopSpecial holds, otherwise the random gift window when day_active
 * holds.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AllBonusWindow : BaseWindow
{
    [SerializeField] private GameObject bonusPanel = null;
    [SerializeField] private GameObject dailyPanel = null;
    [SerializeField] private Toggle bonusToggle = null;
    [SerializeField] private Toggle dailyToggle = null;
    [SerializeField] private GameObject bonusOnTxt = null;
    [SerializeField] private GameObject bonusOffTxt = null;
    [SerializeField] private GameObject dailyOnTxt = null;
    [SerializeField] private GameObject dailyOffTxt = null;

    /// <summary>
    /// Set by the code that opens the window; when true, closing this window leads on to another
    /// popup.
    /// </summary>
    [HideInInspector]
    public bool autoJump = false;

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
        if (autoJump)
        {
            // This check takes priority over day_active. If it holds but the user is not logged
            // in, no popup opens at all, because the else-if branch is never reached.
            if (UserData.GetInstance().shouldPopSpecial())
            {
                if (HttpNetWork.isLogin)
                {
                    // The flag is raised and the Waiting window is pushed before the hot-info
                    // request is posted.
                    HomeGamePanel.HomeRequstHot = true;
                    UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
                    UnsafeMsgCenter.Instance.RunListener("Msg_RequestHotInfo", null);
                }
            }
            else if (UserData.GetInstance().day_active)
            {
                UIManager.Instance.PushWindow(UIWindowName.RandomGift, false, true, null);
            }
        }
    }

    public override void OnBack()
    {
        // The back key works only while the window is interactable, so it is ignored during the
        // enter and exit animations and while the window is paused.
        if (canvasGroup.interactable)
        {
            UIManager.Instance.PopWindow(true);
        }
    }

    #endregion

    public void OnClickClose()
    {
        UIManager.Instance.PopWindow(true);
    }

    public void Init()
    {

        // The listeners are attached before isOn is set, so setting isOn fires them only where the
        // value actually changes. The explicit handler calls that follow also cover a toggle that
        // already held the value, where no event fires.
        bonusToggle.onValueChanged.AddListener(OnBonusChange);
        dailyToggle.onValueChanged.AddListener(OnDailyChange);
        if (!UserData.GetInstance().bonus &&
            !SDKManager.IsRewardADAvailable("main"))
        {
            dailyToggle.isOn = true;
            bonusToggle.isOn = false;
            OnBonusChange(false);
            OnDailyChange(true);
        }
        else
        {
            dailyToggle.isOn = false;
            bonusToggle.isOn = true;
            OnBonusChange(true);
            OnDailyChange(false);
        }
    }

    /// <summary>
    /// Shows the on-label and the panel when the toggle is selected, and the off-label otherwise;
    /// OnDailyChange does the same for the daily tab.
    /// </summary>
    private void OnBonusChange(bool b)
    {
        if (b)
        {
            bonusOnTxt.SetActive(true);
            bonusOffTxt.SetActive(false);
            bonusPanel.SetActive(true);
        }
        else
        {
            bonusOnTxt.SetActive(false);
            bonusOffTxt.SetActive(true);
            bonusPanel.SetActive(false);
        }
    }

    private void OnDailyChange(bool b)
    {
        if (b)
        {
            dailyOnTxt.SetActive(true);
            dailyOffTxt.SetActive(false);
            dailyPanel.SetActive(true);
        }
        else
        {
            dailyOnTxt.SetActive(false);
            dailyOffTxt.SetActive(true);
            dailyPanel.SetActive(false);
        }
    }
}
