using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Runs a career or super-challenge level: the level's scene, target and distance sign, the hero and hand rig,
/// one arrow per shot with fresh wind, and the win or lose window when the arrows run out or every task is done.
/// </summary>
public class SingleGame : MonoBehaviour
{
	/// <summary>
	/// Set while a reward video plays to continue the level, so losing focus to it does not pause the game.
	/// </summary>
	public static bool inVideo;

	public GameObject JianBa { get; private set; }

	public void Awake()
	{
		this.ShootCamera = Camera.main.transform;
		this.ShootCamera.gameObject.AddComponent<FollowTarget>();
		SingleGameConfig.GetInstance().InitCurData();
		UnsafeMsgCenter.Instance.Register("Msg_Ready", new funmsg(this.OnReady));
		UnsafeMsgCenter.Instance.Register("Msg_GameUIEnter", new funmsg(this.OnGameUIEnter));
		UnsafeMsgCenter.Instance.Register("Msg_LoadingUIExitOver", new funmsg(this.StartGame));
		UnsafeMsgCenter.Instance.Register("Msg_LoadingUIDidEnter", new funmsg(this.InitGame));
		UnsafeMsgCenter.Instance.Register("CLOSE_SINGLE", new funmsg(this.OnCloseSelf));
		UnsafeMsgCenter.Instance.Register("Msg_WindAnimOver", new funmsg(this.WindOver));
		UnsafeMsgCenter.Instance.Register("Msg_Retry", new funmsg(this.OnRetry));
		UnsafeMsgCenter.Instance.Register("Msg_ContinueGame", new funmsg(this.OnContinue));
	}

	private void OnCloseSelf(object data)
	{
		Time.timeScale = 1f;
		UnityEngine.Object.Destroy(this.ShootCamera.GetComponent<FollowTarget>());
		UnsafeMsgCenter.Instance.Remove("Msg_Ready", new funmsg(this.OnReady));
		UnsafeMsgCenter.Instance.Remove("Msg_GameUIEnter", new funmsg(this.OnGameUIEnter));
		UnsafeMsgCenter.Instance.Remove("Msg_LoadingUIExitOver", new funmsg(this.StartGame));
		UnsafeMsgCenter.Instance.Remove("Msg_LoadingUIDidEnter", new funmsg(this.InitGame));
		UnsafeMsgCenter.Instance.Remove("CLOSE_SINGLE", new funmsg(this.OnCloseSelf));
		UnsafeMsgCenter.Instance.Remove("Msg_WindAnimOver", new funmsg(this.WindOver));
		UnsafeMsgCenter.Instance.Remove("Msg_Retry", new funmsg(this.OnRetry));
		UnsafeMsgCenter.Instance.Remove("Msg_ContinueGame", new funmsg(this.OnContinue));
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void Start()
	{
		this.RecordCameraPos();
		this.ResetCameraPos();
	}

	public void StartGame(object data = null)
	{
		UnsafeMsgCenter.Instance.RunListener("PLAY_IngameBGM", new MicData("BG" + SingleGameConfig.config.sceneId, true));
		UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", new MicData("scene_start", false));
		this.ShootCamera.DOMove(this.SightPos, 1.5f, false).SetEase(Ease.OutSine);
		this.ShootCamera.DORotate(Vector3.zero, 1.5f, RotateMode.Fast).SetEase(Ease.OutSine).OnComplete(delegate()
		{
			this.Ruchang();
		});
		UIManager.Instance.PushWindow(UIWindowName.SingleGame, false, true, null);
	}

	// The intro ends first-person: the hero model is hidden and the hand rig shown.
	private void Ruchang()
	{
		this.ShootCamera.localPosition = this.ReadyPos;
		this.ShootCamera.localEulerAngles = Vector3.zero;
		this.Hero.SetActive(false);
		this.contrl.gameObject.SetActive(true);
	}

	public void OnGameUIEnter(object data)
	{
		this.NewWind();
	}

	public void InitGame(object data = null)
	{
		base.StartCoroutine(this.LoadAssets());
	}

	// Targets and the hand come before the arrow, which copies CurTarget and HandBreath.
	public IEnumerator LoadAssets()
	{
		yield return base.StartCoroutine(this.LoadCJ());
		yield return base.StartCoroutine(this.LoadTarget());
		yield return base.StartCoroutine(this.LoadDistance());
		yield return base.StartCoroutine(this.LoadMan());
		yield return base.StartCoroutine(this.LoadHand());
		this.SetArrow();
		UnsafeMsgCenter.Instance.RunListener("Msg_SingleGameLoadOver", null);
	}

	private IEnumerator LoadCJ()
	{
		ResourceRequest req = Resources.LoadAsync<GameObject>(SingleGameConfig.GetInstance().SelectCJ);
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			this.cj = UnityEngine.Object.Instantiate<GameObject>(ob);
			this.cj.transform.SetParent(base.transform, true);
		}
	}

