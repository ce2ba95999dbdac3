/*
 * Shows what a shop pack (slot) contains and its cash price, and buys it. OnClickOpen checks the
 * player's cash. It then either shows a waiting window and sends a purchase request, or sends the
 * player to the cash page of the shop. OnSuccess handles the reply: on a network error, or a reply
 * whose success field is not "true", it offers a retry that calls OnClickOpen again. On success it
 * updates cash, coin and items, sends analytics events, and pushes OpenBoxWindow with the box
 * level and reward.
 */
using System;
using System.Collections;
using DG.Tweening;
using GameAnalyticsSDK;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class PackInfoWindow : BaseWindow
{
	/// <summary>
	/// Init reads this in Start, so it must be set before then. Its id also picks the sprite and
	/// the box level.
	/// </summary>
	public ShopCardsData slot
	{
		get;
		set;
	}

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		this.Init();
	}

	private void Update()
	{
	}

	public override void OnEnter()
	{
		this.canvasGroup.interactable = false;
	}

	public override IEnumerator EnterAnimatoion()
	{
		this.canvasGroup.alpha = 0f;
		this.Bg.localScale = Vector3.zero;
		// Runs alongside the fade with the same 0.3 s length, so waiting on the fade covers both;
		// OutBack overshoots before settling at 1.
		this.Bg.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
		yield return this.canvasGroup.DOFade(1f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
		yield break;
	}

	public override void OnDidEnter()
	{
		this.canvasGroup.interactable = true;
		this.boxAnim.enabled = true;
		this.boxAnim.Play("PackInfo_anim");
	}

	public override void OnPause()
	{
		this.canvasGroup.interactable = false;
	}

	public override void OnResume()
	{
		this.canvasGroup.interactable = true;
	}

	public override void OnExit()
	{
		this.canvasGroup.interactable = false;
	}

	public override IEnumerator ExitAnimatoion()
	{
		yield break;
	}

	public override void OnDidExit()
	{
		UIManager.Instance.RemoveWindow(this.WindowName);
	}

	/// <summary>
	/// Ignored while input is off, which covers the enter animation and any time after exit begins.
	/// </summary>
	public override void OnBack()
	{
		if (this.canvasGroup.interactable)
		{
			this.OnClickClose();
		}
	}

	private void Init()
	{
		this.coinNum.text = this.slot.gold;
		this.cardsNum.text = this.slot.total;
		// Rare and legend counts are shown with an "x" prefix, so 2 becomes "x2".
		this.rareNum.text = "x" + this.slot.rare;
		this.epicNum.text = "x" + this.slot.legend;
		// N0 adds group separators with no decimals, so 12000 shows as "12,000" in an English
		// culture.
		this.price.text = string.Format("{0:N0}", this.slot.cost_cash);
		// Indexed by id − 1, so pack id 1 uses sprites[0].
		this.pack.sprite = this.sprites[this.slot.id - 1];
	}

	public void OnClickOpen()
	{
		// A local check only; the server reply in OnSuccess has the final word.
		if (UserData.GetInstance().GetCash() >= this.slot.cost_cash)
		{
			UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
			BaseAllSceneSingleton<HttpNetWork>.GetInstance().BuyShopCard(this.slot.id, new Action<NetResponse>(this.OnSuccess));
		}
		else
		{
			UIManager.Instance.PopWindow(true);
			// gotoPage is set before the home page is asked to show the shop, so the shop opens on
			// its cash page.
			CoinShopWindow.gotoPage = ShopPageEnum.Cash;
			UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage", HomePageEnum.Shop);
		}
	}

	public void OnClickClose()
	{
		UIManager.Instance.PopWindow(true);
	}

	private void OnSuccess(NetResponse dat)
	{
		if (dat.IsError)
		{
			// Pops the top window, the Waiting window pushed in OnClickOpen, before showing the
			// retry dialog.
			UIManager.Instance.PopWindow(true);
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, delegate(BaseWindow win)
			{
				TipsDoubleButtonWindow tipsDoubleButtonWindow = (TipsDoubleButtonWindow)win;
				tipsDoubleButtonWindow.SetTipInfo(dat.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
				// Retry goes through OnClickOpen again, so cash is checked once more before a new
				// request.
				tipsDoubleButtonWindow.OnClickLeftButton = new Action(this.OnClickOpen);
				tipsDoubleButtonWindow.OnClickRightButton = null;
			});
			return;
		}
		UIManager.Instance.PopWindow(true);
		OpenBoxCondom openBoxCondom = JsonUtility.FromJson<OpenBoxCondom>(dat.Data);
		if (openBoxCondom.success != "true")
		{
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, delegate(BaseWindow win)
			{
				TipsDoubleButtonWindow tipsDoubleButtonWindow = (TipsDoubleButtonWindow)win;
				tipsDoubleButtonWindow.SetTipInfo(dat.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
				tipsDoubleButtonWindow.OnClickLeftButton = new Action(this.OnClickOpen);
				tipsDoubleButtonWindow.OnClickRightButton = null;
			});
			return;
		}
		UIManager.Instance.PopWindow(true);
		// The server's current_cash replaces the local cash value, while the reward coin is added
		// to the local coin total.
		UserData.GetInstance().SetCash(openBoxCondom.data.current_cash, true);
		UserData.GetInstance().SetCoin(UserData.GetInstance().GetCoin() + openBoxCondom.data.reward.coin, true);
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "cash", this.slot.cost_cash, "cashItem", "buyBox");
		if (openBoxCondom.data.reward.cash > 0)
		{
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "cash", openBoxCondom.data.reward.cash, "cashItem", "openBox");
		}
		// Each rewarded card's count is added to GameData first, and the item table is refreshed
		// once after the loop.
		int num = openBoxCondom.data.reward.cards.Length;
		for (int i = 0; i < num; i++)
		{
			int cate_id = openBoxCondom.data.reward.cards[i].id;
			int amount = openBoxCondom.data.reward.cards[i].count;
			GameData.GetInstance().AddItem(cate_id, amount);
		}
		GameData.GetInstance().RefreshAndUpdateItemTable();
		// The callback configures the new window: id 1 maps to Diamond, id 2 to Ace and any other
		// id to Champion. The reward is handed over for OpenBoxWindow.Start to queue.
		UIManager.Instance.PushWindow(UIWindowName.OpenBox, true, true, delegate(BaseWindow win)
		{
			OpenBoxWindow openBoxWindow = (OpenBoxWindow)win;
			if (this.slot.id == 1)
			{
				GameAnalytics.NewDesignEvent("diamond_pack");
				openBoxWindow.box = BoxLevel.Diamond;
			}
			else if (this.slot.id == 2)
			{
				GameAnalytics.NewDesignEvent("ace_pack");
				openBoxWindow.box = BoxLevel.Ace;
			}
			else
			{
				GameAnalytics.NewDesignEvent("champion_pack");
				openBoxWindow.box = BoxLevel.Champion;
			}
			openBoxWindow.rewardData = openBoxCondom.data.reward;
		});
	}

	/// <summary>
	/// Maps quality 1–4 to Green, Blue, Red and Yellow; any other value gives Green.
	/// </summary>
	private BoxLevel GetLevelByQuality(int q)
	{
		if (q == 1)
		{
			return BoxLevel.Green;
		}
		if (q == 2)
		{
			return BoxLevel.Blue;
		}
		if (q == 3)
		{
			return BoxLevel.Red;
		}
		if (q == 4)
		{
			return BoxLevel.Yellow;
		}
		return BoxLevel.Green;
	}

	[SerializeField]
	private RectTransform Bg;

	[SerializeField]
	private Text coinNum;

	[SerializeField]
	private Text cardsNum;

	[SerializeField]
	private Text price;

	[SerializeField]
	private Text rareNum;

	[SerializeField]
	private Text epicNum;

	[SerializeField]
	private Image pack;

	[SerializeField]
	private Animator boxAnim;

	[SerializeField]
	private Sprite[] sprites;

	private int cashNum;
}
