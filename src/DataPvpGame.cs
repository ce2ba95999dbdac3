/*
 * Runs a one-versus-one archery match in which the local player shoots as player 1 and the
 * opponent, whose equipment and per-round wind come from OneVsOneGameConfig.oppRecordData, shoots
 * as player 2. Awake subscribes to message-center events, and those messages drive the flow:
 * loading UI entry starts asset loading, loading UI exit plays music and the camera intro, game UI
 * entry swaps heroes for hands and shows the turn animation, turn or continue messages compute
 * wind, and the end of the wind animation arms the shot timer. Update counts the timer down and
 * times out the current shooter, while Msg_Shoot stops it and Msg_Ready advances turn and round
 * and spawns the next arrow. Match state such as turn, round, counter, targets and hands lives in
 * static OneVsOneGameConfig members shared with the other listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

public class DataPvpGame : MonoBehaviour
{
	/// <summary>
	/// Handlers registered here are removed only in OnCloseSelf; OnDestroy does nothing, so closing
	/// is expected to go through the CLOSE_ONEVSONE message.
	/// </summary>
	public void Awake()
	{
		SDKManager.SetChallengeEnable(false);
		// Caches are emptied before any of this scene's prefabs are loaded, so the loads below
		// start from a cleared resource state.
		UserData.GetInstance().ClearTextureCacha();
		ResourcesManager.RemoveAll();
		// The main camera is driven as the shooter's view; the FollowTarget added here is removed
		// again in OnCloseSelf.
		this.ShootCamera = Camera.main.transform;
		this.ShootCamera.gameObject.AddComponent<FollowTarget>();
		UnsafeMsgCenter.Instance.Register("Msg_Ready", new funmsg(this.OnReady));
		UnsafeMsgCenter.Instance.Register("Msg_WindAnimOver", new funmsg(this.OnWindAnimOver));
		// Both Msg_ContinueGame and Msg_TurnAnimOver lead to a wind roll, so each new turn gets
		// its wind from the recorded round data.
		UnsafeMsgCenter.Instance.Register("Msg_ContinueGame", new funmsg(this.CalWind));
		UnsafeMsgCenter.Instance.Register("Msg_LoadingUIExitOver", new funmsg(this.StartGame));
		UnsafeMsgCenter.Instance.Register("Msg_LoadingUIDidEnter", new funmsg(this.InitGame));
		UnsafeMsgCenter.Instance.Register("Msg_GameUIEnter", new funmsg(this.OnGameUIEnter));
		UnsafeMsgCenter.Instance.Register("Msg_TurnAnimOver", new funmsg(this.CalWind));
		UnsafeMsgCenter.Instance.Register("Msg_Shoot", new funmsg(this.OnShoot));
		UnsafeMsgCenter.Instance.Register("CLOSE_ONEVSONE", new funmsg(this.OnCloseSelf));
	}

	public void OnDestroy()
	{
	}

	/// <summary>
	/// Mirrors Awake: drops the camera follower, removes every handler Awake added, then destroys
	/// this GameObject, which also destroys the scene, targets, bars, heroes, hands and arrows
	/// parented under it.
	/// </summary>
	private void OnCloseSelf(object data)
	{
		UnityEngine.Object.Destroy(this.ShootCamera.GetComponent<FollowTarget>());
		UnsafeMsgCenter.Instance.Remove("Msg_Ready", new funmsg(this.OnReady));
		UnsafeMsgCenter.Instance.Remove("Msg_WindAnimOver", new funmsg(this.OnWindAnimOver));
		UnsafeMsgCenter.Instance.Remove("Msg_ContinueGame", new funmsg(this.CalWind));
		UnsafeMsgCenter.Instance.Remove("Msg_LoadingUIExitOver", new funmsg(this.StartGame));
		UnsafeMsgCenter.Instance.Remove("Msg_LoadingUIDidEnter", new funmsg(this.InitGame));
		UnsafeMsgCenter.Instance.Remove("Msg_GameUIEnter", new funmsg(this.OnGameUIEnter));
		UnsafeMsgCenter.Instance.Remove("Msg_TurnAnimOver", new funmsg(this.CalWind));
		UnsafeMsgCenter.Instance.Remove("Msg_Shoot", new funmsg(this.OnShoot));
		UnsafeMsgCenter.Instance.Remove("CLOSE_ONEVSONE", new funmsg(this.OnCloseSelf));
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Runs after Awake: fixes the camera poses, puts the camera at the intro pose, and sets the
	/// local player to index 1 and the opponent to 2 before the config is initialised.
	/// </summary>
	private void Start()
	{
		this.RecordCameraPos();
		this.ResetCameraPos();
		RealPVPGameData.first_index = 1;
		RealPVPGameData.my_index = 1;
		RealPVPGameData.other_index = 2;
		OneVsOneGameConfig.GetInstance().Init();
	}

	/// <summary>
	/// Counts the shot timer down in unscaled time, so changes to Time.timeScale do not slow it.
	/// Once the counter goes below zero the timer stops, resets to limite and the shooter whose
	/// turn it is times out; the early return skips the blink check for that frame.
	/// </summary>
	private void Update()
	{
		if (this.startCount)
		{
			OneVsOneGameConfig.counter -= Time.unscaledDeltaTime;
			if (OneVsOneGameConfig.counter < 0f)
			{
				this.startCount = false;
				OneVsOneGameConfig.counter = OneVsOneGameConfig.limite;
				if (OneVsOneGameConfig.IsMyTurn())
				{
					this.SelfTimeOut();
				}
				else
				{
					this.OppTimeOut();
				}
				UnsafeMsgCenter.Instance.RunListener("Msg_StopCount", null);
				UnsafeMsgCenter.Instance.RunListener("Msg_DisableAim", null);
				return;
			}
			// playClock makes the blink a one-shot per turn; with limite at 20 the blink fires
			// once the counter reaches 5 or less on the local player's turn, and OnWindAnimOver
			// re-arms it.
			if (OneVsOneGameConfig.counter <= 5f && this.playClock && OneVsOneGameConfig.IsMyTurn())
			{
				this.playClock = false;
				UnsafeMsgCenter.Instance.RunListener("Msg_ScreenBlink", true);
			}
		}
	}

	public void InitGame(object data = null)
	{
		base.StartCoroutine(this.LoadAssets());
	}

	/// <summary>
	/// Loads in a fixed order because later steps read earlier results: LoadArrow needs
	/// CurTarget1/2 from LoadTarget and HandBreath1/2 from LoadHand. Msg_SingleGameLoadOver is sent
	/// only after all six steps finish.
	/// </summary>
	public IEnumerator LoadAssets()
	{
		yield return base.StartCoroutine(this.LoadCJ());
		yield return base.StartCoroutine(this.LoadTarget());
		yield return base.StartCoroutine(this.LoadDistance());
		yield return base.StartCoroutine(this.LoadMan());
		yield return base.StartCoroutine(this.LoadHand());
		yield return base.StartCoroutine(this.LoadArrow());
		UnsafeMsgCenter.Instance.RunListener("Msg_SingleGameLoadOver", null);
		yield break;
	}

	private IEnumerator LoadCJ()
	{
		// The scene prefab is chosen by the current entry id; if it is missing, cj stays null and
		// loading continues.
		ResourceRequest req = Resources.LoadAsync<GameObject>("prefab/cj/scene-" + OneVsOneGameConfig.curEntry.id);
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			this.cj = UnityEngine.Object.Instantiate<GameObject>(ob);
			this.cj.transform.parent = base.transform;
		}
		yield break;
	}

	/// <summary>
	/// One target prefab, named by the opponent record, is instantiated twice: player 1's at x = -7
	/// and player 2's at x = 7, both at depth z equal to the target distance. The record's target
	/// speed goes to GameShare.moveSpeed.
	/// </summary>
	private IEnumerator LoadTarget()
	{
		float dis = OneVsOneGameConfig.GetTargetDistance();
		GameShare.moveSpeed = OneVsOneGameConfig.oppRecordData.target.speed;
		ResourceRequest req = Resources.LoadAsync<GameObject>("prefab/Target/" + OneVsOneGameConfig.oppRecordData.target.name);
		Debug.Log(OneVsOneGameConfig.oppRecordData.target.name);
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			this.JianBa1 = UnityEngine.Object.Instantiate<GameObject>(ob);
			this.JianBa1.transform.parent = base.transform;
			this.JianBa1.transform.position = new Vector3(-7f, this.JianBa1.transform.position.y, dis);
			OneVsOneGameConfig.CurTarget1 = this.JianBa1.GetComponent<Target>();
			OneVsOneGameConfig.CurTarget1.PlayerIndex = 1;
		}
		if (ob)
		{
			this.JianBa2 = UnityEngine.Object.Instantiate<GameObject>(ob);
			this.JianBa2.transform.parent = base.transform;
			this.JianBa2.transform.position = new Vector3(7f, this.JianBa2.transform.position.y, dis);
			OneVsOneGameConfig.CurTarget2 = this.JianBa2.GetComponent<Target>();
			OneVsOneGameConfig.CurTarget2.PlayerIndex = 2;
		}
		yield break;
	}

	/// <summary>
	/// Two distance bars are offset from the prefab's own position by x = -5.5 and x = 8.5. The
	/// distance is truncated for both the label and the depth, so 30.8 gives Meter 30 and a z
	/// offset of 27.
	/// </summary>
	private IEnumerator LoadDistance()
	{
		ResourceRequest req = Resources.LoadAsync<GameObject>("prefab/Target/DistanceBar");
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			float distanceMeter = OneVsOneGameConfig.GetTargetDistance();
			this.DisBar1 = UnityEngine.Object.Instantiate<GameObject>(ob);
			this.DisBar1.GetComponent<DistanceBar>().Meter = (int)distanceMeter;
			this.DisBar1.transform.parent = base.transform;
			this.DisBar1.transform.position += new Vector3(-5.5f, 0f, (float)((int)distanceMeter - 3));
			this.DisBar2 = UnityEngine.Object.Instantiate<GameObject>(ob);
			this.DisBar2.GetComponent<DistanceBar>().Meter = (int)distanceMeter;
			this.DisBar2.transform.parent = base.transform;
			this.DisBar2.transform.position += new Vector3(8.5f, 0f, (float)((int)distanceMeter - 3));
		}
		yield break;
	}

	/// <summary>
	/// Synchronous counterpart of LoadArrow, used from OnReady after NextShot has already flipped
	/// the turn. The new arrow goes to the shooter now on turn: the local equipped arrow for player
	/// 1, the opponent's recorded arrow for player 2. It is parked at world (0, -5, 0) and appended
	/// to arrows1 or arrows2, where a timeout removes the last entry.
	/// </summary>
	public void SetArrow()
	{
		string path = "prefab/arrow/arrow_" + UserData.GetInstance().GetEquipArrow();
		if (OneVsOneGameConfig.turn == 1)
		{
			GameObject gameObject = Resources.Load(path) as GameObject;
			if (gameObject)
			{
				GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject);
				gameObject2.transform.SetParent(base.transform, false);
				ArrowCotrl arrowCotrl = gameObject2.AddComponent<ArrowCotrl>();
				arrowCotrl.HandBreath = OneVsOneGameConfig.HandBreath1;
				arrowCotrl.CurTarget = OneVsOneGameConfig.CurTarget1;
				arrowCotrl.PlayerIndex = 1;
				this.arrows1.Add(gameObject2);
				gameObject2.transform.position = new Vector3(0f, -5f, 0f);
			}
		}
		else
		{
			path = "prefab/arrow/arrow_" + OneVsOneGameConfig.oppRecordData.opp_info.arrow;
			GameObject gameObject = Resources.Load(path) as GameObject;
			if (gameObject)
			{
				GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject);
				gameObject2.transform.SetParent(base.transform, false);
				ArrowCotrl arrowCotrl = gameObject2.AddComponent<ArrowCotrl>();
				arrowCotrl.HandBreath = OneVsOneGameConfig.HandBreath2;
				arrowCotrl.CurTarget = OneVsOneGameConfig.CurTarget2;
				arrowCotrl.PlayerIndex = 2;
				this.arrows2.Add(gameObject2);
				gameObject2.transform.position = new Vector3(0f, -5f, 0f);
			}
		}
	}

	/// <summary>
	/// Spawns the first arrow for whichever player holds the turn when loading runs, wired to that
	/// player's breath component and target, exactly as SetArrow does later.
	/// </summary>
	private IEnumerator LoadArrow()
	{
		if (OneVsOneGameConfig.turn == 1)
		{
			string path = "prefab/arrow/arrow_" + UserData.GetInstance().GetEquipArrow();
			ResourceRequest req = Resources.LoadAsync<GameObject>(path);
			yield return req;
			UnityEngine.Object asset = req.asset;
			if (asset)
			{
				GameObject gameObject2 = UnityEngine.Object.Instantiate(asset) as GameObject;
				gameObject2.transform.SetParent(base.transform, false);
				ArrowCotrl arrowCotrl = gameObject2.AddComponent<ArrowCotrl>();
				arrowCotrl.HandBreath = OneVsOneGameConfig.HandBreath1;
				arrowCotrl.CurTarget = OneVsOneGameConfig.CurTarget1;
				arrowCotrl.PlayerIndex = 1;
				this.arrows1.Add(gameObject2);
				gameObject2.transform.position = new Vector3(0f, -5f, 0f);
			}
		}
		else
		{
			string path = "prefab/arrow/arrow_" + OneVsOneGameConfig.oppRecordData.opp_info.arrow;
			ResourceRequest req2 = Resources.LoadAsync<GameObject>(path);
			yield return req2;
			UnityEngine.Object asset2 = req2.asset;
			if (asset2)
			{
				GameObject gameObject3 = UnityEngine.Object.Instantiate(asset2) as GameObject;
				gameObject3.transform.SetParent(base.transform, false);
				ArrowCotrl arrowCotrl2 = gameObject3.AddComponent<ArrowCotrl>();
				arrowCotrl2.HandBreath = OneVsOneGameConfig.HandBreath2;
				arrowCotrl2.CurTarget = OneVsOneGameConfig.CurTarget2;
				arrowCotrl2.PlayerIndex = 2;
				this.arrows2.Add(gameObject3);
				gameObject3.transform.position = new Vector3(0f, -5f, 0f);
			}
		}
		yield break;
	}

	/// <summary>
	/// A single bones prefab becomes both hands. Player 1's gets SingleHeroContrl with the local
	/// equipment; player 2's gets OneVsOneHeroContrl with level-1 data for the opponent's items.
	/// Both start inactive until Ruchang shows them.
	/// </summary>
	private IEnumerator LoadHand()
	{
		string path = "prefab/hero/bones";
		ResourceRequest req = Resources.LoadAsync<GameObject>(path);
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(ob);
			this.contrl1 = gameObject.AddComponent<SingleHeroContrl>();
			// The bows, sights and arrows of player 1 come from the local user's equipped items,
			// unlike player 2's, which come from the opponent record.
			this.contrl1.SetEquipInfo(UserData.GetInstance().GetEquipBowData(), UserData.GetInstance().GetEquipSightData(), UserData.GetInstance().GetEquipArrowData());
			OneVsOneGameConfig.Hand1 = gameObject.transform;
			OneVsOneGameConfig.Hand1.SetParent(base.transform, true);
			OneVsOneGameConfig.Hand1.localEulerAngles = Vector3.zero;
			// The hand is placed at the same local position the camera takes in Ruchang, so the
			// camera looks from the hand. ReadyPos1 and ReadyPos2 are set in Start by
			// RecordCameraPos and are zero until then.
			OneVsOneGameConfig.Hand1.localPosition = this.ReadyPos1;
			OneVsOneGameConfig.Hand1.localScale = Vector3.one;
			OneVsOneGameConfig.HandBreath1 = OneVsOneGameConfig.Hand1.Find("bones").GetComponent<Breath>();
			this.combine1 = OneVsOneGameConfig.Hand1.Find("bones").GetComponent<CombineHand>();
			this.combine1.ArrowSkin = "prefab/arrow/arrow_" + UserData.GetInstance().GetEquipArrow();
			this.combine1.BowSkin = "prefab/bow/gong_" + UserData.GetInstance().GetEquipBow();
			this.combine1.SightSkin = "prefab/miaozhun/maozhun_" + UserData.GetInstance().GetEquipSight();
			gameObject.SetActive(false);
		}
		if (ob)
		{
			GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(ob);
			this.contrl2 = gameObject2.AddComponent<OneVsOneHeroContrl>();
			// Level tables are keyed by item id times 100 plus level, so bow id 3 at level 1 looks
			// up key 301; a missing key makes the dictionary indexer throw.
			BowLevel equipBowData = GameData.GetInstance().BowLevelDic[OneVsOneGameConfig.oppRecordData.opp_info.bow * 100 + 1];
			SightLevel equipSightData = GameData.GetInstance().SightLevelDic[OneVsOneGameConfig.oppRecordData.opp_info.sight * 100 + 1];
			ArrowLevel equipArrowData = GameData.GetInstance().ArrowLevelDic[OneVsOneGameConfig.oppRecordData.opp_info.arrow * 100 + 1];
			this.contrl2.SetEquipInfo(equipBowData, equipSightData, equipArrowData);
			OneVsOneGameConfig.Hand2 = gameObject2.transform;
			OneVsOneGameConfig.Hand2.SetParent(base.transform, true);
			OneVsOneGameConfig.Hand2.localEulerAngles = Vector3.zero;
			OneVsOneGameConfig.Hand2.localPosition = this.ReadyPos2;
			OneVsOneGameConfig.Hand2.localScale = Vector3.one;
			OneVsOneGameConfig.HandBreath2 = OneVsOneGameConfig.Hand2.Find("bones").GetComponent<Breath>();
			this.combine2 = OneVsOneGameConfig.Hand2.Find("bones").GetComponent<CombineHand>();
			this.combine2.ArrowSkin = "prefab/arrow/arrow_" + OneVsOneGameConfig.oppRecordData.opp_info.arrow;
			this.combine2.BowSkin = "prefab/bow/gong_" + OneVsOneGameConfig.oppRecordData.opp_info.bow;
			this.combine2.SightSkin = "prefab/miaozhun/maozhun_" + OneVsOneGameConfig.oppRecordData.opp_info.sight;
			gameObject2.SetActive(false);
		}
		yield break;
	}

	/// <summary>
	/// One hero model ("hero_1") is instantiated for both players and shifted by -7 and +7 along x,
	/// matching the target lanes. Ruchang hides both models.
	/// </summary>
	private IEnumerator LoadMan()
	{
		string path = "prefab/hero/hero_" + 1;
		ResourceRequest req = Resources.LoadAsync<GameObject>(path);
		yield return req;
		this.Hero1 = (UnityEngine.Object.Instantiate(req.asset) as GameObject);
		if (this.Hero1)
		{
			this.Hero1.SetActive(true);
			this.Hero1.transform.SetParent(base.transform, true);
			this.Hero1.transform.position += new Vector3(-7f, 0f, 0f);
		}
		this.Hero2 = (UnityEngine.Object.Instantiate(req.asset) as GameObject);
		if (this.Hero2)
		{
			this.Hero2.SetActive(true);
			this.Hero2.transform.SetParent(base.transform, true);
			this.Hero2.transform.position += new Vector3(7f, 0f, 0f);
		}
		yield break;
	}

	public void StartGame(object data = null)
	{
		// Music is picked per entry, so entry id 2 plays "BG2".
		string value = "BG" + OneVsOneGameConfig.curEntry.id;
		MicData value2 = new MicData(value, true);
		UnsafeMsgCenter.Instance.RunListener("PLAY_IngameBGM", value2);
		this.Sight();
	}

	/// <summary>
	/// Snaps the camera to the current shooter's ready pose, with player 2's view turned 6 degrees
	/// in yaw. It then replaces the full-body heroes with both hands and announces whose turn it
	/// is.
	/// </summary>
	private void Ruchang()
	{
		if (OneVsOneGameConfig.turn == 1)
		{
			this.ShootCamera.localPosition = this.ReadyPos1;
			this.ShootCamera.localEulerAngles = Vector3.zero;
		}
		else
		{
			this.ShootCamera.localPosition = this.ReadyPos2;
			this.ShootCamera.localEulerAngles = new Vector3(0f, 6f, 0f);
		}
		this.Hero1.SetActive(false);
		this.Hero2.SetActive(false);
		OneVsOneGameConfig.Hand1.gameObject.SetActive(true);
		OneVsOneGameConfig.Hand2.gameObject.SetActive(true);
		UnsafeMsgCenter.Instance.RunListener("Msg_ShowTurnAnim", OneVsOneGameConfig.turn);
	}

	/// <summary>
	/// Tweens the camera for 1.5 seconds from the intro pose to the first shooter's ready pose. The
	/// ChallengeGame window is pushed only when the rotation tween completes.
	/// </summary>
	private void Sight()
	{
		MicData value = new MicData("scene_start", false);
		UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", value);
		if (OneVsOneGameConfig.turn == 1)
		{
			this.ShootCamera.DOMove(this.ReadyPos1, 1.5f, false).SetEase(Ease.OutSine);
			this.ShootCamera.DORotate(Vector3.zero, 1.5f, RotateMode.Fast).SetEase(Ease.OutSine).OnComplete(delegate
			{
				UIManager.Instance.PushWindow(UIWindowName.ChallengeGame, false, true, null);
			});
			return;
		}
		this.ShootCamera.DOMove(this.ReadyPos2, 1.5f, false).SetEase(Ease.OutSine);
		this.ShootCamera.DORotate(new Vector3(0f, 6f, 0f), 1.5f, RotateMode.Fast).SetEase(Ease.OutSine).OnComplete(delegate
		{
			UIManager.Instance.PushWindow(UIWindowName.ChallengeGame, false, true, null);
		});
	}

	public void OnGameUIEnter(object data)
	{
		this.Ruchang();
	}

	/// <summary>
	/// A shot stops the countdown so Update cannot time out a turn that already fired.
	/// </summary>
	private void OnShoot(object data)
	{
		this.startCount = false;
	}

	/// <summary>
	/// Resets the camera follower and both hands after a shot. Unless the match is over, it
	/// advances the turn first, because SetArrow chooses its player from the updated turn.
	/// </summary>
	public void OnReady(object data)
	{
		this.ShootCamera.GetComponent<FollowTarget>().StopLook();
		this.ShootCamera.GetComponent<FollowTarget>().ResetPos();
		this.contrl1.ResetPos();
		this.contrl2.ResetPos();
		if (!OneVsOneGameConfig.pvpover)
		{
			this.NextShot();
			this.SetArrow();
		}
	}

	private void NextShot()
	{
		this.NextTurn();
		OneVsOneGameConfig.counter = OneVsOneGameConfig.limite;
	}

	/// <summary>
	/// Each call counts one shot and flips the turn. Outside round 4 a round ends after 4 shots,
	/// two per player, which also resets per-player shot indices and sends Msg_SetChange. In round
	/// 4 it ends after 2 shots, and the indices are kept. Example from turnCount 0 in round 1: four
	/// calls bring turnCount to 4, so it resets to 0 and round becomes 2.
	/// </summary>
	private void NextTurn()
	{
		OneVsOneGameConfig.turnCount++;
		if (OneVsOneGameConfig.turn == 1)
		{
			OneVsOneGameConfig.palyer1ShotIndex++;
			OneVsOneGameConfig.turn = 2;
		}
		else
		{
			OneVsOneGameConfig.palyer2ShotIndex++;
			OneVsOneGameConfig.turn = 1;
		}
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
			OneVsOneGameConfig.palyer1ShotIndex = 0;
			OneVsOneGameConfig.palyer2ShotIndex = 0;
			OneVsOneGameConfig.turnCount = 0;
			OneVsOneGameConfig.round++;
			OneVsOneGameConfig.roundIncreaed = true;
			UnsafeMsgCenter.Instance.RunListener("Msg_SetChange", null);
		}
		if (OneVsOneGameConfig.roundIncreaed)
		{
			// round - 1 is the number of completed rounds; the log line reports it.
			int num = OneVsOneGameConfig.round - 1;
			Debug.Log("第" + num + "回合结束！！！！！！！！！！");
			// The match ends once the completed rounds equal the challenge's total. Otherwise,
			// after two rounds it ends if sets won differ by 2 or more. After three it ends if the
			// set counts differ, and after four it always ends.
			if (OneVsOneGameConfig.GetTotalRoundsChallenge() == OneVsOneGameConfig.round - 1)
			{
				OneVsOneGameConfig.CalcBigScore();
				OneVsOneGameConfig.pvpover = true;
				return;
			}
			if (OneVsOneGameConfig.round == 3)
			{
				OneVsOneGameConfig.CalcBigScore();
				if (Mathf.Abs(OneVsOneGameConfig.Player1WonSet - OneVsOneGameConfig.Player2WonSet) >= 2)
				{
					OneVsOneGameConfig.pvpover = true;
					return;
				}
			}
			else if (OneVsOneGameConfig.round == 4)
			{
				OneVsOneGameConfig.CalcBigScore();
				if (OneVsOneGameConfig.Player1WonSet != OneVsOneGameConfig.Player2WonSet)
				{
					OneVsOneGameConfig.pvpover = true;
					return;
				}
			}
			else if (OneVsOneGameConfig.round == 5)
			{
				OneVsOneGameConfig.CalcBigScore();
				OneVsOneGameConfig.pvpover = true;
				return;
			}
		}
		// roundIncreaed is cleared only while play continues. When the match is over the method
		// returns before announcing a turn or moving the targets.
		if (!OneVsOneGameConfig.pvpover)
		{
			OneVsOneGameConfig.roundIncreaed = false;
			UnsafeMsgCenter.Instance.RunListener("Msg_ShowTurnAnim", OneVsOneGameConfig.turn);
		}
		else
		{
			return;
		}
		// Before round 5 the targets and bars are moved to the new distance with x kept. Bars are
		// set absolutely to y = 0 and z = distance - 3 using the untruncated value, while their
		// label gets the truncated one.
		if (OneVsOneGameConfig.round < 5)
		{
			float num2 = OneVsOneGameConfig.GetTargetDistance();
			this.JianBa1.transform.position = new Vector3(this.JianBa1.transform.position.x, this.JianBa1.transform.position.y, num2);
			this.JianBa2.transform.position = new Vector3(this.JianBa2.transform.position.x, this.JianBa2.transform.position.y, num2);
			this.DisBar1.transform.position = new Vector3(this.DisBar1.transform.position.x, 0f, num2 - 3f);
			this.DisBar2.transform.position = new Vector3(this.DisBar2.transform.position.x, 0f, num2 - 3f);
			this.DisBar1.GetComponent<DistanceBar>().SetMeter((int)num2);
			this.DisBar2.GetComponent<DistanceBar>().SetMeter((int)num2);
		}
	}

	/// <summary>
	/// Wind comes from the opponent record's status entry for the current round, so status needs an
	/// entry for every round reached. Speed -2.5 gives strength 2.5 blowing left; only a positive
	/// speed gives right, so 0 counts as left.
	/// </summary>
	private void CalWind(object data = null)
	{
		float speed = OneVsOneGameConfig.oppRecordData.status[OneVsOneGameConfig.round - 1].speed;
		OneVsOneGameConfig.GetInstance().Wind = Mathf.Abs(speed);
		if (speed > 0f)
		{
			OneVsOneGameConfig.GetInstance().WindDir = WindDir.right;
		}
		else
		{
			OneVsOneGameConfig.GetInstance().WindDir = WindDir.left;
		}
		UnsafeMsgCenter.Instance.RunListener("Msg_ShowWindAnim", null);
	}

	/// <summary>
	/// Starts a shot: readies only the shooter's hand, clears hit state and grade from the previous
	/// shot, refills the counter and starts the timer. playClock is re-armed so the 5-second blink
	/// can fire again.
	/// </summary>
	public void OnWindAnimOver(object data = null)
	{
		this.playClock = true;
		if (OneVsOneGameConfig.turn == 1)
		{
			this.contrl1.Ready();
			this.contrl2.UnReady();
		}
		else
		{
			this.contrl2.Ready();
			this.contrl1.UnReady();
		}
		GameShare.HitCollider = false;
		OneVsOneGameConfig.CurGrade = 0;
		OneVsOneGameConfig.CurTarget1.HitSurface = null;
		OneVsOneGameConfig.CurTarget2.HitSurface = null;
		OneVsOneGameConfig.counter = OneVsOneGameConfig.limite;
		this.startCount = true;
		UnsafeMsgCenter.Instance.RunListener("Msg_StartCount", null);
	}

	/// <summary>
	/// Fixed world coordinates for the intro view and for each player's ready view; the ready
	/// values also serve as the hands' local positions in LoadHand.
	/// </summary>
	public void RecordCameraPos()
	{
		this.StartPos = new Vector3(12f, 5f, -1.01f);
		this.ReadyPos1 = new Vector3(-6.96f, 1.6917f, -0.3627f);
		this.ReadyPos2 = new Vector3(6.83f, 1.7f, -0.24f);
	}

	public void ResetCameraPos()
	{
		// Unlike Ruchang, which sets localPosition, this sets the world position.
		this.ShootCamera.position = this.StartPos;
		this.ShootCamera.localEulerAngles = new Vector3(9.88f, -4f, 0f);
	}

	private void Onupload(NetResponse data)
	{
		if (data.IsError)
		{
			Debug.Log("error");
			return;
		}
		Debug.Log("success");
	}

	/// <summary>
	/// Requests a code and hands the response to OnGetVertificationCode; that method's Retry button
	/// calls back here, so retries can repeat without limit.
	/// </summary>
	private void ReGetVertification()
	{
		BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetVertificationCode(new Action<NetResponse>(this.OnGetVertificationCode));
	}

	/// <summary>
	/// On success the code is stored in the static HttpNetWork.vertificationCode, then the result
	/// is uploaded with the entry id and the completed-round count. On error the user can retry the
	/// code request or cancel.
	/// </summary>
	private void OnGetVertificationCode(NetResponse data)
	{
		if (data.IsError)
		{
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, delegate(BaseWindow win)
			{
				TipsDoubleButtonWindow tipsWindow = (TipsDoubleButtonWindow)win;
				tipsWindow.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
				tipsWindow.OnClickLeftButton = new Action(this.ReGetVertification);
				tipsWindow.OnClickRightButton = new Action(this.OnCancel);
			});
			return;
		}
		HttpNetWork.vertificationCode = JsonUtility.FromJson<VertificationCondom>(data.Data).data.code;
		BaseAllSceneSingleton<HttpNetWork>.GetInstance().UploadPvpResult(HttpNetWork.vertificationCode, OneVsOneGameConfig.curEntry.id, false, OneVsOneGameConfig.round - 1, new Action<NetResponse>(this.OnUploadRes));
	}

	/// <summary>
	/// Repeats only the upload, reusing the code already stored by OnGetVertificationCode.
	/// </summary>
	private void OnRetry()
	{
		BaseAllSceneSingleton<HttpNetWork>.GetInstance().UploadPvpResult(HttpNetWork.vertificationCode, OneVsOneGameConfig.curEntry.id, false, OneVsOneGameConfig.round - 1, new Action<NetResponse>(this.OnUploadRes));
	}

	private void OnCancel()
	{
		UnsafeMsgCenter.Instance.RunListener("Msg_BreakConnect", null);
	}

	/// <summary>
	/// A transport error offers retry or cancel. A response whose success is not the text "true" or
	/// whose code is not "200" offers only a button leading to cancel. Every path except retry ends
	/// by sending Msg_BreakConnect.
	/// </summary>
	public void OnUploadRes(NetResponse data)
	{
		if (data.IsError)
		{
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, delegate(BaseWindow win)
			{
				TipsDoubleButtonWindow tipsWindow = (TipsDoubleButtonWindow)win;
				tipsWindow.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
				tipsWindow.OnClickLeftButton = new Action(this.OnRetry);
				tipsWindow.OnClickRightButton = new Action(this.OnCancel);
			});
			return;
		}
		PvpRewardCondom pvpRewardCondom = JsonUtility.FromJson<PvpRewardCondom>(data.Data);
		if (pvpRewardCondom.success != "true" || pvpRewardCondom.code != "200")
		{
			UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, delegate(BaseWindow win)
			{
				TipsSingleButtonWindow tipsWindow = (TipsSingleButtonWindow)win;
				tipsWindow.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
				tipsWindow.OnClickButton = new Action(this.OnCancel);
			});
			return;
		}
		UnsafeMsgCenter.Instance.RunListener("Msg_BreakConnect", null);
	}

	/// <summary>
	/// Handles the local player's timeout: both hands stand down, and the arrow spawned for this
	/// turn, the last in arrows1, is destroyed. The list must not be empty here, or the index
	/// access throws. The shot is recorded as invalid with -1 for result, distance and angle.
	/// </summary>
	private void SelfTimeOut()
	{
		this.contrl1.UnReady();
		this.contrl2.UnReady();
		this.contrl1.TimeOut();
		UnityEngine.Object.Destroy(this.arrows1[this.arrows1.Count - 1]);
		this.arrows1.RemoveAt(this.arrows1.Count - 1);
		OneShotData oneShotData = new OneShotData();
		oneShotData.valid = false;
		oneShotData.result = -1;
		oneShotData.distance = -1f;
		oneShotData.angle = -1f;
		OneVsOneGameConfig.SetCurrentGrade(oneShotData);
		this.ShootCamera.GetComponent<FollowTarget>().TimeOutMove();
	}

	/// <summary>
	/// Opponent counterpart of SelfTimeOut, using arrows2 and recording the invalid shot through
	/// SetCurrentGradeOpp.
	/// </summary>
	private void OppTimeOut()
	{
		this.contrl1.UnReady();
		this.contrl2.UnReady();
		this.contrl2.TimeOut();
		UnityEngine.Object.Destroy(this.arrows2[this.arrows2.Count - 1]);
		this.arrows2.RemoveAt(this.arrows2.Count - 1);
		OneShotData oneShotData = new OneShotData();
		oneShotData.valid = false;
		oneShotData.result = -1;
		oneShotData.distance = -1f;
		oneShotData.angle = -1f;
		OneVsOneGameConfig.SetCurrentGradeOpp(oneShotData);
		this.ShootCamera.GetComponent<FollowTarget>().TimeOutMove();
	}

	/// <summary>
	/// Derives the turn from the shot counter in battleData. With my_index 1, shots 1 and 3 belong
	/// to the local player, and any other value gives the opponent's index.
	/// </summary>
	private void SetToStateOnUpload()
	{
		int currentShoot = OneVsOneGameConfig.battleData.currentShoot;
		if (currentShoot == RealPVPGameData.my_index || currentShoot == RealPVPGameData.my_index + 2)
		{
			OneVsOneGameConfig.turn = RealPVPGameData.my_index;
		}
		else
		{
			OneVsOneGameConfig.turn = RealPVPGameData.other_index;
		}
		if (OneVsOneGameConfig.IsMyTurn())
		{
		}
	}

	/// <summary>
	/// Main camera transform captured in Awake; every camera move in this class goes through it.
	/// </summary>
	private Transform ShootCamera;

	/// <summary>
	/// Targets for player 1 and 2, created in LoadTarget and moved to the new distance in NextTurn.
	/// </summary>
	public GameObject JianBa1 { get; private set; }

	public GameObject JianBa2 { get; private set; }

	/// <summary>
	/// Distance bars beside each lane, created in LoadDistance.
	/// </summary>
	public GameObject DisBar1 { get; private set; }

	public GameObject DisBar2 { get; private set; }

	private Vector3 StartPos;

	private Vector3 ReadyPos1;

	private Vector3 ReadyPos2;

	[HideInInspector]
	public GameObject Hero1;

	private CombineHand combine1;

	private Breath breath1;

	private SingleHeroContrl contrl1;

	[HideInInspector]
	public GameObject Hero2;

	private CombineHand combine2;

	private Breath breath2;

	private OneVsOneHeroContrl contrl2;

	private GameObject cj;

	/// <summary>
	/// True only between OnWindAnimOver and a shot, a timeout or a close; Update counts down only
	/// while it is set.
	/// </summary>
	private bool startCount;

	/// <summary>
	/// Arrows spawned for each player in order; a timeout destroys and removes the most recent one.
	/// </summary>
	private List<GameObject> arrows1 = new List<GameObject>();

	private List<GameObject> arrows2 = new List<GameObject>();

	/// <summary>
	/// One-shot latch for the low-time blink, cleared when it fires and set again in
	/// OnWindAnimOver.
	/// </summary>
	private bool playClock = true;
}
