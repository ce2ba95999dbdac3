/*
 * Shows the cash packs for sale, runs a store purchase for the chosen pack and has the server
 * verify it before crediting. Awake registers four message handlers, and OnDidExit removes them.
 * Start asks for cash info; OnGetashInfo then either retries a second later or builds one
 * CoinShopCashCell per child of root and shows the content. A cell click reaches OnClickCell
 * through Msg_ClickCashShopCell and starts the platform purchase. OnPaySuccess records the
 * purchase and posts the receipt with BuyCash, and OnCashSuccess erases the record, updates
 * balances and shows the gained cash. currentId is the 1-based pack id that all these steps share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using I2.Loc;

public class FloatCashWindow : BaseWindow
{
    [SerializeField]
    RectTransform root;
    [SerializeField]
    GameObject content;
    [SerializeField]
    GameObject waiting;

    /// <summary>
    /// Per-pack flags from UserData, indexed from 0, so pack id n is datas[n - 1].
    /// </summary>
    CashShopData[] datas;
    List<CoinShopCashCell> cells = new List<CoinShopCashCell>();
    /// <summary>
    /// 1-based key into GameData CashData; the same pack is datas[currentId - 1] and
    /// cells[currentId - 1].
    /// </summary>
    int currentId = 1;

    public override void Awake()
    {
        base.Awake();
        UnsafeMsgCenter.Instance.Register("Msg_ClickCashShopCell", OnClickCell);
        UnsafeMsgCenter.Instance.Register("Msg_PaySuccess", OnPaySuccess);
        UnsafeMsgCenter.Instance.Register("Msg_PayFailed", OnPayFailed);
        UnsafeMsgCenter.Instance.Register("Msg_RequestCashInfoComplete", OnGetashInfo);
        // Content stays hidden behind the waiting object until OnGetashInfo gets a successful
        // reply.
        content.SetActive(false);
        waiting.SetActive(true);
    }

    public override void Start()
    {
        base.Start();
        RequestInfo();
    }


    void Update()
    {

    }

    #region State

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;

        yield return canvasGroup.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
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

        yield return canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_ClickCashShopCell", OnClickCell);
        UnsafeMsgCenter.Instance.Remove("Msg_PaySuccess", OnPaySuccess);
        UnsafeMsgCenter.Instance.Remove("Msg_PayFailed", OnPayFailed);
        UnsafeMsgCenter.Instance.Remove("Msg_RequestCashInfoComplete", OnGetashInfo);
        UIManager.Instance.RemoveWindow(WindowName);

    }

    public override void OnBack()
    {
        // From a cell click until the pay result arrives the window is not interactable, so back
        // cannot close it mid-purchase.
        if (canvasGroup.interactable)
        {
            OnClickClose();
        }
    }
#endregion


    public void OnClickCell(System.Object data)
    {
		// While a purchase is already in progress, further clicks do nothing.
		if (SDKManager.purchasing)
			return;
        GetComponent<CanvasGroup>().interactable = false;
        SDKManager.GetInstance().curPayIdentifier = string.Empty;
        currentId = (int)data;
        SDKManager.GetInstance().curPayId = currentId;
        CashConfig config = (CashConfig)GameData.GetInstance().CashData[currentId];
        if (Application.platform == RuntimePlatform.Android)
        {

            // Price is passed in hundredths as an int, so a price of 2.5 becomes 250.
            SDKManager.Buy(config.androidId, config.product_name, config.product_desc, (int)(config.price * 100));
        }
        else
        {
            SDKManager.Buy(config.iosId, config.product_name, config.product_desc, (int)(config.price * 100));
        }
    }

    void RequestInfo()
    {
        // When not logged in, nothing is requested and the waiting object stays shown.
        if (HttpNetWork.isLogin)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestCashInfo", null);
        }
    }

    void Init()
    {
        int count = root.childCount;
        for (int i = 0; i < count; i++)
        {
            // Child i gets pack id i + 1 from CashData and its double flag from datas[i], so datas
            // needs at least as many entries as root has children.
            CoinShopCashCell cell = root.GetChild(i).gameObject.AddComponent<CoinShopCashCell>();
            cell.data = GameData.GetInstance().CashData[i + 1];
            cell.isDouble = datas[i].is_double;
            cells.Add(cell);
        }
    }
    void OnGetashInfo(object data)
    {
        bool isSuccess = (bool)data;
        if (!isSuccess)
        {
            // A failed reply schedules RequestInfo again after 1 s, and this repeats on each
            // failure.
            Invoke("RequestInfo", 1.0f);
        }
        else
        {
            datas = UserData.GetInstance().cashData;
            Init();
            content.SetActive(true);
            waiting.SetActive(false);
        }
    }
    void WriteRecord()
    {
        UserData.GetInstance().WritePurchaseRecord(0, GameData.GetInstance().CashData[currentId].realNum, 0);
    }

    void EraseRecord()
    {
        UserData.GetInstance().ErasePurchaseRecord();
    }

    #region Pay Callback
    public void OnPaySuccess(System.Object data)
    {
        string iden = (string)data;
        // Only events whose identifier matches the current pack's Android or iOS id are handled;
        // events for other products are ignored.
        if (iden == GameData.GetInstance().CashData[currentId].androidId || iden == GameData.GetInstance().CashData[currentId].iosId)
        {
            // The record is written before the server check and erased only once BuyCash returns
            // without an error, so an unverified purchase stays recorded.
            WriteRecord();
            GetComponent<CanvasGroup>().interactable = true;
            UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
            HttpNetWork.GetInstance().BuyCash(SDKManager.GetInstance().curPayJson, OnCashSuccess);
        }
    }

    public void OnPayFailed(System.Object data)
    {
        string iden = (string)data;
        if (iden == GameData.GetInstance().CashData[currentId].androidId || iden == GameData.GetInstance().CashData[currentId].iosId)
        {
            GetComponent<CanvasGroup>().interactable = true;
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (win) =>
            {
                TipsSingleButtonWindow script = (TipsSingleButtonWindow)win;
                script.SetTipInfo(LocalizationManager.GetTermTranslation("Purchase failed!"), LocalizationManager.GetTermTranslation("Continue"));
            });
        }
    }

    /// <summary>
    /// Resends the same curPayJson, so no new store payment is made.
    /// </summary>
    void Retry() {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        HttpNetWork.GetInstance().BuyCash(SDKManager.GetInstance().curPayJson, OnCashSuccess);
    }

    void Contact() {
        UIManager.Instance.PushWindow(UIWindowName.Contact, false, true, null);
    }

    public void OnCashSuccess(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow();
            // The Retry button resends the stored receipt through Retry, and the Contact button
            // opens the Contact window.
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
            {
                TipsDoubleButtonWindow script = (TipsDoubleButtonWindow)win;
                script.SetTipInfo(LocalizationManager.GetTermTranslation("Verification failed, please try again.(This operation won't produce a new payment). You can also contact us to solve it. Thank you!"), LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Contact us"));
                script.OnClickLeftButton = Retry;
                script.OnClickRightButton = Contact;
            });
        }
        else
        {
            EraseRecord();
            UIManager.Instance.PopWindow();
            NetBaseData data1 = JsonUtility.FromJson<NetBaseData>(data.Data);
            if (data1.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
                {
                    TipsSingleButtonWindow script = (TipsSingleButtonWindow)win;
                    script.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
                    script.OnClickButton = null;
                });
            }
            else
            {
				SDKManager.GetInstance().CountPayEvent();
                CoinShopData newData = JsonUtility.FromJson<CoinShopCondom>(data.Data).data;
                UserData.GetInstance().SetCash(newData.current_cash, false);
                UserData.GetInstance().SetCoin(newData.current_coin, true);
                UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, false, (win) =>
                {
                    AddCurrencyWindow script = (AddCurrencyWindow)win;
                    script.AnimType = CurrencyAnimType.Cash;
                    Debug.Log("YYYYYYYYYYYYYYYYYYY-------" + currentId);  
                    Debug.Log("YYYYYYYYYYYYYYYYYYY-------" + datas[currentId-1].is_double.ToString());            
                    if (datas[currentId-1].is_double) {
                        // A double pack adds twice its realNum, e.g. 100 becomes 200.
                        script.AddNum = GameData.GetInstance().CashData[currentId].realNum * 2;
                    } else {
                        script.AddNum = GameData.GetInstance().CashData[currentId].realNum;
                    }
                });
                // After a credited purchase, the pack's double flag is cleared in both datas and
                // its cell, and the cell is reinitialized to show the change.
                datas[currentId - 1].is_double = false;
                cells[currentId - 1].isDouble = false;
                cells[currentId - 1].Init();
            }
        }
    }

    #endregion

    #region Action
    public void OnClickClose()
    {
        UIManager.Instance.PopWindow();
    }
    #endregion



}
