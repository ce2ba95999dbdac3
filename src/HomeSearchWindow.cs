/*
 * Lists LAN game rooms found by UDP broadcast and lets the player create or join one. A background
 * thread listens on port 8687, parses each datagram into a room and files it under locks in
 * roomList or newRoomList. Once a second, Update on the main thread drops silent rooms, destroys
 * their RoomCell objects, refreshes the remaining cells and instantiates cells for new rooms.
 * Creating a room binds a sending socket, serializes my_room into buf and asks the HTTP layer to
 * create the room; on success it broadcasts buf every second. Joining checks the chosen room and
 * then sends the join request to the host's address.
 */
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Wire format shared by sender and receiver: the whole struct travels as JSON text. The receiver
/// then overwrites recvStamp and ip with its own values.
/// </summary>
[Serializable]
public struct room   // 创建房间广播，查看房间请求
{
    public string show_id;
    public byte head;
    public int count;
    public int bet;
    public string entryName;
    public int entryId;
    public string id;
    public string name;
    public long recvStamp;   // 广播接收方的时间戳(只有广播接收方需要设置)
    public string ip;        // (只有广播接收方需要设置)
    public byte[] ToBytes()
    {
        var str = JsonUtility.ToJson(this);
        return System.Text.Encoding.Default.GetBytes(str);
    }
    /// <summary>
    /// RecvThread treats an ArgumentException from this parse as a bad packet and skips it.
    /// </summary>
    public static room ToObject(byte[] buff)
    {
        var str = System.Text.Encoding.Default.GetString(buff);
        return JsonUtility.FromJson<room>(str);
    }

    public void Display()
    {
        Debug.Log("id: " + this.id + " " + "name: " + this.name + " " + "head: " + this.head);
    }
}

public class HomeSearchWindow : BaseWindow
{
    [SerializeField]
    GameObject roomPrefab;            // 房间prefab
    [SerializeField]
    RectTransform root;               // 房间 prefab 挂载的父节点
    [SerializeField]
    GameObject content;              // 房间容器
    [SerializeField]
    GameObject empty;                // 空如也
    [SerializeField]
    GameObject myroom;              // 创建的房间panel：和别人进到自己的room界面
    /// <summary>
    /// Static so it can be set before this window opens. Init consumes it once, resetting it and
    /// going straight into the stake flow.
    /// </summary>
    public static bool AutoCreateRoom;

    Thread recvThread;                                 // 监听广播线程
    UdpClient client;                                  // 监听广播的 UDP
    IPEndPoint RecvEndpoint;                           // 监听端
    byte[] Recvbuf;                                    // 收到的广播： room obj
    room RecvMsg;                                      // 收到广播解析出来的 room
    /// <summary>
    /// Rooms currently shown, keyed by room id, which is the broadcaster's device id. The receive
    /// thread writes it and Update reads it, so every access takes lock(roomList).
    /// </summary>
    Dictionary<string, room> roomList = new Dictionary<string, room>();     // 保存搜索到的房间信息
    /// <summary>
    /// Rooms heard for the first time. The receive thread only records them here, because RoomCell
    /// objects are instantiated on the main thread in CreateRoom, which then moves each room into
    /// roomList.
    /// </summary>
    Dictionary<string, room> newRoomList = new Dictionary<string, room>();     // 保存搜索到的房间信息
    /// <summary>
    /// One cell per entry of roomList, matched by roomData.id; CheckRoom and CreateRoom keep the
    /// two in step.
    /// </summary>
    List<RoomCell> rooms = new List<RoomCell>();     // + RoomCell 保存 room

    UdpClient UDProom;                                  // 发送广播的 UDP
    IPEndPoint[] BroadcastEndpoint;                            // 发送广播的端
    /// <summary>
    /// Serialized my_room. It is rebuilt whenever my_room changes, at creation and in
    /// UpdateRoomCount, so the next broadcast carries the change.
    /// </summary>
    byte[] buf;                                         // 广播的 room obj

    /// <summary>
    /// Seconds since the last broadcast; reset in OnClickCreateRoom.
    /// </summary>
    float count = 0;         // 广播计数
    string myDeviceId = string.Empty;
    string myRoomId = string.Empty;
    /// <summary>
    /// While true, Update stops sweeping the room list and its cells. It is set on creating or
    /// joining a room and cleared by OnQuitRoom.
    /// </summary>
    bool isInMyRoom;         // 是否在自己创建的房间
    bool startBroadCast;     // 开启广播


