/*
 * Asks the player to confirm a nation change and shows ChangeNationCost as the price. Both
 * Continue and Cancel pop the window. Only after the exit completes does OnDidExit call
 * OnClickContinueButton, and only if Continue was pressed.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChangeNationSureWindow : BaseWindow
{
    [SerializeField]
    private RectTransform Bg;
    [SerializeField]
    private Text price;

    /// <summary>
    /// Assigned by the caller and may stay null, in which case Continue simply closes the window.
    /// </summary>
    public System.Action OnClickContinueButton;

    /// <summary>
    /// Keeps the choice across the pop, so OnDidExit, which runs after the exit animation, knows
    /// whether to fire the callback.
    /// </summary>
    private bool clickSure = false;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        price.text = UserData.GetInstance().ChangeNationCost.ToString();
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
        yield return canvasGroup.DOFade(0, 0.2f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {        
        // The callback fires after RemoveWindow, so it runs once this window is gone from the
        // manager.
        UIManager.Instance.RemoveWindow(WindowName);
        if (clickSure && OnClickContinueButton != null)
        {
            OnClickContinueButton();
        }
    }

    public override void OnBack()
    {
        if (canvasGroup.interactable)
        {
            UIManager.Instance.PopWindow();
        }
    }



    public void OnClickCancel()
    {        
        UIManager.Instance.PopWindow();
    }

    public void OnClickContinue()
    {
        clickSure = true;
        UIManager.Instance.PopWindow();
    }
}
