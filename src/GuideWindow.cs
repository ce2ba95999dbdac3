/*
 * Drives a five-step tutorial overlay during a guided shooting round, reacting to game messages
 * rather than polling. Awake registers handlers on UnsafeMsgCenter and OnDidExit removes the same
 * set, so both lists must change together. The static step field records which hint is showing:
 * OnAimPos uses it to advance from 1 to 2 and from 4 to 5, ShowWindAnim shows step 3, and a shot
 * hides every hint. Score popups, the aim marker and the wind indicator are tweened with DOTween,
 * and some report completion back through messages. Finishing or skipping opens a license window
 * whose accept path marks the guide complete and loads the menu.
 */
using DG.Tweening;
using Spine.Unity;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GuideWindow : BaseWindow {

	[SerializeField]
	private GameObject scoreAnimObj;
	[SerializeField]
	private GameObject scoreBot;
	[SerializeField]
	private RectTransform scoreAnimTrans;
	[SerializeField]
	private Image scoreImg;
	[SerializeField]
	private RectTransform zhunxing;
	[SerializeField]
	private SkeletonGraphic zhunxingAnim;

	[SerializeField]
	private GameObject welcome;
	[SerializeField]
	private GameObject step1;
	[SerializeField]
	private GameObject step2;
	[SerializeField]
	private GameObject step3;
	[SerializeField]
	private GameObject step4;
	[SerializeField]
	private GameObject step5;

	[SerializeField]
	private Animator handAnim;

	[SerializeField]
	private GameObject windAnimObj;
	[SerializeField]
	private RectTransform windAnimTrans;
	[SerializeField]
	private RectTransform windAnimArrowTrans;
	[SerializeField]
	private Text windText;

	/// <summary>
	/// Shared across instances and read by OnAimPos to pick the next hint; 0 means no step yet, and
	/// 1 to 5 match the Step methods.
	/// </summary>
	public static int step = 0;
	/// <summary>
	/// Set to true in Awake; this class does not reset it.
	/// </summary>
	public static bool justGuide = false;

	public override void Awake()
	{
		base.Awake();

		justGuide = true;

		// Each registration here has a matching Remove in OnDidExit; adding a message to one list
		// without the other leaves a handler pointing at a closed window.
		UnsafeMsgCenter.Instance.Register("Msg_ShowScoreAnim", ShowScoreAnim);
		UnsafeMsgCenter.Instance.Register("Msg_RetryUI", Init);
		UnsafeMsgCenter.Instance.Register("Msg_AimPos", OnAimPos);
		UnsafeMsgCenter.Instance.Register("Msg_DisableAim", OnDisableAim);
		UnsafeMsgCenter.Instance.Register("Msg_ShowStep1", Step1);
		UnsafeMsgCenter.Instance.Register("Msg_ShowStep2", Step2);
		UnsafeMsgCenter.Instance.Register("Msg_ShowStep4", Step4);
		UnsafeMsgCenter.Instance.Register("Msg_ShowStep5", Step5);
		UnsafeMsgCenter.Instance.Register("Msg_Shoot", HideStep);
		UnsafeMsgCenter.Instance.Register("Msg_ShowGuideOver", ShowGuideOver);
		UnsafeMsgCenter.Instance.Register("Msg_ShowWindAnim", ShowWindAnim);
	}

	public override void Start()
	{
		base.Start();
		Init(null);
	}

	private void Update()
	{

	}

	public override void OnEnter()
	{
		// Input stays blocked while the enter fade runs; OnDidEnter turns it back on.
		canvasGroup.interactable = false;
	}

	public override IEnumerator EnterAnimatoion()
	{
		canvasGroup.alpha = 0;
		yield return canvasGroup.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();

		// Holds the fully visible window for 1.5 s after the 0.3 s fade before the enter sequence
		// finishes.
		yield return new WaitForSeconds(1.5f);
	}

	public override void OnDidEnter()
	{
		canvasGroup.interactable = true;

		Step1();
	}

	/// <summary>
	/// Each Step method sets all six panels explicitly, so calling them in any order still leaves
	/// exactly one hint visible.
	/// </summary>
	public void Step1(object data = null)
	{
		SDKManager.UMEvent("guide_1");
		step = 1;

		welcome.SetActive(false);
		step1.SetActive(true);
		step2.SetActive(false);
		step3.SetActive(false);
		step4.SetActive(false);
		step5.SetActive(false);

		handAnim.transform.parent.gameObject.SetActive(true);
		// Restarts the hold clip at normalized time 0 on layer 0 so the hand always begins from
		// the start.
		handAnim.Play("hold", 0, 0);

		handAnim.SetBool("hold", true);
		handAnim.SetBool("release", false);
		UnsafeMsgCenter.Instance.RunListener("Msg_GameUIEnter",null);

	}

	public void Step2(object data = null)
	{
		SDKManager.UMEvent("guide_2");
		step = 2;

		welcome.SetActive(false);
		step1.SetActive(false);
		step2.SetActive(true);
		step3.SetActive(false);
		step4.SetActive(false);
		step5.SetActive(false);

		// Switches the animator from hold to release and keeps the hand that Step1 made visible.
		handAnim.SetBool("hold", false);
		handAnim.SetBool("release", true);
	}

	/// <summary>
	/// Not bound to a message; ShowWindAnim calls it, and it leaves the hand as it is.
	/// </summary>
	public void Step3(object data = null)
	{
		SDKManager.UMEvent("guide_3");
		step = 3;

		welcome.SetActive(false);
		step1.SetActive(false);
		step2.SetActive(false);
		step3.SetActive(true);
		step4.SetActive(false);
		step5.SetActive(false);
	}

	/// <summary>
	/// Repeats Step1's hand setup for a second aim-and-release round, without sending
	/// Msg_GameUIEnter.
	/// </summary>
	public void Step4(object data = null)
	{
		SDKManager.UMEvent("guide_4");
		step = 4;

		welcome.SetActive(false);
		step1.SetActive(false);
		step2.SetActive(false);
		step3.SetActive(false);
		step4.SetActive(true);
		step5.SetActive(false);

		handAnim.transform.parent.gameObject.SetActive(true);
		handAnim.Play("hold", 0, 0);
		handAnim.SetBool("hold", true);
		handAnim.SetBool("release", false);
	}

	public void Step5(object data = null)
	{
		SDKManager.UMEvent("guide_5");
		step = 5;

		welcome.SetActive(false);
		step1.SetActive(false);
		step2.SetActive(false);
		step3.SetActive(false);
		step4.SetActive(false);
		step5.SetActive(true);

		handAnim.SetBool("hold", false);
		handAnim.SetBool("release", true);
	}

	/// <summary>
	/// Msg_Shoot handler, also called by OnTapDown; it hides the hand's parent and every panel but
	/// leaves step unchanged, so the next aim still advances from the last step.
	/// </summary>
	void HideStep(object data = null)
	{
		handAnim.transform.parent.gameObject.SetActive(false);
		step1.SetActive(false);
		step2.SetActive(false);
		step3.SetActive(false);
		step4.SetActive(false);
		step5.SetActive(false);
		welcome.SetActive(false);
	}

	/// <summary>
	/// Reached through Msg_ShowGuideOver; opens the same license flow as OnClickSkip and logs the
	/// same guide_6 event.
	/// </summary>
	void ShowGuideOver(object data)
	{
		SDKManager.UMEvent("guide_6");
		// Accepting the license is the only way this path ends the guide; hideLast false keeps
		// this window beneath it.
		UIManager.Instance.PushWindow(UIWindowName.License, hideLast: false, asy: true, cb: (win) =>
		{
			LicenseWindow window = win as LicenseWindow;
			window.OnAccept = OnClickGotoMatch;
		});
	}

	public void OnClickSkip()
	{
		SDKManager.UMEvent("guide_6");
		UIManager.Instance.PushWindow(UIWindowName.License, hideLast:false, asy: true, cb: (win) =>
		{
			LicenseWindow window = win as LicenseWindow;
			window.OnAccept = OnClickGotoMatch;
		});
	}

	private void OnClickGotoMatch()
	{
		SDKManager.UMEvent("guide_over");
		Quit();
	}

	/// <summary>
	/// Resets step to 0 so the next aim no longer advances hints, hides the wind indicator and asks
	/// listeners to restart the round.
	/// </summary>
	private void OnClickTryAgain()
	{
		step = 0;
		windAnimObj.SetActive(false);
		UnsafeMsgCenter.Instance.RunListener("Msg_GuideAgain", null);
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
		UnsafeMsgCenter.Instance.Remove("Msg_ShowScoreAnim", ShowScoreAnim);
		UnsafeMsgCenter.Instance.Remove("Msg_RetryUI", Init);
		UnsafeMsgCenter.Instance.Remove("Msg_AimPos", OnAimPos);
		UnsafeMsgCenter.Instance.Remove("Msg_DisableAim", OnDisableAim);
		UnsafeMsgCenter.Instance.Remove("Msg_ShowStep1", Step1);
		UnsafeMsgCenter.Instance.Remove("Msg_ShowStep2", Step2);
		UnsafeMsgCenter.Instance.Remove("Msg_ShowStep4", Step4);
		UnsafeMsgCenter.Instance.Remove("Msg_ShowStep5", Step5);
		UnsafeMsgCenter.Instance.Remove("Msg_Shoot", HideStep);
		UnsafeMsgCenter.Instance.Remove("Msg_ShowGuideOver", ShowGuideOver);
		UnsafeMsgCenter.Instance.Remove("Msg_ShowWindAnim", ShowWindAnim);

		UIManager.Instance.RemoveWindow(WindowName);

	}

	public override void OnBack()
	{
		// Back only triggers skip while input is enabled, which rules out the enter fade, pauses
		// and exit.
		if (canvasGroup.interactable)
		{
			OnClickSkip();
		}

	}

	void ShowScoreAnim(object data = null)
	{
		// A negative CurBull is clamped to 0, so it uses the zero-ring art and sound.
		int bull = SingleGameConfig.GetInstance().CurBull;
		bull = bull >= 0 ? bull : 0;

		MicData micData = new MicData(bull.ToString(), false);
		UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", micData);

		// For a bull of 7 the path is score/game_battle_num7; only 0 and 11 move into a language
		// subfolder.
		string path = "score/game_battle_num" + bull;

		if (bull == 0 || bull == 11)  // 十一环 & 零环 支持多语言
		{
			string lanStr = GameData.GetLanguageImageString(LocalizationManager.CurrentLanguage);
			path = "score/" + lanStr + "/game_battle_num" + bull;
		}
		scoreImg.sprite = Resources.Load<Sprite>(path);
		scoreImg.SetNativeSize();
		scoreImg.color = Color.white;

		// Each popup restarts at y 113, active and opaque, so it replaces an earlier popup that
		// has not finished.
		scoreAnimTrans.anchoredPosition = new Vector2(0, 113);
		scoreAnimObj.SetActive(true);
		CanvasGroup cg = scoreAnimObj.GetComponent<CanvasGroup>();
		cg.alpha = 1;

		// Above 10 the bottom decoration is hidden, while 1 to 10 show it; both pop from scale 0
		// to 1 while rising to y 400 over 0.4 s.
		if (bull > 10)
		{
			scoreBot.SetActive(false);
			scoreAnimTrans.localScale = Vector3.zero;
			scoreAnimTrans.DOScale(1.0f, 0.4f).SetEase(Ease.OutBack);
			scoreAnimTrans.DOAnchorPosY(400, 0.4f).SetEase(Ease.OutBack).OnComplete(delegate ()
			{
				// Fading to 1 while already at alpha 1 simply waits 0.5 s; the 1 s fade-out then
				// ends with Msg_CameraGoBack, about 1.9 s after the start.
				cg.DOFade(1, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
				{
					cg.DOFade(0, 1.0f).SetEase(Ease.Linear).OnComplete(() =>
					{
						UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", null);
						scoreAnimObj.SetActive(false);
					});
				});
			});
		}
		else if (bull > 0)
		{
			scoreBot.SetActive(true);
			scoreAnimTrans.localScale = Vector3.zero;
			scoreAnimTrans.DOScale(1.0f, 0.4f).SetEase(Ease.OutBack);
			scoreAnimTrans.DOAnchorPosY(400, 0.4f).SetEase(Ease.OutBack).OnComplete(delegate ()
			{
				cg.DOFade(1, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
				{
					cg.DOFade(0, 1.0f).SetEase(Ease.Linear).OnComplete(() =>
					{
						UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", null);
						scoreAnimObj.SetActive(false);
					});
				});
			});
		}
		else
		{
			// A zero score stays at full scale in place and instead fades in over 0.5 s, holds for
			// 1 s and fades out over 0.5 s, 2 s in total.
			scoreBot.SetActive(false);
			scoreAnimTrans.localScale = Vector3.one;
			cg.alpha = 0;
			cg.DOFade(1, 0.5f).SetEase(Ease.OutSine).OnComplete(delegate ()
			{
				cg.DOFade(1, 1.0f).SetEase(Ease.Linear).OnComplete(() =>
				{
					cg.DOFade(0, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
					{
						UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", null);
						scoreAnimObj.SetActive(false);
					});
				});
			});
		}
	}

	public void OnClickPause()
	{
		// The right button leaves the guide through Quit; no handler is set for the left button
		// here.
		UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
		{
			TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
			window.SetTipInfo(LocalizationManager.GetTermTranslation("Do you want to exit game?"), LocalizationManager.GetTermTranslation("Resume"), LocalizationManager.GetTermTranslation("Leave Game"));
			window.OnClickRightButton = Quit;
		});
	}


	public void Quit()
	{
		// The guide is marked complete before the UI is torn down, so both the skip and the finish
		// paths save it.
		PlayerPrefs.SetInt("CompleteGuide", 1);
		UnsafeMsgCenter.Instance.RunListener("CLOSE_SINGLE", null);

		UIManager.Instance.ClearAllWindow();
		UIManager.Instance.PushWindow(UIWindowName.Bg, hideLast: false, asy: true, cb: null);
		// The Menu prefab is created only once the loading window has been pushed, and it is told
		// to open the Home view.
		UIManager.Instance.PushWindow(UIWindowName.Loading, hideLast: false, asy: true, cb: (window) =>
		{
			ManagerScene.CurSceneController = Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
			ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);

			ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.Home;
		});
	}

	public void Init(object data = null)
	{
	}

	public void OnAimPos(object data)
	{
		// Converts the aim point's world position to screen pixels, then subtracts half the screen
		// size to get an offset from the screen centre.
		Vector2 vector2 = Camera.main.WorldToScreenPoint(SingleGameConfig.HandBreath.GetZhunxing().position);
		zhunxing.anchoredPosition = vector2 - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		// Scale grows as the field of view narrows: at 60 it is 0.73, and at 30 it is 1.46.
		zhunxing.localScale = Vector3.one * (60 / Camera.main.fieldOfView) * 0.73f;

		// Playback speed rises with the equipped sight's aim_speed, so 0.2 gives a TimeScale of
		// 0.6; animation3 is queued to follow with no delay.
		zhunxingAnim.AnimationState.SetAnimation(0, "animation2", false).TimeScale = 0.5f * (1 + UserData.GetInstance().GetEquipSightData().aim_speed);
		zhunxingAnim.AnimationState.AddAnimation(0, "animation3", false, 0);

		// Aiming moves a hold hint to its release hint; in any other step it only moves the
		// marker.
		if (step == 1)
		{
			Step2();
		}
		else if (step == 4)
		{
			Step5();
		}

	}

	public void OnDisableAim(object data)
	{
		// Parks the marker two screen sizes off the lower left instead of deactivating it.
		zhunxing.anchoredPosition = new Vector2(-Screen.width * 2, -Screen.height * 2);
	}

	void ShowWindAnim(object data = null)
	{
		Step3();

		windAnimObj.SetActive(true);
		// Wind is formatted to one decimal, so a wind of 3.46 appears as the label followed by
		// 3.5.
		windText.text = LocalizationManager.GetTermTranslation("WIND") + string.Format(" {0:F1}", SingleGameConfig.GetInstance().Wind);
		// Starts anchored at the top centre, 665 units down; WindAnim later changes the anchor.
		windAnimTrans.anchorMax = new Vector2(0.5f, 1.0f);
		windAnimTrans.anchorMin = new Vector2(0.5f, 1.0f);
		windAnimTrans.anchoredPosition = new Vector2(0, -665);
	}

	public void OnTapDown()
	{
		HideStep();
		WindAnim();
	}

	void WindAnim()
	{
		// WindDir 1 starts the arrow 240 units to the left at normal scale; any other value
		// mirrors it on x and starts it 240 units to the right.
		if (SingleGameConfig.GetInstance().WindDir == 1)
		{
			windAnimArrowTrans.localScale = Vector3.one;
			windAnimArrowTrans.anchoredPosition = new Vector2(-240, -17);
		}
		else
		{
			windAnimArrowTrans.localScale = new Vector3(-1, 1, 1);
			windAnimArrowTrans.anchoredPosition = new Vector2(240, -17);
		}
		
		windAnimArrowTrans.DOAnchorPosX(0, 0.5f).SetEase(Ease.OutSine).OnComplete(() =>
		{
			// Switches to a top-left anchor and sets x to half the screen width in pixels, so the
			// later move to (107, -402) is measured from the left edge.
			windAnimTrans.anchorMax = new Vector2(0, 1.0f);
			windAnimTrans.anchorMin = new Vector2(0, 1.0f);
			windAnimTrans.anchoredPosition = new Vector2(Screen.width * 0.5f, -665);
			// Scaling to 1 over 1 s acts as a one-second pause when the scale is already 1, before
			// the final 0.8 s move.
			windAnimTrans.DOScale(1.0f, 1.0f).OnComplete(() =>
			{
				windAnimTrans.DOAnchorPos(new Vector2(107, -402), 0.8f).SetEase(Ease.OutSine).OnComplete(()=>
				{
					UnsafeMsgCenter.Instance.RunListener("Msg_WindAnimOver", null);
				});
			});
		});
	}
}
