/*
 * Shows the waiting room for a two-player match. OnEnable marks the panel as in the room, sends
 * Msg_StartHeartBeat and sets the starting player count from my_index. Player-count broadcasts
 * trigger a room-info request, and its reply redraws the panel through Fresh and Init. A ready
 * click sends a ready request at once and again every second until the server reports the start.
 * The start data then goes into RealPVPGameData, and the WifiGame prefab loads one second later.
 * ForceQuit clears the room state, stops the heartbeat and tells the parent window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class RoomPanel : MonoBehaviour
{

    [SerializeField] Text roomId;
    [SerializeField] Text arena;
    [SerializeField] Text betNum;
    [SerializeField] GameObject betObj;
    [SerializeField] GameObject waitingTxt;
    [SerializeField] GameObject waitingCircle;
    [SerializeField] GameObject readyObj;
    [SerializeField] GameObject cancelObj;

    [SerializeField] WifiPlayerInfoComponent player1;
    [SerializeField] WifiPlayerInfoComponent player2;
    [SerializeField] HomeSearchWindow parentPanel;

    /// <summary>
    /// The last known player count. Room info is requested again only when a broadcast count
    /// differs from it.
    /// </summary>
    int playerCount = 1;
    bool isReady = false;
    float count = 0;
    bool inRoom = false;
    /// <summary>
    /// Set in OnDestroy so that network replies arriving afterwards return early.
    /// </summary>
    bool isDetroy = false;
    bool started = false;

    public RoomInfo info{get;set;}

    public SinglePlayerData selfData{ get; set;}

    public room roomData { get; set; }

    void Awake()
    {
        // Registered in Awake and removed in OnDestroy, so the handlers stay subscribed while the
        // panel is disabled. OnUpdatePlayerCount checks inRoom for that reason.
        UnsafeMsgCenter.Instance.Register("Msg_UpdateRoomPlayer",             OnUpdatePlayerCount);
        UnsafeMsgCenter.Instance.Register("Msg_QuitRoom",                     OnQuitRoom);
    }

    void OnDestroy()
    {
        isDetroy = true;
        UnsafeMsgCenter.Instance.Remove("Msg_UpdateRoomPlayer",               OnUpdatePlayerCount);
        UnsafeMsgCenter.Instance.Remove("Msg_QuitRoom",                       OnQuitRoom);
    }

	void Start ()
    {
        Init();
        started = true;
	}

    void OnEnable()
    {
        inRoom = true;
        isReady = false;
        UnsafeMsgCenter.Instance.RunListener("Msg_StartHeartBeat", null);

        // A my_index of 2 starts the count at 2, and any other value starts it at 1. A later
        // broadcast of the same number then sends no request.
        if(RealPVPGameData.my_index == 2){
            playerCount = 2;
        }else{
            playerCount = 1;
        }

        // Unity calls OnEnable before Start, so on the first enable Start draws the panel. Later
        // enables redraw it here.
        if(started){
            Init();
        }
    }

    void OnDisable()
    {
        inRoom = false;
        isReady = false;
        if(info != null){
            // Clearing info makes the next Init fall back to roomData until fresh room info
            // arrives.
            info = null;
        }
    }

	void Update ()
    {
        if(isReady && inRoom){
            count += Time.deltaTime;
            // Subtracting 1 keeps the overshoot. Example: 1.02 becomes 0.02, so the one-second
            // rhythm does not drift.
            if(count >= 1f){
                count -= 1;
                RequestReady();
            }
        }
	}

    /// <summary>
    /// Needs roomData, selfData and OneVsOneGameConfig.curEntry to be set. With info it uses the
    /// server bet and seat data; without info it uses roomData.bet and shows the waiting state.
    /// </summary>
    public void Init()
    {
        if(HttpNetWork.isLogin){
            betObj.SetActive(true);
        }else{
            betObj.SetActive(false);
        }
        roomId.text = LocalizationManager.GetTermTranslation("room_number")+roomData.show_id;
        arena.text = LocalizationManager.GetTermTranslation(OneVsOneGameConfig.curEntry.name);
        player1.playerData = selfData;
        player1.gameObject.SetActive(true);
        if(info != null){
            betNum.text = string.Format("{0:N0}",info.bet);
            if(info.other_player != null){
                player2.playerData = info.other_player;
                player2.gameObject.SetActive(true);

            }else{
                readyObj.SetActive(false);
                player2.gameObject.SetActive(false);
            }

            // A player_count below 2 overrides the branch above and hides player2 and the ready
            // button even when other_player is set.
            if(info.player_count < 2){
                waitingCircle.SetActive(true);
                waitingTxt.SetActive(true);
                readyObj.SetActive(false);
                player2.gameObject.SetActive(false);
            }else{
                waitingCircle.SetActive(false);
                waitingTxt.SetActive(false);
                readyObj.SetActive(true);
            }
        }else{
            betNum.text = string.Format("{0:N0}",roomData.bet);
            waitingCircle.SetActive(true);
            waitingTxt.SetActive(true);
            readyObj.SetActive(false);
        }

    }


    public void Fresh(RoomInfo data)
    {
        info = data;
        Init();
    }


	public void OnClickReady()
    {
        isReady = true;
        RequestReady();
    }


    public void QuitRoom()
    {
        if(cancelObj.activeInHierarchy){
            OnClickQuitRoom();
        } 
    }

    public void OnClickQuitRoom()
    {
        RequestQuit();
    }

    void RequestQuit()
    {
        // Seat 1 leaves locally with no server call. Other seats leave only after the server
        // answers with code 200.
        if(RealPVPGameData.my_index == 1){
            ForceQuit();
        }else{
            BaseAllSceneSingleton<HttpNetWork>.GetInstance().QuitRoom(OnQuitResponse);
        }
    }

    void OnQuitResponse(NetResponse data)
    {
        if(data.IsError){
            Debug.Log("退出失败！网络错误！");
            return;
        }
        NetBaseData jd = JsonUtility.FromJson<NetBaseData>(data.Data);
        // Code 1007 is only logged and not retried. Code 200 leaves the room, and any other code
        // retries after 0.5 s.
        if(jd.code == "1007")
        {
            Debug.Log("退出失败！！");
        }
        else if(jd.code == "200"){
            Debug.Log("退出成功！！");
            ForceQuit();
        }else
        {
            Debug.Log("退出失败！！"+jd.code);
            // Invoke finds the method by this name string, so the string must match RequestQuit.
            Invoke("RequestQuit", 0.5f);
        }
    }



    void OnQuitRoom(object data)
    {
        ForceQuit();
    }

    void ForceQuit()
    {
        inRoom = false;
        isReady = false;
        if(info != null){
            info = null;
        }
        player1.gameObject.SetActive(false);
        player2.gameObject.SetActive(false);
        OneVsOneGameConfig.battleData = null;
        RealPVPGameData.oppData = null;
        UnsafeMsgCenter.Instance.RunListener("Msg_StopHeartBeat", null);
        parentPanel.OnQuitRoom();
    }

    void OnUpdatePlayerCount(object data)
    {
        if(!inRoom) return;

        // The payload must be a boxed int, or the cast throws.
        int i = (int)data;
        Debug.Log("RRRRRRRR==========>"+i);
        // Fewer than two players cancels ready, so Update stops sending ready requests.
        if(i<2)
            isReady = false;
        if(i != playerCount){
            playerCount = i;
            RequestRoomInfo();

        }
    }


    void RequestRoomInfo()
    {
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetRoomInfo(OnGetRoomInfo);
    }


    void OnGetRoomInfo(NetResponse data)
    {
        if(isDetroy){
            return;
        }
        if(data.IsError){
            // Keeps retrying every 0.5 s only while the panel is still in the room.
            if(inRoom)
                Invoke("RequestRoomInfo", 0.5f);
            return;
        }
        RoomInfoWrapper rw = JsonUtility.FromJson<RoomInfoWrapper>(data.Data);
        RoomInfo r = rw.data;
        Fresh(r);
    }




    void RequestReady()
    {
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().ReadyRoom(OnReadyRoom);
    }

    void OnReadyRoom(NetResponse data)
    {
        if(isDetroy){
            return;
        }
        if(data.IsError){
            return;
        }
        // Any successful reply hides the ready button. Update keeps sending ready requests until
        // isStart arrives.
        readyObj.SetActive(false);
        RoomStatusWrapper rw = JsonUtility.FromJson<RoomStatusWrapper>(data.Data);
        RoomStatus rs = rw.data;
        if(rs.isStart){
            // Clearing isReady stops Update from sending more ready requests once the match has
            // started.
            isReady = false;
            RealPVPGameData.targetData = rs.targetData;
            RealPVPGameData.oneRoundStates = rs.oneRoundStates;
            RealPVPGameData.gameStarted = true;
            RealPVPGameData.first_index = rs.firstIndex;
            RealPVPGameData.oppData = rs.other_player;
            Debug.Log("拿到的对手信息： "+JsonUtility.ToJson(rs));
            EnterPVP();
        }
    }


    public void EnterPVP()
    {
        // The event names use 1-based numbers made from the zero-based indices.
        Statistics.GA_DesignEvent("pvp_bet_" + (parentPanel.betIndex+1));
        Statistics.GA_DesignEvent("pvp_create_room_" + (HomeSearchWindow.lastEnterIndex +1));
        readyObj.SetActive(false);
        // QuitRoom checks cancelObj, so hiding it here makes QuitRoom do nothing from this point
        // on.
        cancelObj.SetActive(false);
        StartCoroutine(GotoPvpScene());
    }

    IEnumerator GotoPvpScene()
    {
        // Waits one second before clearing all windows and showing Loading, and then builds the
        // game.
        yield return new WaitForSeconds(1);
        UIManager.Instance.ClearAllWindow();
        UIManager.Instance.PushWindow(UIWindowName.Loading);

        UnsafeMsgCenter.Instance.RunListener("CLOSE_MENU");
        ManagerScene.CurSceneController = Object.Instantiate(Resources.Load("prefab/gamelogic/WifiGame")) as GameObject;
        // Passing true keeps the world position the new object had when it was instantiated.
        ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene , true);
    }
}
