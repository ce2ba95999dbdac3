using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Pop-up of one special offer, opened from the home screen with sData set in the push callback.
/// Both the gift (frame 4) and the hot sale prefabs carry this window; the offer itself is drawn
/// and bought by its SpecialGiftPanel, and the window closes once it is bought.
/// </summary>
public class SpecialGiftWindow : BaseWindow
{
    [SerializeField]
    private RectTransform Bg;
    [SerializeField]
    private SpecialGiftPanel panel;

    public SpecialData sData { get; set; }

    public override void Awake()
    {
        base.Awake();
        UnsafeMsgCenter.Instance.Register("Msg_SpecialStateChange", OnSpecialChange);
    }

    public override void Start()
    {
        base.Start();
        panel.sData = sData;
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
        yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_SpecialStateChange", OnSpecialChange);
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        if (canvasGroup.interactable)
        {
            OnClickClose();
        }
    }

    public void OnClickClose()
    {
        UIManager.Instance.PopWindow(true);
    }

    private void OnSpecialChange(object data)
    {
        if (UIManager.Instance.GetTopWindow() == this)
        {
            UIManager.Instance.PopWindow(true);
        }
    }
}