    room my_room;     // 保存创建的房间数据

    /// <summary>
    /// Stake table indexed by betIndex, in ascending order; index 0 is a free stake.
    /// </summary>
    List<int> bets;

    [SerializeField]
    GameObject betWindow;
    [SerializeField]
    Text betNum;
    [SerializeField]
    Button btnAdd;
    [SerializeField]
    Button btnDecrease;

    public int betIndex;

    [SerializeField]
    UIPageView page;
    [SerializeField]
    Button btnLeft;
    [SerializeField]
    Button btnRight;
    [SerializeField]
    Text title;

    /// <summary>
    /// Seconds since the last room-list sweep in Update.
    /// </summary>
    float checkCount = 0;

    /// <summary>
    /// Zero-based page of the entry selector; page i maps to MatchDic[i + 1].
    /// </summary>
    int lastIndex = 0;
    /// <summary>
    /// Static so it outlives this window. It takes the value of lastIndex only after a room is
    /// created successfully, and SetPage reopens the selector on that page.
    /// </summary>
    public static int lastEnterIndex = 0;

    /// <summary>
    /// Sets up the stake table and this device's id, and registers the join and player-count
    /// messages that OnDidExit removes again.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        bets = new List<int>() { 0, 500, 3000, 15000, 60000, 180000, 540000 };

        RealPVPGameData.gameStarted = false; //重置单双幣限制

        GameShare.CurMode = 4;   // 线上模式
        myDeviceId = SDKManager.GetDeviceId();
        my_room = new room();
        my_room.id = SDKManager.GetDeviceId();

        page.OnCurrentChange = OnCurrentChange;

