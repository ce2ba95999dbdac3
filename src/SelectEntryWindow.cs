/*
 * Lists the match entries in EntryView and starts a match when one is picked. entryData is set
 * before the window enters, and the view is built after the entrance animation. A
 * Msg_ClickEntryCell broadcast selects an entry and pushes the Match window when the player's
 * coins cover its fee. RequestEntryInfo fetches the entries behind a Waiting window, with limited
 * retries and tip windows on failure. Back pops the window and pushes Home on its Match page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using I2.Loc;


public class SelectEntryWindow : BaseWindow
{
    [SerializeField] RectTransform BtnBack;
    [SerializeField] EntryView view;
    public EntryCondom entryData {get;set;}

    /// <summary>
    /// Counts consecutive failed entry requests. It is reset on success or once the limit is
    /// reached.
    /// </summary>
    int tryTime = 0;

    /// <summary>
    /// Blocks a second entry pick while one is being handled. It is cleared on resume and when the
    /// fee cannot be paid.
    /// </summary>
    bool enter = false;

    public override void Awake()
    {
        base.Awake();
        // Registered in Awake and removed in OnDidExit, so clicks reach this window until it has
        // fully exited.
        UnsafeMsgCenter.Instance.Register("Msg_ClickEntryCell", OnClickEntryCell);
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
        enter = false;
        canvasGroup.alpha = 0;
        // Moves the back button 400 to the right so it can slide in to x = 0 after a 0.2 s pause.
        BtnBack.anchoredPosition += new Vector2(400, 0);
        yield return new WaitForSeconds(0.2f);
        BtnBack.DOAnchorPosX(0, 0.3f, false).SetEase(Ease.OutSine);
        yield return new WaitForSeconds(0.04f);
        // The fade is not awaited, so the coroutine ends about 0.24 s in while the fade runs until
        // about 0.64 s.
        canvasGroup.DOFade(1, 0.4f).SetEase(Ease.Linear);
    }

    public override void OnDidEnter()
    {
        canvasGroup.interactable = true;

        // The view is built only after the entrance, so entryData must be set by then.
        view.Init(entryData);
    }

    public override void OnPause()
    {
        canvasGroup.interactable = false;
    }

    public override void OnResume()
    {
        enter = false;
        canvasGroup.interactable = true;
    }

    public override void OnExit()
    {
    }

    public override IEnumerator ExitAnimatoion()
    {
        BtnBack.DOAnchorPosX(400, 0.3f, false).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.04f);
        yield return canvasGroup.DOFade(0, 0.4f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(WindowName);
        UnsafeMsgCenter.Instance.Remove("Msg_ClickEntryCell", OnClickEntryCell);
    }

    public override void OnBack()
    {
        if(canvasGroup.interactable)
        {
            OnClickBack();
        }
    }

    public void OnClickBack()
    {
        UIManager.Instance.PopWindow(true);
        // The callback runs on the new Home window and opens it on the Match page.
        UIManager.Instance.PushWindow(UIWindowName.Home,false, true, (BaseWindow win)=>{
            HomeWindow hw = win as HomeWindow;
            hw.page = HomePageEnum.Match;
        });
    }


    public void OnClickEntryCell(object data)
    {
        if(enter)
            return;
        enter = true;
        canvasGroup.interactable = false;
        OneVsOneGameConfig.pvpEntry = (int)data;
        // pvpEntry counts from 1, so entry 1 maps to data[0].
        OneVsOneGameConfig.curEntry = entryData.data[OneVsOneGameConfig.pvpEntry -1];
        // Short of the fee, no window opens and the window is made usable again at once.
        if (OneVsOneGameConfig.curEntry.fee <= UserData.GetInstance().GetCoin())
        {
            UIManager.Instance.PushWindow(UIWindowName.Match, true, true);
        }
        else
        {
            enter = false;
            canvasGroup.interactable = true;
        }
    }

    public void OnClickLogin()
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_ReLogin");
    }


    void RequestEntryInfo()
    {
        // Retries leave the Waiting window up. Each final outcome pops it before showing anything
        // else.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().EntryInfo(OnEntryInfo);
    }

    public void OnEntryInfo(NetResponse data)
    {
        if(data.IsError)
        {
            // When the connection is lost there is no retry. The tip button sends Msg_ReLogin.
            if(!HttpNetWork.isConnect){
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (BaseWindow win) => {
                    TipsSingleButtonWindow w = win as TipsSingleButtonWindow;
                    w.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"), LocalizationManager.GetTermTranslation("Continue"));
                    w.OnClickButton = OnClickLogin;
                });
                return;
            }
            else
            {
                // With a limit of N, N + 1 requests in a row fail before the Retry/Cancel dialog
                // appears. Its Retry button starts the whole sequence again.
                if(tryTime < ProjectConst.NetRetryLimite){
                    tryTime++;
                    BaseAllSceneSingleton<HttpNetWork>.GetInstance().EntryInfo(OnEntryInfo);
                }else{
                    tryTime = 0;
                    UIManager.Instance.PopWindow(true);
                    UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false,(BaseWindow win) =>{
                        TipsDoubleButtonWindow w = win as TipsDoubleButtonWindow;
                        w.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                        w.OnClickLeftButton = RequestEntryInfo;
                        w.OnClickRightButton = OnClickBack;
                    });
                }
                return;
            }
        }
        tryTime = 0;
        UIManager.Instance.PopWindow(true);
        NetBaseData nbd = JsonUtility.FromJson<NetBaseData>(data.Data);
        // A reply with a code other than 200 ends with a tip whose button goes back to Home.
        if(nbd.code != "200"){
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (BaseWindow win) => {
                TipsSingleButtonWindow w = win as TipsSingleButtonWindow;
                w.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
                w.OnClickButton = OnClickBack;
            });
            return;
        }
        // Parses the same JSON again, this time as the full entry list.
        entryData = JsonUtility.FromJson<EntryCondom>(data.Data);
        view.Init(entryData);
    }
}
