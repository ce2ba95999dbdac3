/*
 * Drives the card-pack panel: a free pack and a master pack with cooldowns, plus four box slots.
 * Awake asks for box info, but only when logged in, and then waits for
 * "Msg_RequestBoxInfoComplete". A false result retries after 2 s; a true one runs Init, which
 * reads both pack records from UserData and sets pack colors, animations and texts. Init also
 * refreshes each slot from the box at its position and turns on raycasts, which Update treats as
 * the sign that data is loaded before it counts down each cooldown. Opening a pack sends a
 * request, and its callback updates UserData, redraws with Init and pushes the OpenBox window.
 */
using System.Collections.Generic;
using DG.Tweening;
using GameAnalyticsSDK;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class CardsWindow : MonoBehaviour 
{
    /// <summary>
    /// Init reads exactly four slots and matches them to box positions 1 to 4.
    /// </summary>
    [SerializeField]
    private SingleSlot[] slots = new SingleSlot[4];
    [SerializeField]
    private Image freeBg;
    [SerializeField]
    private Image masterBg;
    [SerializeField]
    private Image freePack1;
    [SerializeField]
    private Image freePack2;
    [SerializeField]
    private Image masterPack1;
    [SerializeField]
    private Image masterPack2;
    [SerializeField]
    private Text freeTimeTxt;
    [SerializeField]
    private Text masterTimeTxt;
    [SerializeField]
    private Text masterProgressTxt;
    [SerializeField]
    private GameObject masterProgressObj;
    [SerializeField]
    private Image masterProgress;
    [SerializeField]
    private Button freeBtn;
    [SerializeField]
    private Button masterBtn;
    [SerializeField]
    private Animator freeAnim;
    [SerializeField]
    private Animator masterAnim;

    /// <summary>
    /// These are null until the first Init. OnLocalized returns early while they are null, and
    /// Update is gated by raycasts, which only Init turns on.
    /// </summary>
    private FreeBoxData freeData;
    private FreeBoxData masterData;

    /// <summary>
    /// Counts automatic retries of the master-pack request; it is reset when the error dialog
    /// appears.
    /// </summary>
    private int tryTime = 0;

    /// <summary>
    /// Set at the end of Init, so OnEnable redraws only after box info has loaded once.
    /// </summary>
    private bool inited = false;

    private CanvasGroup canvas;

    public void Awake()
    {
        canvas = GetComponent<CanvasGroup>();
        // Raycasts stay off until Init, which both blocks taps on packs that are not loaded yet
        // and keeps Update idle.
        canvas.blocksRaycasts = false;
        RequestInfo();

        LocalizationManager.OnLocalizeEvent += OnLocalized;
        // Init runs when this message reports true.
        UnsafeMsgCenter.Instance.Register("Msg_RequestBoxInfoComplete", OnGetBoxInfo);
    }
    private void OnEnable()
    {
        if (inited)
        {
            Init();
        }
    }

    private void OnDestroy()
    {
        LocalizationManager.OnLocalizeEvent -= OnLocalized;
        UnsafeMsgCenter.Instance.Remove("Msg_RequestBoxInfoComplete", OnGetBoxInfo);
    }
    private void OnLocalized()
    {
        // A localization change that arrives before Init must not touch the texts.
        if (freeData == null || masterData == null)
            return;
        if (freeData.count > 0)
        {
            freeTimeTxt.text = LocalizationManager.GetTermTranslation("TAP TO OPEN");
        }

        // The master text is only replaced while the pack is ready, matching the progress check in
        // Init.
        if (masterData.count > 0 && masterData.progress >= 10)
        {
            masterTimeTxt.text = LocalizationManager.GetTermTranslation("TAP TO OPEN");
        }
    }
    public void Start()
    {
        if (HttpNetWork.isLogin)
        {
            // When logged in, the gray material is applied with grayscale off, which leaves the
            // backgrounds in color.
            Material mat = new Material(Shader.Find("UI/Gray"));
            mat.SetFloat("_UseUIGrayScale", 0);
            freeBg.material = mat;
            masterBg.material = mat;
        }
        else
        {
            // When logged out, the backgrounds are grayed and all pack images are hidden; the tap
            // handlers also return early without a login.
            Material mat = new Material(Shader.Find("UI/Gray"));
            mat.SetFloat("_UseUIGrayScale", 1);
            freeBg.material = mat;
            masterBg.material = mat;
            freePack1.gameObject.SetActive(false);
            freePack2.gameObject.SetActive(false);
            masterPack1.gameObject.SetActive(false);
            masterPack2.gameObject.SetActive(false);
        }
    }

    private void RequestInfo()
    {
        // 第一次打开卡片窗口的时候请求盒子信息
        if (HttpNetWork.isLogin)
        {
            // Without a login no info request is made.
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestBoxInfo");
        }
    }

    void Update()
    {
        // Until Init runs, freeData and masterData are null, so this guard keeps Update from
        // reading them.
        if (!canvas.blocksRaycasts)
            return;
        if (freeData.count == 0)
        {
            // Seconds left, rounded up. For example, reset_time 100 and a through-time of 87.3
            // give 12.7, shown as 13; a through-time of 100.2 gives -0.2, which ceils to 0 and
            // grants the pack.
            int time = Mathf.CeilToInt(freeData.reset_time - TimeManager.GetCardThroughTime());
            if (time <= 0)
            {
                // When the cooldown ends, the pack becomes available locally: both the cached
                // record and UserData get count 1, and Init redraws the panel.
                freeData.count = 1;
                UserData.GetInstance().freeBoxData.count = 1;
                Init();
            }
            else
            {
                freeTimeTxt.text = LocalizationManager.GetTermTranslation("NEXT") + ": " + GameUtil.ConvertToTimeStr(time);
            }
        }
        if (masterData.count == 0)
        {
            int time = Mathf.CeilToInt(masterData.reset_time - TimeManager.GetCardThroughTime());
            if (time <= 0)
            {
                masterData.count = 1;
                UserData.GetInstance().masterBoxData.count = 1;
                Init();
            }
            else
            {
                // Same remaining time as in the free branch, recomputed inline.
                masterTimeTxt.text = LocalizationManager.GetTermTranslation("NEXT") + ": " + GameUtil.ConvertToTimeStr(Mathf.CeilToInt(masterData.reset_time - TimeManager.GetCardThroughTime()));
            }
        }
    }

    public void OnClickClose()
    {

    }

    private void Shake(RectTransform trans)
    {
        // Both tweens use -1 loops, which repeats them without end.
        trans.DOShakeRotation(0.5f, new Vector3(0, 0, 15), 18, 359).SetEase(Ease.Linear).SetLoops(-1);
        trans.DOShakeAnchorPos(0.5f, new Vector2(40, 8), 18, 359).SetLoops(-1);
    }

    private void Init()
    {
        // Turning raycasts on here also starts the countdown in Update.
        canvas.blocksRaycasts = true;

        freeData = UserData.GetInstance().freeBoxData;
        masterData = UserData.GetInstance().masterBoxData;

        if (freeData.count > 0)
        {
            freeTimeTxt.text = LocalizationManager.GetTermTranslation("TAP TO OPEN");
            freeAnim.speed = 1;
            freeAnim.Play("MasterPackSpring_anim", 0, 0);
            // The two pack images show stock: a count of 2 or more lights both, a count of 1
            // lights only the first, and a count of 0 grays both.
            if (freeData.count > 1)
            {
                freePack1.color = Color.white;
                freePack2.color = Color.white;
            }
            else
            {
                freePack1.color = Color.white;
                freePack2.color = Color.gray;
            }
        }
        else
        {
            freeAnim.speed = 0;
            // Speed 0 together with Play from time 0 freezes the animation on its first frame.
            freeAnim.Play("MasterPackSpring_anim", 0, 0);
            freePack1.color = Color.gray;
            freePack2.color = Color.gray;
        }

        if (masterData.count > 0)
        {
            if (masterData.count > 1)
            {
                masterPack1.color = Color.white;
                masterPack2.color = Color.white;
            }
            else
            {
                masterPack1.color = Color.white;
                masterPack2.color = Color.gray;
            }

            // The master pack needs progress 10 as well as a count. Below that, a fill bar shows
            // progress; for example, progress 7 gives fillAmount 0.7 and the text "7/10".
            if (masterData.progress >= 10)
            {
                masterAnim.speed = 1;
                masterAnim.Play("MasterPackSpring_anim", 0, 0);
                masterProgressObj.SetActive(false);
                masterTimeTxt.gameObject.SetActive(true);
                masterTimeTxt.text = LocalizationManager.GetTermTranslation("TAP TO OPEN");
            }
            else
            {
                masterAnim.speed = 0;
                masterAnim.Play("MasterPackSpring_anim", 0, 0);
                masterProgressObj.SetActive(true);
                masterProgress.fillAmount = masterData.progress / 10f;
                masterTimeTxt.gameObject.SetActive(false);
                masterProgressTxt.text = masterData.progress.ToString() + "/10";
            }
        }
        else
        {
            masterAnim.speed = 0;
            masterAnim.Play("MasterPackSpring_anim", 0, 0);
            masterPack1.color = Color.gray;
            masterPack2.color = Color.gray;
            masterProgressObj.SetActive(false);
            masterTimeTxt.gameObject.SetActive(true);
        }

        // Slot i shows the box whose position is i + 1, or null when no box has that position.
        for (int i = 0; i < 4; i ++)
        {
            slots[i].Fresh(GetDataPosition(i + 1));
        }
        inited = true;
    }

    /// <summary>
    /// Linear search over UserData.boxs that returns the first box with the given position, or
    /// null.
    /// </summary>
    private PvpBoxData GetDataPosition(int pos)
    {
        int length = UserData.GetInstance().boxs.Length;
        for (int i = 0; i < length; i ++)
        {
            if (UserData.GetInstance().boxs[i].position == pos)
            {
                return UserData.GetInstance().boxs[i];
            }
        }
        return null;
    }

    public void OnTapFreeBox()
    {
        if (!HttpNetWork.isLogin)
        {
            return;
        }
        if (freeData.count > 0)
        {
            AudioClip clip = SoundManager.GetInstance().GetAudioClip("free_card_get");
            SoundManager.GetInstance().PlayEffect(clip, 1);
            UIManager.Instance.PushWindow(UIWindowName.Waiting);
            // The free request passes 0 and the master request passes 1, each with its own
            // callback.
            HttpNetWork.GetInstance().OpenFreeMasterBox(0, OnOpenFreeSuccess);   
        }
        else
        {
            AudioClip clip = SoundManager.GetInstance().GetAudioClip("free_card_cd");
            SoundManager.GetInstance().PlayEffect(clip, 1);
        }
    }

    public void OnTapMasterBox()
    {
        if (!HttpNetWork.isLogin)
        {
            return;
        }
        // Opens only when a pack is held and progress equals 10; otherwise only the cooldown sound
        // plays.
        if (masterData.count > 0 && masterData.progress == 10)
        {
            AudioClip clip = SoundManager.GetInstance().GetAudioClip("free_card_get");
            SoundManager.GetInstance().PlayEffect(clip, 1);
            UIManager.Instance.PushWindow(UIWindowName.Waiting);
            HttpNetWork.GetInstance().OpenFreeMasterBox(1, OnOpenMasterSuccess);
        }
        else
        {
            AudioClip clip = SoundManager.GetInstance().GetAudioClip("free_card_cd");
            SoundManager.GetInstance().PlayEffect(clip, 1);
        }
    }

    public void OnGetBoxInfo(object data)
    {
        // The payload is a bool; false means the box info request failed.
        bool get = (bool)data;
        if (!get)
        {
            // RequestInfo is invoked by name after 2 s, and it sends a new request only while
            // logged in.
            Invoke("RequestInfo", 2);
        }
        else
        {
            Init();
        }
    }

    void OnOpenFreeSuccess(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow();
            // Network errors on the free pack are not retried automatically; the dialog's left
            // (Retry) button calls OnTapFreeBox again.
            tryTime = 0;
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) =>
            {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                window.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                window.OnClickLeftButton = OnTapFreeBox;
            });
            return;
        }
        UIManager.Instance.PopWindow();
        // The body is parsed twice: first for code and success, then as OpenBoxCondom for the
        // reward.
        NetBaseData basedata = JsonUtility.FromJson<NetBaseData>(data.Data);
        if (basedata.code != "200" || basedata.success != "true")
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false,true, (BaseWindow win) =>
            {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                window.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                window.OnClickLeftButton = OnTapFreeBox;
            });
            return;
        }
        OpenBoxCondom condom = JsonUtility.FromJson<OpenBoxCondom>(data.Data);
        OpenBoxData boxData = condom.data;

        // Local state is updated from the response: one pack fewer, plus the new reset_time that
        // Update counts down to.
        UserData.GetInstance().freeBoxData.count--;
        UserData.GetInstance().freeBoxData.reset_time = boxData.reset_time;
        UserData.GetInstance().SetCash(UserData.GetInstance().GetCash() + boxData.reward.cash);
        UserData.GetInstance().SetCoin(UserData.GetInstance().GetCoin() + boxData.reward.coin);
        // Only cash gains are reported to GameAnalytics; coin is added without an event.
        if (boxData.reward.cash > 0)
        {
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "cash", boxData.reward.cash, "cashItem", "openBox");
        }
        int length = boxData.reward.cards.Length;
        for (int i = 0;i < length; i ++)
        {
            int id = boxData.reward.cards[i].id;
            int count = boxData.reward.cards[i].count;
            GameData.GetInstance().AddItem(id, count);
        }
        // The item table is refreshed after all AddItem calls, then Init redraws before the
        // OpenBox window is pushed.
        GameData.GetInstance().RefreshAndUpdateItemTable();
        Init();
        UIManager.Instance.PushWindow(UIWindowName.OpenBox, true, false, (BaseWindow win) => 
        {
            OpenBoxWindow window = win as OpenBoxWindow;
            window.box = BoxLevel.White;
            window.rewardData = boxData.reward;
        });
    }
    void OnOpenMasterSuccess(NetResponse data)
    {
        if (data.IsError)
        {
            // Network errors on the master pack retry at once, up to ProjectConst.NetRetryLimite
            // times, with the Waiting window kept open; past that the counter resets and a Retry
            // dialog appears.
            if (tryTime < ProjectConst.NetRetryLimite)
            {
                tryTime++;
                HttpNetWork.GetInstance().OpenFreeMasterBox(1, OnOpenMasterSuccess);
            }
            else
            {
                UIManager.Instance.PopWindow();
                tryTime = 0;
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) =>
                {
                    TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                    window.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                    window.OnClickLeftButton = OnTapMasterBox;
                });
            }
            return;
        }
        UIManager.Instance.PopWindow();
        NetBaseData basedata = JsonUtility.FromJson<NetBaseData>(data.Data);
        if (basedata.code != "200" || basedata.success != "true")
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) =>
            {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                window.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                window.OnClickLeftButton = OnTapMasterBox;
            });
            return;
        }
        OpenBoxCondom condom = JsonUtility.FromJson<OpenBoxCondom>(data.Data);
        OpenBoxData boxData = condom.data;

        UserData.GetInstance().masterBoxData.count--;
        // Opening the master pack also resets its progress to 0, so Init shows the fill bar again.
        UserData.GetInstance().masterBoxData.progress = 0;
        UserData.GetInstance().masterBoxData.reset_time = boxData.reset_time;
        UserData.GetInstance().SetCash(UserData.GetInstance().GetCash() + boxData.reward.cash);
        UserData.GetInstance().SetCoin(UserData.GetInstance().GetCoin() + boxData.reward.coin);
        if (boxData.reward.cash > 0)
        {
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "cash", boxData.reward.cash, "cashItem", "openBox");
        }
        int length = boxData.reward.cards.Length;
        for (int i = 0; i < length; i++)
        {
            int id = boxData.reward.cards[i].id;
            int count = boxData.reward.cards[i].count;
            GameData.GetInstance().AddItem(id, count);
        }
        GameData.GetInstance().RefreshAndUpdateItemTable();
        Init();
        UIManager.Instance.PushWindow(UIWindowName.OpenBox, true, false, (BaseWindow win) =>
        {
            OpenBoxWindow window = win as OpenBoxWindow;
            window.box = BoxLevel.Master;
            window.rewardData = boxData.reward;
        });
    }

    /// <summary>
    /// Returns true when any box other than the one at pos has a non-empty start_at and a coolDown
    /// above 0, meaning another box is already counting down.
    /// </summary>
    public static bool IsAnyCardCounting(int pos)
    {
        int length = UserData.GetInstance().boxs.Length;
        PvpBoxData data = null;
        for (int i = 0; i < length; i ++)
        {
            data = UserData.GetInstance().boxs[i];
            if (!string.IsNullOrEmpty(data.start_at) && data.coolDown > 0 && data.position != pos)
            {
                return true;
            }
        }
        return false;
    }
}
