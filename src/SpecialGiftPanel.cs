using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// One special offer (a discounted item bought in the store): shown in the shop and in
/// SpecialGiftWindow. Setting sData draws it; the item is granted once the game server confirms
/// the store receipt, then the panel hides and Msg_SpecialStateChange tells the shop.
/// </summary>
public class SpecialGiftPanel : MonoBehaviour
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text itemName;
    [SerializeField]
    private Text price;
    [SerializeField]
    private Text original_price;
    [SerializeField]
    private Text off;

    private SpecialData data;
    /// <summary>
    /// Only the panel that started the purchase handles the store's broadcast result.
    /// </summary>
    private bool buying;

    public SpecialData sData
    {
        get { return data; }
        set
        {
            data = value;
            Init();
        }
    }

    void Awake()
    {
        UnsafeMsgCenter.Instance.Register("Msg_PaySuccess", OnPaySuccess);
        UnsafeMsgCenter.Instance.Register("Msg_PayFailed", OnPayFailed);
    }

    void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_PaySuccess", OnPaySuccess);
        UnsafeMsgCenter.Instance.Remove("Msg_PayFailed", OnPayFailed);
    }

    private void Init()
    {
        Category ci = GameData.GetInstance().ItemData[data.item_id];
        icon.sprite = Resources.Load<Sprite>("icon/" + data.item_id);
        itemName.text = LocalizationManager.GetTermTranslation(ci.name);
        price.text = "¥" + data.price;
        original_price.text = "¥" + data.original_price;
        off.text = data.discount;
    }

    public void OnClickBuy()
    {
        if (buying)
        {
            return;
        }
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN && !SDKManager.SwitchState("pay_estimate"))
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
            {
                TipsSingleButtonWindow tsbWin = win as TipsSingleButtonWindow;
                tsbWin.SetTipInfo("该计费暂不可用！", "确定");
            });
            return;
        }
        buying = true;
        // The Waiting window stays until the store or the game server answers.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        SDKManager.GetInstance().curPayIdentifier = string.Empty;
        SDKManager.GetInstance().curPayItemId = data.item_id;
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            GameData.GetInstance().PurchaseData[data.identifier].price = data.price;
        }
        SDKManager.Buy(data.identifier, itemName.text, string.Empty, (int)(float.Parse(data.price) * 100));
    }

    void OnPaySuccess(object id)
    {
        if (buying && (string)id == data.identifier)
        {
            BuyCash();
        }
    }

    void OnPayFailed(object id)
    {
        if (buying && (string)id == data.identifier)
        {
            buying = false;
            UIManager.Instance.PopWindow(true);
            SDKManager.GetInstance().curPayIdentifier = string.Empty;
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (win) =>
            {
                TipsSingleButtonWindow tsbWin = win as TipsSingleButtonWindow;
                tsbWin.SetTipInfo(LocalizationManager.GetTermTranslation("Purchase failed!"), LocalizationManager.GetTermTranslation("Continue"));
            });
        }
    }

    private void BuyCash()
    {
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().BuyCash(SDKManager.GetInstance().curPayJson, OnCashSuccess, data.item_id.ToString());
    }

    private void Retry()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        BuyCash();
    }

    private void Cancel()
    {
        buying = false;
    }

    public void OnCashSuccess(NetResponse res)
    {
        UIManager.Instance.PopWindow(true);
        // The store has been paid, so a failed check is offered again (it makes no new payment).
        if (res.IsError || JsonUtility.FromJson<NetBaseData>(res.Data).code != "200")
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
            {
                TipsDoubleButtonWindow tdbWin = win as TipsDoubleButtonWindow;
                tdbWin.SetTipInfo(res.Error, LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Retry"));
                tdbWin.OnClickLeftButton = Cancel;
                tdbWin.OnClickRightButton = Retry;
            });
            return;
        }
        buying = false;
        SDKManager.GetInstance().CountPaySpecial(data.identifier, float.Parse(data.price));
        GameData.GetInstance().AddItem(data.item_id, 1);
        GameData.GetInstance().RefreshAndUpdateItemTable();
        gameObject.SetActive(false);
        // Sent before GetItem opens, so a SpecialGiftWindow on top closes itself first.
        UnsafeMsgCenter.Instance.RunListener("Msg_SpecialStateChange", null);
        RewardData rd = new RewardData();
        rd.item_id = data.item_id;
        rd.count = 1;
        UIManager.Instance.PushWindow(UIWindowName.GetItem, false, false, (win) =>
        {
            (win as GetItemWindow).reward = rd;
        });
    }
}
