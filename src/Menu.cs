/*
 * Sets up the menu scene. Awake restores normal time, subscribes to messages and clears loaded
 * resources. Start preloads the window prefabs that GoToView calls for, then sends
 * Msg_SingleGameLoadOver. When the loading UI finishes exiting, OnLoadingOver pushes the matching
 * windows and starts lobby music. Whenever the app regains focus, a pending deeplink from another
 * user starts a relogin; otherwise the stored race id is cleared. GoToView must be set before
 * Start runs for the preload to match the windows pushed later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{
    public UIWindowName GoToView { get; set; }

    void Awake()
    {
        // Restores normal time, so scaled-time code in this scene runs even if timeScale was
        // changed earlier.
        Time.timeScale = 1;
        UnsafeMsgCenter.Instance.Register("Msg_LoadingUIExitOver", OnLoadingOver);
        UnsafeMsgCenter.Instance.Register("OPEN_LobbyBGM", OnOpenBgm);
        UnsafeMsgCenter.Instance.Register("CLOSE_MENU", OnCloseSelf);
        //资源测试
        ResourcesManager.RemoveAll();
    }

    void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_LoadingUIExitOver", OnLoadingOver);
        UnsafeMsgCenter.Instance.Remove("OPEN_LobbyBGM", OnOpenBgm);
        UnsafeMsgCenter.Instance.Remove("CLOSE_MENU", OnCloseSelf);
    }

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(LoadRes());
    }

    private IEnumerator LoadRes()
    {
        if (GoToView == UIWindowName.Home)
        {
            // Each load is awaited in turn, so HomeWindow is loaded before the Map or Match
            // window. HomeSearch and any other value load nothing.
            yield return ResourcesManager.LoadAsync("UIWindow/HomeWindow", null);
        }
        else if (GoToView == UIWindowName.Map)
        {
            yield return ResourcesManager.LoadAsync("UIWindow/HomeWindow", null);
            yield return ResourcesManager.LoadAsync("UIWindow/MapWindow", null);
        }
        else if (GoToView == UIWindowName.Match)
        {
            yield return ResourcesManager.LoadAsync("UIWindow/HomeWindow", null);
            yield return ResourcesManager.LoadAsync("UIWindow/MatchWindow", null);
        }

        // Sent for every GoToView, including values that loaded nothing.
        UnsafeMsgCenter.Instance.RunListener("Msg_SingleGameLoadOver", null);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnLoadingOver(object data)
    {
        //加载完一场景，再调用
        if (GoToView == UIWindowName.Home)
        {
            // Home and Map get the Top window pushed first; Match and HomeSearch are pushed
            // without it.
            UIManager.Instance.PushWindow(UIWindowName.Top, false, true, null);
            UIManager.Instance.PushWindow(UIWindowName.Home, false, true, (win) =>
            {
                ((HomeWindow)win).page = HomeWindow.willGoto;
            });
        }
        else if (GoToView == UIWindowName.Map)
        {
            UIManager.Instance.PushWindow(UIWindowName.Top, false, true, null);
            UIManager.Instance.PushWindow(UIWindowName.Map, false, true, null);
        }
        else if (GoToView == UIWindowName.Match)
        {
            UIManager.Instance.PushWindow(UIWindowName.Match, false, true, null);
        }
        else if (GoToView == UIWindowName.HomeSearch)
        {
            UIManager.Instance.PushWindow(UIWindowName.HomeSearch, false, true, null);
        }

        // Opening 音乐
        MicData micData = new MicData("lobby_bgm", true);
        // Lobby music starts after the window push for every GoToView, including values that push
        // no window.
        UnsafeMsgCenter.Instance.RunListener("PLAY_LobbyBGM", micData);
    }

    void OnOpenBgm(object data)
    {
        // Opening 音乐
        MicData micData = new MicData("lobby_bgm", true);
        UnsafeMsgCenter.Instance.RunListener("PLAY_LobbyBGM", micData);
    }

    void OnCloseSelf(object data)
    {
        // Listeners are removed here and also in OnDestroy, so closing by any other path
        // releases them as well.
        UnsafeMsgCenter.Instance.Remove("Msg_LoadingUIExitOver", OnLoadingOver);
        UnsafeMsgCenter.Instance.Remove("OPEN_LobbyBGM", OnOpenBgm);
        UnsafeMsgCenter.Instance.Remove("CLOSE_MENU", OnCloseSelf);
        Destroy(this.gameObject);
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // The deeplink is checked only on regaining focus while logged in, not purchasing, and
        // allowed to enter a challenge. In every other case the stored race id is cleared.
        if (hasFocus 
            && HttpNetWork.isLogin 
            && !SDKManager.purchasing 
            && SDKManager.CanEnterChallenge())
        {
            Debug.Log("判断是否是deeplink进入游戏");
            string raceId = SDKManager.GetDeeplinkRaceId();
            string userId = SDKManager.GetDeeplinkUserId();
            // A race id from a different user than the current one keeps the id and sends relogin.
            // No race id, or a link from the player themselves, clears it instead.
            if (!GameUtil.IsNullOrEmpty(raceId)
                && userId != UserData.GetInstance().user_id)
            {
                Debug.Log("deeplink进入游戏,走流程");
                UnsafeMsgCenter.Instance.RunListener("Msg_ReLogin", null);
            }
            else
            {
                SDKManager.ResetDeeplinkRaceId();
            }
        }
        else
        {
            SDKManager.ResetDeeplinkRaceId();
        }
    }
}
