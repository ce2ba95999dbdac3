/*
 * Runs the lucky-wheel popup. It places ten prize cells around a circle, turns the wheel slowly
 * each frame, and runs a spin as a chain of server calls. A spin starts from the spin button or
 * after a rewarded video. It first fetches a verification code, then asks for the spin result,
 * tweens the wheel to the winning index and pushes a reward window. When the reward-animation
 * message arrives, it reloads wheel info and re-runs Init to pick the visible buttons and titles.
 * Update and the tween setter share curAngle, oldAngle and offset, so the tick sound follows
 * either motion.
 */
using GameAnalyticsSDK;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

public class LuckyWheelWindow : BaseWindow
{
	[SerializeField]
	private RectTransform Circle;
	[SerializeField]
	private Button btnSpin;
	[SerializeField]
	private Button btnVideo;
	[SerializeField]
	private Button btnVideoUnable;
	[SerializeField]
	private Button btnSuper;
	[SerializeField]
	private GameObject cellPrefab;
	[SerializeField]
	private RectTransform root;
	[SerializeField]
	private Text videoTime;
	/// <summary>
	/// Set by Init: true only when the video button is shown and a rewarded ad is available.
	/// </summary>
	private bool videoLight;
	[SerializeField]
	private GameObject btnClose;
	[SerializeField]
	private GameObject dailyTitle;
	[SerializeField]
	private GameObject videoTitle;
	/// <summary>
	/// The ten cells built by CreateCells, kept in the same order as wheelData.lists so
	/// OnGetSpinInfo can refresh them by index.
	/// </summary>
	private List<WheelCell> cells = new List<WheelCell>();
	/// <summary>
	/// oldAngle and curAngle are the wheel's z rotation in degrees, before and after the latest
	/// move.
	/// </summary>
	private float oldAngle;
	private float curAngle;
	/// <summary>
	/// Degrees turned since the last tick sound, counted by absolute value so the direction of
	/// turning does not matter.
	/// </summary>
	private float offset;
	/// <summary>
	/// Distance from root's origin at which CreateCells places each cell.
	/// </summary>
	private float r = 260;
	/// <summary>
	/// While true, Update turns the wheel by speed each frame; it is cleared while a spin request
	/// or the spin tween owns the angle.
	/// </summary>
	private bool beginRotate;
	/// <summary>
	/// Degrees per frame, negative like the spin tween's target; at this rate one 36° cell passes
	/// every 120 frames.
	/// </summary>
	private float speed = -0.3f;
	private Sequence seq;
	/// <summary>
	/// Count of automatic retries, shared by OnGetSpinInfo and OnGetCareerInfo; reset to 0 on
	/// success or when a dialog is shown instead.
	/// </summary>
	private int tryTime;
	/// <summary>
	/// Filled by OnGetSpinResult before BeginSpin starts; BeginSpin and GetReward both read it.
	/// </summary>
	private LuckyWheelResultData result;
	private AudioClip clip;
	/// <summary>
	/// Lets OnShowShop navigate only once, even if the shop message repeats.
	/// </summary>
	private bool gotoShop;

	/// <summary>
	/// The first tick plays after 18°, later ones every 36°.
	/// </summary>
	private bool first = true;
	/// <summary>
	/// Picks state 0 rather than 1 for the SpinResult request, and which retry action the error
	/// dialogs offer.
	/// </summary>
	private bool videoWheel;

	/// <summary>
	/// Set by a successful spin result; Init clears it and moves on to SuperWheel when a video spin
	/// cannot be used right away.
	/// </summary>
	private bool justSpin = false;

	public override void Awake ()
	{
		base.Awake ();
		// Cells are built here from the wheelData already held in UserData, so it must be loaded
		// before the window opens.
		UserData.GetInstance().freeSpinPoped = true;
		CreateCells();
		// These handlers stay registered until OnDidExit removes them.
		UnsafeMsgCenter.Instance.Register("Msg_RewardAnimOver", OnRewardAnimOver);
		UnsafeMsgCenter.Instance.Register ("Msg_HomeShowPage", OnShowShop);
		UnsafeMsgCenter.Instance.Register("Msg_VideoOver", OnVideoOver);

		UnsafeMsgCenter.Instance.RunListener("Msg_EnableBg", "wheel");
	}

