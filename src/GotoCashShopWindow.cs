/*
 * Popup that offers to jump to the cash page of the shop. It follows the BaseWindow lifecycle:
 * input is off during enter, pause and exit, and turns on after the enter animation and on resume.
 * Goto sets a flag and pops the window. After the window is removed, OnDidExit reads that flag,
 * sets CoinShopWindow.gotoPage to Cash and raises "Msg_HomeShowPage", so the shop opens on that
 * page.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class GotoCashShopWindow : BaseWindow
{
    [SerializeField]
    private RectTransform Bg;

    private bool gotoShop = false;    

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

    #region WindowSystem
    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }


    public override IEnumerator EnterAnimatoion()
    {
        // Starts fully transparent and at zero scale. Over 0.3 s the background scales up with an
        // overshoot, and the coroutine ends when the fade reaches full opacity.
        this.canvasGroup.alpha = 0f;
        Bg.localScale = Vector3.zero;
        Bg.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
        yield return this.canvasGroup.DOFade(1, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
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
        yield break;
    }

    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(WindowName);
        if (gotoShop)
        {
            CoinShopWindow.gotoPage = ShopPageEnum.Cash;
            UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage", HomePageEnum.Shop);
        }
    }


    public override void OnBack()
    {
        // Back is ignored while input is off, such as during the enter animation or while another
        // window is on top.
        if (canvasGroup.interactable)
        {
            OnClickClose();
        }

    }
    #endregion
    public void OnClickGoto()
    {
        // The flag must be set before the pop, because OnDidExit reads it when the window leaves.
        gotoShop = true;
        UIManager.Instance.PopWindow(true);
    }

    public void OnClickClose()
    {
        UIManager.Instance.PopWindow(true);
    }
}
