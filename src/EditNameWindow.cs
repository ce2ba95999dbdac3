/*
 * A rename popup whose field starts with the current user name. On confirm, a trimmed name that is
 * new is sent to the server behind a Waiting window. The reply pops that window first. A network
 * error then offers Retry (which confirms again) and Cancel, and a non-200 code shows a single
 * tip. Success stores the name, broadcasts Msg_NameUpdate and closes the popup. Input is enabled
 * only between the end of the entry animation and a pause or exit.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Popup where the player types a new name; the server renames and the name shown everywhere is
/// updated through Msg_NameUpdate.
/// </summary>
public class EditNameWindow : BaseWindow
{
    [SerializeField]
    private RectTransform Bg;
    [SerializeField]
    private InputField nameInput;
    /// <summary>
    /// Holds the name that was sent, so OnRename stores exactly that name and not whatever the
    /// field holds by then.
    /// </summary>
    private string newName = string.Empty;

    public override void Start()
    {
        base.Start();
        // Start runs once per instance, so the field is filled from the user name only when the
        // window is first created.
        nameInput.text = UserData.GetInstance().user_name;
    }

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
        Bg.localScale = Vector3.zero;
        // The scale tween runs beside the fade without being awaited; both last 0.3 s.
        Bg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
        yield return canvasGroup.DOFade(1, 0.3f).SetEase(Ease.OutCubic).WaitForCompletion();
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
        yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.OutCubic).WaitForCompletion();
    }

    public override void OnDidExit()
    {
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
        UIManager.Instance.PopWindow();
    }

    public void OnClickSure()
    {
        newName = nameInput.text.Trim();
        // A trimmed name that GameUtil.IsNullOrEmpty rejects, or the current name unchanged, sends
        // no request.
        if (GameUtil.IsNullOrEmpty(newName) || newName == UserData.GetInstance().user_name)
        {
            return;
        }
        // The Waiting window is popped by OnRename on every outcome.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        HttpNetWork.GetInstance().RequestRename(newName, OnRename);
    }

    private void OnRename(NetResponse data)
    {
        // Removes the Waiting window on every branch.
        UIManager.Instance.PopWindow();
        if (data.IsError)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (BaseWindow win) =>
            {
                TipsDoubleButtonWindow w = win as TipsDoubleButtonWindow;
                w.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                // Retry calls OnClickSure again, which rereads the input field.
                w.OnClickLeftButton = OnClickSure;
                w.OnClickRightButton = null;
            });
            return;
        }
        NetBaseData nbd = JsonUtility.FromJson<NetBaseData>(data.Data);
        // The server's code is compared as the string "200".
        if (nbd.code != "200")
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (BaseWindow win) =>
            {
                TipsSingleButtonWindow w = win as TipsSingleButtonWindow;
                w.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
                w.OnClickButton = null;
            });
            return;
        }
        UserData.GetInstance().user_name = newName;
        UnsafeMsgCenter.Instance.RunListener("Msg_NameUpdate", null);
        // Waiting is already gone, so this pop closes the rename popup itself.
        UIManager.Instance.PopWindow();
    }
}
