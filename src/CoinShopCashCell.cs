/*
 * Represents one purchasable cash pack in the coin shop. Awake finds its child labels and objects
 * by name and registers for Msg_SkuGot. Start wires the click and runs Init, which needs data to
 * have been assigned by the creator. When store SKUs arrive the price label is refreshed, and a
 * click broadcasts the pack id on Msg_ClickCashShopCell.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinShopCashCell : MonoBehaviour
{
    private Text num;
    private Text price;
    private Button self;
    private Text extra;
    private GameObject extraObj;
    private GameObject hot;
    
    private void Awake()
    {
        self = GetComponent<Button>();
        // Uses fixed child names. If num, btnBuy, frame or hot is renamed in the prefab, Find
        // returns null and Awake throws on the next call.
        num = transform.Find("num").GetComponent<Text>();
        price = transform.Find("btnBuy").GetComponentInChildren<Text>();
        extraObj = transform.Find("frame").gameObject;
        extra = extraObj.transform.GetComponentInChildren<Text>();
        hot = transform.Find("hot").gameObject;
        UnsafeMsgCenter.Instance.Register("Msg_SkuGot", OnGotSku);
    }

    private void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_SkuGot", OnGotSku);        
    }

    /// <summary>
    /// Must be set before Start, because Init and OnGotSku read it without a null check.
    /// </summary>
    public CashConfig data { get; set; }

    public bool isDouble { get; set; }

    private void Start()
    {
        self.onClick.AddListener(OnClickSelf);
        Init();
    }

    void Update()
    {

    }


    private void OnGotSku(object dat)
    {
        // Here the store id is picked by runtime platform, while Init picks it by app channel. On
        // LORROFEN builds both paths use androidId.
        if (Application.platform == RuntimePlatform.Android)
        {
            price.text = GameData.GetInstance().GetItemPriceLocal(data.androidId);
        }
        else
        {
            price.text = GameData.GetInstance().GetItemPriceLocal(data.iosId);
        }
    }

    public void Init()
    {
        // N0 adds group separators and no decimals, so 12000 shows as "12,000" in an English
        // culture. The extra label shows the same amount with a leading plus.
        num.text = string.Format("{0:N0}", data.realNum);
        extra.text = "+" + string.Format("{0:N0}", data.realNum);
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            price.text = GameData.GetInstance().GetItemPriceLocal(data.androidId);            
        }
        else
        {
            price.text = GameData.GetInstance().GetItemPriceLocal(data.iosId);
        }
        // The bonus frame appears only for doubled packs. The hot marker shows whenever data.hot
        // is not empty.
        if (isDouble)
        {
            extraObj.SetActive(true);            
        }
        else
        {
            extraObj.SetActive(false);
        }
        if (GameUtil.IsNullOrEmpty(data.hot))
        {
            hot.SetActive(false);
        }
        else
        {
            hot.SetActive(true);
        }
    }
    
    public void OnClickSelf()
    {
        // Sends only data.id; the purchase is left to whatever listener handles
        // Msg_ClickCashShopCell.
        UnsafeMsgCenter.Instance.RunListener("Msg_ClickCashShopCell", data.id);
    }
}
