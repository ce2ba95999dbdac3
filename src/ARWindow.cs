using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The AR game's screen. HomeGamePanel builds the AR game and opens this window with no loading
/// screen, so the window asks the game to load once it has entered and starts play when the load
/// is over; quitting closes the game and loads the lobby.
/// </summary>
public class ARWindow : BaseWindow
{
    public override void Awake()
    {
        base.Awake();
        UnsafeMsgCenter.Instance.Register("Msg_SingleGameLoadOver", OnLoadOver);
    }

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0f;
        yield return canvasGroup.DOFade(1f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidEnter()
    {
        canvasGroup.interactable = true;
        // ARGame loads its hand and arrow on this message, as behind a loading screen.
        UnsafeMsgCenter.Instance.RunListener("Msg_LoadingUIDidEnter", null);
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
        yield return canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_SingleGameLoadOver", OnLoadOver);
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        if (canvasGroup.interactable)
        {
            OnClickQuit();
        }
    }

    void OnLoadOver(object data)
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_LoadingUIExitOver", null);
        UnsafeMsgCenter.Instance.RunListener("Msg_GameUIEnter", null);
        // The first arrow is nocked at once; later ones follow the camera's own Msg_Ready.
        UnsafeMsgCenter.Instance.RunListener("Msg_Ready", null);
    }

    public void OnClickQuit()
    {
        UnsafeMsgCenter.Instance.RunListener("CLOSE_ONEVSONE", null);
        UIManager.Instance.ClearAllWindow();
        UIManager.Instance.PushWindow(UIWindowName.Bg, false, true);
        UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, (BaseWindow win) =>
        {
            ManagerScene.CurSceneController = GameObject.Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
            ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.Home;
        });
    }
}