        UnsafeMsgCenter.Instance.Register("Msg_JoinRoom", OnClickJoin);
        UnsafeMsgCenter.Instance.Register("Msg_UpdateRoomPlayer", UpdateRoomCount);

    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        UnsafeMsgCenter.Instance.RunListener("Msg_StopHeartBeat", null);//房间不开启心跳包
        UnsafeMsgCenter.Instance.RunListener("Msg_StopServer", null);
        Init();
    }

    /// <summary>
    /// Handles Msg_UpdateRoomPlayer with the new player count. buf is rebuilt only while the
    /// own-room panel is showing and the count has changed. Joiners then see, for example, count 2,
    /// and OnClickJoin refuses the full room.
    /// </summary>
    void UpdateRoomCount(object data)
    {
        int count = (int)data;
        if (count != my_room.count && myroom.activeInHierarchy)
        {
            my_room.count = count;
            buf = my_room.ToBytes();
        }
    }

    // 收到广播：刷新界面
    // 一定时间没收到广播：删除界面
    void Update()
    {
        // 第一步：发送自己的广播
        if (startBroadCast)  // 需要打开广播
        {
            count += Time.deltaTime;
            if (count >= 1.0f)
            {
                // Subtracting 1 instead of zeroing keeps the remainder. 0.98 s plus a 0.05 s frame
                // gives 1.03, so one send goes out and 0.03 carries over, keeping sends at one per
                // second on average.
                count -= 1.0f;
                for (int i = 0; i < BroadcastEndpoint.Length; i++)
                {
                    // Sends to every endpoint built in OnClickCreateRoom; on Android there may be
                    // one per subnet.
                    UDProom.Send(buf, buf.Length, BroadcastEndpoint[i]);
                }
            }
        }

        // 第二步：刷新监听到的广播
        checkCount += Time.deltaTime;
        if (checkCount >= 1.0f)
        {
            checkCount -= 1.0f;
            // 3s 以上没收到广播，则删除房间的记录
            // 已经存在的房间，则刷新
            CheckRoomList();

            // 能够进入房间：创房间，监听广播时
            if (!isInMyRoom)
            {
                // CheckRoom runs before CreateRoom because it destroys the cells of rooms that
                // CheckRoomList just dropped. That way CreateRoom's roomList[id] lookup finds the
                // id of every remaining cell. While isInMyRoom is set, new rooms simply wait in
                // newRoomList.
                CheckRoom();
                CreateRoom();
            }
        }
    }

    /// <summary>
    /// Drops rooms whose last broadcast arrived 3 or more whole seconds ago, so a room stamped 100
    /// is removed at 103. It then shows the empty placeholder only when no room remains.
    /// </summary>
    void CheckRoomList()
    {
        long curStamp = Facebook.Unity.Utilities.TotalSeconds(DateTime.Now);
        lock (roomList)
        {
            // Keys are collected first because a Dictionary cannot be modified while it is being
            // enumerated.
            List<string> removeKeys = new List<string>();
            foreach (var pair in roomList)
            {
                if (curStamp - pair.Value.recvStamp >= 3)
                {
                    removeKeys.Add(pair.Key);
                }
            }

            for (int i = 0; i < removeKeys.Count; i++)
            {
                roomList.Remove(removeKeys[i]);
            }
            removeKeys.Clear();
            if (roomList.Count > 0)
            {
                empty.SetActive(false);
            }
            else
            {
                empty.SetActive(true);
            }
        }
    }


    public override void OnEnter()
    {
        // Input stays off during the fade-in; OnDidEnter enables it and starts listening.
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
        StartReceive();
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
        // Closes the listening socket first, which ends RecvThread, then the broadcast socket,
        // then unregisters what Awake registered.
        StopReceive();
        StopBroadcast();
        UnsafeMsgCenter.Instance.Remove("Msg_JoinRoom", OnClickJoin);
        UnsafeMsgCenter.Instance.Remove("Msg_UpdateRoomPlayer", UpdateRoomCount);
        UIManager.Instance.RemoveWindow(this.WindowName);
    }

    /// <summary>
    /// If the room panel is showing, Back leaves the player's room through RoomPanel. Otherwise it
    /// closes the window only when input is enabled, so a back press during the fades or while
    /// paused does nothing.
    /// </summary>
    public override void OnBack()
    {
        if(myroom.activeInHierarchy)
        {
            myroom.GetComponent<RoomPanel>().QuitRoom();
        }
        else if (canvasGroup.interactable)
        {
            OnClickClose();
        }
    }

    /// <summary>
    /// Reopens the selector on the entry page of the last successfully created room.
    /// </summary>
    void SetPage()
    {
        page.SetCurrentPage(lastEnterIndex);
    }

    /// <summary>
    /// The page index is zero-based while MatchDic keys start at 1, so page 0 selects
    /// MatchDic[1].entry. The chosen entry is used for the next created room.
    /// </summary>
    void OnCurrentChange(int index)
    {
        lastIndex = index;
        OneVsOneGameConfig.curEntry = GameData.GetInstance().MatchDic[index + 1].entry;

        title.text = LocalizationManager.GetTermTranslation(OneVsOneGameConfig.curEntry.name);

        InitArrow();
    }

    /// <summary>
    /// Treats pages 0 and 5 as the ends of the selector. The button pointing past an end is
    /// disabled and gets gray shader flag 1; the other button gets 0.
    /// </summary>
    void InitArrow()
    {
        if (lastIndex == 0)
        {
            btnLeft.interactable = false;
            Material material = new Material(Shader.Find("UI/Gray"));
            material.SetFloat("_UseUIGrayScale", 1);
            btnLeft.GetComponent<Image>().material = material;

            btnRight.interactable = true;
            Material material2 = new Material(Shader.Find("UI/Gray"));
            material2.SetFloat("_UseUIGrayScale", 0);
            btnRight.GetComponent<Image>().material = material2;
        }
        else if (lastIndex == 5)
        {
            btnLeft.interactable = true;
            Material material = new Material(Shader.Find("UI/Gray"));
            material.SetFloat("_UseUIGrayScale", 0);
            btnLeft.GetComponent<Image>().material = material;

            btnRight.interactable = false;
            Material material2 = new Material(Shader.Find("UI/Gray"));
            material2.SetFloat("_UseUIGrayScale", 1);
            btnRight.GetComponent<Image>().material = material2;
        }
        else
        {
            btnLeft.interactable = true;
            btnRight.interactable = true;

            Material material = new Material(Shader.Find("UI/Gray"));
            material.SetFloat("_UseUIGrayScale", 0);
            btnLeft.GetComponent<Image>().material = material;
            btnRight.GetComponent<Image>().material = material;
        }
    }

    public void OnClickLeft()
    {
        // The pre-decrement moves lastIndex before the page changes; InitArrow disables this
        // button on page 0.
        page.SetCurrentPage(--lastIndex);
    }

    public void OnClickRight()
    {
        // The pre-increment moves lastIndex before the page changes; InitArrow disables this
        // button on page 5.
        page.SetCurrentPage(++lastIndex);
    }

    // 初始化
    // 清房间
    // 无广播接收，显示空界面
    private void Init()
    {
        // Resets the panels to the list view. The empty placeholder starts hidden, and
        // CheckRoomList shows it on its first sweep if no room has been heard.
        betWindow.SetActive(false);
        content.SetActive(true);
        empty.SetActive(false);
        myroom.SetActive(false);

        if (AutoCreateRoom)
        {
            AutoCreateRoom = false;
            OnClickBetWindow();
        }
    }
    // 检查房间 - 已不在房间列表中的 RoomCell（房间描述条Prefab）销毁
    private void CheckRoom()
    {
        // Walks backwards so that RemoveAt does not shift the cells still to be checked.
        var roomcellsCount = rooms.Count;
        lock (roomList)
        {
            for (int i = roomcellsCount - 1; i >= 0; i--)
            {
                if (!roomList.ContainsKey(rooms[i].roomData.id))
                {
                    UnityEngine.Object.Destroy(rooms[i].gameObject);
                    rooms.RemoveAt(i);
                }
            }
        }
    }
    // 创建房间 - 本地房间信息列表增加，实例化新Prefab
    private void CreateRoom()
    {
        lock (roomList)
        {
            lock (newRoomList)
            {
                // 刷新已有的描述条

                for (int i = 0, length = rooms.Count; i < length; i++)
                {
                    // Refreshes each cell with the latest broadcast of its room, including the
                    // player count.
                    rooms[i].Refresh(roomList[rooms[i].roomData.id]);
                }

                // 创建新加入的描述条
                foreach (var pair in newRoomList)
                {
                    // Each new room gets a cell and moves into roomList here, under both locks.
                    // From then on the receive thread treats it as known and updates roomList
                    // directly.
                    var room = UnityEngine.Object.Instantiate(roomPrefab);
                    room.SetActive(true);
                    room.transform.SetParent(root, false);
                    var roomcell = room.GetComponent<RoomCell>();
                    roomcell.roomData = pair.Value;
                    roomList.Add(pair.Key, pair.Value);
                    rooms.Add(roomcell);
                }
                newRoomList.Clear();
            }
        }
    }

    /// <summary>
    /// Enables Add only if a higher stake exists and the player's coins cover it, and enables
    /// Decrease only above index 0. With 4000 coins at index 1 (500), the next stake of 3000 is
    /// affordable. At index 2 the next stake is 15000, so Add is disabled.
    /// </summary>
    void InitButton()
    {
        var nextIndex = betIndex + 1;
        if (nextIndex > (bets.Count - 1))
        {
            btnAdd.interactable = false;

            Material material = new Material(Shader.Find("UI/Gray"));
            material.SetFloat("_UseUIGrayScale", 1);
            btnAdd.GetComponent<Image>().material = material;
        }
        else
        {
            if (bets[nextIndex] > UserData.GetInstance().GetCoin())
            {
                btnAdd.interactable = false;

                Material material = new Material(Shader.Find("UI/Gray"));
                material.SetFloat("_UseUIGrayScale", 1);
                btnAdd.GetComponent<Image>().material = material;
            }
            else
            {
                btnAdd.interactable = true;

                Material material = new Material(Shader.Find("UI/Gray"));
                material.SetFloat("_UseUIGrayScale", 0);
                btnAdd.GetComponent<Image>().material = material;
            }
        }

        nextIndex = betIndex - 1;
        if (nextIndex < 0)
        {
            btnDecrease.interactable = false;

            Material material = new Material(Shader.Find("UI/Gray"));
            material.SetFloat("_UseUIGrayScale", 1);
            btnDecrease.GetComponent<Image>().material = material;
        }
        else
        {
            btnDecrease.interactable = true;

            Material material = new Material(Shader.Find("UI/Gray"));
            material.SetFloat("_UseUIGrayScale", 0);
            btnDecrease.GetComponent<Image>().material = material;
        }

    }

    public void OnClickAdd()
    {
        // At the last index, nextIndex is clamped to betIndex itself, so nothing changes. An
        // unaffordable next stake also leaves betIndex unchanged.
        var nextIndex = betIndex + 1;
        if (nextIndex > (bets.Count - 1))
        {
            nextIndex = bets.Count - 1;
        }
        if (bets[nextIndex] <= UserData.GetInstance().GetCoin())
        {
            betIndex = nextIndex;

            // {0:N0} adds group separators, so 15000 shows as 15,000 in an English culture.
            betNum.text = string.Format("{0:N0}", bets[betIndex]);
        }

        InitButton();
    }

    public void OnClickDecrease()
    {
        var nextIndex = betIndex - 1;
        if (nextIndex < 0)
        {
            // Clamping at 0 keeps the bets lookup below in range.
            nextIndex = 0;
        }
        betIndex = nextIndex;

        betNum.text = string.Format("{0:N0}", bets[betIndex]);

        InitButton();
    }

    public void OnClickClose()
    {
        // Pops back to the Bg window, then pushes Top and Home, opening Home on its Match page.
        UIManager.Instance.PopWindowUtil(UIWindowName.Bg, true);
        UIManager.Instance.PushWindow(UIWindowName.Top, false, true, null);
        UIManager.Instance.PushWindow(UIWindowName.Home, false, true, (win) =>
        {
            HomeWindow victoryWin = (HomeWindow)win;
            victoryWin.page = HomePageEnum.Match;
        });
    }

    public void OnClickBetWindow()
    {
        // Creation requires local-area reachability; without it, only the wifi tip is shown.
        if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
            {
                TipsSingleButtonWindow victoryWin = (TipsSingleButtonWindow)win;
                string tipKey = "wifi_attention";
                LocalizationManager.TryGetTermTranslation(tipKey, out tipKey);
                victoryWin.SetTipInfo(tipKey, LocalizationManager.GetTermTranslation("OK"));
            });
        }
        else
        {
            // A player who is not logged in skips the stake picker. The room is then created with
            // betIndex reset to 0, a free stake.
            if (HttpNetWork.isLogin)
            {
                // The picker always starts at stake 0, and SetPage restores the entry page of the
                // last created room.
                betIndex = 0;
                betNum.text = string.Format("{0:N0}", bets[betIndex]);
                betWindow.SetActive(true);
                InitButton();
                SetPage();
            }
            else
            {
                betIndex = 0;
                OnClickCreateRoom();
            }
        }
    }

    public void OnClickSureCreate()
    {
        betWindow.SetActive(false);
        OnClickCreateRoom();
    }

    public void OnClickCancelCreate()
    {
        betWindow.SetActive(false);
    }

    // 创建房间 - 创建房间的UDP端口与自身信息，服务端监听客户端信息
    public void OnClickCreateRoom()
    {
        // The existing comment on both lines says slot 1 for creators; the other player takes slot
        // 2.
        RealPVPGameData.my_index = 1;  // 创建房间一定是1号位
        RealPVPGameData.other_index = 2;  // 创建房间一定是1号位

        myRoomId = SDKManager.GetDeviceId();
        // With count at 0, the first broadcast goes out about one second after OnCreateRoom calls
        // StartBroadcast.
        count = 0;    // count 用来计算广播发送间隔

        #region 初始化 Broadcast
        UDProom = new UdpClient();
        UDProom.EnableBroadcast = true;
        UDProom.ExclusiveAddressUse = false;
        // Port 0 lets the system pick any free local port. Only the destination port 8687, which
        // StartReceive binds, has to match.
        UDProom.Client.Bind(new IPEndPoint(IPAddress.Any, 0));
        if (Application.platform == RuntimePlatform.Android)
        {
            // 获取 Android 子网广播地址
            string[] masks = SDKManager.GetBroadcastIp().Split(',');   // 可能获取到多个子网 -> 多个子网广播地址
            int maskCount = masks.Length;
            BroadcastEndpoint = new IPEndPoint[maskCount];   // 实例化广到播端
            for (int i = 0; i < maskCount; i++)
            {
                // Each entry must be a dotted address, or IPAddress.Parse throws a
                // FormatException.
                BroadcastEndpoint[i] = new IPEndPoint(IPAddress.Parse(masks[i]), 8687);
            }
        }
        else
        {
            BroadcastEndpoint = new IPEndPoint[1];   // 实例化广到播端
            BroadcastEndpoint[0] = new IPEndPoint(IPAddress.Broadcast, 8687);
        }

        // Integer Random.Range excludes its maximum, so show_id runs from 1000 to 99999. count
        // starts at 1 for the creator, and id is this device's id, which lets receivers ignore
        // their own broadcast.
        my_room = new room()
        {
            show_id = UnityEngine.Random.Range(1000, 100000).ToString(),
            id = myRoomId,
            entryId = OneVsOneGameConfig.curEntry.id,
            entryName = OneVsOneGameConfig.curEntry.name,
            head = (byte)UserData.GetInstance().selectHead,
            name = UserData.GetInstance().user_name,   // 可以同用户名显示
            count = 1,
            bet = bets[betIndex]
        };


        // Serialized once here. Update resends this same buffer every second, and only
        // UpdateRoomCount rebuilds it.
        buf = my_room.ToBytes();
        #endregion

        #region 初始化 selfData

        // The creator's record always has player_index 1, and the same object goes to
        // RealPVPGameData and the RoomPanel.
        SinglePlayerData curData = new SinglePlayerData();

        curData.arrow = UserData.GetInstance().EquipedArrowId;
        curData.bow = UserData.GetInstance().EquipedBowId;
        curData.device_id = SDKManager.GetDeviceId();
        curData.facebook_id = UserData.GetInstance().facebook_id;
        curData.head = UserData.GetInstance().selectHead;
        curData.name = "Player1";
        curData.player_index = 1;
        curData.sight = UserData.GetInstance().EquipedSightId;
        curData.user_id = UserData.GetInstance().user_id;
        curData.user_name = UserData.GetInstance().user_name;
        curData.total_coin = UserData.GetInstance().GetCoin();
        curData.bet = bets[betIndex];
        curData.entry_id = OneVsOneGameConfig.curEntry.id;   // 接受消息后用数据
        RealPVPGameData.selfData = curData;
        myroom.GetComponent<RoomPanel>().selfData = curData;
        myroom.GetComponent<RoomPanel>().roomData = my_room;
        #endregion

        empty.SetActive(false);
        content.SetActive(false);
        myroom.SetActive(true);
        // Joiners reach this device on the same port 8088, through the address RecvThread builds
        // from the broadcast's sender.
        HttpNetWork.localIP = "http://" + Network.player.ipAddress + ":8088";

        UnsafeMsgCenter.Instance.RunListener("Msg_StartServer", null);

        // Setting this here stops the list sweeps in Update while the create request is pending.
        isInMyRoom = true;

        RequestCreateRoom();
    }

    void RequestCreateRoom()
    {
        // OnCreateRoom pops this Waiting window in both outcomes.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().CreateRoom(bets[betIndex],OnCreateRoom);
    }

    /// <summary>
    /// Handles Msg_JoinRoom with the chosen room. The checks run in order and the first failure
    /// shows its tip: room full at count 2, a paid stake without login, a stake above the player's
    /// coins, then an entry id unknown to MatchDic. Only when all checks pass is the host's address
    /// adopted and the join request sent.
    /// </summary>
    public void OnClickJoin(object data)
    {
        RealPVPGameData.my_index = 2;  // 加入房间一定是 2 号位
        RealPVPGameData.other_index = 1;  // 加入房间一定是 2 号位

        room _room = (room)data;
        if (_room.count == 2)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
            {
                TipsSingleButtonWindow victoryWin = (TipsSingleButtonWindow)win;
                victoryWin.SetTipInfo(LocalizationManager.GetTermTranslation("room_full"), LocalizationManager.GetTermTranslation("OK"));
            });
        }
        else if (_room.bet > 0 && !HttpNetWork.isLogin)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
            {
                TipsDoubleButtonWindow victoryWin = (TipsDoubleButtonWindow)win;
                victoryWin.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"), LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Login"));
                victoryWin.OnClickRightButton = OnClickLogin;
            });
        }
        else if (_room.bet > UserData.GetInstance().GetCoin())
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
            {
                TipsSingleButtonWindow victoryWin = (TipsSingleButtonWindow)win;
                victoryWin.SetTipInfo(LocalizationManager.GetTermTranslation("You don't have enough coin!"), LocalizationManager.GetTermTranslation("OK"));
            });
        }
        else if (!GameData.GetInstance().MatchDic.ContainsKey(_room.entryId))
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
            {
                TipsSingleButtonWindow victoryWin = (TipsSingleButtonWindow)win;
                string tipKey = "room_not_exist";
                LocalizationManager.TryGetTermTranslation(tipKey, out tipKey);
                victoryWin.SetTipInfo(tipKey, LocalizationManager.GetTermTranslation("OK"));
            });
        }
        else
        {
            // _room.ip is the http address RecvThread built from the broadcast's sender, so the
            // join request goes to the host device.
            HttpNetWork.localIP = _room.ip;
            // my_room now holds the host's room; OnJoinRoom reads its entryId and hands it to the
            // RoomPanel.
            my_room = _room;
            OneVsOneGameConfig.curEntry = GameData.GetInstance().MatchDic[_room.entryId].entry;
            UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
            RequestJoinRoom();
        }
    }

    void OnClickLogin()
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_ReLogin", null);
    }

    void RequestJoinRoom()
    {
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().JoinRoom(OnJoinRoom);
    }

    // 退出房间：回到房间列表
    public void OnQuitRoom()
    {
        // Clearing this resumes the sweeps in Update. Rooms heard in the meantime wait in
        // newRoomList and get cells on the next sweep.
        isInMyRoom = false;
        content.SetActive(true);
        empty.SetActive(false);
        myroom.SetActive(false);
        StopBroadcast();
        UnsafeMsgCenter.Instance.RunListener("Msg_StopHeartBeat", null);
        UnsafeMsgCenter.Instance.RunListener("Msg_StopServer", null);
    }

    // 监听房间局部函数：开启广播
    private void StartBroadcast()
    {
        // Only raises the flag; Update does the sending, once per second.
        startBroadCast = true;
    }

    // 监听房间局部函数：不发送广播
    private void StopBroadcast()
    {
        startBroadCast = false;
        // UDProom is created only in OnClickCreateRoom, so joiners and list-only visits skip the
        // close.
        if (UDProom != null)
        {
            UDProom.Close();
        }
    }

    // 监听广播
    private void StartReceive()
    {
        client = new UdpClient();
        client.ExclusiveAddressUse = false;
        // Binds the fixed port that hosts broadcast to. Receive overwrites RecvEndpoint with each
        // sender's address.
        client.Client.Bind(new IPEndPoint(IPAddress.Any, 8687));
        RecvEndpoint = new IPEndPoint(IPAddress.Any, 0);

        recvThread = new Thread(new ThreadStart(RecvThread));
        // A background thread does not keep the process alive if the window never stops it.
        recvThread.IsBackground = true;
        recvThread.Start();
    }

    private void StopReceive()
    {
        if (recvThread != null)
        {
            // Receive blocks; closing the socket releases port 8687 and ends the thread (no Thread.Abort on .NET).
            recvThread = null;
        }
        if (client != null)
        {
            client.Close();
        }
    }

    // 协议：房间：{name，userIcon，RoomCount}
    // 收到广播 - 监听广播协程：room obj{创建者id，创建者icon，地点}
    // unity 不允许在子线程中访问主线程的变量
    void RecvThread()
    {

        // Loops until Receive throws SocketException or ObjectDisposedException, which happens
        // when StopReceive closes client.
        while (true)
        {
            try { Recvbuf = client.Receive(ref RecvEndpoint); }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { return; }
            // Datagrams of 20 bytes or fewer are skipped without parsing.
            if (Recvbuf.Length > 20)
            {
                try
                {
                    RecvMsg = room.ToObject(Recvbuf);
                }
                catch (ArgumentException)
                {
                    continue;
                }
                // A packet that parses but has no id cannot be keyed, so it is dropped.
                if (string.IsNullOrEmpty(RecvMsg.id))
                {
                    continue;
                }
                RecvMsg.Display();
                // Takes roomList and then newRoomList, the same order as CreateRoom, so the two
                // threads cannot deadlock on each other.
                lock (roomList)
                {
                    if (RecvMsg.id != myDeviceId)  // 自己创建的广播不接收
                    {
                        RecvMsg.ip = "http://" + RecvEndpoint.Address.ToString() + ":8088";
                        Debug.Log(RecvMsg.ip);
                        // Receive time in whole seconds; CheckRoomList compares it with the clock
                        // to expire silent rooms.
                        RecvMsg.recvStamp = Facebook.Unity.Utilities.TotalSeconds(DateTime.Now);
                        // An unknown room waits in newRoomList, replaced by newer broadcasts until
                        // CreateRoom gives it a cell. A known room is updated in place.
                        if (!roomList.ContainsKey(RecvMsg.id))
                        {
                            lock (newRoomList)
                            {
                                if (!newRoomList.ContainsKey(RecvMsg.id))
                                {
                                    newRoomList.Add(RecvMsg.id, RecvMsg);
                                }
                                else
                                {
                                    newRoomList[RecvMsg.id] = RecvMsg;
                                }
                            }
                        }
                        else
                        {
                            roomList[RecvMsg.id] = RecvMsg;
                        }
                    }
                }
            }
        }
    }

    // 加入房间请求的响应
    private void OnJoinRoom(NetResponse data)
    {
        // A transport error shows room_not_exist. A reply whose success field is not the string
        // "true" shows room_full.
        if (data.IsError)
        {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
            {
                TipsSingleButtonWindow victoryWin = (TipsSingleButtonWindow)win;
                string tipKey = "room_not_exist";
                LocalizationManager.TryGetTermTranslation(tipKey, out tipKey);
                victoryWin.SetTipInfo(tipKey, LocalizationManager.GetTermTranslation("OK"));
            });
        }
        else
        {
            UIManager.Instance.PopWindow(true);
            var resp = JsonUtility.FromJson<RoomInfoWrapper>(data.Data);
            if (resp.success != "true")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
                {
                    TipsSingleButtonWindow victoryWin = (TipsSingleButtonWindow)win;
                    victoryWin.SetTipInfo(LocalizationManager.GetTermTranslation("room_full"), LocalizationManager.GetTermTranslation("OK"));
                });
            }
            else
            {
                // Stops the list sweeps; a joiner never starts broadcasting.
                isInMyRoom = true;
                content.SetActive(false);
                empty.SetActive(false);

                #region 添加自己数据

                // This device becomes player 2. Its bet is the stake the server reports, and its
                // entry comes from the room picked in OnClickJoin.
                SinglePlayerData curData = new SinglePlayerData();

                curData.arrow = UserData.GetInstance().EquipedArrowId;
                curData.bow = UserData.GetInstance().EquipedBowId;
                curData.device_id = SDKManager.GetDeviceId();
                curData.facebook_id = UserData.GetInstance().facebook_id;
                curData.head = UserData.GetInstance().selectHead;
                curData.name = "Player2";
                curData.player_index = 2;
                curData.sight = UserData.GetInstance().EquipedSightId;
                curData.user_id = UserData.GetInstance().user_id;
                curData.user_name = UserData.GetInstance().user_name;
                curData.total_coin = UserData.GetInstance().GetCoin();
                curData.bet = resp.data.bet;
                curData.entry_id = my_room.entryId;
                RealPVPGameData.selfData = curData;
                myroom.GetComponent<RoomPanel>().selfData = curData;
                myroom.GetComponent<RoomPanel>().roomData = my_room;
                myroom.SetActive(true);
                // The panel is filled from the server's room data, not from the broadcast.
                myroom.GetComponent<RoomPanel>().Fresh(resp.data);
                #endregion
            }

        }
    }

    private void OnCreateRoom(NetResponse data)
    {
        // On error, Retry calls RequestCreateRoom again, which pushes a new Waiting window; Cancel
        // has no action.
        if (data.IsError)
        {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
            {
                TipsDoubleButtonWindow victoryWin = (TipsDoubleButtonWindow)win;
                string tipKey = "wifi_attention";
                LocalizationManager.TryGetTermTranslation(tipKey, out tipKey);
                victoryWin.SetTipInfo(tipKey, LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Retry"));
                victoryWin.OnClickLeftButton = null;
                victoryWin.OnClickRightButton = RequestCreateRoom;
            });
        }
        else
        {
            // Success remembers the entry page for the next SetPage and starts the once-per-second
            // broadcast.
            lastEnterIndex = lastIndex;
            StartBroadcast();
            UIManager.Instance.PopWindow(true);
        }
    }
}
