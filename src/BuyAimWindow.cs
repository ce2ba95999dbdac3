/*
 * Popup that sells the aim item for 200 cash. Its BaseWindow overrides turn input off while
 * entering, paused or exiting and back on after entering or resuming. Continue checks local cash,
 * then calls DecreaseCurrency(1, 200) behind a Waiting window. On success it closes itself,
 * deducts the cash locally, sets HaveAim and broadcasts "Msg_ChangeAim". After the exit, if no aim
 * is owned, "Msg_EnableAimItem" is sent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class BuyAimWindow : BaseWindow
{
    [SerializeField]
    private RectTransform Bg;

    public override void Awake ()
    {
        base.Awake ();
    }
    public override void Start ()
    {
        base.Start ();
    }

    // Update is called once per frame
    void Update () 
    {

    }

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    /// <summary>
    /// The background scales up from zero with an OutBack ease while the group fades in. Both
    /// tweens take 0.3 seconds, and only the fade is awaited.
    /// </summary>
    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
        Bg.localScale = Vector3.zero;
        Bg.DOScale(1.0f, 0.3f).SetEase(Ease.OutBack);
        yield return canvasGroup.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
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
        yield return canvasGroup.DOFade(0.0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        // Removes the window from UIManager once the exit is done. If HaveAim is still false, it
        // asks listeners to enable the aim item again.
        UIManager.Instance.RemoveWindow(WindowName);

        if(SingleGameConfig.GetInstance().HaveAim == false)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_EnableAimItem", null);
        }
    }

    public override void OnBack()
    {
        // Back is ignored while input is off, which covers the enter and exit animations and the
        // paused state.
        if (canvasGroup.interactable == true)
        {
            OnClickCancel();
        }
    }

    public void OnClickContinue()
    {
        // The local cash check only decides whether a request is sent at all; the server response
        // decides whether the purchase succeeds.
        if (UserData.GetInstance().GetCash() >= 200)
        {
            UIManager.Instance.PushWindow(UIWindowName.Waiting, false);    
            HttpNetWork.GetInstance().DecreaseCurrency(1, 200, OnGetRes);            
        }
        else
        {
            UIManager.Instance.PushWindow(UIWindowName.CashNotEnough,false,true);
        }
    }

    public void OnClickCancel()
    {
        UIManager.Instance.PopWindow();
    }


    void OnGetRes(NetResponse data)
    {
        // This pop removes the Waiting window. On success the second pop below closes this popup.
        UIManager.Instance.PopWindow();

        //失败处理
        if (data.IsError == true)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (BaseWindow win) =>
            {
                TipsSingleButtonWindow tipWindow = win as TipsSingleButtonWindow;
                tipWindow.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Continue"));
                tipWindow.OnClickButton = null;
            }); 
        }
        else
        {
            NetBaseData json=JsonUtility.FromJson<NetBaseData>(data.Data);
            if(json.code!="200" || json.success!="true")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (BaseWindow win) =>
                {
                    TipsSingleButtonWindow tipWindow = win as TipsSingleButtonWindow;
                    tipWindow.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Continue"));
                    tipWindow.OnClickButton = null;
                });                
            }
            else
            {
                UIManager.Instance.PopWindow();
                GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "cash", 200, "cashItem", "buyAim");
				// After the server accepts, the same 200 is taken from the local cash, and HaveAim
				// is set before "Msg_ChangeAim" is broadcast.
				UserData.GetInstance().SetCash(UserData.GetInstance().GetCash() - 200, true);
				SingleGameConfig.GetInstance().HaveAim=true;

				UnsafeMsgCenter.Instance.RunListener("Msg_ChangeAim",null);

            }
        }
    }
}