	private IEnumerator LoadTarget()
	{
		ResourceRequest req = Resources.LoadAsync<GameObject>(SingleGameConfig.GetInstance().JianBa);
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			this.JianBa = UnityEngine.Object.Instantiate<GameObject>(ob);
			this.JianBa.transform.SetParent(base.transform, true);
			this.JianBa.transform.position += new Vector3(0f, 0f, SingleGameConfig.config.TargetDistance);
			SingleGameConfig.CurTarget = this.JianBa.GetComponent<Target>();
		}
	}

	private IEnumerator LoadDistance()
	{
		ResourceRequest req = Resources.LoadAsync<GameObject>("prefab/Target/DistanceBar");
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			int meter = (int)SingleGameConfig.config.TargetDistance;
			GameObject d = UnityEngine.Object.Instantiate<GameObject>(ob);
			d.GetComponent<DistanceBar>().Meter = meter;
			d.transform.SetParent(base.transform, true);
			d.transform.position += new Vector3(0.9f, 0f, meter - 3);
		}
	}

	private IEnumerator LoadMan()
	{
		ResourceRequest req = Resources.LoadAsync<GameObject>("prefab/hero/hero_" + 1);
		yield return req;
		this.Hero = UnityEngine.Object.Instantiate(req.asset) as GameObject;
		if (this.Hero)
		{
			this.Hero.SetActive(true);
			this.Hero.transform.SetParent(base.transform, true);
		}
	}

	private IEnumerator LoadHand()
	{
		ResourceRequest req = Resources.LoadAsync<GameObject>("prefab/hero/bones");
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			GameObject ly = UnityEngine.Object.Instantiate<GameObject>(ob);
			UserData user = UserData.GetInstance();
			this.contrl = ly.AddComponent<SingleHeroContrl>();
			this.contrl.SetEquipInfo(user.GetEquipBowData(), user.GetEquipSightData(), user.GetEquipArrowData());
			SingleGameConfig.Hand = ly.transform;
			SingleGameConfig.Hand.SetParent(base.transform, true);
			SingleGameConfig.Hand.localEulerAngles = Vector3.zero;
			SingleGameConfig.Hand.localPosition = this.ReadyPos;
			SingleGameConfig.Hand.localScale = Vector3.one;
			SingleGameConfig.HandBreath = SingleGameConfig.Hand.Find("bones").GetComponent<Breath>();
			CombineHand combine = SingleGameConfig.Hand.Find("bones").GetComponent<CombineHand>();
			combine.ArrowSkin = "prefab/arrow/arrow_" + user.GetEquipArrow();
			combine.BowSkin = "prefab/bow/gong_" + user.GetEquipBow();
			combine.SightSkin = "prefab/miaozhun/maozhun_" + user.GetEquipSight();
			// Hidden until Ruchang, after the intro sweep.
			ly.SetActive(false);
		}
	}

	// The next arrow waits out of sight below the range until it is shot.
	public void SetArrow()
	{
		GameObject arrowOb = Resources.Load("prefab/arrow/arrow_" + UserData.GetInstance().GetEquipArrow()) as GameObject;
		if (arrowOb)
		{
			GameObject ga = UnityEngine.Object.Instantiate<GameObject>(arrowOb);
			ga.transform.SetParent(base.transform, false);
			ArrowCotrl ac = ga.AddComponent<ArrowCotrl>();
			ac.HandBreath = SingleGameConfig.HandBreath;
			ac.CurTarget = SingleGameConfig.CurTarget;
			ga.transform.position = new Vector3(0f, -5f, 0f);
			this.arrows.Add(ga);
		}
	}

	// Wind strength is drawn from the level's range; WindDir 1 blows one way, 0 the other.
	private void NewWind()
	{
		SingleGameConfig.GetInstance().Wind = Random.Range(SingleGameConfig.config.WindMin, SingleGameConfig.config.WindMax);
		SingleGameConfig.GetInstance().WindDir = Random.Range(0, 2);
		UnsafeMsgCenter.Instance.RunListener("Msg_ShowWindAnim", null);
	}

	private void WindOver(object data)
	{
		GameShare.HitCollider = false;
		GameShare.HitTarget = null;
		SingleGameConfig.CurTarget.HitSurface = null;
		this.contrl.Ready();
		UnsafeMsgCenter.Instance.RunListener("Msg_EnablePasue", true);
	}

	/// <summary>
	/// After each shot, once the camera is back: the next arrow, or the end of the level.
	/// </summary>
	public void OnReady(object data)
	{
		this.ShootCamera.GetComponent<FollowTarget>().StopLook();
		this.ShootCamera.GetComponent<FollowTarget>().ResetPos();
		this.contrl.ResetPos();
		this.contrl.UnReady();
		if (SingleGameConfig.GetInstance().CanShoot())
		{
			this.SetArrow();
			this.NewWind();
		}
		else
		{
			this.GameOver();
		}
	}

	// The first task decides the outcome; a super level (Sp) scores its stars by CalResultSp.
	// Short of three stars, one more arrow is offered first (those windows then show the result).
	private void GameOver()
	{
		SingleGameConfig config = SingleGameConfig.GetInstance();
		string level = "level_" + SingleGameConfig.config.levelId;
		if (config.IsSpLevel())
		{
			config.CalResultSp();
		}
		if (!config.CurData.OneComplete)
		{
			UIManager.Instance.PushWindow(UIWindowName.SingleMoreArrow, false, true, null);
		}
		else if (!config.AllComplete() && !config.IsSpLevel())
		{
			UIManager.Instance.PushWindow(UIWindowName.SingleWinMoreArrow, false, true, null);
		}
		else
		{
			SDKManager.winNUm++;
			if (!config.IsSpLevel())
			{
				config.CalResult();
			}
			UIManager.Instance.PushWindow(UIWindowName.SingleWin, false, true, null);
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, level);
		}
	}

	// The windows that sell one more arrow have already added the hit.
	private void OnContinue(object data)
	{
		this.SetArrow();
		this.NewWind();
	}

	// Plays the level again from the start: counts, stars, the arrows in the target and the camera.
	private void OnRetry(object data)
	{
		foreach (GameObject ga in this.arrows)
		{
			UnityEngine.Object.Destroy(ga);
		}
		this.arrows.Clear();
		SingleGameConfig.GetInstance().InitCurData();
		UnsafeMsgCenter.Instance.RunListener("Msg_RetryUI", null);
		this.ShootCamera.GetComponent<FollowTarget>().ResetPos();
		this.contrl.ResetPos();
		this.SetArrow();
		// Giving up after a more-arrow offer closed the game window; it comes back and starts the wind.
		if (UIManager.Instance.CurWindow == UIWindowName.SingleGame)
		{
			this.NewWind();
		}
		else
		{
			UIManager.Instance.PushWindow(UIWindowName.SingleGame, false, true, null);
		}
	}

	public void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			inVideo = false;
			return;
		}
		SingleGameWindow window = UIManager.Instance.GetTopWindow() as SingleGameWindow;
		if (!inVideo && window != null)
		{
			window.OnBack();
		}
	}

	public void RecordCameraPos()
	{
		this.StartPos = new Vector3(6.95f, 1.25f, -1.01f);
		this.SightPos = new Vector3(-0.65f, 1.49f, -3.15f);
		this.ReadyPos = new Vector3(0.04f, 1.6917f, -0.3627f);
	}

	public void ResetCameraPos()
	{
		this.ShootCamera.position = this.StartPos;
		this.ShootCamera.localEulerAngles = new Vector3(9.88f, -15.7f, 0f);
	}

	private Transform ShootCamera;

	private Vector3 StartPos;

	private Vector3 ReadyPos;

	private Vector3 SightPos;

	[HideInInspector]
	public GameObject Hero;

	private SingleHeroContrl contrl;

	private GameObject cj;

	private List<GameObject> arrows = new List<GameObject>();
}