	public override void Start ()
	{
		base.Start ();
		Init();
		clip = SoundManager.GetInstance().GetAudioClip("slots_roll");
	}

	private void Update()
	{
		// oldAngle is updated first so the offset step below counts only this frame's change;
		// during the tween beginRotate is false and this adds zero.
		oldAngle = curAngle;
		if(beginRotate)
		{
			curAngle = curAngle + speed;
		}
		offset += Mathf.Abs(curAngle - oldAngle);
		// Example: after 18° the first tick plays and offset keeps the remainder; later ticks need
		// 36° each, one per cell width.
		if(first)
		{
			if (offset >= 18f)
			{
				first = false;
				offset -= 18f;
				if (!SDKManager.isPlayingVideo) {
					SoundManager.GetInstance().PlayEffect(clip, 1.0f, false);
				}
			}
		}else if(offset >= 36f)
		{
			offset -= 36f;
			if (!SDKManager.isPlayingVideo) {
				SoundManager.GetInstance().PlayEffect(clip, 1.0f, false);
			}
		}
		Circle.localEulerAngles = new Vector3(0, 0, curAngle);
		// The countdown only runs while its label is active, which Init turns on in the waiting
		// branch.
		if (videoTime.gameObject.activeInHierarchy) {
			// Example: video_time 120 and 45.7 s elapsed gives floor 45 and dif 75, shown as a
			// minutes-seconds string.
			int dif = UserData.GetInstance().wheelData.video_time - Mathf.FloorToInt(TimeManager.GetLuckyWheelThroughTime());
			if (dif <= 0) {
				UserData.GetInstance().wheelData.video_time = 0;
				Init();
			} else {
				videoTime.text = GameUtil.ConvertToTimeStrMS (dif);
			}
		}
	}

	public override void OnEnter ()
	{
		canvasGroup.interactable = false;
	}

	public override IEnumerator EnterAnimatoion ()
	{
		// The spin button stays disabled and the wheel stays still until the fade-in finishes.
		btnSpin.interactable = false;
		canvasGroup.alpha = 0.0f;
		yield return canvasGroup.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
		btnSpin.interactable = true;
		beginRotate = true;
	}

	public override void OnDidEnter ()
	{
		canvasGroup.interactable = true;
	}

	public override void OnPause ()
	{
		canvasGroup.interactable = false;
	}

	public override void OnResume ()
	{
		canvasGroup.interactable = true;
	}

	public override void OnExit ()
	{
		canvasGroup.interactable = false;
	}

