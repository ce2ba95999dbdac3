/*
 * Shows one Halloween box offer with its prices, discount and countdown, and handles buying it.
 * The offer is the entry in UserData's halloweenBoxList whose frame matches this card's serialized
 * frame. The data is looked up in Start, again on each later enable, and when
 * Msg_RequestHalloweenBoxInfoComplete reports a successful refresh. The countdown hides the card
 * when it reaches zero. Buying checks cash locally, shows a waiting window during the request,
 * then applies the server's result to cash, coins and items and opens the box reward window.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HalloweenCard : MonoBehaviour {

	public HalloweenBoxData data { get; set; }
	[SerializeField]
	private int frame;
	[SerializeField]
	private GameObject discountObj;
	[SerializeField]
	private Text discountTxt;
	[SerializeField]
	private Text price;
	[SerializeField]
	private Text price_5;
	[SerializeField]
	private Text timeTxt;

	/// <summary>
	/// Accumulates frame time so the countdown text updates about once per second.
	/// </summary>
	private float count = 0;
	/// <summary>
	/// Lets OnEnable skip the first enable, which runs before Start has looked up the data.
	/// </summary>
	private bool started = false;
	 
	void Awake () {
		UnsafeMsgCenter.Instance.Register("Msg_RequestHalloweenBoxInfoComplete", OnGetHalloweenBoxInfo);
	}

	private void OnDestroy()
	{
		UnsafeMsgCenter.Instance.Remove("Msg_RequestHalloweenBoxInfoComplete", OnGetHalloweenBoxInfo);
	}

	private void OnEnable()
	{
		if (started)
		{
			// If several entries share the frame the last one wins; if none match, data keeps its
			// previous value.
			for (int i = 0; i < UserData.GetInstance().halloweenBoxList.list.Length; i++)
			{
				if (UserData.GetInstance().halloweenBoxList.list[i].frame == frame)
				{
					data = UserData.GetInstance().halloweenBoxList.list[i];
				}
			}
			Init();
		}
	}

	void Start()
	{
		for (int i = 0; i < UserData.GetInstance().halloweenBoxList.list.Length; i++)
		{
			if (UserData.GetInstance().halloweenBoxList.list[i].frame == frame)
			{
				data = UserData.GetInstance().halloweenBoxList.list[i];
			}
		}
		Init();
		started = true;
	}

    // Update is called once per frame
    void Update () {
		count += Time.deltaTime;
		if (count >= 1)
		{
			// Subtracting 1 instead of zeroing keeps the leftover fraction, so the ticks do not
			// drift.
			count--;

			// Remaining seconds are the server's diff minus the time since it was received,
			// rounded up: a diff of 3600 after 10.2 s gives 3590.
			int diff = Mathf.CeilToInt(data.diff - (Time.realtimeSinceStartup - TimeManager.ServerSetHalloweenBoxMoment));
			if(diff <= 0)
			{
				diff = 0;
				gameObject.SetActive(false);
			}
			timeTxt.text = GameUtil.ConvertToTimeStrDHM(diff);
		}
	}

	public void Init()
	{
		// N0 adds group separators and drops decimals, so 1500 shows as 1,500 in an English
		// culture.
		price.text = string.Format("{0:N0}", data.cost_cash);
		price_5.text = string.Format("{0:N0}", data.cost_cash_5);

		// A discount of 0 hides the badge, and 20 shows 20% OFF.
		if(data.discount == 0)
		{
			discountObj.SetActive(false);
		}
		else
		{
			discountObj.SetActive(true);
			discountTxt.text = data.discount + "% OFF";
		}
	}

	public void OnClickSelf()
	{
		UIManager.Instance.PushWindow(UIWindowName.HalloweenPackInfo, hideLast: false, asy: true, cb: (win) =>
		{
			HalloweenPackInfoWindow halloweenPackInfoWindow = win as HalloweenPackInfoWindow;
			halloweenPackInfoWindow.slot = data;
		});
	}

	void OnGetHalloweenBoxInfo(object dat)
	{
		// Inactive cards ignore refreshes; OnEnable reloads their data when they are shown again.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		// The message payload must be a boxed bool.
		bool result = (bool)dat;

		if (result)
		{
			for (int i = 0, length = UserData.GetInstance().halloweenBoxList.list.Length; i < length; i++)
			{
				if (UserData.GetInstance().halloweenBoxList.list[i].frame == frame)
				{
					data = UserData.GetInstance().halloweenBoxList.list[i];
				}
			}
			if(data.diff <= 0)
			{
				gameObject.SetActive(false);
			}
		}
	}

	public void OnClickOpen()
	{
		// Only local cash is checked here; the server response sets the final balance.
		if (UserData.GetInstance().GetCash() >= data.cost_cash)
		{
			// Every branch of OnSuccess pops this Waiting window first.
			UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);

			BaseAllSceneSingleton<HttpNetWork>.GetInstance().BuyHalloweenBox(data.id, OnSuccess);
		}
		else
		{
			CoinShopWindow.gotoPage = ShopPageEnum.Cash;
			UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage", HomePageEnum.Shop);
		}
	}

	private void OnSuccess(NetResponse dat)
	{
		if (dat.IsError)  // 错误
		{
			UIManager.Instance.PopWindow(true);
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
			{
				TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
				window.SetTipInfo(dat.Error, I2.Loc.LocalizationManager.GetTermTranslation("Cancel"), I2.Loc.LocalizationManager.GetTermTranslation("Retry"));
				window.OnClickLeftButton = null;
				// Retry runs OnClickOpen again, including the cash check.
				window.OnClickRightButton = OnClickOpen;
			});
		}
		else
		{
			UIManager.Instance.PopWindow(true);
			OpenBoxCondom condoms = JsonUtility.FromJson<OpenBoxCondom>(dat.Data);
			// The server reports success as the string true, not as a bool.
			if (condoms.success != "true")
			{
				UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
				{
					TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
					window.SetTipInfo(dat.Error, I2.Loc.LocalizationManager.GetTermTranslation("Cancel"), I2.Loc.LocalizationManager.GetTermTranslation("Retry"));
					window.OnClickLeftButton = null;
					window.OnClickRightButton = OnClickOpen;
				});
			}
			else
			{
				// Cash comes from the server's total, while coins are added locally from the box's
				// gold value.
				UserData.GetInstance().SetCash(condoms.data.current_cash, true);
				UserData.GetInstance().SetCoin(UserData.GetInstance().GetCoin() + data.gold, true);

				Statistics.GA_SourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "cash", data.cost_cash, "cashItem", "buyBox");
				if (condoms.data.reward.cash > 0)
				{
					Statistics.GA_SourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "cash", condoms.data.reward.cash, "cashItem", "openBox");
				}

				for (int i = 0, length = condoms.data.reward.cards.Length; i < length; i++)
				{
					int id = condoms.data.reward.cards[i].id;
					int count = condoms.data.reward.cards[i].count;
					GameData.GetInstance().AddItem(id, count);
				}
				GameData.GetInstance().RefreshAndUpdateItemTable();

				UIManager.Instance.PushWindow(UIWindowName.OpenBox, true, true, (win) =>
				{
					OpenBoxWindow window = win as OpenBoxWindow;
					// Frame 1 opens as the Valentine box with the newyear_1box event; every other
					// frame uses the general box.
					if (data.frame == 1)
					{
						Statistics.GA_DesignEvent("newyear_1box");
						window.box = BoxLevel.Valentine;
					}
					else
					{
						Statistics.GA_DesignEvent("general_1box");
						window.box = BoxLevel.General;
					}
					window.rewardData = condoms.data.reward;
				});
			}
		}
	}
}
