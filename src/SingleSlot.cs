/*
 * Drives one reward box slot, showing it as empty, locked, counting down or ready to open
 * according to its box data. Init picks the state and the panel set from the data. Update ticks
 * the countdown and price each frame and moves the slot to ready when time runs out, keeping the
 * stored box list in step. Clicking a ready slot asks the server to open the box; on success the
 * box is removed from the user's box list, currency and card rewards are added, and the open-box
 * window shows them. Other non-empty states open an info window that holds this slot.
 */
using Assets.Sources.Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SingleSlot : MonoBehaviour
{

    [SerializeField]
    Image bg;
    [SerializeField]
    GameObject emptyPanel;
    [SerializeField]
    GameObject lockedPanel;
    [SerializeField]
    GameObject cooldownPanel;
    [SerializeField]
    GameObject unlockPanel;
    [SerializeField]
    Text timeTxt;
    [SerializeField]
    Text price;
    [SerializeField]
    Image card;

    [SerializeField]
    Sprite emptySp;
    [SerializeField]
    Sprite lockedSp;
    [SerializeField]
    Sprite cooldownSp;
    [SerializeField]
    Sprite unlockSp;
    /// <summary>
    /// Card art for each box quality, indexed by quality minus one, so quality must be 1 to 4.
    /// </summary>
    [SerializeField]
    Sprite[] sprites = new Sprite[4];

    private Button selfBtn;
    private GameObject lightObj;
    [HideInInspector]
    public SlotsState state;
    /// <summary>
    /// Cash price shown while counting down. Only Update changes it, and it drops to 0 when the
    /// countdown ends.
    /// </summary>
    int cash;

    public PvpBoxData data
    {
        set;
        get;
    }

    void Awake()
    {
        selfBtn = this.GetComponent<Button>();
        selfBtn.interactable = false;
        // The slot needs a child object named light, which is shown only while counting down.
        lightObj = this.transform.Find("light").gameObject;
    }


    void Start()
    {
        // Speed 0 with normalized time 0 holds the scale animation on its first frame until Init
        // marks the slot ready.
        this.GetComponent<Animator>().speed = 0;
        this.GetComponent<Animator>().Play("SlotScale_anim", 0, 0);
    }

    void Update()
    {
        // Only a counting-down slot does per-frame work; other states stay static until Init runs
        // again.
        if (state == SlotsState.CountDown)
        {
            var s = (data.coolDown - TimeManager.GetCardThroughTime());
            if (s <= 0)
            {
                // When time runs out, the stored cooldown is zeroed both here and in the user's
                // box list, and Init then picks the ready state.
                cash = 0;
                data.coolDown = 0;
                CoolDownOver();
                Init();
            }
            else
            {
                // The price comes from the remaining time. For example, 1200 remaining gives 1200
                // / 60 / 10 = 2, and any fractional result is rounded up.
                cash = Mathf.CeilToInt(s / 60 / 10);
                price.text = cash.ToString();
                timeTxt.text = GameUtil.ConvertToTimeStr(Mathf.CeilToInt(data.coolDown - TimeManager.GetCardThroughTime()));
            }
        }
    }

    private void CoolDownOver()
    {
        // Finds the stored box at this slot's position and zeroes its cooldown; if no position
        // matches, nothing changes.
        int len = UserData.GetInstance().boxs.Length;
        PvpBoxData d = null;
        for (int i = 0; i < len; i++)
        {
            d = UserData.GetInstance().boxs[i];
            if (d.position == data.position)
            {
                UserData.GetInstance().boxs[i].coolDown = 0;
                break;
            }
        }
    }

    public void Init()
    {
        // Null data means an empty slot, faded to 0.45 alpha with its button disabled.
        if (data == null)
        {
            this.GetComponent<Animator>().speed = 0;
            this.GetComponent<Animator>().Play("SlotScale_anim", 0, 0);
            state = SlotsState.Empty;
            selfBtn.interactable = false;
            card.gameObject.SetActive(false);
            emptyPanel.SetActive(true);
            lockedPanel.SetActive(false);
            unlockPanel.SetActive(false);
            cooldownPanel.SetActive(false);
            lightObj.SetActive(false);
            bg.sprite = emptySp;
            GetComponent<CanvasGroup>().alpha = 0.45f;

            return;
        }
        //分析状态
        if (string.IsNullOrEmpty(data.start_at))
        {
            // A box with no start time has not begun unlocking, so it is shown locked but stays
            // clickable for the info window.
            this.GetComponent<Animator>().speed = 0;
            this.GetComponent<Animator>().Play("SlotScale_anim", 0, 0);
            state = SlotsState.Lock;
            selfBtn.interactable = true;
            card.gameObject.SetActive(true);
            emptyPanel.SetActive(false);
            lockedPanel.SetActive(true);
            unlockPanel.SetActive(false);
            cooldownPanel.SetActive(false);
            lightObj.SetActive(false);
            card.sprite = sprites[data.quality - 1];
            bg.sprite = lockedSp;
            GetComponent<CanvasGroup>().alpha = 1;
        }
        else
        {
            //count down
            if ((data.coolDown - TimeManager.GetCardThroughTime()) > 0)
            {
                // A started box with time left counts down, and Update keeps its timer and price
                // text current.
                this.GetComponent<Animator>().speed = 0;
                this.GetComponent<Animator>().Play("SlotScale_anim", 0, 0);
                state = SlotsState.CountDown;
                selfBtn.interactable = true;
                card.gameObject.SetActive(true);
                emptyPanel.SetActive(false);
                lockedPanel.SetActive(false);
                unlockPanel.SetActive(false);
                cooldownPanel.SetActive(true);
                lightObj.SetActive(true);
                card.sprite = sprites[data.quality - 1];
                bg.sprite = cooldownSp;
                GetComponent<CanvasGroup>().alpha = 1;
            }
            else
            {
                // Time is up: the animator runs at normal speed so the scale animation plays, and
                // the stored cooldown is zeroed.
                this.GetComponent<Animator>().speed = 1;
                this.GetComponent<Animator>().Play("SlotScale_anim", 0, 0);
                state = SlotsState.Ready;
                selfBtn.interactable = true;
                card.gameObject.SetActive(true);
                emptyPanel.SetActive(false);
                lockedPanel.SetActive(false);
                unlockPanel.SetActive(true);
                cooldownPanel.SetActive(false);
                lightObj.SetActive(false);
                card.sprite = sprites[data.quality - 1];
                bg.sprite = unlockSp;
                GetComponent<CanvasGroup>().alpha = 1;
                CoolDownOver();
            }
        }
    }

    public void Fresh(PvpBoxData dat)
    {
        // Replaces the box data and rebuilds the view; passing null empties the slot.
        this.data = dat;
        Init();
    }

    public void OnClickSelf()
    {
        // Empty slots ignore clicks and ready ones open straight away. Locked or counting-down
        // slots show the info window with this slot.
        if (state == SlotsState.Empty)
            return;
        if (state == SlotsState.Ready)
        {
            OpenCard();
            return;
        }
        UIManager.Instance.PushWindow(UIWindowName.SlotsInfo, false, true, win =>
        {
            ((SlotsInfoWindow)win).slot = this;
        });
    }

    public void OnclickQuickBuy()
    {
        // Compares against the last computed price, which changes only while counting down.
        // Without enough cash, the home screen switches to the shop page.
        if (UserData.GetInstance().GetCash() >= cash)
        {
            UIManager.Instance.PushWindow(UIWindowName.SlotsInfo, false, true, win =>
            {
                ((SlotsInfoWindow)win).slot = this;
            });
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage", HomePageEnum.Shop);
        }



    }

    private void OpenCard()
    {
        // The waiting window stays on top until OnOpenCard pops it.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        HttpNetWork.GetInstance().OpenMatchBox(data.position, OnOpenCard);
    }

    public void OnOpenCard(NetResponse dat)
    {
        if (dat.IsError)
        {
            // A request error pops the waiting window and offers a retry that calls OpenCard
            // again.
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, win =>
            {

                ((TipsDoubleButtonWindow)win).SetTipInfo(dat.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                ((TipsDoubleButtonWindow)win).OnClickLeftButton = OpenCard;
            });
            return;
        }
        UIManager.Instance.PopWindow(true);
        var obj = JsonUtility.FromJson<NetBaseData>(dat.Data);
        // Both code 200 and success true are required; otherwise the same retry dialog is shown.
        if (obj.code != "200" || obj.success != "true")
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, win =>
            {
                ((TipsDoubleButtonWindow)win).SetTipInfo(dat.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                ((TipsDoubleButtonWindow)win).OnClickLeftButton = OpenCard;
            });
            return;
        }

        state = SlotsState.Empty;


        // Quality is kept before data is cleared below, because the open-box window needs it
        // afterwards.
        var quality = data.quality;
        //移除pvp卡牌
        int len = UserData.GetInstance().boxs.Length;
        // The first stored box with this slot's position is removed from a copy, and the copy then
        // replaces the user's array.
        List<PvpBoxData> tar = new List<PvpBoxData>();
        tar.AddRange(UserData.GetInstance().boxs);
        for (int i = 0; i < len; i++)
        {
            if (tar[i].position == data.position)
            {
                tar.RemoveAt(i);
                break;
            }
        }
        UserData.GetInstance().boxs = tar.ToArray();
        data = null;
        Init();

        // The same response body is read again as the full reward payload.
        var reward = JsonUtility.FromJson<OpenBoxCondom>(dat.Data);
        var boxData = reward.data;

        // Cash and coin are added even when zero, but the analytics event is sent only for a
        // positive cash reward.
        UserData.GetInstance().SetCash(UserData.GetInstance().GetCash() + boxData.reward.cash, true);
        UserData.GetInstance().SetCoin(UserData.GetInstance().GetCoin() + boxData.reward.coin, true);
        if (boxData.reward.cash > 0)
            GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "cash", boxData.reward.cash, "cashItem", "openBox");
        len = boxData.reward.cards.Length;
        for (int i = 0; i < len; i++)
        {
            int id = boxData.reward.cards[i].id;
            int count = boxData.reward.cards[i].count;
            GameData.GetInstance().AddItem(id, count);
        }
        // The item table is refreshed once, after every card count has been added.
        GameData.GetInstance().RefreshAndUpdateItemTable();
        UIManager.Instance.PushWindow(UIWindowName.OpenBox, true, false, win =>
        {
            ((OpenBoxWindow)win).box = GetLevelByQuality(quality);
            ((OpenBoxWindow)win).rewardData = boxData.reward;
        });
    }

    //1-green 2-blue 3-red 4-yellow
    private BoxLevel GetLevelByQuality(int q)
    {
        if (q == 1)
        {
            return BoxLevel.Green;
        }
        else if (q == 2)
        {
            return BoxLevel.Blue;
        }
        else if (q == 3)
        {
            return BoxLevel.Red;
        }
        else if (q == 4)
        {
            return BoxLevel.Yellow;
        }

        // Any quality outside 1 to 4 falls back to green.
        return BoxLevel.Green;
    }
}