	public override IEnumerator ExitAnimatoion ()
	{
		yield return canvasGroup.DOFade(0.0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
	}

	public override void OnDidExit ()
	{
		SDKManager.SetChallengeEnable (true);
		UnsafeMsgCenter.Instance.RunListener("Msg_InitDot", null);
		// Removes the three handlers registered in Awake.
		UnsafeMsgCenter.Instance.Remove("Msg_RewardAnimOver", OnRewardAnimOver);
		UnsafeMsgCenter.Instance.Remove ("Msg_HomeShowPage", OnShowShop);
		UnsafeMsgCenter.Instance.Remove("Msg_VideoOver", OnVideoOver);
		// Restores the normal background unless the window now on top is SuperWheel.
		if (UIManager.Instance.CurWindow != UIWindowName.SuperWheel) {
			UnsafeMsgCenter.Instance.RunListener("Msg_EnableBg", "normal");
		}
		UIManager.Instance.RemoveWindow(WindowName);
	}

	public override void OnBack ()
	{
		// Back acts only while the close button is visible; the spin paths hide it until GetReward
		// or a cancel path shows it again.
		if (btnClose.activeSelf) {
			UIManager.Instance.PopWindowUtil(UIWindowName.Top, true);
			UIManager.Instance.PushWindow(UIWindowName.Home, false, true, delegate(BaseWindow win)
				{
					HomeWindow realWin = (HomeWindow)win;
					realWin.page = HomePageEnum.Match;
				});
		}
	}

	public void OnClickClose()
	{
		UIManager.Instance.PopWindowUtil(UIWindowName.Top, true);
		UIManager.Instance.PushWindow(UIWindowName.Home, false, true, delegate(BaseWindow win)
			{
				HomeWindow realWin = (HomeWindow)win;
				realWin.page = HomePageEnum.Match;
			});
	}

	public void OnClickSpin()
	{
		// 100 is the cost OnGetSpinResult writes after a spin, so a tap after spinning opens
		// SuperWheel instead.
		if (UserData.GetInstance ().wheelData.cost == 100) {
			UIManager.Instance.PopWindowUtil(UIWindowName.Top, true);
			UIManager.Instance.PushWindow (UIWindowName.SuperWheel, false, true, null);
			return;
		}
		// Locks the window and stops the idle turn before the request; OnClickCancel, error
		// dialogs or GetReward undo this.
		SDKManager.SetChallengeEnable (false);
		GameAnalytics.NewDesignEvent ("daily_wheel");
		btnClose.SetActive (false);
		btnSuper.gameObject.SetActive (false);
		canvasGroup.interactable = false;
		beginRotate = false;
		btnSpin.interactable = false;
		LobbyWindow.canTouch = false;
		videoWheel = false;
		UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
		BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetVertificationCode (OnGetVertificationCode);
	}

	public void OnClickVideo()
	{
		// With no ad ready, Init re-evaluates the buttons; otherwise the spin continues in
		// OnVideoOver once Msg_VideoOver arrives.
		if (SDKManager.IsRewardADAvailable ("main")) {
			SDKManager.videoPos = "free_wheel_video";
			videoWheel = true;
			SDKManager.ShowRewardVideo ("main");
			GameAnalytics.NewDesignEvent ("free_wheel_video");
		} else {
			Init ();
		}

	}

	public void OnClickVideoUnable()
	{
		UIManager.Instance.PopWindowUtil(UIWindowName.Top, true);
		UIManager.Instance.PushWindow (UIWindowName.SuperWheel, false, true, null);
	}

	public void OnVideoOver(object data)
	{
		// data is cast straight to bool; both branches act only when videoPos is the value
		// OnClickVideo sets, so other videos are ignored here.
		var success = (bool)data;
		if (success) {
			if (SDKManager.videoPos == "free_wheel_video") {
				btnClose.SetActive (false);
				btnSuper.gameObject.SetActive (false);
				canvasGroup.interactable = false;
				beginRotate = false;
				btnSpin.interactable = false;
				LobbyWindow.canTouch = false;
				videoWheel = true;
				UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
				BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetVertificationCode (OnGetVertificationCode);
			}
		} else {
			if (SDKManager.videoPos == "free_wheel_video") {
				btnClose.SetActive (true);
				btnSuper.gameObject.SetActive (true);
				canvasGroup.interactable = true;
				LobbyWindow.canTouch = true;
				beginRotate = true;
				btnSpin.interactable = true;
				Init ();
			}
		}
	}

	/// <summary>
	/// Retry actions for the spin-result error dialog; they reuse the stored verification code and
	/// do not fetch a new one.
	/// </summary>
	private void ResquestRes()
	{
		UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
		BaseAllSceneSingleton<HttpNetWork> .GetInstance().SpinResult (1, UserData.GetInstance().wheelData.resource_id, OnGetSpinResult);
	}

	private void ResquestResVideo()
	{
		UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
		BaseAllSceneSingleton<HttpNetWork> .GetInstance().SpinResult (0, UserData.GetInstance().wheelData.resource_id, OnGetSpinResult);
	}

	private void OnGetVertificationCode(NetResponse data)
	{
		// On error the Waiting window is popped. A video retry repeats only the code fetch, since
		// the video was already watched; a normal retry runs OnClickSpin again.
		if (data.IsError) {
			UIManager.Instance.PopWindow(true);
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, delegate(BaseWindow win)
				{
					TipsDoubleButtonWindow realWin = (TipsDoubleButtonWindow)win;
					realWin.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
					if (videoWheel) {
						realWin.OnClickLeftButton = delegate {
							UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
							BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetVertificationCode (OnGetVertificationCode);
						};
					} else {
						realWin.OnClickLeftButton = OnClickSpin;
					}
					realWin.OnClickRightButton = OnClickCancel;
				});
		} else {
			// The code is kept in a static field on HttpNetWork before SpinResult is called.
			VertificationData vcData = JsonUtility.FromJson<VertificationCondom>(data.Data).data;
			HttpNetWork.vertificationCode = vcData.code;
			int state = 1;
			if (videoWheel) {
				state = 0;
				GameAnalytics.NewDesignEvent ("free_wheel");
			}
			BaseAllSceneSingleton<HttpNetWork>.GetInstance().SpinResult(state, UserData.GetInstance().wheelData.resource_id, OnGetSpinResult);
		}
	}

