/*
 * An emoji picker window with the usual fade and input gating: it fades in over 0.3 s and out over
 * 0.5 s. Each emoji button pops the window and broadcasts "Msg_SendEmoji" with its EmojiEnum
 * value. Tapping the backdrop or pressing back closes it without sending anything. The isQuit
 * guard lets only the first close action through, so each opening sends at most one emoji.
 * "Msg_EmojiPanelCLosed" follows after removal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EmojiWindow : BaseWindow
{
    /// <summary>
    /// Set by the first close action and never reset here, so later taps during the fade-out are
    /// ignored.
    /// </summary>
    bool isQuit;

    public override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }

    void Update()
    {

    }

    #region life cycle回调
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
        yield return canvasGroup.DOFade(0, 0.5f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(WindowName);
        // Fires after the fade-out and removal, whether the window closed through a pick, a
        // backdrop tap or back.
        UnsafeMsgCenter.Instance.RunListener("Msg_EmojiPanelCLosed", null);
    }

    public override void OnBack()
    {
        // Back behaves like a backdrop tap: it closes the window and sends no emoji.
        OnTapBlack();
    }
    #endregion

    public void OnTapBlack()
    {
        if (isQuit) return;
        isQuit = true;
        UIManager.Instance.PopWindow(true);
    }

    public void OnClickAngry()
    {
        if (isQuit) return;
        isQuit = true;
        UIManager.Instance.PopWindow(true);
        // The pop is requested before the emoji is broadcast, so listeners receive it while the
        // exit fade runs.
        UnsafeMsgCenter.Instance.RunListener("Msg_SendEmoji", EmojiEnum.Angry);
    }

    public void OnClickFear()
    {
        if (isQuit) return;
        isQuit = true;
        UIManager.Instance.PopWindow(true);
        UnsafeMsgCenter.Instance.RunListener("Msg_SendEmoji", EmojiEnum.Fear);
    }

    public void OnClickGG()
    {
        if (isQuit) return;
        isQuit = true;
        UIManager.Instance.PopWindow(true);
        UnsafeMsgCenter.Instance.RunListener("Msg_SendEmoji", EmojiEnum.GG);
    }

    public void OnClickLaugh()
    {
        if (isQuit) return;
        isQuit = true;
        UIManager.Instance.PopWindow(true);
        UnsafeMsgCenter.Instance.RunListener("Msg_SendEmoji", EmojiEnum.Laugh);
    }

    public void OnClickLook()
    {
        if (isQuit) return;
        isQuit = true;
        UIManager.Instance.PopWindow(true);
        UnsafeMsgCenter.Instance.RunListener("Msg_SendEmoji", EmojiEnum.Look);
    }

    public void OnClickPraise()
    {
        if (isQuit) return;
        isQuit = true;
        UIManager.Instance.PopWindow(true);
        UnsafeMsgCenter.Instance.RunListener("Msg_SendEmoji", EmojiEnum.Praise);
    }

    public void OnClickCool()
    {
        if (isQuit) return;
        isQuit = true;
        UIManager.Instance.PopWindow(true);
        UnsafeMsgCenter.Instance.RunListener("Msg_SendEmoji", EmojiEnum.Cool);
    }

    public void OnClickHelpless()
    {
        if (isQuit) return;
        isQuit = true;
        UIManager.Instance.PopWindow(true);
        UnsafeMsgCenter.Instance.RunListener("Msg_SendEmoji", EmojiEnum.Helpless);
    }
}
