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
        UnsafeMsgCenter.Instance.Register(MsgType.Msg_GetEnryInfo, OnGetEntryInfo);
        UnsafeMsgCenter.Instance.Register("Msg_UploadeLose", OnUploadLose);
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
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestRandomInfo", null);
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
        HttpNetWork.GetInstance().UploadLevelInfo(0, GameData.GetInstance().localLevelStr, OnLevelUploaded);
    }

    /// <summary>
    /// Any answer tells the map the upload is done: a level unlocked by a video opens and its Waiting window closes.
    /// </summary>
    void OnLevelUploaded(NetResponse res)
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_UploadLevelComplete", null);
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

    void OnGetEntryInfo(object data)
    {
        HttpNetWork.GetInstance().EntryInfo(OnEntryInfo);
    }

    void OnEntryInfo(NetResponse res)
    {
        if (!res.IsError && JsonUtility.FromJson<NetBaseData>(res.Data).code == "200")
        {
            UserData.GetInstance().entryData = JsonUtility.FromJson<EntryCondom>(res.Data);
            UnsafeMsgCenter.Instance.RunListener(MsgType.Msg_GetEnryInfoSuccess, null);
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener(MsgType.Msg_GetEnryInfoFail, null);
        }
    }

    /// <summary>
    /// Giving up an online 1v1 counts as a loss: it is kept as the pending result (uploaded at the next
    /// login if this upload fails). A friend's challenge given up leaves no record.
    /// </summary>
    void OnUploadLose(object data)
    {
        if (GameShare.CurMode != 3 || OneVsOneGameConfig.curEntry == null)
        {
            return;
        }
        LocalPvpResultRecord record = UserData.GetInstance().pvpRecord;
        record.field = OneVsOneGameConfig.curEntry.id;
        record.round = OneVsOneGameConfig.round;
        record.user_id = UserData.GetInstance().user_id;
        record.win = false;
        record.vertificationCode = null;
        UserData.GetInstance().WritePvpRecord();
        HttpNetWork.GetInstance().GetVertificationCode(OnLoseCode);
    }

    void OnLoseCode(NetResponse res)
    {
        if (res.IsError)
        {
            return;
        }
        LocalPvpResultRecord record = UserData.GetInstance().pvpRecord;
        record.vertificationCode = JsonUtility.FromJson<VertificationCondom>(res.Data).data.code;
        UserData.GetInstance().WritePvpRecord();
        HttpNetWork.GetInstance().UploadPvpResult(record.vertificationCode, record.field, false, record.round, OnLoseUploaded);
    }

    void OnLoseUploaded(NetResponse res)
    {
        if (res.IsError)
        {
            return;
        }
        UserData.GetInstance().pvpRecord.field = 0;
        UserData.GetInstance().WritePvpRecord();
    }

    void OnNetDone(NetResponse res)
    {
    }
}