	/// <summary>
	/// Restores the idle state that OnClickSpin and OnVideoOver turn off, then re-runs Init to pick
	/// the buttons.
	/// </summary>
	public void OnClickCancel()
	{
		beginRotate = true;
		LobbyWindow.canTouch = true;
		btnSpin.interactable = true;
		btnClose.SetActive (true);
		btnSuper.gameObject.SetActive (true);
		Init ();
		SDKManager.SetChallengeEnable (true);
	}

	public void OnClickHead()
	{
		// Logged in: fetch career data, and OnGetCareerInfo opens the profile; otherwise offer a
		// relogin.
		if (HttpNetWork.isLogin) {
			UIManager.Instance.PushWindow (UIWindowName.Waiting, false, false, null);
			BaseAllSceneSingleton<HttpNetWork>.GetInstance ().GetCareerInfo (OnGetCareerInfo);
		} else {
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, delegate(BaseWindow win)
				{
					TipsDoubleButtonWindow realWin = (TipsDoubleButtonWindow)win;
					realWin.SetTipInfo(I2.Loc.LocalizationManager.GetTermTranslation("Check your network and login!"), I2.Loc.LocalizationManager.GetTermTranslation("Login"),I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
					realWin.OnClickLeftButton = OnClickLogin;
				});
		}
	}

	/// <summary>
	/// Sent once the reward window's animation ends; the wheel resumes turning, and the refreshed
	/// info ends in Init, which may move on to SuperWheel.
	/// </summary>
	public void OnRewardAnimOver(object data)
	{

		SDKManager.SetChallengeEnable (true);
		beginRotate = true;
		UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
		BaseAllSceneSingleton<HttpNetWork> .GetInstance().GetSpinInfo (OnGetSpinInfo);
	}

	private void OnShowShop(object data)
	{
		// data is cast to HomePageEnum; any page other than the shop is ignored.
		HomePageEnum page = (HomePageEnum)data;
		if (page != HomePageEnum.Shop) {
			return;
		}
		if (gotoShop) {
			return;
		}
		gotoShop = true;
		CoinShopWindow.gotoPage = ShopPageEnum.Cash;
				
		UIManager.Instance.PopWindow (true);
		HomeWindow.ifShopGotoPos = ShopPageEnum.Cash;
		UIManager.Instance.PushWindow(UIWindowName.Home, false, true, delegate(BaseWindow win)
			{
				HomeWindow realWin = (HomeWindow)win;
				realWin.page = HomePageEnum.Shop;
			});
	}

	public void OnClickRetry()
	{
		UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
		BaseAllSceneSingleton<HttpNetWork> .GetInstance().GetSpinInfo (OnGetSpinInfo);
	}

