using System.Collections;

/// <summary>
/// An empty screen that stands in for the loading window while the lobby loads without one: it
/// closes on the load-over message and then reports the loading as over, as LoadingWindow does.
/// </summary>
public class BlankWindow : BaseWindow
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

    public override void OnDidExit()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_SingleGameLoadOver", OnLoadOver);
        UIManager.Instance.RemoveWindow(WindowName);
        UnsafeMsgCenter.Instance.RunListener("Msg_LoadingUIExitOver", null);
    }

    void OnLoadOver(object data)
    {
        UIManager.Instance.PopWindow(true);
    }
}
