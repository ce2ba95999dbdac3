/*
 * Shows one shop pack card: Init writes its price from data, and a click opens the pack info
 * window for that pack. OnSuccess handles a box-opening reply by updating cash, adding the
 * rewarded cards and opening the box window for the matching box level.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using I2.Loc;

public class EquipShopSingleCard : MonoBehaviour
{
    [SerializeField]
    private Text price;

    /// <summary>
    /// Must be set before Init runs, since Init and the click handlers read it.
    /// </summary>
    public ShopCardsData data { get; set; }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init()
    {
        // N0 adds group separators and no decimals; for example, 12500 shows as "12,500" under an
        // English culture.
        price.text = string.Format("{0:N0}", data.cost_cash);
    }

    public void OnClickSelf()
    {
        UIManager.Instance.PushWindow(UIWindowName.PackInfo, false, true, win =>
        {
            PackInfoWindow packWin = (PackInfoWindow)win;
            packWin.slot = data;
        });
    }

    /// <summary>
    /// A transport error and a success flag other than "true" both pop the waiting window and offer
    /// Retry, which reopens the pack info window.
    /// </summary>
    private void OnSuccess(NetResponse dat)
    {
        if (dat.IsError)
        {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
            {
                TipsDoubleButtonWindow t = (TipsDoubleButtonWindow)win;
                t.SetTipInfo(dat.Error, "Retry", "Cancel");
                t.OnClickLeftButton = OnClickSelf;
                t.OnClickRightButton = null;
            });
        }
        else
        {
            UIManager.Instance.PopWindow(true);
            OpenBoxCondom condom = JsonUtility.FromJson<OpenBoxCondom>(dat.Data);
            if (condom.success != "true")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
                {
                    TipsDoubleButtonWindow t = (TipsDoubleButtonWindow)win;
                    t.SetTipInfo(dat.Error, "Retry", "Cancel");
                    t.OnClickLeftButton = OnClickSelf;
                    t.OnClickRightButton = null;
                });
            }
            else
            {
                UserData.GetInstance().SetCash(condom.data.current_cash, true);
                // Each rewarded card is added to the inventory first, and the item table is
                // refreshed once after the loop.
                int count = condom.data.reward.cards.Length;
                for (int i = 0; i < count; i++)
                {
                    int itemId = condom.data.reward.cards[i].id;
                    int num = condom.data.reward.cards[i].count;
                    GameData.GetInstance().AddItem(itemId, num);
                }
                GameData.GetInstance().RefreshAndUpdateItemTable();
                UIManager.Instance.PushWindow(UIWindowName.OpenBox, true, true, (win) =>
                {
                    OpenBoxWindow pWnd = (OpenBoxWindow)win;
                    // Pack id 1 maps to Diamond, 2 maps to Ace, and any other id maps to Champion.
                    if (data.id == 1)
                    {
                        pWnd.box = BoxLevel.Diamond;
                    }
                    else if (data.id == 2)
                    {
                        pWnd.box = BoxLevel.Ace;
                    }
                    else
                    {
                        pWnd.box = BoxLevel.Champion;
                    }
                    pWnd.rewardData = condom.data.reward;
                });
            }
        }
    }
}