	public void OnGetSpinInfoCancel()
	{
		UIManager.Instance.PopWindow(true);
		UIManager.Instance.PushWindow(UIWindowName.Home, false, true, delegate(BaseWindow win)
			{
				HomeWindow realWin = (HomeWindow)win;
				realWin.page = HomePageEnum.Match;
			});
	}

	private IEnumerator BeginSpin()
	{
		DOGetter<float> getter = GetAngle;
		DOSetter<float> setter = SetAngle;
		// Brings both angles into (-360, 0]: -400 gives ceil(-1.11) = -1, so -400 + 360 = -40; 30
		// gives ceil(0.08) = 1, so 30 - 360 = -330.
		curAngle -= Mathf.CeilToInt(curAngle / 360f) * 360f;
		oldAngle -= Mathf.CeilToInt(oldAngle / 360f) * 360f;
		// Nine negative turns plus index steps of 36°. Example: index 3 gives 360 + 108 - 3600 =
		// -3132.
		float angle = 360 + result.index * 36 - 3600;
		// The duration averages 460° per second: -3132 / -460 ≈ 6.8 s; index 0 gives -3240, about
		// 7.0 s.
		float time = angle / (-460f);
		// The tween writes through SetAngle, so offset and the tick sound keep working while
		// Update leaves the angle alone.
		Tween tween = DOTween.To(getter, setter, angle, time).SetEase(Ease.OutSine);
		yield return tween.WaitForCompletion();
		MicData dat = new MicData("slots_stop", false);
		UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", dat);
		GetReward();
	}

