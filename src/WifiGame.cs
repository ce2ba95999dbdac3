/*
 * Runs one networked two-player archery match. Awake subscribes this component to the message
 * center. A loading message then starts a coroutine chain that builds the scene, targets, distance
 * bars, heroes, hands and the first arrow. After that, turns advance through messages such as
 * ready, wind animation over and shoot. Turn, round and score state lives in static fields of
 * OneVsOneGameConfig and RealPVPGameData, which this class reads and rewrites from server replies.
 * The local shot is uploaded, and while waiting on the opponent Update polls the server every 1.5
 * seconds. A per-shot countdown forces a timeout shot when it expires on the local turn.
 */
using DG.Tweening;
using I2.Loc;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WifiGame : MonoBehaviour
{
	/// <summary>
	/// Main camera transform. Awake adds a FollowTarget to it, and the intro tweens and turn snaps
	/// move it.
	/// </summary>
	private Transform ShootCamera;

	/// <summary>
	/// Fixed coordinates filled by RecordCameraPos. ReadyPos1 is used for the local hand and
	/// camera, and ReadyPos2 for the opponent's.
	/// </summary>
	private Vector3 StartPos;

	private Vector3 ReadyPos1;

	private Vector3 ReadyPos2;

	/// <summary>
	/// Full-body hero instances made by LoadMan, placed at x offsets of -7 and +7, and hidden again
	/// in Ruchang when the hands take over.
	/// </summary>
	[HideInInspector]
	public GameObject Hero1;

	private CombineHand combine1;

	private Breath breath1;

	/// <summary>
	/// Hand controller for the local player. Equipment comes from UserData and it is readied or
	/// timed out by the turn logic.
	/// </summary>
	private SingleHeroContrl contrl1;

	[HideInInspector]
	public GameObject Hero2;

	private CombineHand combine2;

	private Breath breath2;

	/// <summary>
	/// Hand controller for the opponent. Its equipment is looked up from the opponent's bow, sight
	/// and arrow ids.
	/// </summary>
	private OneVsOneHeroContrl contrl2;

	/// <summary>
	/// Set true once a PvpGameReady request succeeds; failed requests are retried instead.
	/// </summary>
	private bool serverGameReady;

	/// <summary>
	/// While true, Update polls the server for the opponent's data. Msg_BeginRequestPlayerData sets
	/// it and a "200" poll reply clears it.
	/// </summary>
	private bool beginRequest;

	/// <summary>
	/// Unscaled seconds accumulated toward the next 1.5 second poll. The overshoot is carried over,
	/// not discarded.
	/// </summary>
	private float counter;

	/// <summary>
	/// Instance of the scene prefab for the current entry, parented to this object.
	/// </summary>
	private GameObject cj;

	/// <summary>
	/// Local player's target, placed at x = -7 by LoadTarget. Its z is moved to the new distance
	/// each round.
	/// </summary>
	public GameObject JianBa1
	{
		get;
		private set;
	}

	/// <summary>
	/// Opponent's target, a second copy of the same prefab at x = +7.
	/// </summary>
	public GameObject JianBa2
	{
		get;
		private set;
	}

	/// <summary>
	/// Distance marker in front of the local target, kept 3 units short of it in z.
	/// </summary>
	public GameObject DisBar1
	{
		get;
		private set;
	}

	public GameObject DisBar2
	{
		get;
		private set;
	}

	/// <summary>
	/// Lets Msg_ScreenBlink fire at most once per countdown. OnWindAnimOver re-arms it.
	/// </summary>
	private bool playClock = true;

	/// <summary>
	/// Gates the shot countdown in Update. It is turned on after the wind animation and off on
	/// expiry or on a shot.
	/// </summary>
	private bool startCount;

	private int outIndex, enterIndex;

	/// <summary>
	/// Arrows spawned for the local player. A local timeout destroys and removes the newest entry.
	/// </summary>
	private List<GameObject> arrows1 = new List<GameObject>();

	/// <summary>
	/// Arrows spawned for the opponent, trimmed the same way by OppTimeOut.
	/// </summary>
	private List<GameObject> arrows2 = new List<GameObject>();

	/// <summary>
	/// Static counter bumped on every Msg_BeginRequestPlayerData, whatever the message's bool
	/// value.
	/// </summary>
	public static int request_id;

	/// <summary>
	/// Clears cached textures and resources, gives the camera a FollowTarget, then subscribes the
	/// handlers. Both Msg_ContinueGame and Msg_TurnAnimOver lead to CalWind.
	/// </summary>
	public void Awake()
	{
		SDKManager.SetChallengeEnable(false);
		UserData.GetInstance().ClearTextureCacha();
		ResourcesManager.RemoveAll();
		ShootCamera = Camera.main.transform;
		ShootCamera.gameObject.AddComponent<FollowTarget>();
		UnsafeMsgCenter.Instance.Register("Msg_Ready", OnReady);
		UnsafeMsgCenter.Instance.Register("Msg_WindAnimOver", OnWindAnimOver);
		UnsafeMsgCenter.Instance.Register("Msg_ContinueGame", CalWind);
		UnsafeMsgCenter.Instance.Register("Msg_LoadingUIExitOver", StartGame);
		UnsafeMsgCenter.Instance.Register("Msg_LoadingUIDidEnter", InitGame);
		UnsafeMsgCenter.Instance.Register("Msg_GameUIEnter", OnGameUIEnter);
		UnsafeMsgCenter.Instance.Register("Msg_TurnAnimOver", CalWind);
		UnsafeMsgCenter.Instance.Register("Msg_Shoot", OnShoot);
		UnsafeMsgCenter.Instance.Register("CLOSE_ONEVSONE", OnCloseSelf);
		UnsafeMsgCenter.Instance.Register("Msg_BeginRequestPlayerData", OnBeginRequest);
		UnsafeMsgCenter.Instance.Register("Msg_QuitRoom", OnQuitRoom);
	}

	/// <summary>
	/// Unsubscribes exactly the handlers Awake added, so the message center keeps no delegates into
	/// this destroyed object. It then destroys the camera's FollowTarget and this object.
	/// </summary>
	private void OnCloseSelf(object data)
	{
		UnityEngine.Object.Destroy(ShootCamera.GetComponent<FollowTarget>());
		UnsafeMsgCenter.Instance.Remove("Msg_Ready", OnReady);
		UnsafeMsgCenter.Instance.Remove("Msg_WindAnimOver", OnWindAnimOver);
		UnsafeMsgCenter.Instance.Remove("Msg_ContinueGame", CalWind);
		UnsafeMsgCenter.Instance.Remove("Msg_LoadingUIExitOver", StartGame);
		UnsafeMsgCenter.Instance.Remove("Msg_LoadingUIDidEnter", InitGame);
		UnsafeMsgCenter.Instance.Remove("Msg_GameUIEnter", OnGameUIEnter);
		UnsafeMsgCenter.Instance.Remove("Msg_TurnAnimOver", CalWind);
		UnsafeMsgCenter.Instance.Remove("Msg_Shoot", OnShoot);
		UnsafeMsgCenter.Instance.Remove("CLOSE_ONEVSONE", OnCloseSelf);
		UnsafeMsgCenter.Instance.Remove("Msg_BeginRequestPlayerData", OnBeginRequest);
		UnsafeMsgCenter.Instance.Remove("Msg_QuitRoom", OnQuitRoom);
		UnityEngine.Object.Destroy(gameObject);
	}

	/// <summary>
	/// The payload must be a boxed bool, or the cast throws. counter is not reset, so the first
	/// poll can come before a full 1.5 seconds.
	/// </summary>
	private void OnBeginRequest(object data)
	{
		bool flag = (bool)data;
		beginRequest = flag;
		request_id++;
	}

	/// <summary>
	/// Ignored once the match is over. Otherwise it stops the coroutines and tells the server and
	/// the heartbeat and server listeners to stop. It clears the match and opponent data and closes
	/// this scene through CLOSE_ONEVSONE. Finally it shows a one-button dialog whose button leads
	/// to OnSureQuit.
	/// </summary>
	private void OnQuitRoom(object data)
	{
		if (OneVsOneGameConfig.pvpover)
			return;
		StopAllCoroutines();
		HttpNetWork.GetInstance().QuitRoom(null);
		UnsafeMsgCenter.Instance.RunListener("Msg_StopHeartBeat", null);
		UnsafeMsgCenter.Instance.RunListener("Msg_StopServer", null);
		OneVsOneGameConfig.battleData = null;
		RealPVPGameData.oppData = null;
		// Only the player with index 1 gets a room created again automatically on the search
		// screen.
		if (RealPVPGameData.my_index == 1)
		{
			HomeSearchWindow.AutoCreateRoom = true;
		}
		UnsafeMsgCenter.Instance.RunListener("CLOSE_ONEVSONE", null);
		UIManager.Instance.ClearAllWindow();
		UIManager.Instance.PushWindow(UIWindowName.Bg, false, true, null);
		UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, delegate (BaseWindow win)
		{
			(win as TipsSingleButtonWindow).SetTipInfo(LocalizationManager.GetTermTranslation("room_dismiss"), LocalizationManager.GetTermTranslation("OK"));
			(win as TipsSingleButtonWindow).OnClickButton = OnSureQuit;
		});
	}

	/// <summary>
	/// Behind a blank window, builds the Menu prefab under the current scene root and points it at
	/// the HomeSearch view.
	/// </summary>
	private void OnSureQuit()
	{
		UIManager.Instance.PushWindow(UIWindowName.Blank, false, true, delegate (BaseWindow win)
		{
			ManagerScene.CurSceneController = (UnityEngine.Object.Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject);
			ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
			ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.HomeSearch;
		});
	}

	private void Start()
	{
		// RecordCameraPos must run first, because ResetCameraPos reads StartPos from it.
		RecordCameraPos();
		ResetCameraPos();
		OneVsOneGameConfig.GetInstance().Init();
	}

	/// <summary>
	/// Per frame, runs the shot countdown and, independently, the opponent-data polling timer. Both
	/// use unscaled time, so time-scale changes do not slow them.
	/// </summary>
	private void Update()
	{
		if (startCount)
		{
			// Countdown. On expiry it resets to the limit, forces a timeout shot only on the local
			// turn, and on either turn stops the count display and disables aiming.
			OneVsOneGameConfig.counter -= Time.unscaledDeltaTime;
			if (OneVsOneGameConfig.counter < 0f)
			{
				startCount = false;
				OneVsOneGameConfig.counter = OneVsOneGameConfig.limite;
				if (OneVsOneGameConfig.IsMyTurn())
				{
					SelfTimeOut();
				}
				UnsafeMsgCenter.Instance.RunListener("Msg_StopCount", null);
				UnsafeMsgCenter.Instance.RunListener("Msg_DisableAim", null);
			}
			else if (OneVsOneGameConfig.counter <= 5f && playClock && OneVsOneGameConfig.IsMyTurn())
			{
				playClock = false;
				UnsafeMsgCenter.Instance.RunListener("Msg_ScreenBlink", true);
			}
		}
		if (beginRequest)
		{
			counter += Time.unscaledDeltaTime;
			// Example: counter 1.49 plus a 0.02 s frame gives 1.51, so 0.01 is carried over and
			// one request is sent.
			if (counter >= 1.5f)
			{
				counter -= 1.5f;
				SendRequestPlayerData();
			}
		}
	}

	/// <summary>
	/// Runs on Msg_LoadingUIDidEnter and starts the whole asset-loading chain.
	/// </summary>
	public void InitGame(object data = null)
	{
		StartCoroutine(LoadAssets());
	}

	/// <summary>
	/// Runs on Msg_LoadingUIExitOver. The BGM event name is "BG" plus the current entry id, and
	/// then the camera intro starts.
	/// </summary>
	public void StartGame(object data = null)
	{
		string eventName = "BG" + OneVsOneGameConfig.curEntry.id;
		MicData value = new MicData(eventName, true);
		UnsafeMsgCenter.Instance.RunListener("PLAY_IngameBGM", value);
		Sight();
	}

	/// <summary>
	/// Tweens the camera over 1.5 seconds to the side of whoever shoots first: ReadyPos1 with no
	/// rotation, or ReadyPos2 with a 6 degree yaw. The game window is pushed only if the opponent
	/// data still exists, since OnQuitRoom clears it.
	/// </summary>
	private void Sight()
	{
		MicData value = new MicData("scene_start", false);
		UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", value);
		if (OneVsOneGameConfig.IsMyTurn())
		{
			ShootCamera.DOMove(ReadyPos1, 1.5f).SetEase(Ease.OutSine);
			ShootCamera.DORotate(Vector3.zero, 1.5f).SetEase(Ease.OutSine).OnComplete(delegate
			{
				if (RealPVPGameData.oppData != null)
				{
					UIManager.Instance.PushWindow(UIWindowName.WifiGame, false, true, null);
				}
			});
		}
		else
		{
			ShootCamera.DOMove(ReadyPos2, 1.5f).SetEase(Ease.OutSine);
			ShootCamera.DORotate(new Vector3(0f, 6f, 0f), 1.5f).SetEase(Ease.OutSine).OnComplete(delegate
			{
				if (RealPVPGameData.oppData != null)
				{
					UIManager.Instance.PushWindow(UIWindowName.WifiGame, false, true, null);
				}
			});
		}
	}

	public void OnGameUIEnter(object data)
	{
		Ruchang();
	}

	/// <summary>
	/// Runs when the game UI enters. It snaps the camera to the shooter's side, swaps the hero
	/// bodies for hands and announces readiness to the server. It then starts the turn animation.
	/// </summary>
	private void Ruchang()
	{
		if (OneVsOneGameConfig.IsMyTurn())
		{
			ShootCamera.localPosition = ReadyPos1;
			ShootCamera.localEulerAngles = Vector3.zero;
		}
		else
		{
			ShootCamera.localPosition = ReadyPos2;
			ShootCamera.localEulerAngles = new Vector3(0f, 6f, 0f);
			// On the opponent's turn, polling for their shot starts right away.
			UnsafeMsgCenter.Instance.RunListener("Msg_BeginRequestPlayerData", true);
		}
		Hero1.SetActive(false);
		Hero2.SetActive(false);
		OneVsOneGameConfig.Hand1.gameObject.SetActive(true);
		OneVsOneGameConfig.Hand2.gameObject.SetActive(true);
		SendGameReady();
		UnsafeMsgCenter.Instance.RunListener("Msg_ShowTurnAnim", OneVsOneGameConfig.turn);
	}

	/// <summary>
	/// The order matters. LoadTarget and LoadHand fill CurTarget1/2 and HandBreath1/2 before
	/// LoadArrow hands them to the arrow. Msg_SingleGameLoadOver is sent only after every step has
	/// finished.
	/// </summary>
	public IEnumerator LoadAssets()
	{
		yield return StartCoroutine(LoadCJ());
		yield return StartCoroutine(LoadTarget());
		yield return StartCoroutine(LoadDistance());
		yield return StartCoroutine(LoadMan());
		yield return StartCoroutine(LoadHand());
		yield return StartCoroutine(LoadArrow());
		UnsafeMsgCenter.Instance.RunListener("Msg_SingleGameLoadOver", null);
	}

	/// <summary>
	/// A missing scene prefab is skipped and loading continues without a scene.
	/// </summary>
	private IEnumerator LoadCJ()
	{
		ResourceRequest req = Resources.LoadAsync<GameObject>("prefab/cj/scene-" + OneVsOneGameConfig.curEntry.id);
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			cj = (UnityEngine.Object.Instantiate(ob) as GameObject);
			cj.transform.SetParent(transform, true);
		}
	}

	/// <summary>
	/// Sets the shared move speed from the target data, then instantiates the target prefab twice
	/// at x = -7 and x = +7. Both copies keep the prefab's y and use the distance from
	/// RealPVPGameData as z. Each Target gets the player index of its side.
	/// </summary>
	private IEnumerator LoadTarget()
	{
		float dis = RealPVPGameData.GetTargetDistance();
		GameShare.moveSpeed = RealPVPGameData.targetData.speed;
		ResourceRequest req = Resources.LoadAsync<GameObject>("prefab/Target/" + RealPVPGameData.targetData.name);
		Debug.Log("加载靶子： " + RealPVPGameData.targetData.name);
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			JianBa1 = (UnityEngine.Object.Instantiate(ob) as GameObject);
			JianBa1.transform.SetParent(transform, true);
			JianBa1.transform.position = new Vector3(-7f, JianBa1.transform.position.y, dis);
			OneVsOneGameConfig.CurTarget1 = JianBa1.GetComponent<Target>();
			OneVsOneGameConfig.CurTarget1.PlayerIndex = RealPVPGameData.my_index;
		}
		if (ob)
		{
			JianBa2 = (UnityEngine.Object.Instantiate(ob) as GameObject);
			JianBa2.transform.SetParent(transform, true);
			JianBa2.transform.position = new Vector3(7f, JianBa2.transform.position.y, dis);
			OneVsOneGameConfig.CurTarget2 = JianBa2.GetComponent<Target>();
			OneVsOneGameConfig.CurTarget2.PlayerIndex = RealPVPGameData.other_index;
		}
	}

	/// <summary>
	/// Both bars show the distance truncated to an int and are shifted 3 units short of it, added
	/// to the prefab's own position. Example: distance 30.7 gives Meter 30 and a z offset of 27.
	/// The x offsets are -5.5 and +8.5.
	/// </summary>
	private IEnumerator LoadDistance()
	{
		ResourceRequest req = Resources.LoadAsync<GameObject>("prefab/Target/DistanceBar");
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			float distance = OneVsOneGameConfig.GetTargetDistance();
			DisBar1 = (UnityEngine.Object.Instantiate(ob) as GameObject);
			DisBar1.GetComponent<DistanceBar>().Meter = (int)distance;
			DisBar1.transform.SetParent(transform, true);
			DisBar1.transform.position += new Vector3(-5.5f, 0f, (float)((int)distance - 3));
			DisBar2 = (UnityEngine.Object.Instantiate(ob) as GameObject);
			DisBar2.GetComponent<DistanceBar>().Meter = (int)distance;
			DisBar2.transform.SetParent(transform, true);
			DisBar2.transform.position += new Vector3(8.5f, 0f, (float)((int)distance - 3));
		}
	}

	/// <summary>
	/// Synchronous counterpart of LoadArrow, called from OnReady after the turn has switched. The
	/// turn holder gets a new arrow, the local equipped one or the opponent's by id, wired to that
	/// side's hand breath, target and player index.
	/// </summary>
	public void SetArrow()
	{
		string path = "prefab/arrow/arrow_" + UserData.GetInstance().GetEquipArrow();
		if (OneVsOneGameConfig.turn == RealPVPGameData.my_index)
		{
			GameObject original = Resources.Load(path) as GameObject;
			if (original)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(original) as GameObject;
				gameObject.transform.SetParent(transform, false);
				ArrowCotrl arrowCotrl = gameObject.AddComponent<ArrowCotrl>();
				arrowCotrl.HandBreath = OneVsOneGameConfig.HandBreath1;
				arrowCotrl.CurTarget = OneVsOneGameConfig.CurTarget1;
				arrowCotrl.PlayerIndex = RealPVPGameData.my_index;
				arrows1.Add(gameObject);
				gameObject.transform.position = new Vector3(0f, -5f, 0f);
			}
		}
		else
		{
			path = "prefab/arrow/arrow_" + RealPVPGameData.oppData.arrow;
			GameObject original2 = Resources.Load(path) as GameObject;
			if (original2)
			{
				GameObject gameObject2 = UnityEngine.Object.Instantiate(original2) as GameObject;
				gameObject2.transform.SetParent(transform, false);
				ArrowCotrl arrowCotrl2 = gameObject2.AddComponent<ArrowCotrl>();
				arrowCotrl2.HandBreath = OneVsOneGameConfig.HandBreath2;
				arrowCotrl2.CurTarget = OneVsOneGameConfig.CurTarget2;
				arrowCotrl2.PlayerIndex = RealPVPGameData.other_index;
				arrows2.Add(gameObject2);
				gameObject2.transform.position = new Vector3(0f, -5f, 0f);
			}
		}
	}

	/// <summary>
	/// Spawns the first arrow for whoever holds the turn, at (0, -5, 0), and records it in that
	/// side's list.
	/// </summary>
	private IEnumerator LoadArrow()
	{
		if (OneVsOneGameConfig.turn == RealPVPGameData.my_index)
		{
			string s = "prefab/arrow/arrow_" + UserData.GetInstance().GetEquipArrow();
			ResourceRequest req = Resources.LoadAsync<GameObject>(s);
			yield return req;
			UnityEngine.Object ob = req.asset;
			if (ob)
			{
				GameObject ob2 = UnityEngine.Object.Instantiate(ob) as GameObject;
				ob2.transform.SetParent(transform, false);
				ArrowCotrl c = ob2.AddComponent<ArrowCotrl>();
				c.HandBreath = OneVsOneGameConfig.HandBreath1;
				c.CurTarget = OneVsOneGameConfig.CurTarget1;
				c.PlayerIndex = RealPVPGameData.my_index;
				arrows1.Add(ob2);
				ob2.transform.position = new Vector3(0f, -5f, 0f);
			}
		}
		else
		{
			string s2 = "prefab/arrow/arrow_" + RealPVPGameData.oppData.arrow;
			ResourceRequest req2 = Resources.LoadAsync<GameObject>(s2);
			yield return req2;
			UnityEngine.Object ob = req2.asset;
			if (ob)
			{
				GameObject ob2 = UnityEngine.Object.Instantiate(ob) as GameObject;
				ob2.transform.SetParent(transform, false);
				ArrowCotrl c = ob2.AddComponent<ArrowCotrl>();
				c.HandBreath = OneVsOneGameConfig.HandBreath2;
				c.CurTarget = OneVsOneGameConfig.CurTarget2;
				c.PlayerIndex = RealPVPGameData.other_index;
				arrows2.Add(ob2);
				ob2.transform.position = new Vector3(0f, -5f, 0f);
			}
		}
	}

	/// <summary>
	/// Builds two hands from the same bones prefab, and both need a child named "bones". Both start
	/// inactive, Ruchang shows them, and OnWindAnimOver readies them.
	/// </summary>
	private IEnumerator LoadHand()
	{
		string s = "prefab/hero/bones";
		ResourceRequest req = Resources.LoadAsync<GameObject>(s);
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			GameObject hero = UnityEngine.Object.Instantiate(ob) as GameObject;
			contrl1 = hero.AddComponent<SingleHeroContrl>();
			contrl1.SetEquipInfo(UserData.GetInstance().GetEquipBowData(), UserData.GetInstance().GetEquipSightData(), UserData.GetInstance().GetEquipArrowData());
			OneVsOneGameConfig.Hand1 = hero.transform;
			OneVsOneGameConfig.Hand1.SetParent(transform, true);
			OneVsOneGameConfig.Hand1.localEulerAngles = Vector3.zero;
			OneVsOneGameConfig.Hand1.localPosition = ReadyPos1;
			OneVsOneGameConfig.Hand1.localScale = Vector3.one;
			OneVsOneGameConfig.HandBreath1 = OneVsOneGameConfig.Hand1.Find("bones").GetComponent<Breath>();
			combine1 = OneVsOneGameConfig.Hand1.Find("bones").GetComponent<CombineHand>();
			combine1.ArrowSkin = "prefab/arrow/arrow_" + UserData.GetInstance().GetEquipArrow();
			combine1.BowSkin = "prefab/bow/gong_" + UserData.GetInstance().GetEquipBow();
			combine1.SightSkin = "prefab/miaozhun/maozhun_" + UserData.GetInstance().GetEquipSight();
			hero.SetActive(false);
		}
		if ((bool)ob)
		{
			GameObject hero2 = UnityEngine.Object.Instantiate(ob) as GameObject;
			contrl2 = hero2.AddComponent<OneVsOneHeroContrl>();
			// The opponent's equipment records are keyed as id * 100 + 1, so bow id 3 reads key
			// 301. The dictionary indexer throws if the key is absent.
			BowLevel bowData = GameData.GetInstance().BowLevelDic[RealPVPGameData.oppData.bow * 100 + 1];
			SightLevel sightData = GameData.GetInstance().SightLevelDic[RealPVPGameData.oppData.sight * 100 + 1];
			ArrowLevel arrowData = GameData.GetInstance().ArrowLevelDic[RealPVPGameData.oppData.arrow * 100 + 1];
			contrl2.SetEquipInfo(bowData, sightData, arrowData);
			OneVsOneGameConfig.Hand2 = hero2.transform;
			OneVsOneGameConfig.Hand2.SetParent(transform, true);
			OneVsOneGameConfig.Hand2.localEulerAngles = Vector3.zero;
			OneVsOneGameConfig.Hand2.localPosition = ReadyPos2;
			OneVsOneGameConfig.Hand2.localScale = Vector3.one;
			OneVsOneGameConfig.HandBreath2 = OneVsOneGameConfig.Hand2.Find("bones").GetComponent<Breath>();
			combine2 = OneVsOneGameConfig.Hand2.Find("bones").GetComponent<CombineHand>();
			combine2.ArrowSkin = "prefab/arrow/arrow_" + RealPVPGameData.oppData.arrow;
			combine2.BowSkin = "prefab/bow/gong_" + RealPVPGameData.oppData.bow;
			combine2.SightSkin = "prefab/miaozhun/maozhun_" + RealPVPGameData.oppData.sight;
			hero2.SetActive(false);
		}
	}

	/// <summary>
	/// Both heroes come from the hero_1 prefab and are shifted -7 and +7 in x from the prefab
	/// position.
	/// </summary>
	private IEnumerator LoadMan()
	{
		string s = "prefab/hero/hero_" + 1;
		ResourceRequest req = Resources.LoadAsync<GameObject>(s);
		yield return req;
		Hero1 = (UnityEngine.Object.Instantiate(req.asset) as GameObject);
		if (Hero1)
		{
			Hero1.SetActive(true);
			Hero1.transform.SetParent(transform, true);
			Hero1.transform.position += new Vector3(-7f, 0f, 0f);
		}
		Hero2 = (UnityEngine.Object.Instantiate(req.asset) as GameObject);
		if (Hero2)
		{
			Hero2.SetActive(true);
			Hero2.transform.SetParent(transform, true);
			Hero2.transform.position += new Vector3(7f, 0f, 0f);
		}
	}

	/// <summary>
	/// Stops the countdown for either side's shot. Only the local player's shot is uploaded; the
	/// opponent's arrives through polling.
	/// </summary>
	private void OnShoot(object data)
	{
		startCount = false;
		if (OneVsOneGameConfig.IsMyTurn())
		{
			SendGameGrade();
		}
	}

	/// <summary>
	/// Resets the camera follow and both hands after a shot resolves. Unless the match is over, it
	/// then advances the turn and spawns the next arrow for the new turn holder.
	/// </summary>
	public void OnReady(object data)
	{
		ShootCamera.GetComponent<FollowTarget>().StopLook();
		ShootCamera.GetComponent<FollowTarget>().ResetPos();
		contrl1.ResetPos();
		contrl2.ResetPos();
		if (OneVsOneGameConfig.pvpover)
		{
			return;
		}
		NextShot();
		SetArrow();
	}

	/// <summary>
	/// The round is 1-based, so round 1 reads oneRoundStates[0]. The sign sets the direction: for
	/// example -2.5 gives Wind 2.5 and WindDir 0. Zero also gives WindDir 0.
	/// </summary>
	private void CalWind(object data = null)
	{
		float speed = RealPVPGameData.oneRoundStates[OneVsOneGameConfig.round - 1].speed;
		OneVsOneGameConfig.GetInstance().Wind = Mathf.Abs(speed);
		if (speed > 0f)
		{
			OneVsOneGameConfig.GetInstance().WindDir = 1;
		}
		else
		{
			OneVsOneGameConfig.GetInstance().WindDir = 0;
		}
		UnsafeMsgCenter.Instance.RunListener("Msg_ShowWindAnim", null);
	}

	/// <summary>
	/// Readies the shooter's hand and un-readies the other one. It clears the last hit and grade,
	/// then restarts the countdown at the limit with the blink re-armed.
	/// </summary>
	public void OnWindAnimOver(object data = null)
	{
		if (OneVsOneGameConfig.IsMyTurn())
		{
			Debug.Log("风动画完了，现在轮到我了！！！！！！！！！！！");
			contrl1.Ready();
			contrl2.UnReady();
		}
		else
		{
			Debug.Log("风动画完了，现在轮到对手了！！！！！！！！！！！");
			contrl2.Ready();
			contrl1.UnReady();
		}
		GameShare.HitCollider = false;
		OneVsOneGameConfig.CurGrade = 0;
		OneVsOneGameConfig.CurTarget1.HitSurface = null;
		OneVsOneGameConfig.CurTarget2.HitSurface = null;
		OneVsOneGameConfig.counter = OneVsOneGameConfig.limite;
		playClock = true;
		startCount = true;
		OneVsOneGameConfig.counter = OneVsOneGameConfig.limite;
		UnsafeMsgCenter.Instance.RunListener("Msg_StartCount", null);
	}

	/// <summary>
	/// Fixed camera coordinates: the intro start point, then the local and opponent ready points.
	/// </summary>
	public void RecordCameraPos()
	{
		StartPos = new Vector3(12f, 5f, -1.01f);
		ReadyPos1 = new Vector3(-6.96f, 1.6917f, -0.3627f);
		ReadyPos2 = new Vector3(6.83f, 1.7f, -0.24f);
	}

	/// <summary>
	/// Puts the camera at the intro start pose that Sight tweens away from.
	/// </summary>
	public void ResetCameraPos()
	{
		ShootCamera.position = StartPos;
		ShootCamera.localEulerAngles = new Vector3(9.88f, -4f, 0f);
	}

	private void NextShot()
	{
		NextTurn();
		OneVsOneGameConfig.counter = OneVsOneGameConfig.limite;
	}

	/// <summary>
	/// Alternates the turn between the two player indices and counts shots within the round. Round
	/// 4 ends after 2 shots; every other round ends after 4 and also sends Msg_SetChange. Example:
	/// round 2 with turnCount going 3 to 4 resets to 0 and moves to round 3.
	/// </summary>
	private void NextTurn()
	{
		OneVsOneGameConfig.turnCount++;
		if (OneVsOneGameConfig.IsMyTurn())
			OneVsOneGameConfig.turn = RealPVPGameData.other_index;
		else
			OneVsOneGameConfig.turn = RealPVPGameData.my_index;

		if (OneVsOneGameConfig.round == 4)
		{
			if (OneVsOneGameConfig.turnCount == 2)
			{
				OneVsOneGameConfig.turnCount = 0;
				OneVsOneGameConfig.round++;
				OneVsOneGameConfig.roundIncreaed = true;
			}
		}
		else if (OneVsOneGameConfig.turnCount == 4)
		{
			OneVsOneGameConfig.turnCount = 0;
			OneVsOneGameConfig.round++;
			OneVsOneGameConfig.roundIncreaed = true;
			UnsafeMsgCenter.Instance.RunListener("Msg_SetChange", null);
		}
		// Once the match is over nothing more happens here: no ready call, no turn animation, no
		// target move.
		if (!OneVsOneGameConfig.pvpover)
		{
			if (OneVsOneGameConfig.roundIncreaed)
			{
				OneVsOneGameConfig.roundIncreaed = false;
				SendGameReady();
			}
			UnsafeMsgCenter.Instance.RunListener("Msg_ShowTurnAnim", OneVsOneGameConfig.turn);
		}
		else
		{
			return;
		}
		// Before round 5, moves both targets and bars to the new round's distance. X is kept for
		// all four, target y is kept, bars are set to y 0 and stay 3 short in z.
		if (OneVsOneGameConfig.round < 5)
		{
			float targetDistance = OneVsOneGameConfig.GetTargetDistance();
			JianBa1.transform.position = new Vector3(JianBa1.transform.position.x, JianBa1.transform.position.y, targetDistance);
			JianBa2.transform.position = new Vector3(JianBa2.transform.position.x, JianBa2.transform.position.y, targetDistance);
			DisBar1.transform.position = new Vector3(DisBar1.transform.position.x, 0f, targetDistance - 3f);
			DisBar2.transform.position = new Vector3(DisBar2.transform.position.x, 0f, targetDistance - 3f);
			DisBar1.GetComponent<DistanceBar>().SetMeter((int)targetDistance);
			DisBar2.GetComponent<DistanceBar>().SetMeter((int)targetDistance);
		}
	}

	/// <summary>
	/// OnGameReady retries this after 0.5 s on error. It calls it by name through Invoke, so
	/// renaming it breaks the retry.
	/// </summary>
	private void SendGameReady()
	{
		HttpNetWork.GetInstance().PvpGameReady(OnGameReady);
	}

	/// <summary>
	/// Uploads the local shot. "shoot" is the 1-based shot number from LogicTurnCount. The record
	/// is read from Player1Grades at round - 1 and TurnIndex(turnCount + 1, my_index). It is
	/// retried by name from OnUploadOneShootGrade.
	/// </summary>
	private void SendGameGrade()
	{
		OneRoundShotDataPvP oneRoundShotDataPvP = new OneRoundShotDataPvP
		{
			playerIndex = RealPVPGameData.my_index,
			round = OneVsOneGameConfig.LogicRound,
			shoot = OneVsOneGameConfig.LogicTurnCount + 1,
			shootData = null
		};
		OneRoundShotDataPvP oneRoundShotDataPvP2 = oneRoundShotDataPvP;
		oneRoundShotDataPvP2.shootData = OneVsOneGameConfig.Player1Grades[OneVsOneGameConfig.round - 1][OneVsOneGameConfig.TurnIndex(OneVsOneGameConfig.turnCount + 1, RealPVPGameData.my_index)];
		HttpNetWork.GetInstance().UploadOneShotGrade(oneRoundShotDataPvP2, OnUploadOneShootGrade);
	}

	/// <summary>
	/// Sends the same shot payload as SendGameGrade, but asks for the opponent's data. Update calls
	/// it every 1.5 s while polling.
	/// </summary>
	private void SendRequestPlayerData()
	{
		OneRoundShotDataPvP oneRoundShotDataPvP = new OneRoundShotDataPvP
		{
			playerIndex = RealPVPGameData.my_index,
			round = OneVsOneGameConfig.LogicRound,
			shoot = OneVsOneGameConfig.LogicTurnCount + 1,
			shootData = null
		};
		OneRoundShotDataPvP oneRoundShotDataPvP2 = oneRoundShotDataPvP;
		oneRoundShotDataPvP2.shootData = OneVsOneGameConfig.Player1Grades[OneVsOneGameConfig.round - 1][OneVsOneGameConfig.TurnIndex(OneVsOneGameConfig.turnCount + 1, RealPVPGameData.my_index)];
		HttpNetWork.GetInstance().GetOtherPlayerData(oneRoundShotDataPvP2, OnGetPlayerData);
	}

	private void OnGameReady(NetResponse data)
	{
		if (data.IsError)
		{
			Invoke("SendGameReady", 0.5f);
		}
		else
		{
			serverGameReady = true;
		}
	}

	/// <summary>
	/// A transport error re-sends after 1 s. Otherwise it stores the reply, the opponent's scores,
	/// the server shot count and the local game-over flag. It then acts on the reply code.
	/// </summary>
	private void OnUploadOneShootGrade(NetResponse data)
	{
		if (data.IsError)
		{
			Invoke("SendGameGrade", 1f);
			Debug.Log("上传错误，重新上传！！！！！！！！！！！");
			return;
		}
		PlayerDataWrapper playerDataWrapper = JsonMapper.ToObject<PlayerDataWrapper>(data.Data);
		OneVsOneGameConfig.battleData = playerDataWrapper.data;
		OneVsOneGameConfig.Player2Grades = playerDataWrapper.data.otherPlayer.score;
		OneVsOneGameConfig.LogicTurnCount = playerDataWrapper.data.currentShoot;
		OneVsOneGameConfig.pvpover = playerDataWrapper.data.self.isGameOver;
		// A count of 4 or more closes the logical round. totalRounds keeps the finished round if
		// the match is over, otherwise the next one. Example: LogicRound 2 and not over gives
		// LogicRound 3 and totalRounds 3.
		if (OneVsOneGameConfig.LogicTurnCount >= 4)
		{
			if (OneVsOneGameConfig.pvpover)
			{
				OneVsOneGameConfig.totalRounds = OneVsOneGameConfig.LogicRound;
			}
			OneVsOneGameConfig.LogicRound++;
			OneVsOneGameConfig.LogicTurnCount = 0;
			if (!OneVsOneGameConfig.pvpover)
			{
				OneVsOneGameConfig.totalRounds = OneVsOneGameConfig.LogicRound;
			}
		}
		else
		{
			OneVsOneGameConfig.totalRounds = OneVsOneGameConfig.LogicRound;
		}
		// "1003" adopts the server's scores and runs a local timeout, which uploads again. "1004"
		// adopts the scores and resyncs the round and turn. "200" starts polling unless the match
		// is over. Any other code retries after 1 s.
		if (playerDataWrapper.code == "1003")
		{
			OneVsOneGameConfig.Player1Grades = playerDataWrapper.data.self.score;
			OneVsOneGameConfig.Player1WonSet = playerDataWrapper.data.self.bigScore;
			OneVsOneGameConfig.Player2WonSet = playerDataWrapper.data.otherPlayer.bigScore;
			SelfTimeOut();
		}
		else if (playerDataWrapper.code == "1004")
		{
			OneVsOneGameConfig.Player1Grades = playerDataWrapper.data.self.score;
			OneVsOneGameConfig.Player1WonSet = playerDataWrapper.data.self.bigScore;
			OneVsOneGameConfig.Player2WonSet = playerDataWrapper.data.otherPlayer.bigScore;
			SetToStateOnUpload();
		}
		else if (playerDataWrapper.code == "200")
		{
			if (!OneVsOneGameConfig.pvpover)
			{
				UnsafeMsgCenter.Instance.RunListener("Msg_BeginRequestPlayerData", true);
			}
		}
		else
		{
			Debug.Log("上传错误，重新上传！！！！！！！！！！！" + playerDataWrapper.code);
			Invoke("SendGameGrade", 1f);
		}
	}

	/// <summary>
	/// Error replies are ignored, and polling keeps retrying because beginRequest stays set. The
	/// server shot number is stored 0-based here, and game over is taken from the opponent's flag.
	/// </summary>
	private void OnGetPlayerData(NetResponse data)
	{
		if (!data.IsError)
		{
			PlayerDataWrapper playerDataWrapper = JsonMapper.ToObject<PlayerDataWrapper>(data.Data);
			OneVsOneGameConfig.battleData = playerDataWrapper.data;
			OneVsOneGameConfig.Player2Grades = playerDataWrapper.data.otherPlayer.score;
			OneVsOneGameConfig.LogicTurnCount = playerDataWrapper.data.currentShoot - 1;
			OneVsOneGameConfig.LogicRound = playerDataWrapper.data.currentRound;
			OneVsOneGameConfig.pvpover = playerDataWrapper.data.otherPlayer.isGameOver;
			if (playerDataWrapper.code == "1004")
			{
				OneVsOneGameConfig.Player1WonSet = playerDataWrapper.data.self.bigScore;
				OneVsOneGameConfig.Player2WonSet = playerDataWrapper.data.otherPlayer.bigScore;
				OneVsOneGameConfig.Player1Grades = playerDataWrapper.data.self.score;
				SetToStateOnUpload();
			}
			else if (playerDataWrapper.code == "1006")
			{
				OppTimeOut();
			}
			else
			{
				// A "201" reply changes nothing further, and polling continues.
				if (playerDataWrapper.code == "201")
				{
					return;
				}
				if (playerDataWrapper.code == "200")
				{
					// Locates the opponent's latest shot. The shot number is num = (currentRound -
					// 1) * 4 + currentShoot - 2, the set is num / 4, and (num % 4) / 2 picks the
					// entry. Example: round 2, shoot 3 gives num 5, set 1, entry 0, and
					// totalRounds 2.
					int num = 0;
					int num2 = 0;
					int num3 = 0;
					num = (playerDataWrapper.data.currentRound - 1) * 4 + playerDataWrapper.data.currentShoot - 2;
					num2 = num / 4;
					num3 = num % 4;
					num3 /= 2;
					OneVsOneGameConfig.totalRounds = num2 + 1;
					if (!playerDataWrapper.data.otherPlayer.score[num2][num3].valid)
					{
						OppTimeOut();
					}
					// An invalid record means the opponent timed out. In either case polling stops
					// and Msg_PlayerDataGot is broadcast.
					beginRequest = false;
					UnsafeMsgCenter.Instance.RunListener("Msg_PlayerDataGot", null);
				}
			}
		}
	}

	/// <summary>
	/// Un-readies both hands, plays the local timeout and destroys the unshot arrow. It records an
	/// invalid shot with -1 fields and uploads it like a normal shot.
	/// </summary>
	private void SelfTimeOut()
	{
		contrl1.UnReady();
		contrl2.UnReady();
		contrl1.TimeOut();
		UnityEngine.Object.Destroy(arrows1[arrows1.Count - 1]);
		arrows1.RemoveAt(arrows1.Count - 1);
		OneShotData oneShotData = new OneShotData();
		oneShotData.valid = false;
		oneShotData.result = -1;
		oneShotData.distance = -1f;
		oneShotData.angle = -1f;
		OneVsOneGameConfig.SetCurrentGrade(oneShotData);
		SendGameGrade();
		ShootCamera.GetComponent<FollowTarget>().TimeOutMove();
	}

	/// <summary>
	/// Mirrors SelfTimeOut for the opponent but records and uploads nothing, since their scores
	/// come from the server.
	/// </summary>
	private void OppTimeOut()
	{
		contrl1.UnReady();
		contrl2.UnReady();
		contrl2.TimeOut();
		UnityEngine.Object.Destroy(arrows2[arrows2.Count - 1]);
		arrows2.RemoveAt(arrows2.Count - 1);
		ShootCamera.GetComponent<FollowTarget>().TimeOutMove();
	}

	/// <summary>
	/// Resyncs the local turn counter, which is 0-based, and the round from battleData. Callers
	/// must store the reply in battleData first.
	/// </summary>
	private void SetToStateOnUpload()
	{
		int num = OneVsOneGameConfig.battleData.currentShoot;
		int num2 = OneVsOneGameConfig.battleData.currentRound;
		OneVsOneGameConfig.turnCount = num - 1;
		OneVsOneGameConfig.round = num2;
	}

	public void OnApplicationFocus(bool focus)
	{
	}

	public void OnApplicationPause(bool pauseStatus)
	{
	}
}
