using System.Collections;
using UnityEngine;

/// <summary>
/// The first scene's class: starts the services that nothing else creates, listens for the
/// session messages that nothing else handles, and pushes the first window.
/// </summary>
public class GameStart : SceneBase
{
    Coroutine heart;

    protected override void OnAwake()
    {
        SDKManager.GetInstance();
        KeyListener.GetInstance();
        SoundManager.GetInstance();
        GameObject services = new GameObject("services");
        DontDestroyOnLoad(services);
        services.AddComponent<CoroutineManager>();
        services.AddComponent<HttpServer>();
        services.AddComponent<HeartBeat>();
        services.AddComponent<BackgroundDownload>();
        services.AddComponent<DelayTime>();
        UnsafeMsgCenter.Instance.Register("Msg_ReLogin", OnReLogin);
        UnsafeMsgCenter.Instance.Register("Msg_BreakConnect", OnReLogin);
        UnsafeMsgCenter.Instance.Register("Msg_StartHeart", OnStartHeart);
        UnsafeMsgCenter.Instance.Register("Msg_StopHeart", OnStopHeart);
        UnsafeMsgCenter.Instance.Register("Msg_UploadLanguage", OnUploadLanguage);
        UnsafeMsgCenter.Instance.Register("Msg_UploadLevel", OnUploadLevel);
        UnsafeMsgCenter.Instance.Register("Msg_OppoLoginResult", OnOppoLogin);
        UnsafeMsgCenter.Instance.Register("Msg_OnGetOppoID", OnGetOppoID);
        UIManager.Instance.PushWindow(GameData.GetInstance().GetChannel() == AppChannel.LORROFEN ? UIWindowName.Health : UIWindowName.Login);
    }

    /// <summary>
    /// Leaves whatever mode is running and goes back to the login window.
    /// </summary>
    void OnReLogin(object data)
    {
        UnsafeMsgCenter.Instance.RunListener("CLOSE_MENU", null);
        UnsafeMsgCenter.Instance.RunListener("CLOSE_SINGLE", null);
        UnsafeMsgCenter.Instance.RunListener("CLOSE_ONEVSONE", null);
        UIManager.Instance.ClearAllWindow();
        UIManager.Instance.PushWindow(UIWindowName.Login);
    }

    void OnStartHeart(object data)
    {
        OnStopHeart(null);
        heart = StartCoroutine(HeartLoop());
    }

    void OnStopHeart(object data)
    {
        if (heart != null)
        {
            StopCoroutine(heart);
            heart = null;
        }
    }

    IEnumerator HeartLoop()
    {
        while (HttpNetWork.isLogin)
        {
            HttpNetWork.GetInstance().HeartBeat(OnNetDone);
            yield return new WaitForSecondsRealtime(30);
        }
        heart = null;
    }

    void OnUploadLanguage(object data)
    {
        HttpNetWork.GetInstance().UploadLanguage(OnNetDone);
    }

    void OnUploadLevel(object data)
    {
        HttpNetWork.GetInstance().UploadLevelInfo(0, GameData.GetInstance().localLevelStr, OnNetDone);
    }

    /// <summary>
    /// The OPPO sign-in answers first; the player's OPPO id is asked for only after it succeeds.
    /// </summary>
    void OnOppoLogin(object data)
    {
        if ((bool)data)
        {
            LoginOPPO.GetOppoID();
        }
        else
        {
            LoginOPPO.GetOppoIdFailed();
        }
    }

    void OnGetOppoID(object data)
    {
        if ((bool)data)
        {
            LoginOPPO.GetOppoIdSuccess();
        }
        else
        {
            LoginOPPO.GetOppoIdFailed();
        }
    }

    void OnNetDone(NetResponse res)
    {
    }
}