	private void GetReward()
	{
		// Coins and cash were already set in OnGetSpinResult; here they are set again and a
		// matching animation window is pushed. Other item ids open the item window.
		if (result.reward.item_id == 800) {
			UserData.GetInstance().SetCoin(result.current_coin, false);
			UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, false, delegate(BaseWindow win)
				{
					AddCurrencyWindow realWin = (AddCurrencyWindow)win;
					realWin.AnimType = CurrencyAnimType.Coin;
					realWin.AddNum = result.reward.count;
				});
		}else if (result.reward.item_id == 900) {
			UserData.GetInstance().SetCash(result.current_cash, false);
			UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, false, delegate(BaseWindow win)
				{
					AddCurrencyWindow realWin = (AddCurrencyWindow)win;
					realWin.AnimType = CurrencyAnimType.Cash;
					realWin.AddNum = result.reward.count;
				});
		}else {
			UIManager.Instance.PushWindow(UIWindowName.GetItem, false, false, delegate(BaseWindow win)
				{
					GetItemWindow realWin = (GetItemWindow)win;
					realWin.reward = result.reward;
				});
		}
		// Unlocks the close and super buttons and the touch flags; the idle turn resumes only in
		// OnRewardAnimOver.
		btnClose.SetActive (true);
		btnSuper.gameObject.SetActive (true);
		canvasGroup.interactable = true;
		LobbyWindow.canTouch = true;
	}

	private float GetAngle()
	{
		return curAngle;
	}

	/// <summary>
	/// Tween setter: it feeds the same offset counter as Update, so ticks slow down as the ease-out
	/// slows.
	/// </summary>
	private void SetAngle(float angle)
	{
		oldAngle = curAngle;
		curAngle = angle;
		offset += Mathf.Abs(curAngle - oldAngle);
	}

	private void Init()
	{
		// Three cases: cost 0 shows the daily spin button; no ads allowed shows the spin button
		// grayed; otherwise video mode, decided by the countdown.
		if (UserData.GetInstance ().wheelData.cost == 0) {
			btnSpin.gameObject.SetActive (true);
			btnVideo.gameObject.SetActive (false);
			btnVideoUnable.gameObject.SetActive (false);
			videoLight = false;
			dailyTitle.SetActive (true);
			videoTitle.SetActive (false);
		} else if (!SDKManager.GetInstance ().ShouldShowAD ()) {
			btnSpin.gameObject.SetActive (true);
			btnVideo.gameObject.SetActive (false);
			btnVideoUnable.gameObject.SetActive (false);
			videoLight = false;
			dailyTitle.SetActive (true);
			videoTitle.SetActive (false);
			// Each call makes a new material; a grayscale value of 1 grays the button and 0 shows
			// it in color.
			Material gray = new Material(Shader.Find("UI/Gray"));
			gray.SetFloat("_UseUIGrayScale", 1);
			btnSpin.GetComponent<Image>().material = gray;
			btnSpin.transform.GetChild(0).GetComponent<RawImage>().material = gray;
		} else {

			Material red = new Material(Shader.Find("UI/Gray"));
			red.SetFloat("_UseUIGrayScale", 0);
			btnSpin.GetComponent<Image>().material = red;
			btnSpin.transform.GetChild(0).GetComponent<RawImage>().material = red;

			dailyTitle.SetActive (false);
			videoTitle.SetActive (true);
			// dif 0 or less means the video wait is over; a positive dif shows the countdown
			// through btnVideoUnable.
			int dif = UserData.GetInstance ().wheelData.video_time - Mathf.FloorToInt(TimeManager.GetLuckyWheelThroughTime());
			if (dif <= 0) {
				btnSpin.gameObject.SetActive (false);
				if (SDKManager.IsRewardADAvailable ("main")) {
					videoLight = true;
					btnVideo.gameObject.SetActive (true);
					btnVideoUnable.gameObject.SetActive (false);
					btnVideo.interactable = true;
				} else {
					videoLight = false;
					btnVideo.gameObject.SetActive (true);
					btnVideoUnable.gameObject.SetActive (false);
					Material gray = new Material(Shader.Find("UI/Gray"));
					gray.SetFloat("_UseUIGrayScale", 1);
					btnVideo.GetComponent<Image>().material = gray;
					btnVideo.interactable = false;
					// Right after a spin, with the video spin not usable yet, the window pops
					// itself and opens SuperWheel.
					if (justSpin) {
						justSpin = false;
						UIManager.Instance.PopWindow(true);
						UIManager.Instance.PushWindow (UIWindowName.SuperWheel, false, true, null);
					}
				}
			} else {
				videoLight = false;
				btnVideo.gameObject.SetActive (false);
				btnVideoUnable.gameObject.SetActive (true);
				videoTime.gameObject.SetActive (true);
				if (justSpin) {
					justSpin = false;
					UIManager.Instance.PopWindow(true);
					UIManager.Instance.PushWindow (UIWindowName.SuperWheel, false, true, null);
				}
			}
		}
	}

	private void CreateCells()
	{
		float angle = 0;
		float x = 0;
		float y = 0;
		// Example: i = 1 gives 36°, placed at (260·sin36, 260·cos36) ≈ (152.8, 210.3) and turned
		// -36°; i = 0 sits straight above the origin.
		for(int i=0;i<10;++i)
		{
			angle = i * 36;
			x = Mathf.Sin(angle * Mathf.Deg2Rad);
			y = Mathf.Cos(angle * Mathf.Deg2Rad);
			GameObject go = Instantiate(cellPrefab) as GameObject;
			go.transform.SetParent(root, false);
			go.SetActive(true);
			RectTransform rectTransform = go.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(r*x, r*y);
			rectTransform.localEulerAngles = new Vector3(0, 0, -angle);
			WheelCell cell = go.GetComponent<WheelCell>();
			// wheelData.lists needs at least ten entries.
			cell.data = UserData.GetInstance().wheelData.lists[i];
			cells.Add(cell);
		}
	}

	public void OnClickLogin()
	{
		UnsafeMsgCenter.Instance.RunListener("Msg_ReLogin", null);
	}

	public void OnGetSpinResult(NetResponse data)
	{
		if (data.IsError) {
			// Disconnected: the window resets through OnClickCancel and shows a single-button tip
			// whose button asks for a relogin.
			if(!HttpNetWork.isConnect) {
				OnClickCancel ();
				btnClose.SetActive (true);
				btnSuper.gameObject.SetActive (true);
				UIManager.Instance.PopWindow (true);
				UIManager.Instance.PushWindow (UIWindowName.TipsSingleButton, false, false, delegate(BaseWindow win) {
					TipsSingleButtonWindow realWin = (TipsSingleButtonWindow)win;
					realWin.SetTipInfo (I2.Loc.LocalizationManager.GetTermTranslation (data.Error), I2.Loc.LocalizationManager.GetTermTranslation ("Continue"));
					realWin.OnClickButton = OnClickLogin;
				});
			}
			else
			{
				// Connected error: no automatic retry here; the dialog offers the request matching
				// videoWheel, or cancel.
				btnClose.SetActive (true);
				btnSuper.gameObject.SetActive (true);
				tryTime = 0;
				UIManager.Instance.PopWindow(true);
				UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, delegate(BaseWindow win)
					{
						TipsDoubleButtonWindow realWin = (TipsDoubleButtonWindow)win;
					realWin.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
						if (videoWheel) {
							realWin.OnClickLeftButton = ResquestResVideo;
						} else {
							realWin.OnClickLeftButton = ResquestRes;
						}
					realWin.OnClickRightButton = OnClickCancel;
				});
			}

		} else {
			tryTime = 0;
			UIManager.Instance.PopWindow(true);
			NetBaseData netData = JsonUtility.FromJson<NetBaseData>(data.Data);
			// A reply that arrives but has a code other than "200" only unlocks the buttons; the
			// tip's button runs OnClickCancel.
			if (netData.code != "200") {
				btnClose.SetActive (true);
				btnSuper.gameObject.SetActive (true);
				UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, delegate(BaseWindow win)
					{
						TipsSingleButtonWindow realWin = (TipsSingleButtonWindow)win;
					realWin.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Continue"));
					realWin.OnClickButton = OnClickCancel;
				});
			} else {
				justSpin = true;
				result = JsonUtility.FromJson<LuckyWheelResultDataCondom>(data.Data).data;
				// Marks the spin as used, so OnClickSpin and Init treat the wheel as spent until
				// OnGetSpinInfo brings new data.
				UserData.GetInstance().wheelData.cost = 100;
				UserData.GetInstance().freeSpin = false;
				btnVideo.interactable = false;
				// The tween starts before the balances are set below, so the totals change while
				// the wheel is still turning.
				StartCoroutine(BeginSpin());
				if(result.reward.item_id == 800){

					UserData.GetInstance().SetCoin(result.current_coin, false);
				}else if (result.reward.item_id == 900)
				{
					UserData.GetInstance().SetCash(result.current_cash, false);
					GameAnalytics.NewResourceEvent (GameAnalyticsSDK.GAResourceFlowType.Source, "cash", result.reward.count, "cashItem", "luckyWheel");
				}else{

					GameData.GetInstance().AddItem(result.reward.item_id, result.reward.count);
					GameData.GetInstance().RefreshAndUpdateItemTable();
				}
			}
		}
	}

	public void OnGetSpinInfo(NetResponse data)
	{
		if(data.IsError)
		{
			if(!HttpNetWork.isConnect)
			{
				UIManager.Instance.PopWindow(true);

				UIManager.Instance.PushWindow (UIWindowName.TipsSingleButton, false, false, delegate(BaseWindow win) {
					TipsSingleButtonWindow realWin = (TipsSingleButtonWindow)win;
					realWin.SetTipInfo (I2.Loc.LocalizationManager.GetTermTranslation (data.Error), I2.Loc.LocalizationManager.GetTermTranslation ("Continue"));
					realWin.OnClickButton = OnClickLogin;
				});
			}
			else
			{
				// Retries silently up to ProjectConst.NetRetryLimite times, keeping the Waiting
				// window; after that it offers Retry or going home.
				if (tryTime < ProjectConst.NetRetryLimite) {
					tryTime += 1;
					BaseAllSceneSingleton<HttpNetWork> .GetInstance().GetSpinInfo (OnGetSpinInfo);
				} else {
					tryTime = 0;
					UIManager.Instance.PopWindow(true);
					UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, delegate(BaseWindow win)
						{
							TipsDoubleButtonWindow realWin = (TipsDoubleButtonWindow)win;
							realWin.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
							realWin.OnClickLeftButton = OnClickRetry;
							realWin.OnClickRightButton = OnGetSpinInfoCancel;
						});
				}
			}

		}else
		{
			tryTime = 0;
			UIManager.Instance.PopWindow(true);
			NetBaseData netData = JsonUtility.FromJson<NetBaseData>(data.Data);
			if(netData.code != "200")
			{
				UIManager.Instance.PushWindow (UIWindowName.TipsSingleButton, false, false, delegate(BaseWindow win) {
					TipsSingleButtonWindow realWin = (TipsSingleButtonWindow)win;
					realWin.SetTipInfo (data.Error, I2.Loc.LocalizationManager.GetTermTranslation ("Continue"));
					realWin.OnClickButton = null;
				});
			}else
			{
				// Replaces the whole wheel data and restarts the video countdown clock from now,
				// matching the elapsed time read in Init and Update.
				LuckyWheelData resData = JsonUtility.FromJson<LuckyWheelCondom>(data.Data).data;
				UserData.GetInstance().wheelData = resData;

				UserData.GetInstance().spinResetTime = resData.video_time;
				TimeManager.GetWheelVideoMoment = Time.realtimeSinceStartup;
				// Reuses the existing cell objects and gives them the new list entries in order.
				for(int i = 0;i<cells.Count;++i)
				{
					cells[i].data = UserData.GetInstance().wheelData.lists[i];
					cells[i].Init();
				}

				btnSpin.interactable = true;
				Init();
			}
		}
	}

	public void OnGetCareerInfo(NetResponse data)
	{
		if(data.IsError)
		{
			if(!HttpNetWork.isConnect)
			{
				UIManager.Instance.PopWindow(true);

				UIManager.Instance.PushWindow (UIWindowName.TipsSingleButton, false, false, delegate(BaseWindow win) {
					TipsSingleButtonWindow realWin = (TipsSingleButtonWindow)win;
					realWin.SetTipInfo (I2.Loc.LocalizationManager.GetTermTranslation (data.Error), I2.Loc.LocalizationManager.GetTermTranslation ("Continue"));
					realWin.OnClickButton = OnClickLogin;
				});
			}
			else
			{
				// Same retry scheme as OnGetSpinInfo, sharing tryTime; the dialog's Retry runs
				// OnClickHead again.
				if (tryTime < ProjectConst.NetRetryLimite) {
					tryTime += 1;
					BaseAllSceneSingleton<HttpNetWork> .GetInstance().GetCareerInfo (OnGetCareerInfo);
				} else {
					tryTime = 0;
					UIManager.Instance.PopWindow(true);
					UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, delegate(BaseWindow win)
						{
							TipsDoubleButtonWindow realWin = (TipsDoubleButtonWindow)win;
							realWin.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
							realWin.OnClickLeftButton = OnClickHead;
							realWin.OnClickRightButton = null;
						});
				}
			}

		}else
		{
			tryTime = 0;
			UIManager.Instance.PopWindow(true);
			NetBaseData netData = JsonUtility.FromJson<NetBaseData>(data.Data);
			if(netData.code != "200")
			{
				UIManager.Instance.PushWindow (UIWindowName.TipsSingleButton, false, false, delegate(BaseWindow win) {
					TipsSingleButtonWindow realWin = (TipsSingleButtonWindow)win;
					realWin.SetTipInfo (data.Error, I2.Loc.LocalizationManager.GetTermTranslation ("Continue"));
					realWin.OnClickButton = null;
				});
			}else
			{
				// Stores the career data before the profile window opens.
				CareerData careerData = JsonUtility.FromJson<CareerCondom>(data.Data).data;
				UserData.GetInstance().careerData = careerData;
				UIManager.Instance.PushWindow(UIWindowName.Profile, false, true, null);
			}
		}
	}
}
