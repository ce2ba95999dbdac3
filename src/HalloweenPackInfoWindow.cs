/*
 * Shows a box offer from `slot` (gold amount, two cash prices, a discount badge and festival or
 * general art) and lets the player buy it with cash. The lifecycle hooks turn
 * `canvasGroup.interactable` on and off so input is blocked during the enter and exit steps.
 * Buying checks local cash, shows a Waiting window and sends a request. OnSuccess then shows a
 * Cancel/Retry tip, or applies the server's cash, gold and card rewards and opens the OpenBox
 * window. When cash is short, the window closes and the home screen is asked to show the cash shop
 * page.
 */
using DG.Tweening;
using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HalloweenPackInfoWindow : BaseWindow
{
	[SerializeField] private RectTransform Bg;
	[SerializeField] private Text coinNum;
	[SerializeField] private Text price;
	[SerializeField] private Text price_5;
	[SerializeField] private Image boxImg;
	[SerializeField] private GameObject discountObj;
	[SerializeField] private Text discountTxt;
	[SerializeField] private Animator boxAnim;
	[SerializeField] private Sprite FestivalBoxSprite;
	[SerializeField] private Sprite GeneralBoxSprite;
	/// <summary>
	/// Must be set before Start runs, because Init reads it there.
	/// </summary>
	public HalloweenBoxData slot { get; set; }
	private int cashNum;
	public override void Awake()
	{
		base.Awake();
	}
	public override void Start()
	{
		base.Start();
		Init();
	}
	void Update()
	{
	}
	public override void OnEnter()
	{
		canvasGroup.interactable = false;
	}
	public override IEnumerator EnterAnimatoion()
	{
		canvasGroup.alpha = 0.0f;
		Bg.localScale = Vector3.zero;
		// The scale tween is not awaited; both tweens last 0.3s, so waiting on the fade covers the
		// scale as well.
		Bg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
		yield return canvasGroup.DOFade(1, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
	}
	public override void OnDidEnter()
	{
		canvasGroup.interactable = true;
		// Enabling the animator here starts the box animation only after the enter tween has
		// finished.
		boxAnim.enabled = true;
		boxAnim.Play("PackInfo_anim");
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
		yield break;
	}
	public override void OnDidExit()
	{
		UIManager.Instance.RemoveWindow(WindowName);
	}
	public override void OnBack()
	{
		// Back presses while entering, exiting or paused are ignored, because interactable is
		// false then.
		if (canvasGroup.interactable)
			OnClickClose();
	}
	private void Init()
	{
		coinNum.text = slot.gold.ToString();
		// N0 adds group separators and drops decimals, so under an English culture 12345 shows as
		// "12,345".
		price.text = string.Format("{0:N0}", slot.cost_cash);
		price_5.text = string.Format("{0:N0}",  slot.cost_cash_5);

		// A discount of 0 hides the badge; any other value, such as 20, shows "20% OFF".
		if (slot.discount == 0)
		{
			discountObj.SetActive(false);
		}
		else
		{
			discountObj.SetActive(true);
			discountTxt.text = "" + slot.discount +"% OFF";
		}

		if (slot.frame == 1)
		{
			boxImg.sprite = FestivalBoxSprite;
		}
		else
		{ 
			boxImg.sprite = GeneralBoxSprite; 
		}
	}
	public void OnClickOpen()
	{
		// Only `cost_cash` is compared with local cash; on success the balance is replaced with
		// the server's `current_cash`.
		if (UserData.Instance.GetCash() >= slot.cost_cash)
		{
			// The Waiting window stays on top until OnSuccess pops it.
			UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
			HttpNetWork.GetInstance().BuyHalloweenBox(slot.id, OnSuccess);
		}
		else
		{
			UIManager.Instance.PopWindow();
			// `gotoPage` is set before the message is sent, so the shop opens on its cash page.
			CoinShopWindow.gotoPage = ShopPageEnum.Cash;
			UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage", HomePageEnum.Shop);
		}
	}
	public void OnClickClose()
	{
		UIManager.Instance.PopWindow();
	}

	void OnSuccess(NetResponse dat)
	{
		// A network error and a reply whose success is not "true" both show a tip whose Retry
		// calls OnClickOpen again, repeating the cash check and the request; Cancel has no
		// handler.
		if (dat.IsError)
		{
			UIManager.Instance.PopWindow();
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
			{
				var _win = win as TipsDoubleButtonWindow;
				_win.SetTipInfo(dat.Error, LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Retry"));
				_win.OnClickLeftButton = null;
				_win.OnClickRightButton = OnClickOpen;
			});
		}
		else
		{
			UIManager.Instance.PopWindow();
			OpenBoxCondom fromJson = JsonUtility.FromJson<OpenBoxCondom>(dat.Data);
			if (fromJson.success != "true")
			{
				UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
				{
					var _win = win as TipsDoubleButtonWindow;
					_win.SetTipInfo(dat.Error, LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Retry"));
					_win.OnClickLeftButton = null;
					_win.OnClickRightButton = OnClickOpen;
				});
			}
			else
			{
				UIManager.Instance.PopWindow();
				// Cash is taken from the server value, while gold is added locally from
				// `slot.gold`.
				UserData.Instance.SetCash(fromJson.data.current_cash);
				UserData.Instance.SetCoin(UserData.Instance.GetCoin() + slot.gold);
				Statistics.GA_SourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "cash", slot.cost_cash, "cashItem", "buyBox");
				if (fromJson.data.reward.cash > 0)
				{
					Statistics.GA_SourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "cash", fromJson.data.reward.cash, "cashItem", "openBox");
				}
				
				// Each card reward is added by id and count, and the item table is refreshed once
				// after the loop.
				var length = fromJson.data.reward.cards.Length;
				for (int i = 0; i < length; i++)
				{
					var id = fromJson.data.reward.cards[i].id;
					var count = fromJson.data.reward.cards[i].count;
					GameData.Instance.AddItem(id, count);
				}
				GameData.Instance.RefreshAndUpdateItemTable();

				UIManager.Instance.PushWindow(UIWindowName.OpenBox, true, true, (win) =>
				{
					OpenBoxWindow _win = win as OpenBoxWindow;
					// A frame of 1 selects the festival analytics event and box level, matching
					// the sprite choice in Init.
					if (slot.frame == 1)
					{
						Statistics.GA_DesignEvent("newyear_1box");
						_win.box = BoxLevel.Valentine;
					}
					else
					{
						Statistics.GA_DesignEvent("general_1box");
						_win.box = BoxLevel.General;
					}
					_win.rewardData = fromJson.data.reward;
				});
			}
		}
	}
}
