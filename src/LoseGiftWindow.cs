/*
 * Shows a discounted offer for one bow, arrow or sight after a loss and runs its purchase. Start
 * fills the panel from sData and loads the item's prefab under equipRoot, where a dedicated camera
 * renders it into renderTex, animated either by Update or by a looping DOTween camera path. Buying
 * goes through SDKManager, and the result comes back as Msg_PaySuccess or Msg_PayFailed messages,
 * registered in Awake and removed in OnDidExit. On SDK success the payment is sent to the server
 * with BuyCash, and OnCashSuccess then retries, asks the player, or grants the item and opens the
 * GetItem window. sData must be set before Start, since Init and every purchase handler read it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;
using GameAnalyticsSDK;

public class LoseGiftWindow : BaseWindow
{
    #region Data
    /// <summary>
    /// Offer being shown: item_id picks the category (below 200 bow, 201 to 299 arrow, anything
    /// else sight), price is a decimal string such as "2.5", and frame is 1-based into frames.
    /// </summary>
    public LoseGiftData sData
    {
        get;
        set;
    }
    #endregion



    #region LifeCycle
    public override void Awake()
    {
        base.Awake();
        // Subscribed here and removed only in OnDidExit, so the handlers stay live while this
        // window is paused under the Waiting or tip windows pushed during a purchase.
        UnsafeMsgCenter.Instance.Register("Msg_PaySuccess", OnPaySuccess);
        UnsafeMsgCenter.Instance.Register("Msg_PayFailed", OnPayFailed);
    }

    void OnDestroy()
    {
        if (equipCamera != null)
        {
            // Detaches renderTex so the camera stops drawing into it once the window is destroyed.
            equipCamera.targetTexture = null;
        }
    }

    public override void Start()
    {
        base.Start();
        // The render texture is assigned 0.01 seconds later through Invoke, while Init runs at
        // once, so the equipment prefab is created in this same Start call.
        Invoke("DelaySet", 0.01f);
        Init();
    }

    private void DelaySet()
    {
        equipCamera.targetTexture = renderTex;
    }

    void Update()
    {
        if (isBow)
        {
            // Spins the bow preview 1.2 degrees per frame around Y, so a full turn takes 300
            // frames and its speed follows the frame rate.
            equipRoot.localEulerAngles += new Vector3(0, -1.2f, 0);
        }
    }

    public override void OnEnter()
    {
        // Interaction is off from OnEnter until OnDidEnter, and again while paused or exiting;
        // OnBack checks the same flag.
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
        Bg.localScale = Vector3.zero;
        // The scale tween runs alongside the 0.3 second fade; the coroutine waits only on the
        // fade, which has the same length.
        Bg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
        yield return canvasGroup.DOFade(1, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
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
        yield return canvasGroup.DOFade(0, 0.5f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_PaySuccess", OnPaySuccess);
        UnsafeMsgCenter.Instance.Remove("Msg_PayFailed", OnPayFailed);
        // Runs after the listeners are removed, so no payment message reaches a window already
        // dropped from UIManager.
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        // Back closes the window only while it is interactable, so it is ignored during the enter
        // and exit animations and while another window is pushed over it.
        if (canvasGroup.interactable)
        {
            OnClickCLose();
        }
    }
    #endregion

    public void OnClickCLose()
    {
        UIManager.Instance.PopWindow(true);
    }

    public void OnClickBuy()
    {
        // On the LORROFEN channel the buy is refused with a single-button tip unless the
        // "pay_estimate" switch is on; nothing else changes in that case.
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN && !SDKManager.SwitchState("pay_estimate"))
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
            {
                TipsSingleButtonWindow tsbWin = win as TipsSingleButtonWindow;
                tsbWin.SetTipInfo("该计费暂不可用！", "确定");
            });
            return;
        }
        isPurchasing = true;
        // The Waiting window stays on top until a payment result arrives; OnPayFailed and
        // OnCashSuccess pop it.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        SDKManager.GetInstance().curPayIdentifier = string.Empty;
        SDKManager.GetInstance().curPayItemId = sData.item_id;
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            PurchaseConfig epc = GameData.GetInstance().PurchaseData[sData.identifier];
            epc.price = sData.price;
        }
        // The SDK receives the price in cents, truncated after multiplying by 100: price "2.5"
        // gives 250.
        SDKManager.Buy(sData.identifier, LocalizationManager.GetTermTranslation("Salvation purchase"), string.Empty, (int)(float.Parse(sData.price) * 100));
    }

    private void Init()
    {
        // frame is 1-based, so frame 1 shows frames[0].
        Bg.GetComponent<Image>().sprite = frames[sData.frame - 1];
        off.text = sData.discount;

        Category ci = GameData.GetInstance().ItemData[sData.item_id];
        itemName.text = LocalizationManager.GetTermTranslation(ci.name);
        price.text = "¥" + sData.price;
        original_price.text = "¥" + sData.original_price;

        isBow = false;
        // An item_id of exactly 200 or 300 is neither bow nor arrow here and takes the sight
        // branch.
        if (sData.item_id < 200)
        {
            isBow = true;
            attr1Obj.SetActive(true);
            attr2Obj.SetActive(true);
            BowLevel bl = GameData.GetInstance().GetBowLevel(ci.id);
            attr1Name.text = LocalizationManager.GetTermTranslation("CONTROLLABILITY");
            attr2Name.text = LocalizationManager.GetTermTranslation("PULL SPEED");
            attr1.text = string.Format("{0:F2}", bl.controllability_show);
            attr2.text = string.Format("{0:F2}", bl.pull_speed_show);
            // Each bar divides the shown stat by a fixed cap: controllability 165 gives 165 / 330
            // = 0.5, and fillAmount clamps anything above the cap to a full bar.
            progressBar1.fillAmount = (float)bl.controllability_show / 330;
            progressBar2.fillAmount = (float)bl.pull_speed_show / 290;
        }
        else if (sData.item_id > 200 && sData.item_id < 300)
        {
            attr1Obj.SetActive(true);
            // Arrows have a single stat, so the second row is hidden.
            attr2Obj.SetActive(false);
            ArrowLevel al = GameData.GetInstance().GetArrowLevel(ci.id);
            attr1Name.text = LocalizationManager.GetTermTranslation("DEFEND");
            attr1.text = string.Format("{0:F2}", al.defend_show);
            progressBar1.fillAmount = (float)al.defend_show / 155;
        }
        else
        {
            attr1Obj.SetActive(true);
            attr2Obj.SetActive(true);
            SightLevel sl = GameData.GetInstance().GetSightLevel(ci.id);
            attr1Name.text = LocalizationManager.GetTermTranslation("AIM SPEED");
            attr2Name.text = LocalizationManager.GetTermTranslation("ZOOM");
            attr1.text = string.Format("{0:F2}", sl.aim_speed_show);
            attr2.text = string.Format("{0:F2}", sl.zoom_show);
            progressBar1.fillAmount = (float)sl.aim_speed_show / 150;
            progressBar2.fillAmount = (float)sl.zoom_show / 110;
        }
        // Runs after isBow and the rows are set; the prefab path uses the same id ranges as above.
        CreateItem();
    }

    private void CreateItem()
    {
        if (sData.item_id < 200)
        {
            // The path joins the category folder and the numeric id, so item 150 loads
            // "prefab/bow/gong_150".
            ResourcesManager.LoadSync("prefab/bow/gong_" + sData.item_id, OnEquipLoaded);
        }
        else if (sData.item_id > 200 && sData.item_id < 300)
        {
            ResourcesManager.LoadSync("prefab/arrow/arrow_" + sData.item_id, OnEquipLoaded);
        }
        else
        {
            ResourcesManager.LoadSync("prefab/miaozhun/maozhun_" + sData.item_id, OnEquipLoaded);
        }
    }

    private void OnEquipLoaded(Object obj)
    {
        // Every preview is parented under equipRoot, placed at local Z 82 and scaled by 192, then
        // given a fixed rotation for its category.
        GameObject equipGo = GameObject.Instantiate(obj) as GameObject;
        equipGo.transform.SetParent(equipRoot, false);
        equipGo.transform.localPosition = new Vector3(0, 0, 82);
        equipGo.transform.localScale = new Vector3(192, 192, 192);
        if (sData.item_id < 200)
        {
            equipGo.transform.localEulerAngles = Vector3.zero;
        }
        else if (sData.item_id > 200 && sData.item_id < 300)
        {
            equipGo.transform.localEulerAngles = new Vector3(55, -89, -74);
        }
        else
        {
            equipGo.transform.localEulerAngles = new Vector3(-90, 0, 0);
        }
        if (sData.item_id < 200)
        {
            // Bow camera path: out to Z 220, up to Y 90, down to Y -40, back to (0, 10, 80), then
            // a 3.5 second pause, 19.5 seconds per pass, repeated forever by SetLoops(-1).
            Sequence seq = DOTween.Sequence();
            seq.Append(equipCameraTrans.DOLocalMoveZ(220f, 2f).SetEase(Ease.Linear));
            seq.Append(equipCameraTrans.DOLocalMoveY(90f, 5f).SetEase(Ease.Linear));
            seq.Append(equipCameraTrans.DOLocalMoveY(-40f, 7f).SetEase(Ease.Linear));
            seq.Append(equipCameraTrans.DOLocalMove(new Vector3(0, 10, 80), 2f).SetEase(Ease.Linear));
            seq.AppendInterval(3.5f);
            seq.SetLoops(-1);
        }
        else if (sData.item_id > 200 && sData.item_id < 300)
        {
            // The arrow camera starts at the point its sequence ends on, so each loop begins where
            // the previous one stopped.
            equipCameraTrans.localPosition = new Vector3(-32, -25, 200);
            equipGo.AddComponent<ArrowAround>();
            Sequence seq = DOTween.Sequence();
            seq.Append(equipCameraTrans.DOLocalMoveZ(300f, 2f).SetEase(Ease.Linear));
            seq.Append(equipCameraTrans.DOLocalMove(new Vector3(-14, 0, 300), 5f).SetEase(Ease.Linear));
            seq.Append(equipCameraTrans.DOLocalMove(new Vector3(-67, -67, 300), 7f).SetEase(Ease.Linear));
            seq.Append(equipCameraTrans.DOLocalMove(new Vector3(-32, -25, 200), 2f).SetEase(Ease.Linear));
            seq.AppendInterval(3.5f);
            seq.SetLoops(-1);
        }
        else
        {
            // Sights get a fixed camera position and no camera sequence.
            equipCameraTrans.localPosition = new Vector3(0, 22, 220);
            equipGo.AddComponent<ArrowAround>();
        }
    }

    private void WriteRecord()
    {
        // Stores a pending purchase record for this item before the server call; EraseRecord
        // clears it once the server answers without a transport error.
        UserData.GetInstance().WritePurchaseRecord(sData.item_id, 0, 0);
    }

    private void EraseRecord()
    {
        UserData.GetInstance().ErasePurchaseRecord();
    }

    public void OnPaySuccess(object data)
    {
        // The payload is expected to be a product identifier string; results for other identifiers
        // are ignored.
        string survivor = (string)data;
        if (survivor == sData.identifier)
        {
            WriteRecord();
            MicData mic = new MicData("wheel_get_normal", false);
            UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", mic);
            // Sends the SDK's stored payment JSON to the server; OnCashSuccess handles the reply.
            BaseAllSceneSingleton<HttpNetWork>.GetInstance().BuyCash(SDKManager.GetInstance().curPayJson, OnCashSuccess, sData.item_id.ToString());
        }
    }

    public void OnPayFailed(object data)
    {
        string survivor = (string)data;
        if (survivor == sData.identifier)
        {
            isPurchasing = false;
            // Pops the top window, the Waiting one pushed in OnClickBuy, before showing the
            // failure tip.
            UIManager.Instance.PopWindow(true);
            SDKManager.GetInstance().curPayIdentifier = string.Empty;
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (win) =>
            {
                TipsSingleButtonWindow tsbWin = win as TipsSingleButtonWindow;
                tsbWin.SetTipInfo(LocalizationManager.GetTermTranslation("Purchase failed!"), LocalizationManager.GetTermTranslation("Continue"));
            });
        }
    }

    private void Retry()
    {
        // Shows Waiting again and resends the same payment JSON; OnCashSuccess pops it on the next
        // reply.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().BuyCash(SDKManager.GetInstance().curPayJson, OnCashSuccess, sData.item_id.ToString());
    }
    private void Cancel()
    {
        // Resets the counter so a later run of failures starts again from zero.
        isPurchasing = false;
        retryCount = 0;
    }

    /// <summary>
    /// Cap on automatic retries after the server returns a non-200 code.
    /// </summary>
    private int retryLimite = 10;

    public void OnCashSuccess(NetResponse data)
    {
        // A transport error leaves the pending record in place and lets the player choose; only
        // Retry gets a handler, the left button gets none.
        if (data.IsError)
        {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
            {
                TipsDoubleButtonWindow tdbWin = win as TipsDoubleButtonWindow;
                tdbWin.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Retry"));
                tdbWin.OnClickLeftButton = null;
                tdbWin.OnClickRightButton = Retry;
            });
        }
        else
        {
            // The record is erased as soon as any response arrives, before its code is checked.
            EraseRecord();
            level = 0;
            UIManager.Instance.PopWindow(true);
            NetBaseData nbd = JsonUtility.FromJson<NetBaseData>(data.Data);
            if (nbd.code != "200")
            {
                // With a limit of 10, non-200 responses 1 to 9 retry automatically after 0.5
                // seconds; the tenth shows a Cancel/Retry dialog.
                retryCount++;
                if (retryCount < retryLimite)
                {
                    Invoke("Retry", 0.5f);
                }
                else
                {
                    UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
                    {
                        TipsDoubleButtonWindow tdbWin = win as TipsDoubleButtonWindow;
                        tdbWin.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Retry"));
                        tdbWin.OnClickLeftButton = Cancel;
                        tdbWin.OnClickRightButton = Retry;
                    });
                }
            }
            else
            {
                // Builds the analytics event name from category and price: item 150 at "0.99"
                // gives "offer_bow_099", item 250 at "2.5" gives "offer_arrow_250"; here ids 200
                // and 300 count as arrow and only ids above 300 as sight.
                string flag = "offer_";
                if (sData.item_id < 200)
                {
                    flag = flag + "bow_";
                }
                else if (sData.item_id > 300)
                {
                    flag = flag + "sight_";
                }
                else
                {
                    flag = flag + "arrow_";
                }
                if (sData.price == "0.99")
                {
                    flag += "099";
                }
                else if (sData.price == "1.99")
                {
                    flag += "199";
                }
                else if (sData.price == "4.99")
                {
                    flag += "499";
                }
                else
                {
                    flag = flag + ((int)(float.Parse(sData.price) * 100)).ToString();
                }
                GameAnalytics.NewDesignEvent(flag);
                SDKManager.GetInstance().CountPaySpecial(sData.identifier, float.Parse(sData.price));
                {
                    CoinShopData csd = JsonUtility.FromJson<CoinShopCondom>(data.Data).data;
                    // Grants one unit of the item locally and refreshes the item tables before the
                    // reward window opens.
                    GameData.GetInstance().AddItem(sData.item_id, 1);
                    GameData.GetInstance().RefreshAndUpdateItemTable();
                    UIManager.Instance.PopWindow(true);
                    // GetItemWindow receives a RewardData for one unit of this item.
                    UIManager.Instance.PushWindow(UIWindowName.GetItem, false, false, (win) =>
                    {
                        GetItemWindow giw = win as GetItemWindow;
                        RewardData rd = new RewardData();
                        rd.item_id = sData.item_id;
                        rd.count = 1;
                        giw.reward = rd;
                    });
                }
            }
        }
    }
    #region Define

    [SerializeField] private RectTransform Bg;
    [SerializeField] private GameObject attr1Obj;
    [SerializeField] private GameObject attr2Obj;
    [SerializeField] private Text attr1Name;
    [SerializeField] private Text attr2Name;
    [SerializeField] private Text attr1;
    [SerializeField] private Text attr2;
    [SerializeField] private Image progressBar1;
    [SerializeField] private Image progressBar2;
    [SerializeField] private Text itemName;
    [SerializeField] private Text price;
    [SerializeField] private Text original_price;
    [SerializeField] private Text off;

    /// <summary>
    /// Camera that renders the preview model into renderTex; equipCameraTrans is what the DOTween
    /// sequences move.
    /// </summary>
    [SerializeField] private Camera equipCamera;
    [SerializeField] private Transform equipCameraTrans;
    [SerializeField] private RenderTexture renderTex;
    [SerializeField] private Transform equipRoot;
    /// <summary>
    /// Background sprites, indexed by sData.frame - 1.
    /// </summary>
    [SerializeField] private Sprite[] frames;


    private int level;
    #endregion
    private bool isPurchasing;
    private float count = 1;
    /// <summary>
    /// Set in Init; true only for ids below 200, and drives the rotation in Update.
    /// </summary>
    private bool isBow = false;
    /// <summary>
    /// Count of consecutive non-200 responses; only Cancel resets it.
    /// </summary>
    private int retryCount;
}
