/*
 * Runs the tutorial shooting scene. Awake puts a FollowTarget on the main camera, sets a 12-unit
 * target distance and registers message handlers, which OnCloseSelf removes before destroying the
 * object. Msg_LoadingUIDidEnter starts the sequential asset loads, Msg_LoadingUIExitOver plays
 * music and flies the camera from its start view to the ready view, and Msg_GameUIEnter readies
 * the hand controller. Each later Msg_Ready either hands out a second arrow with wind or ends the
 * guide, depending on secondArrow, and GuideAgain rearms that second shot.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class GuideGame : MonoBehaviour
{
	public GameObject JianBa { get; private set; }

	public void Awake()
	{
		this.ShootCamera = UnityEngine.Camera.main.transform;
		// FollowTarget's Awake records its positions and registers for Msg_CameraGoBack as soon as
		// the component is added here.
		this.ShootCamera.gameObject.AddComponent<FollowTarget>();
		// Only TargetDistance is set. It caps the camera's follow clamp at z 11 and matches the
		// target and distance bar placed 12 units out.
		LevelInfo config = new LevelInfo
		{
			TargetDistance = 12f
		};
		SingleGameConfig.config = config;
		UnsafeMsgCenter.Instance.Register("Msg_Ready", new funmsg(this.OnReady));
		UnsafeMsgCenter.Instance.Register("Msg_GuideAgain", new funmsg(this.GuideAgain));
		UnsafeMsgCenter.Instance.Register("Msg_GameUIEnter", new funmsg(this.OnGameUIEnter));
		UnsafeMsgCenter.Instance.Register("Msg_LoadingUIExitOver", new funmsg(this.StartGame));
		UnsafeMsgCenter.Instance.Register("Msg_LoadingUIDidEnter", new funmsg(this.InitGame));
		UnsafeMsgCenter.Instance.Register("CLOSE_SINGLE", new funmsg(this.OnCloseSelf));
		UnsafeMsgCenter.Instance.Register("Msg_WindAnimOver", new funmsg(this.windOver));
	}

	private void OnCloseSelf(object data)
	{
		// Destroying the camera's FollowTarget also runs its OnDestroy, which removes its own
		// handler.
		UnityEngine.Object.Destroy(this.ShootCamera.GetComponent<FollowTarget>());
		UnsafeMsgCenter.Instance.Remove("Msg_Ready", new funmsg(this.OnReady));
		UnsafeMsgCenter.Instance.Remove("Msg_GuideAgain", new funmsg(this.GuideAgain));
		UnsafeMsgCenter.Instance.Remove("Msg_GameUIEnter", new funmsg(this.OnGameUIEnter));
		UnsafeMsgCenter.Instance.Remove("Msg_LoadingUIExitOver", new funmsg(this.StartGame));
		UnsafeMsgCenter.Instance.Remove("Msg_LoadingUIDidEnter", new funmsg(this.InitGame));
		UnsafeMsgCenter.Instance.Remove("CLOSE_SINGLE", new funmsg(this.OnCloseSelf));
		UnsafeMsgCenter.Instance.Remove("Msg_WindAnimOver", new funmsg(this.windOver));
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void Start()
	{
		// Positions must be recorded before ResetCameraPos reads StartPos.
		this.RecordCameraPos();
		this.ResetCameraPos();
	}

	public void StartGame(object data = null)
	{
		string bgm = "BG1";
		MicData itemData = new MicData(bgm, true);
		UnsafeMsgCenter.Instance.RunListener("PLAY_IngameBGM", itemData);
		// Music starts first, then the opening camera flight.
		this.Sight();
	}

	private void Update()
	{
	}

	private bool IsTouchDown()
	{
		// True on the frame the left mouse button or the first touch goes down.
		return Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began);
	}

	private void Ruchang()
	{
		// Snaps the camera to the ready view, hides the hero model and shows the hand rig that
		// LoadHand left inactive.
		this.ShootCamera.localPosition = this.ReadyPos;
		this.ShootCamera.localEulerAngles = Vector3.zero;
		this.Hero.SetActive(false);
		this.contrl.gameObject.SetActive(true);
	}

	private void Sight()
	{
		MicData soundData = new MicData("scene_start", false);
		UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", soundData);
		// The camera flies to SightPos over 1.5 s while levelling out. Ruchang runs when the
		// rotation ends, but the guide window is pushed at once.
		this.ShootCamera.DOMove(this.SightPos, 1.5f, false).SetEase(Ease.OutSine);
		this.ShootCamera.DORotate(Vector3.zero, 1.5f, RotateMode.Fast).SetEase(Ease.OutSine).OnComplete(delegate()
		{
			this.Ruchang();
		});
		UIManager.Instance.PushWindow(UIWindowName.Guide, false, true, null);
	}

	public void OnGameUIEnter(object data)
	{
		this.contrl.Ready();
	}

	public void UnloadMan()
	{
		if (this.Hero != null)
		{
			UnityEngine.Object.Destroy(this.Hero);
			this.Hero = null;
			this.HeroAnimator = null;
		}
	}

	public void InitGame(object data = null)
	{
		base.StartCoroutine(this.LoadAssets());
	}

	/// <summary>
	/// Loads run one after another: the arrow needs SingleGameConfig.CurTarget from LoadTarget and
	/// HandBreath from LoadHand, so both must finish before LoadArrow. A prefab that fails to load
	/// leaves its field unset.
	/// </summary>
	public IEnumerator LoadAssets()
	{
		yield return base.StartCoroutine(this.LoadCJ());
		yield return base.StartCoroutine(this.LoadTarget());
		yield return base.StartCoroutine(this.LoadDistance());
		yield return base.StartCoroutine(this.LoadMan());
		yield return base.StartCoroutine(this.LoadHand());
		yield return base.StartCoroutine(this.LoadArrow());
		// Sent only after every load step has returned.
		UnsafeMsgCenter.Instance.RunListener("Msg_SingleGameLoadOver", null);
		yield break;
	}

	private IEnumerator LoadCJ()
	{
		ResourceRequest req = Resources.LoadAsync<GameObject>("prefab/cj/scene-1");
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			// The scene prefab is kept in cj and parented here, keeping its world position.
			this.cj = UnityEngine.Object.Instantiate<GameObject>(ob);
			this.cj.transform.SetParent(base.transform, true);
		}
		yield break;
	}

	public void UnloadJianBa()
	{
		UnityEngine.Object.Destroy(this.JianBa);
		this.JianBa = null;
	}

	private IEnumerator LoadTarget()
	{
		// Reloading replaces any existing target.
		if (this.JianBa != null)
		{
			this.UnloadJianBa();
		}
		ResourceRequest req = Resources.LoadAsync<GameObject>("prefab/Target/Target_Basic");
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			this.JianBa = UnityEngine.Object.Instantiate<GameObject>(ob);
			this.JianBa.transform.SetParent(base.transform, true);
			// Moved 12 units along z to match the TargetDistance set in Awake; its Target
			// component becomes the shared current target.
			this.JianBa.transform.position += new Vector3(0f, 0f, 12f);
			SingleGameConfig.CurTarget = this.JianBa.GetComponent<Target>();
		}
		yield break;
	}

	private IEnumerator LoadDistance()
	{
		ResourceRequest req = Resources.LoadAsync<GameObject>("prefab/Target/DistanceBar");
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			GameObject d = UnityEngine.Object.Instantiate<GameObject>(ob);
			// The bar shows 12 meters and sits 9 units out and 0.9 to the right.
			d.GetComponent<DistanceBar>().Meter = 12;
			d.transform.SetParent(base.transform, true);
			d.transform.position += new Vector3(0.9f, 0f, 9f);
		}
		yield break;
	}

	public void SetArrow()
	{
		// The previous arrow is destroyed, so this method leaves one arrow object at a time.
		if (this.arrows != null)
		{
			UnityEngine.Object.Destroy(this.arrows);
			this.arrows = null;
		}
		string equipArrow = UserData.GetInstance().GetEquipArrow().ToString();
		// Arrow prefab is chosen by the equipped arrow id, the same path LoadArrow and
		// CombineHand use.
		string path = "prefab/arrow/arrow_" + equipArrow;
		// Loaded synchronously, unlike LoadArrow, so the arrow exists as soon as this method
		// returns.
		GameObject arrowOb = Resources.Load(path) as GameObject;
		if (arrowOb)
		{
			GameObject ga = UnityEngine.Object.Instantiate<GameObject>(arrowOb);
			ga.transform.SetParent(base.transform, false);
			// The arrow controller gets the hand's Breath and the current target, so LoadHand and
			// LoadTarget must have run; the arrow starts at (0, -5, 0).
			ArrowCotrl ac = ga.AddComponent<ArrowCotrl>();
			ac.HandBreath = SingleGameConfig.HandBreath;
			ac.CurTarget = SingleGameConfig.CurTarget;
			this.arrows = ga;
			ga.transform.position = new Vector3(0f, -5f, 0f);
		}
	}

	private IEnumerator LoadArrow()
	{
		string equipArrow = UserData.GetInstance().GetEquipArrow().ToString();
		string path = "prefab/arrow/arrow_" + equipArrow;
		ResourceRequest req = Resources.LoadAsync<GameObject>(path);
		yield return req;
		UnityEngine.Object ob = req.asset;
		if (ob)
		{
			// Same setup as SetArrow, done asynchronously for the first arrow.
			GameObject ga = UnityEngine.Object.Instantiate(ob) as GameObject;
			ga.transform.SetParent(base.transform, false);
			ArrowCotrl ac = ga.AddComponent<ArrowCotrl>();
			ac.HandBreath = SingleGameConfig.HandBreath;
			ac.CurTarget = SingleGameConfig.CurTarget;
			this.arrows = ga;
			ga.transform.position = new Vector3(0f, -5f, 0f);
		}
		yield break;
	}

	private IEnumerator LoadHand()
	{
		string path = "prefab/hero/bones";
		ResourceRequest req = Resources.LoadAsync<GameObject>(path);
		yield return req;
		GameObject ob = req.asset as GameObject;
		if (ob)
		{
			GameObject ly = UnityEngine.Object.Instantiate<GameObject>(ob);
			// The rig gets a SingleHeroContrl with the equipped bow, sight and arrow data, and
			// becomes the shared Hand placed at the ready position.
			this.contrl = ly.AddComponent<SingleHeroContrl>();
			this.contrl.SetEquipInfo(UserData.GetInstance().GetEquipBowData(), UserData.GetInstance().GetEquipSightData(), UserData.GetInstance().GetEquipArrowData());
			SingleGameConfig.Hand = ly.transform;
			SingleGameConfig.Hand.SetParent(base.transform, true);
			SingleGameConfig.Hand.localEulerAngles = Vector3.zero;
			SingleGameConfig.Hand.localPosition = this.ReadyPos;
			SingleGameConfig.Hand.localScale = Vector3.one;
			// Breath and CombineHand are looked up on the child named bones; the skin paths are
			// built from the equipped ids.
			SingleGameConfig.HandBreath = SingleGameConfig.Hand.Find("bones").GetComponent<Breath>();
			this.combine = SingleGameConfig.Hand.Find("bones").GetComponent<CombineHand>();
			CombineHand combineHand = this.combine;
			combineHand.ArrowSkin = "prefab/arrow/arrow_" + UserData.GetInstance().GetEquipArrow();
			combineHand.BowSkin = "prefab/bow/gong_" + UserData.GetInstance().GetEquipBow();
			CombineHand combineHand2 = this.combine;
			combineHand2.SightSkin = "prefab/miaozhun/maozhun_" + UserData.GetInstance().GetEquipSight();
			// Kept hidden until Ruchang shows it at the end of the opening flight.
			ly.SetActive(false);
		}
		yield break;
	}

	private IEnumerator LoadMan()
	{
		if (this.Hero != null)
		{
			UnityEngine.Object.Destroy(this.Hero);
			this.Hero = null;
		}
		// Always loads hero_1.
		string heroPath = "prefab/hero/hero_" + 1;
		ResourceRequest req = Resources.LoadAsync<GameObject>(heroPath);
		yield return req;
		this.Hero = (UnityEngine.Object.Instantiate(req.asset) as GameObject);
		if (this.Hero)
		{
			this.Hero.SetActive(true);
			this.Hero.transform.SetParent(base.transform, true);
			this.HeroAnimator = this.Hero.GetComponent<Animator>();
		}
		yield break;
	}

	public void OnReady(object data)
	{
		// Returns the camera and hand to the ready view and leaves the controller unready until
		// windOver calls Ready.
		this.ShootCamera.GetComponent<FollowTarget>().StopLook();
		this.ShootCamera.GetComponent<FollowTarget>().ResetPos();
		this.contrl.ResetPos();
		this.contrl.UnReady();
		// secondArrow starts true, so the first Ready after a shot hands out a new arrow with wind
		// 2 in direction 1 and shows the wind animation. The next Ready, with secondArrow false,
		// shows the guide-over screen.
		if (this.secondArrow)
		{
			this.SetArrow();
			SingleGameConfig.GetInstance().WindDir = 1;
			SingleGameConfig.GetInstance().Wind = 2f;
			UnsafeMsgCenter.Instance.RunListener("Msg_ShowWindAnim", null);
			this.secondArrow = false;
		}
		else
		{
			UnsafeMsgCenter.Instance.RunListener("Msg_ShowGuideOver", null);
		}
	}

	private void windOver(object data)
	{
		// After the wind animation, the controller is readied and step 4 of the guide is shown.
		this.contrl.Ready();
		UnsafeMsgCenter.Instance.RunListener("Msg_ShowStep4", null);
	}

	private void GuideAgain(object data)
	{
		// Rearms the second shot and starts over from step 1 with no wind and a fresh arrow.
		this.secondArrow = true;
		SingleGameConfig.GetInstance().WindDir = 1;
		SingleGameConfig.GetInstance().Wind = 0f;
		this.SetArrow();
		UnsafeMsgCenter.Instance.RunListener("Msg_ShowStep1", null);
	}

	public void RecordCameraPos()
	{
		this.StartPos = new Vector3(6.95f, 1.25f, -1.01f);
		this.SightPos = new Vector3(-0.65f, 1.49f, -3.15f);
		// Same ready position as FollowTarget.ReadyPos, so the opening flight ends where OnReady
		// later resets the camera.
		this.ReadyPos = new Vector3(0.04f, 1.6917f, -0.3627f);
	}

	public void ResetCameraPos()
	{
		// Opening view: the camera sits at StartPos, pitched 9.88 degrees down and turned -15.7
		// degrees.
		this.ShootCamera.position = this.StartPos;
		this.ShootCamera.localEulerAngles = new Vector3(9.88f, -15.7f, 0f);
	}

	public void OnApplicationFocus(bool b)
	{
	}

	private Transform ShootCamera;

	private Vector3 StartPos;

	private Vector3 ReadyPos;

	private Vector3 SightPos;

	[HideInInspector]
	public GameObject Hero;

	private Animator HeroAnimator;

	private CombineHand combine;

	private Breath breath;

	private SingleHeroContrl contrl;

	private GameObject cj;

	private GameObject arrows;

	private bool firstArrow;

	/// <summary>
	/// True while the next Ready should hand out a second shot with wind.
	/// </summary>
	private bool secondArrow = true;
}
