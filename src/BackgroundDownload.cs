/*
 * Runs a pool of five head-texture downloaders and a pool of five FB requesters, each fed by a
 * queue that drops duplicates, and answers a set of message-driven server data requests. Start
 * builds both pools and registers every handler on UnsafeMsgCenter, and OnDestroy removes the same
 * handlers. Each frame, Update hands at most one queued item to a free worker of each kind. The
 * completion callback stores the result in UserData, raises a notification message and returns the
 * worker to its free queue. Each server request handler answers at once with its "...Complete"
 * message carrying false when HttpNetWork.isLogin is off; otherwise its response callback parses
 * the JSON into UserData and raises the same message with true or false.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System;

public class BackgroundDownload : MonoBehaviour
{
	/// <summary>
	/// Head-texture tasks that are waiting for a free downloader; AddDownloadQueue keeps duplicates
	/// out of it.
	/// </summary>
	private Queue<TextureDownloadUnit> downloadQueue = new Queue<TextureDownloadUnit> (); 
	/// <summary>
	/// FB ids that are waiting for a free requester; AddFbRequestQueue keeps duplicates out of it.
	/// </summary>
	private Queue<string> fbQueue = new Queue<string> (); 

	/// <summary>
	/// Each downloader sits in exactly one of these two collections: it goes into the free queue
	/// when created, moves to the busy list in Update, and moves back in DownloadTexComplete.
	/// </summary>
	private List<TextureDownloader> busyDownloader = new List<TextureDownloader> ();
	private Queue<TextureDownloader> freeDownloader = new Queue<TextureDownloader> ();

	/// <summary>
	/// The requester pool follows the same busy/free rule as the downloader pool above, with the
	/// move back done in RequestFBComplete.
	/// </summary>
	private List<FBRequester> busyRequester = new List<FBRequester> ();
    private Queue<FBRequester> freeRequester = new Queue<FBRequester>();

    /// <summary>
    /// Last rank type received by RequestRankInfo; it is stored before the login check, so it
    /// changes even when no request is sent.
    /// </summary>
    private int rankType;
    /// <summary>
    /// The flag blocks new random-gift requests while one is in flight, retries included. The
    /// moment holds the realtimeSinceStartup of the last attempt and starts at negative infinity so
    /// the first request passes the 60-second check.
    /// </summary>
    private bool isRequestingRandomGift; private float requestRandomMoment = float.NegativeInfinity; // 是否屏蔽，定时屏蔽

    // Use this for initialization
    void Start ()
	{
		// Update dispatches work only while the free queues are non-empty, so the pools must exist
		// before any queued item can start.
		CreateDownloader ();
		CreateFbRequester ();

		// Each Register here is paired with a Remove in OnDestroy that uses the same message name
		// and delegate, so a new message needs an entry in both places.
		UnsafeMsgCenter.Instance.Register ("Msg_DownLoadHead", AddDownloadQueue);
		UnsafeMsgCenter.Instance.Register ("Msg_RequesteFB", AddFbRequestQueue);
        UnsafeMsgCenter.Instance.Register("Msg_RequestBoxInfo", RequestBoxInfo);
        UnsafeMsgCenter.Instance.Register("Msg_RequestStarInfo", RequestStarInfo);
        UnsafeMsgCenter.Instance.Register("Msg_RequestLevelInfo", RequestLevelInfo);
        UnsafeMsgCenter.Instance.Register("Msg_RequestInboxInfo", RequestInboxInfo);
        UnsafeMsgCenter.Instance.Register("Msg_RequestHotInfo", RequestHotInfo);
        UnsafeMsgCenter.Instance.Register("Msg_RequestCashInfo", RequestCashInfo);
        UnsafeMsgCenter.Instance.Register("Msg_RequestCardInfo", RequestCardInfo);
        UnsafeMsgCenter.Instance.Register("Msg_RequestBonusInfo", RequestBonusInfo);
        UnsafeMsgCenter.Instance.Register("Msg_RequestRankInfo", RequestRankInfo);
        UnsafeMsgCenter.Instance.Register("Msg_RequestRandomInfo", RequestRandomInfo);
        UnsafeMsgCenter.Instance.Register("Msg_UploadReadEmail", RequestUploadReadEmail);
        UnsafeMsgCenter.Instance.Register("Msg_ChallengeCareer", RequestChallengeCareer);
        UnsafeMsgCenter.Instance.Register("Msg_RequestHalloweenBoxInfo", RequestHallowBoxInfo);
    }

	void OnDestroy ()
	{
		// Removes exactly the handlers registered in Start, so callbacks cannot reach this
		// component after it is destroyed.
		UnsafeMsgCenter.Instance.Remove ("Msg_DownLoadHead", AddDownloadQueue);
		UnsafeMsgCenter.Instance.Remove ("Msg_RequesteFB", AddFbRequestQueue);
        UnsafeMsgCenter.Instance.Remove("Msg_RequestBoxInfo", RequestBoxInfo);
        UnsafeMsgCenter.Instance.Remove("Msg_RequestStarInfo", RequestStarInfo);
        UnsafeMsgCenter.Instance.Remove("Msg_RequestLevelInfo", RequestLevelInfo);
        UnsafeMsgCenter.Instance.Remove("Msg_RequestInboxInfo", RequestInboxInfo);
        UnsafeMsgCenter.Instance.Remove("Msg_RequestHotInfo", RequestHotInfo);
        UnsafeMsgCenter.Instance.Remove("Msg_RequestCashInfo", RequestCashInfo);
        UnsafeMsgCenter.Instance.Remove("Msg_RequestCardInfo", RequestCardInfo);
        UnsafeMsgCenter.Instance.Remove("Msg_RequestBonusInfo", RequestBonusInfo);
        UnsafeMsgCenter.Instance.Remove("Msg_RequestRankInfo", RequestRankInfo);
        UnsafeMsgCenter.Instance.Remove("Msg_RequestRandomInfo", RequestRandomInfo);
        UnsafeMsgCenter.Instance.Remove("Msg_UploadReadEmail", RequestUploadReadEmail);
        UnsafeMsgCenter.Instance.Remove("Msg_ChallengeCareer", RequestChallengeCareer);
        UnsafeMsgCenter.Instance.Remove("Msg_RequestHalloweenBoxInfo", RequestHallowBoxInfo);
    }

	// Update is called once per frame
	void Update ()
	{
		// Starts at most one task per pool per frame. For example, with five heads queued and five
		// free downloaders, the last one starts on the fifth frame.
		if (downloadQueue.Count > 0 && freeDownloader.Count > 0) {
			TextureDownloader downloader = freeDownloader.Dequeue ();
			// DownloadTexComplete is the callback that later moves this downloader back into the
			// free queue.
			downloader.AttachDownloadTask (downloadQueue.Dequeue (), DownloadTexComplete);
			busyDownloader.Add (downloader);
		}

		if (fbQueue.Count > 0 && freeRequester.Count > 0) {
			FBRequester requester = freeRequester.Dequeue ();
			requester.AttachRequestTask (fbQueue.Dequeue (), RequestFBComplete);
			busyRequester.Add (requester);
		}
	}

	/// <summary>
	/// Builds five downloaders as child GameObjects of this object; passing false to SetParent
	/// keeps their local transform as created.
	/// </summary>
	private void CreateDownloader ()
	{
		for (int i = 0; i < 5; ++i) {
			GameObject go = new GameObject ("Downloader-" + i);
			go.transform.SetParent (transform, false);
			TextureDownloader downloader = go.AddComponent<TextureDownloader> ();
			freeDownloader.Enqueue (downloader);
		}
	}

	/// <summary>
	/// Builds five requesters the same way as the downloaders: each is a child GameObject of this
	/// object and starts in the free queue.
	/// </summary>
	private void CreateFbRequester ()
	{
		for (int i = 0; i < 5; i++) {
			GameObject go = new GameObject ("FBRequester-" + i);
			go.transform.SetParent (transform, false);
			FBRequester requester = go.AddComponent<FBRequester> ();
			freeRequester.Enqueue (requester);
		}
	}

	/// <summary>
	/// Finds a unit either waiting or in flight. The waiting queue is searched with Contains, which
	/// uses TextureDownloadUnit's equality, while busy downloaders are matched by id.
	/// </summary>
	private bool IsInDownloadQueue (TextureDownloadUnit unit)
	{
		if (downloadQueue.Contains (unit))
			return true;
		for (int i = 0; i < busyDownloader.Count; i++) {
			if (busyDownloader [i].DownloadingUnit.id == unit.id) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The payload must be a TextureDownloadUnit; any other type throws InvalidCastException at the
	/// cast.
	/// </summary>
	private void AddDownloadQueue (object data)
	{
		TextureDownloadUnit unit = (TextureDownloadUnit)data;
		if (!IsInDownloadQueue (unit)) {
			downloadQueue.Enqueue (unit);
			Debug.Log("DDDDDD_AddQueue----" + unit.path);
		}
	}

	/// <summary>
	/// On success, the texture is stored in UserData.heads under the unit id, and also in
	/// GameShare.player1Tex when the id is the user's own facebook_id, then Msg_HeadDownloaded is
	/// sent. On failure nothing is stored and no message is sent.
	/// </summary>
	private void DownloadTexComplete (TextureDownloader downloader)
	{
		if (downloader.DownloadSuccess) {
            if (downloader.DownloadingUnit.id == UserData.GetInstance().facebook_id) {
                GameShare.player1Tex = downloader.Tex;
            }
            // A later download for the same id replaces the earlier texture rather than adding a
            // second entry.
            bool containsKey = UserData.GetInstance().heads.ContainsKey(downloader.DownloadingUnit.id);
            if (containsKey)
            {
                UserData.GetInstance().heads[downloader.DownloadingUnit.id] = downloader.Tex;
            }
            else {
                UserData.GetInstance().heads.Add(downloader.DownloadingUnit.id, downloader.Tex);
            }
            UnsafeMsgCenter.Instance.RunListener("Msg_HeadDownloaded", downloader.DownloadingUnit.id);
		}
		// The downloader is returned on failure as well; otherwise each failure would shrink the
		// pool, and Update would stop dispatching once all five were lost.
		busyDownloader.Remove (downloader);
		freeDownloader.Enqueue (downloader);
	}

	/// <summary>
	/// Same check as IsInDownloadQueue for FB ids: strings compare by value both in the queue and
	/// against RequestId of busy requesters.
	/// </summary>
	private bool IsInFBQueue (string fbId)
	{
		if (fbQueue.Contains (fbId))
			return true;
		for (int i = 0; i < busyRequester.Count; i++) {
			if (busyRequester [i].RequestId == fbId) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The payload must be a string FB id; an id already waiting or in flight is ignored.
	/// </summary>
	private void AddFbRequestQueue (object data)
	{
		string fbId = (string)data;
		if (!IsInFBQueue (fbId))
			fbQueue.Enqueue (fbId);
	}

	/// <summary>
	/// On success, the name is stored in UserData.fbNames, and in facebook_name too when it belongs
	/// to the current user, then Msg_FBRequested is sent with the id; the requester is returned to
	/// the pool in every case.
	/// </summary>
	private void RequestFBComplete (FBRequester requester)
	{
		if (requester.RequestSuccess) {
			if (requester.Info.id == UserData.GetInstance ().facebook_id) {
				UserData.GetInstance ().facebook_name = requester.Info.name;
			}
            bool containsKey = UserData.GetInstance().fbNames.ContainsKey(requester.Info.id);
            if (containsKey)
            {
                UserData.GetInstance().fbNames[requester.Info.id] = requester.Info.name;
            }
            else {
                UserData.GetInstance().fbNames.Add(requester.Info.id, requester.Info.name);
            }
            UnsafeMsgCenter.Instance.RunListener ("Msg_FBRequested", requester.Info.id);
		}
        busyRequester.Remove(requester);
		freeRequester.Enqueue (requester);
	}

    /// <summary>
    /// Like the other request handlers below except RequestRankInfo, this ignores its message
    /// payload, and its only result is the matching Complete message.
    /// </summary>
    private void RequestBoxInfo(object data)
    {
        if (HttpNetWork.isLogin) {
            HttpNetWork.GetInstance().GetBoxInfo(OnGetBoxInfo);
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestBoxInfoComplete", false);
        }
    }

    private void RequestStarInfo(object data)
    {
        if (HttpNetWork.isLogin)
        {
            HttpNetWork.GetInstance().GetStarInfo(0, OnGetStarInfo);
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestStarInfoComplete", false);
        }
    }

    private void RequestLevelInfo(object data)
    {
        if (HttpNetWork.isLogin)
        {
            HttpNetWork.GetInstance().GetLevelInfo(0, OnGetLevelInfo);
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestLevelInfoComplete", false);
        }
    }

    private void RequestInboxInfo(object data)
    {
        if (HttpNetWork.isLogin)
        {
            HttpNetWork.GetInstance().GetEmailListInfo(OnGetInboxInfo);
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestInboxInfoComplete", false);
        }
    }

    private void RequestHotInfo(object data)
    {
        if (HttpNetWork.isLogin) {
            HttpNetWork.GetInstance().GetSpecialInfo(OnGetHotInfo);
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestHotInfoComplete", false);
        }
    }

    private void RequestCashInfo(object data)
    {
        if (HttpNetWork.isLogin)
        {
            HttpNetWork.GetInstance().GetCashShopInfo(OnGetashInfo);
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestCashInfoComplete", false);
        }
    }

    /// <summary>
    /// Card data is fetched once: a non-null, non-empty cardData reports true straight away without
    /// any network call. It is requested only when cardData is null or empty.
    /// </summary>
    private void RequestCardInfo(object data) {
        if (HttpNetWork.isLogin)
        {
            if (UserData.GetInstance().cardData != null && UserData.GetInstance().cardData.Length > 0)
            {
                UnsafeMsgCenter.Instance.RunListener("Msg_RequestCardInfoComplete", true);
            }else{
                HttpNetWork.GetInstance().GetShopCardInfo(OnGetCardInfo);
            }
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestCardInfoComplete", false);
        }
    }

    private void RequestBonusInfo(object data)
    {
        if (HttpNetWork.isLogin) {
            HttpNetWork.GetInstance().GetFreecoinInfo(OnGetBonusInfo);
        }else
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestBonusInfoComplete", false);
        }
    }

    /// <summary>
    /// Requests are dropped silently, with no Complete message, while one is in flight or within 60
    /// seconds of the last attempt. For example, an attempt at 100 s blocks a message at 130 s, and
    /// a message at 161 s goes through.
    /// </summary>
    private void RequestRandomInfo(object data)
    {
        if (isRequestingRandomGift) return;
        if (Time.realtimeSinceStartup - requestRandomMoment < 60) return;
        ReRequestRandomInfo();
    }

    /// <summary>
    /// Sets the timestamp and flag before the call. Retries from OnGetRandomInfo enter here
    /// directly, skip the 60-second gate, and refresh the timestamp.
    /// </summary>
    private void ReRequestRandomInfo() {
        requestRandomMoment = Time.realtimeSinceStartup;
        isRequestingRandomGift = true;
        if (HttpNetWork.isLogin)
        {
            HttpNetWork.GetInstance().GetRandomGiftInfo(OnGetRandomInfo);
        }
        else
        {
            // When logged out the flag is cleared at once, but the timestamp set above remains, so
            // the next request still waits 60 seconds.
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestRandomInfoComplete", false);
            isRequestingRandomGift = false;
        }
    }

    /// <summary>
    /// The payload must be a boxed int; the cast throws if it is not.
    /// </summary>
    private void RequestRankInfo(object data)
    {
        rankType = (int)data;
        if (HttpNetWork.isLogin)
        {
            HttpNetWork.GetInstance().GetRankInfo(rankType, OnGetRankInfo);
        }
        else {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestRankInfoComplete", false);
        }
    }

    private void RequestChallengeCareer(object data)
    {
        if (HttpNetWork.isLogin)
        {
            HttpNetWork.GetInstance().RequestChallengeCareer(OnGetChallengeCareer);
        }
        else {
            UnsafeMsgCenter.Instance.RunListener("Msg_ChallengeCareerComplete", false);
        }
    }

    private void RequestHallowBoxInfo(object data) {
        if (HttpNetWork.isLogin)
        {
            HttpNetWork.GetInstance().GetHalloweenBoxInfo(OnGetHallowBoxInfo);
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestHalloweenBoxInfoComplete", false);
        }
    }

    /// <summary>
    /// The box list is parsed with LitJson's JsonMapper, unlike most handlers here, and the arrival
    /// time is stored in TimeManager.
    /// </summary>
    public void OnGetHallowBoxInfo(NetResponse data) {
        if (data.IsError)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestHalloweenBoxInfoComplete", false);
        }
        else {
            TimeManager.ServerSetHalloweenBoxMoment = Time.realtimeSinceStartup;
            UserData.GetInstance().halloweenBoxList = JsonMapper.ToObject<HalloweenBoxWrapper>(data.Data).data;
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestHalloweenBoxInfoComplete", true);
        }
    }

    /// <summary>
    /// Stores the whole parsed ChallengeRecordWrapper, not a data field of it, and reports whether
    /// the response was an error.
    /// </summary>
    public void OnGetChallengeCareer(NetResponse data)
    {
        if (data.IsError)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_ChallengeCareerComplete", false);
        }
        else
        {
            UserData.GetInstance().challengeData = JsonMapper.ToObject<ChallengeRecordWrapper>(data.Data);
            UnsafeMsgCenter.Instance.RunListener("Msg_ChallengeCareerComplete", true);
        }
    }

    /// <summary>
    /// Only reports success or failure; the response body is not read here.
    /// </summary>
    public void OnGetRankInfo(NetResponse data) {
        if (data.IsError)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestRankInfoComplete", false);
        }else{
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestRankInfoComplete", true);
        }
    }

    /// <summary>
    /// A network error produces no false message. Instead the request is retried after 0.5 s, and
    /// isRequestingRandomGift stays true until a success, so RequestRandomInfo ignores new messages
    /// in the meantime.
    /// </summary>
    public void OnGetRandomInfo(NetResponse data)
    {
        if (data.IsError)
        {
            // Invoke finds the method by its string name, so renaming ReRequestRandomInfo without
            // changing this string stops the retry.
            Invoke("ReRequestRandomInfo", 0.5f);
        }
        else
        {
            UserData.GetInstance().randomData = JsonUtility.FromJson<RandomGiftCondom>(data.Data).data;
            // day_active is copied only while it is false, so once true it stays true.
            if (!UserData.GetInstance().day_active)
                UserData.GetInstance().day_active = UserData.GetInstance().randomData.day_active;
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestRandomInfoComplete", true);
            isRequestingRandomGift = false;
        }
    }

    /// <summary>
    /// Failure has two levels: a transport error, or a body whose code and success strings are not
    /// exactly "200" and "true".
    /// </summary>
    private void OnGetBonusInfo(NetResponse data)
    {
        if (data.IsError)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestBonusInfoComplete", false);
        }
        else
        {
            BonusCondom bonus = JsonUtility.FromJson<BonusCondom>(data.Data);
            if (bonus.code != "200" || bonus.success != "true")
            {
                UnsafeMsgCenter.Instance.RunListener("Msg_RequestBonusInfoComplete", false);
            }
            else
            {
                UserData.GetInstance().bonus = bonus.data.receive;
                UserData.GetInstance().bonusData = bonus.data;
                // Runs only after the new bonus data is stored in UserData.
                TimeManager.ServerSetBonusTime();
                UnsafeMsgCenter.Instance.RunListener("Msg_RequestBonusInfoComplete", true);
            }
        }
    }

    /// <summary>
    /// Only code is checked here, not success. The body is parsed twice: first as NetBaseData to
    /// read code, then as BoxDataCondom to read the boxes.
    /// </summary>
    public void OnGetBoxInfo(NetResponse data) {
        if (data.IsError)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestBoxInfoComplete", false);
        }
        else {
            var netData = JsonUtility.FromJson<NetBaseData>(data.Data);
            if (netData.code != "200")
            {
                UnsafeMsgCenter.Instance.RunListener("Msg_RequestBoxInfoComplete", false);
            }
            else {
                var boxData = JsonUtility.FromJson<BoxDataCondom>(data.Data).data;
                UserData.GetInstance().freeBoxData = boxData.free_box;
                UserData.GetInstance().masterBoxData = boxData.major_box_box;
                UserData.GetInstance().boxs = boxData.box;
                // Runs only after the box data is stored in UserData.
                TimeManager.ServerSetCardTime();
                UnsafeMsgCenter.Instance.RunListener("Msg_RequestBoxInfoComplete", true);
            }
        }
    }

    private void OnGetStarInfo(NetResponse data)
    {
        if (data.IsError)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestStarInfoComplete", false);
        }
        else
        {
            UserData.GetInstance().starData = JsonUtility.FromJson<StarInfoCondom>(data.Data).data;
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestStarInfoComplete", true);
        }
    }

    /// <summary>
    /// Decides between server and local level progress by string length. If LevelSync is already
    /// true, the server string is applied; otherwise a server string at least as long as
    /// localLevelStr is applied and LevelSync is set. A shorter server string sends Msg_UploadLevel
    /// instead. For example, with 12 local characters, 10 from the server uploads and 12 adopts.
    /// All three paths report true.
    /// </summary>
    private void OnGetLevelInfo(NetResponse data)
    {
        if (data.IsError)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestLevelInfoComplete", false);
        }
        else
        {
            var baseData = JsonUtility.FromJson<NetBaseData>(data.Data);
            if (baseData.code != "200" || baseData.success != "true")
            {
                UnsafeMsgCenter.Instance.RunListener("Msg_RequestLevelInfoComplete", false);
            }
            else
            {
                string levelStr = JsonUtility.FromJson<LevelCondom>(data.Data).data;
                if (GameData.GetInstance().LevelSync) {
                    GameData.GetInstance().ConvertStringToLevels(levelStr);
                    GameData.GetInstance().WriteLevel2Local();
                    UnsafeMsgCenter.Instance.RunListener("Msg_RequestLevelInfoComplete", true);
                }else if (levelStr.Length >= GameData.GetInstance().localLevelStr.Length)
                {
                    GameData.GetInstance().LevelSync = true;
                    GameData.GetInstance().ConvertStringToLevels(levelStr);
                    GameData.GetInstance().WriteLevel2Local();
                    UnsafeMsgCenter.Instance.RunListener("Msg_RequestLevelInfoComplete", true);
                }
                else
                {
                    UnsafeMsgCenter.Instance.RunListener("Msg_UploadLevel");
                    UnsafeMsgCenter.Instance.RunListener("Msg_RequestLevelInfoComplete", true);
                }
            }
            
        }
    }

    /// <summary>
    /// After a successful load, Msg_UpdateInboxDot is sent after the Complete message.
    /// </summary>
    private void OnGetInboxInfo(NetResponse data)
    {
        if (data.IsError)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestInboxInfoComplete", false);
        }
        else
        {
            var baseData = JsonUtility.FromJson<NetBaseData>(data.Data);
            if (baseData.code != "200" ||baseData.success != "true")
            {
                UnsafeMsgCenter.Instance.RunListener("Msg_RequestInboxInfoComplete", false);
            }
            else
            {
                EmailListData inboxData = JsonUtility.FromJson<EmailCondom>(data.Data).data;
                UserData.GetInstance().inboxData = inboxData;
                UnsafeMsgCenter.Instance.RunListener("Msg_RequestInboxInfoComplete", true);
                UnsafeMsgCenter.Instance.RunListener("Msg_UpdateInboxDot");
            }
        }
    }

    /// <summary>
    /// Only success is checked, not code; the arrival moment is stored before the list.
    /// </summary>
    private void OnGetHotInfo(NetResponse data)
    {
        if (data.IsError)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestHotInfoComplete", false);
        }
        else
        {
            var specialData = JsonUtility.FromJson<SpecialCondom>(data.Data);
            if (specialData.success != "true")
            {
                UnsafeMsgCenter.Instance.RunListener("Msg_RequestHotInfoComplete", false);
            }
            else
            {
                TimeManager.ServerSetSpecialMoment = Time.realtimeSinceStartup;
                UserData.GetInstance().specialDataList = specialData.data;
                UnsafeMsgCenter.Instance.RunListener("Msg_RequestHotInfoComplete", true);
            }
        }
    }

    /// <summary>
    /// Same two-level check as OnGetHotInfo: a transport error, then the success string.
    /// </summary>
    private void OnGetashInfo(NetResponse data)
    {
        if (data.IsError)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestCashInfoComplete", false);
        }
        else
        {
            var cashShopData = JsonUtility.FromJson<CashShopCondom>(data.Data);
            if (cashShopData.success != "true")
            {
                UnsafeMsgCenter.Instance.RunListener("Msg_RequestCashInfoComplete", false);
            }
            else
            {
                UserData.GetInstance().cashData = cashShopData.data;
                UnsafeMsgCenter.Instance.RunListener("Msg_RequestCashInfoComplete", true);
            }
        }
    }

    /// <summary>
    /// Storing cardData here is what lets later RequestCardInfo calls answer from the cache.
    /// </summary>
    private void OnGetCardInfo(NetResponse data)
    {
        if (data.IsError)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestCardInfoComplete", false);
        }
        else
        {
            var shopCard = JsonUtility.FromJson<ShopCardsCondom>(data.Data);
            if (shopCard.success != "true")
            {
                UnsafeMsgCenter.Instance.RunListener("Msg_RequestCardInfoComplete", false);
            }
            else {
                UserData.GetInstance().cardData = shopCard.data;
                UnsafeMsgCenter.Instance.RunListener("Msg_RequestCardInfoComplete", true);
            }
        }

    }

    /// <summary>
    /// Joins the read-email entries with commas; for example, entries 3, 7 and 9 give "3,7,9". An
    /// empty list sends nothing and raises no message.
    /// </summary>
    private void RequestUploadReadEmail(object data)
    {
        if (UserData.GetInstance().readEmails.Count > 0)
        {
            int readCount = UserData.GetInstance().readEmails.Count;
            string readInfo = string.Empty;
            for (int i = 0; i < readCount; ++i)
            {
                readInfo += UserData.GetInstance().readEmails[i];
                if (i != readCount - 1)
                {
                    readInfo += ",";
                }
            }
            
            HttpNetWork.GetInstance().ReadEmail(readInfo, OnUploadEmail);
        }
    }

    /// <summary>
    /// Same body as RequestUploadReadEmail but takes no parameter, so Invoke can call it by name.
    /// </summary>
    private void ReRequestUploadReadEmail()
    {
        if (UserData.GetInstance().readEmails.Count > 0)
        {
            int readCount = UserData.GetInstance().readEmails.Count;
            string readInfo = string.Empty;
            for (int i = 0; i < readCount; ++i)
            {
                readInfo += UserData.GetInstance().readEmails[i];
                if (i != readCount - 1)
                {
                    readInfo += ",";
                }
            }
            HttpNetWork.GetInstance().ReadEmail(readInfo, OnUploadEmail);
        }
    }

    /// <summary>
    /// On error the upload is retried after 0.5 s; the list is read again at retry time, so emails
    /// read in between are included. On success the cached list is cleared.
    /// </summary>
    private void OnUploadEmail(NetResponse data)
    {
        if (data.IsError)
        {
            Invoke("ReRequestUploadReadEmail", 0.5f);
        }
        else
        {
            UserData.GetInstance().ClearReadEamilChache();
        }
    }
}
