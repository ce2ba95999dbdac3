/*
 * Drives the lobby's header buttons. The head button fetches career info behind a waiting window
 * and opens Profile on success. The coin and cash buttons pick a shop page and send
 * "Msg_HomeShowPage". When not logged in, each of these instead shows a two-button prompt whose
 * left button sends "Msg_ReLogin". A successful Facebook login stores the token, clears every
 * window and opens Login with AutoLog set. Start calls Init, which grays the add-coin and add-cash
 * icons for logged-out users.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Facebook.Unity;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class LobbyWindow : BaseWindow
{
	[SerializeField]
	private Button headBtn;

	[SerializeField]
	private Image addCoin;

	[SerializeField]
	private Image addCash;

	/// <summary>
	/// Counts career-info retries made while still connected. It is reset to 0 on success or when
	/// the retry limit is reached.
	/// </summary>
	private int tryTime;

	/// <summary>
	/// Static, so it is shared by all lobby instances. When false, the head and shop clicks return
	/// at once.
	/// </summary>
	public static bool canTouch = true;

	public LobbyWindow()
	{
	}

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		Init();
	}

	private void Update()
	{
	}

	public override void OnEnter()
	{
		canvasGroup.interactable = false;
	}

	public override IEnumerator EnterAnimatoion()
	{
		canvasGroup.alpha = 0f;
		// The fade is not awaited: the coroutine ends after 0.06 s while the 0.2 s fade keeps
		// running.
		canvasGroup.DOFade(1f, 0.2f).SetEase(Ease.Linear);
		yield return new WaitForSeconds(0.06f);
	}

	public override void OnDidEnter()
	{
		canvasGroup.interactable = true;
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
		yield return null;
	}

	public override void OnDidExit()
	{
		UIManager.Instance.RemoveWindow(WindowName);
	}

	public override void OnBack()
	{
	}

	public void Enable(object data)
	{
		// data must be a boxed bool; any other type makes the cast throw.
		bool interactable = (bool)data;
		canvasGroup.interactable = interactable;
	}

	public void OnClickSetting()
	{
		UIManager.Instance.PushWindow(UIWindowName.Setting, false, true, null);
	}

	public void OnClickHead()
	{
		if (!canTouch)
		{
			return;
		}
		if (HttpNetWork.isLogin)
		{
			// The button stays disabled until OnGetCareerInfo runs, so repeated taps can't send
			// duplicate requests. The waiting window pushed here is popped by that callback.
			headBtn.interactable = false;
			UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
			BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetCareerInfo(OnGetCareerInfo);
		}
		else
		{
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, delegate(BaseWindow win)
			{
				TipsDoubleButtonWindow tipsDoubleButtonWindow = (TipsDoubleButtonWindow)win;
				tipsDoubleButtonWindow.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"), LocalizationManager.GetTermTranslation("Login"), LocalizationManager.GetTermTranslation("Cancel"));
				tipsDoubleButtonWindow.OnClickLeftButton = OnClickLogin;
			});
		}
	}

	public void OnClickLogin()
	{
		UnsafeMsgCenter.Instance.RunListener("Msg_ReLogin", null);
	}

	public void OnClickCoinShop()
	{
		if (!canTouch)
		{
			return;
		}
		if (HttpNetWork.isLogin)
		{
			MicData obj = new MicData("go_shop", false);
			UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", obj);
			// The static page is set before the message is sent, so coin and cash open different
			// tabs of the same shop page.
			CoinShopWindow.gotoPage = ShopPageEnum.Coin;
			UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage", HomePageEnum.Shop);
		}
		else
		{
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, delegate(BaseWindow win)
			{
				TipsDoubleButtonWindow tipsDoubleButtonWindow = (TipsDoubleButtonWindow)win;
				tipsDoubleButtonWindow.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"), LocalizationManager.GetTermTranslation("Login"), LocalizationManager.GetTermTranslation("Cancel"));
				tipsDoubleButtonWindow.OnClickLeftButton = OnClickLogin;
			});
		}
	}

	public void OnClickCashShop()
	{
		if (!canTouch)
		{
			return;
		}
		if (HttpNetWork.isLogin)
		{
			MicData obj = new MicData("go_shop", false);
			UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", obj);
			CoinShopWindow.gotoPage = ShopPageEnum.Cash;
			UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage", HomePageEnum.Shop);
		}
		else
		{
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, delegate(BaseWindow win)
			{
				TipsDoubleButtonWindow tipsDoubleButtonWindow = (TipsDoubleButtonWindow)win;
				tipsDoubleButtonWindow.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"), LocalizationManager.GetTermTranslation("Login"), LocalizationManager.GetTermTranslation("Cancel"));
				tipsDoubleButtonWindow.OnClickLeftButton = OnClickLogin;
			});
		}
	}

	public void OnClickFB()
	{
		List<string> list = new List<string>();
		list.Add("public_profile");
		list.Add("email");
		list.Add("user_friends");
		list.Add("user_gender");
		list.Add("user_birthday");
		// The result goes to OnLoginResult.
		FB.LogInWithReadPermissions(list, OnLoginResult);
	}

	private void OnLoginResult(ILoginResult res)
	{
		// Errors and cancellations are dropped silently; only a result carrying a token continues.
		if (!string.IsNullOrEmpty(res.Error))
		{
			return;
		}
		if (res.Cancelled)
		{
			return;
		}
		if (res.AccessToken != null)
		{
			AccessToken.CurrentAccessToken = res.AccessToken;
			UserData.GetInstance().facebook_id = AccessToken.CurrentAccessToken.UserId;
			// Every window is cleared, then Login is pushed with AutoLog set in its setup
			// callback.
			UIManager.Instance.ClearAllWindow();
			UIManager.Instance.PushWindow(UIWindowName.Login, false, true, delegate(BaseWindow win)
			{
				LoginWindow loginWindow = (LoginWindow)win;
				loginWindow.AutoLog = true;
			});
		}
	}

	public void OnGetCareerInfo(NetResponse data)
	{
		// The button is re-enabled on every response, including errors.
		headBtn.interactable = true;
		if (data.IsError)
		{
			if (!HttpNetWork.isConnect)
			{
				// Pops the waiting window before the reconnect prompt is shown.
				UIManager.Instance.PopWindow(true);
				UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, delegate(BaseWindow win)
				{
					TipsSingleButtonWindow tipsSingleButtonWindow = (TipsSingleButtonWindow)win;
					tipsSingleButtonWindow.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"), LocalizationManager.GetTermTranslation("Continue"));
					tipsSingleButtonWindow.OnClickButton = OnClickLogin;
				});
			}
			else if (tryTime < ProjectConst.NetRetryLimite)
			{
				// The waiting window stays up while retrying. With a limit of 3, errors at tryTime
				// 0, 1 and 2 each retry. The fourth error lands in the else branch, for four
				// requests in all.
				tryTime++;
				BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetCareerInfo(OnGetCareerInfo);
			}
			else
			{
				// The Retry button calls OnClickHead, which runs the canTouch and login checks
				// again.
				tryTime = 0;
				UIManager.Instance.PopWindow(true);
				UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, delegate(BaseWindow win)
				{
					TipsDoubleButtonWindow tipsDoubleButtonWindow = (TipsDoubleButtonWindow)win;
					tipsDoubleButtonWindow.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
					tipsDoubleButtonWindow.OnClickLeftButton = OnClickHead;
					tipsDoubleButtonWindow.OnClickRightButton = null;
				});
			}
		}
		else
		{
			tryTime = 0;
			UIManager.Instance.PopWindow(true);
			// The body is parsed once for its status code. Any code other than "200" shows a
			// dialog and stops.
			NetBaseData netBaseData = JsonUtility.FromJson<NetBaseData>(data.Data);
			if (netBaseData.code != "200")
			{
				UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, delegate(BaseWindow win)
				{
					TipsSingleButtonWindow tipsSingleButtonWindow = (TipsSingleButtonWindow)win;
					tipsSingleButtonWindow.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
					tipsSingleButtonWindow.OnClickButton = null;
				});
				return;
			}
			// Profile is told whether it was opened from the Map window or from home.
			if (UIManager.Instance.CurWindow == UIWindowName.Map)
			{
				ProfileWindow.IsOnHome = false;
			}
			else
			{
				ProfileWindow.IsOnHome = true;
			}
			// The same JSON is parsed again as CareerCondom to take its data payload.
			UserData.GetInstance().careerData = JsonUtility.FromJson<CareerCondom>(data.Data).data;
			UIManager.Instance.PushWindow(UIWindowName.Profile, true, true, null);
		}
	}

	private void Init()
	{
		// Init runs only from Start, so the gray state reflects the login status when the window
		// starts. _UseUIGrayScale is 0 (normal) when logged in and 1 (gray) when not.
		if (HttpNetWork.isLogin)
		{
			Material material = new Material(Shader.Find("UI/Gray"));
			material.SetFloat("_UseUIGrayScale", 0f);
			addCash.material = material;
			addCoin.material = material;
		}
		else
		{
			Material material2 = new Material(Shader.Find("UI/Gray"));
			material2.SetFloat("_UseUIGrayScale", 1f);
			addCash.material = material2;
			addCoin.material = material2;
		}
	}
}
