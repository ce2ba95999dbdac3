/*
 * Runs the real-money part of the coin shop. When shown, it hides its content behind a waiting
 * object and asks for the player's cash-shop info through the message center. Once that info
 * arrives, it fills each child of root with a CoinShopCashCell. A cell click starts a store
 * purchase through SDKManager, and the store's success or failure message is matched against the
 * product that was clicked. On success the purchase is recorded locally and sent to the server
 * with BuyCash; the server reply updates cash and coin, shows the gain (doubled once for items
 * flagged is_double) and clears that flag. currentId ties these asynchronous steps together, so it
 * must still hold the clicked id when the replies arrive.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using I2.Loc;

public class CoinShopCashPanel : MonoBehaviour {
	[SerializeField]
	private RectTransform root;
	[SerializeField]
	private GameObject content;
	[SerializeField]
	private GameObject waiting;
	/// <summary>
	/// One cell per child of root, in child order, so cells[k] is the cell for product id k + 1.
	/// </summary>
	private List<CoinShopCashCell> cells = new List<CoinShopCashCell>();
	/// <summary>
	/// Per-product flags from UserData, indexed the same way as cells (id minus one).
	/// </summary>
	private CashShopData[] datas;
	/// <summary>
	/// Id of the product last clicked; every later pay and server callback reads it.
	/// </summary>
	private int currentId = 1;
	private bool started = false;
	private int retryCount = 0;
	/// <summary>
	/// Number of non-200 server replies in a row after which automatic retries stop.
	/// </summary>
	private int retryLimite = 10;

	/// <summary>
	/// Handlers are registered in Awake and removed in OnDestroy, so they stay subscribed while the
	/// panel is inactive; only OnGetashInfo returns early in that case.
	/// </summary>
	void Awake () {
		UnsafeMsgCenter.Instance.Register ("Msg_ClickCashShopCell", OnClickCell);
	UnsafeMsgCenter.Instance.Register ("Msg_PaySuccess", OnPaySuccess);
	UnsafeMsgCenter.Instance.Register ("Msg_PayFailed", OnPayFailed);
	UnsafeMsgCenter.Instance.Register ("Msg_RequestCashInfoComplete", OnGetashInfo);
	}
	void OnDestroy () {
		UnsafeMsgCenter.Instance.Remove ("Msg_ClickCashShopCell", OnClickCell);
	UnsafeMsgCenter.Instance.Remove ("Msg_PaySuccess", OnPaySuccess);
	UnsafeMsgCenter.Instance.Remove ("Msg_PayFailed", OnPayFailed);
	UnsafeMsgCenter.Instance.Remove ("Msg_RequestCashInfoComplete", OnGetashInfo);
	}

	/// <summary>
	/// Unity calls OnEnable before Start on the first activation, when started is still false, so
	/// that call does nothing; Start then sets the flag and runs it itself.
	/// </summary>
	void Start () {
		started = true;
		OnEnable ();
	}
	void OnEnable () {
		if (waiting == null || content == null) {
			Debug.LogError ("OnEnable 空了，真的空了！！！！！为啥空了！！！！！");
			return;
		}
		// On every enable after Start the content is hidden and fresh info is requested, so cells
		// are only built after a successful reply.
		if (started) {
			content.SetActive (false);
			waiting.SetActive (true);
			RequestInfo ();
		}
	}
	private void RequestInfo () {
		// When not logged in nothing is sent and the waiting object stays visible.
		if (HttpNetWork.isLogin) {
			UnsafeMsgCenter.Instance.RunListener ("Msg_RequestCashInfo", null);
		}
	}
	void Update () {
	}

	void OnGetashInfo (object data) {
		if (waiting == null || content == null) {
			Debug.LogError ("收到消息 空了，真的空了！！！！！为啥空了！！！！！");
			return;
		}
		if (!gameObject.activeInHierarchy) {
			return;
		}
		// The message payload must be a boolean; false means the request failed.
		bool son = (bool)data;
		if (son == false) {
			// Invoke calls RequestInfo by name after one second, so renaming that method breaks
			// the retry.
			Invoke ("RequestInfo", 1);
		} else {
			datas = UserData.GetInstance ().cashData;
			Init ();
			content.SetActive (true);
			waiting.SetActive (false);
		}
	}
	/// <summary>
	/// Maps child i to config CashData[i + 1] and flag datas[i]; e.g. with three children, child 0
	/// gets product id 1 and datas[0]. datas needs at least as many entries as root has children.
	/// </summary>
	private void Init () {
		if (waiting == null || content == null) {
			Debug.LogError ("初始化 空了，真的空了！！！！！为啥空了！！！！！");
			return;
		}
		if (!gameObject.activeInHierarchy) {
			return;
		}
		int rootChildCount = root.childCount;
		for (int i = 0; i < rootChildCount; i++) {
			CoinShopCashCell cell = root.GetChild (i).gameObject.AddComponent<CoinShopCashCell> ();
			cell.data = GameData.GetInstance ().CashData [i + 1];
			cell.isDouble = datas [i].is_double;
			cells.Add (cell);
		}
	}

	public void OnClickCell (object data) {
		// While a purchase is in progress, further clicks are ignored.
		if (SDKManager.purchasing) {
			return;
		}

		if (GameData.GetInstance ().GetChannel () == AppChannel.LORROFEN) {
			// On this channel the "pay_estimate" switch must be on; otherwise a single-button tip
			// is shown and no purchase starts.
			if (!SDKManager.SwitchState ("pay_estimate")) {
				UIManager.Instance.PushWindow (UIWindowName.TipsSingleButton, false, true, (win => {
					TipsSingleButtonWindow fWin = (TipsSingleButtonWindow)win;
					fWin.SetTipInfo ("该计费暂不可用！", "确定");
				}));
				return;
			}
		}

		// Clicks stay blocked until OnPaySuccess or OnPayFailed sees a result for this product;
		// this needs a CanvasGroup on the same object.
		GetComponent<CanvasGroup> ().interactable = false;
		SDKManager.GetInstance ().curPayIdentifier = string.Empty;
		currentId = (int)data;
		SDKManager.GetInstance ().curPayId = currentId;
		CashConfig c = GameData.GetInstance ().CashData [currentId];
		if (Application.platform == RuntimePlatform.Android) {
			// The price is scaled by 100 and truncated to int, e.g. a price of 6 is passed as 600.
			SDKManager.Buy (c.androidId, c.product_name, c.product_desc, (int)(c.price * 100));
		} else {
			SDKManager.Buy (c.iosId, c.product_name, c.product_desc, (int)(c.price * 100));
		}
	}

	/// <summary>
	/// Saves the product's realNum as a pending purchase before the server call; EraseRecord
	/// removes it once the server has answered.
	/// </summary>
	private void WriteRecord () {
		UserData.GetInstance ().WritePurchaseRecord (0, GameData.GetInstance ().CashData [currentId].realNum, 0);
	}
	private void EraseRecord () {
		UserData.GetInstance ().ErasePurchaseRecord ();
	}
	public void OnPaySuccess (object data) {
		string result = (string)data;
		// Results for other product ids are ignored, and in that case the panel stays
		// non-interactable.
		if (result == GameData.GetInstance ().CashData [currentId].androidId || result == GameData.GetInstance ().CashData [currentId].iosId) {
			WriteRecord ();
			GetComponent<CanvasGroup> ().interactable = true;
			UIManager.Instance.PushWindow (UIWindowName.Waiting, false, false);
			// The server is given the payment data held in SDKManager.curPayJson; OnCashSuccess
			// handles the reply.
			HttpNetWork.GetInstance ().BuyCash (SDKManager.GetInstance ().curPayJson, OnCashSuccess, string.Empty);
		}
	}
	public void OnPayFailed (object data) {
		string result = (string)data;
		if (result == GameData.GetInstance ().CashData [currentId].androidId || result == GameData.GetInstance ().CashData [currentId].iosId) {
			GetComponent<CanvasGroup> ().interactable = true;
			UIManager.Instance.PushWindow (UIWindowName.TipsSingleButton, false, false, (win => {
				TipsSingleButtonWindow fWin = (TipsSingleButtonWindow)win;
				fWin.SetTipInfo (LocalizationManager.GetTermTranslation ("Purchase failed!"), LocalizationManager.GetTermTranslation ("Continue"));
			}));
		}
	}
	public void OnClickLogin () {
		UnsafeMsgCenter.Instance.RunListener ("Msg_ReLogin", null);
	}
	/// <summary>
	/// Resends the same curPayJson. retryCount is not reset here, so once the limit is reached each
	/// further non-200 reply shows the dialog again.
	/// </summary>
	private void Retry () {
		UIManager.Instance.PushWindow (UIWindowName.Waiting, false, false);
		HttpNetWork.GetInstance ().BuyCash (SDKManager.GetInstance ().curPayJson, OnCashSuccess, string.Empty);
	}
	private void Cancel () {
		// Only resets the counter; the pending record kept after a transport error is left in
		// place.
		retryCount = 0;
	}
	public void OnCashSuccess (NetResponse data) {
		// A transport error keeps the pending record and offers two buttons: the left one cancels,
		// the right one retries.
		if (data.IsError) {
			UIManager.Instance.PopWindow (true);
			UIManager.Instance.PushWindow (UIWindowName.TipsDoubleButton, false, false, (win => {
				TipsDoubleButtonWindow fWin = (TipsDoubleButtonWindow)win;
				fWin.SetTipInfo (data.Error, LocalizationManager.GetTermTranslation ("Cancel"), LocalizationManager.GetTermTranslation ("Retry"));
				fWin.OnClickLeftButton = Cancel;
				fWin.OnClickRightButton = Retry;
			}));
		} else {
			// Any reply that arrives erases the pending record, even when its code is not "200".
			EraseRecord ();
			UIManager.Instance.PopWindow (true);
			NetBaseData netBase = JsonUtility.FromJson<NetBaseData> (data.Data);
			if (netBase.code != "200") {
				// Replies 1 to 9 that are not "200" retry after half a second; the 10th reaches
				// the limit and shows the Cancel/Retry dialog instead.
				retryCount++;
				if (retryCount < retryLimite) {
					Invoke ("Retry", 0.5f);
				} else {
					UIManager.Instance.PushWindow (UIWindowName.TipsDoubleButton, false, true, (win => {
						TipsDoubleButtonWindow fWin = (TipsDoubleButtonWindow)win;
						fWin.SetTipInfo (data.Error, LocalizationManager.GetTermTranslation ("Cancel"), LocalizationManager.GetTermTranslation ("Retry"));
						fWin.OnClickLeftButton = Cancel;
						fWin.OnClickRightButton = Retry;
					}));
				}
			} else {
				retryCount = 0;
				SDKManager.GetInstance ().CountPayEvent ();
				CoinShopData cashData = JsonUtility.FromJson<CoinShopCondom> (data.Data).data;
				UserData.GetInstance ().SetCash (cashData.current_cash, false);
				UserData.GetInstance ().SetCoin (cashData.current_coin, true);
				UIManager.Instance.PushWindow (UIWindowName.AddCurrency, false, false, (win => {
					AddCurrencyWindow fWin = (AddCurrencyWindow)win;
					fWin.AnimType = CurrencyAnimType.Cash;
					Debug.Log ("YYYYYYYYYYYYYYYYYYY-------" + currentId);
					Debug.Log ("YYYYYYYYYYYYYYYYYYY-------" + datas [currentId - 1].is_double);
					// is_double doubles the amount shown, e.g. a realNum of 500 shows 1000.
					if (datas [currentId - 1].is_double) {
						fWin.AddNum = GameData.GetInstance ().CashData [currentId].realNum * 2;
					} else {
						fWin.AddNum = GameData.GetInstance ().CashData [currentId].realNum;
					}
				}));
				// The flag is cleared and the cell redrawn so the bonus is shown only once per
				// item.
				datas [currentId - 1].is_double = false;
				cells [currentId - 1].isDouble = false;
				cells [currentId - 1].Init ();
			}

		}
	}
}
