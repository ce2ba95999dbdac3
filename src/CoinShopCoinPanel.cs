/*
 * Sells coin packs for in-game cash. Init attaches a CoinShopCoinCell to each child of root, and
 * cell clicks arrive through the message center. If the player has enough cash, the purchase is
 * sent with BuyCoin. OnCoinSuccess closes the waiting window and either reports an error or
 * applies the new balances, logs the spend to GameAnalytics and shows the gain. currentId carries
 * the clicked id from the click to the reply.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class CoinShopCoinPanel : MonoBehaviour {
	[SerializeField]
	private RectTransform root;
	private List<CoinShopCoinCell> cells = new List<CoinShopCoinCell> ();
	private int currentId = 1;
	
	void Awake () {
		UnsafeMsgCenter.Instance.Register ("Msg_ClickCoinShopCell", OnClickCell);
	}
	void OnDestroy () {
		UnsafeMsgCenter.Instance.Remove ("Msg_ClickCoinShopCell", OnClickCell);
	}
	
	void Start () {
		Init ();
	}

	void Update () {
	
	}

	private void Init () {
		int rootChildCount = root.childCount;
		for (int i = 0; i < rootChildCount; i++) {
			CoinShopCoinCell cell = root.GetChild (i).gameObject.AddComponent<CoinShopCoinCell> ();
			// Child i gets CoinData[i + 1], so ids start at 1 and follow child order.
			cell.data = GameData.GetInstance ().CoinData [i + 1];
			cells.Add (cell);
		}
	}

	public void OnClickCell (object data) {
		SDKManager.GetInstance ().curPayIdentifier = string.Empty;
		currentId = (int)data;
		CoinConfig c = GameData.GetInstance ().CoinData [currentId];
		// E.g. cash of 80 against a price of 100 fails the check, so instead of buying, the shop
		// is sent to its cash section.
		if (UserData.GetInstance ().GetCash () >= c.price) {
			UIManager.Instance.PushWindow (UIWindowName.Waiting, false, false);
			HttpNetWork.GetInstance ().BuyCoin (currentId, OnCoinSuccess);
		} else {
				// CoinShopWindow reads this static page when it positions its scroll, so it must
				// be set before the shop page is shown.
				CoinShopWindow.gotoPage = ShopPageEnum.Cash;
				UnsafeMsgCenter.Instance.RunListener ("Msg_HomeShowPage", HomePageEnum.Shop);
		}
	}
	public void OnClickLogin () {
		UnsafeMsgCenter.Instance.RunListener ("Msg_ReLogin", null);
	}

	public void OnCoinSuccess (NetResponse data) {
		if (data.IsError) {
			// While still connected, the waiting window is closed and the error is shown; the
			// request is not sent again automatically.
			if (!HttpNetWork.isConnect) {
				UIManager.Instance.PopWindow (true);
				// Without a connection, the tip's button leads to OnClickLogin, which sends a
				// re-login request.
				UIManager.Instance.PushWindow (UIWindowName.TipsSingleButton, false, false, (win => {
					TipsSingleButtonWindow fWin = (TipsSingleButtonWindow)win;
					fWin.SetTipInfo (I2.Loc.LocalizationManager.GetTermTranslation ("Lose connection,please login!"), I2.Loc.LocalizationManager.GetTermTranslation ("Continue"));
					fWin.OnClickButton = OnClickLogin;
				}));
			} else {
				UIManager.Instance.PopWindow (true);
				UIManager.Instance.PushWindow (UIWindowName.TipsSingleButton, false, false, (win => {
					TipsSingleButtonWindow fWin = (TipsSingleButtonWindow)win;
					fWin.SetTipInfo (data.Error, I2.Loc.LocalizationManager.GetTermTranslation ("Continue"));
					fWin.OnClickButton = null;
				}));
			}
		} else {
			UIManager.Instance.PopWindow (true);
			NetBaseData netBase = JsonUtility.FromJson<NetBaseData> (data.Data);
			// A reply whose code is not "200" shows data.Error and changes no balances.
			if (netBase.code != "200") {
				UIManager.Instance.PushWindow (UIWindowName.TipsSingleButton, false, false, (win => {
					TipsSingleButtonWindow fWin = (TipsSingleButtonWindow)win;
					fWin.SetTipInfo (data.Error, I2.Loc.LocalizationManager.GetTermTranslation ("Continue"));
					fWin.OnClickButton = null;
				}));
			} else {
				CoinShopData coinData = JsonUtility.FromJson<CoinShopCondom> (data.Data).data;
				UserData.GetInstance ().SetCash (coinData.current_cash, true);
				UserData.GetInstance ().SetCoin (coinData.current_coin, false);
				// Logged as a cash sink of the pack's realNum, with item type "coinItem" and item
				// id "buyCoin".
				GameAnalytics.NewResourceEvent (GAResourceFlowType.Sink, "cash", GameData.GetInstance ().CoinData [currentId].realNum, "coinItem", "buyCoin");
				UIManager.Instance.PushWindow (UIWindowName.AddCurrency, false, false, (win => {
					AddCurrencyWindow fWin = (AddCurrencyWindow)win;
					fWin.AnimType = CurrencyAnimType.Coin;
					fWin.AddNum = GameData.GetInstance ().CoinData [currentId].realNum;
				}));
			}
		}
	}
}
