/*
 * Runs the bow page of the equipment shop. It builds a list of every bow from the item data (keys
 * below 200) and a list of the unlocked ones, and fills two page views with one cell per bow. It
 * shows the selected bow's details: name, level, experience, two animated stat bars and an upgrade
 * prompt. It also shows a spinning 3D model, loaded on first view and then cached, under a looping
 * camera tween. Init always runs DealDatas, then CreateCells, then CurrentChangeInit. Page
 * changes, cell clicks and messages set the shared cateData before CurrentChangeInit reads it.
 * Equip and upgrade server calls share one retry counter.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
public class EquipShopBowPanel : MonoBehaviour
{
    [SerializeField]
    GameObject unlockPanel;
    [SerializeField]
    GameObject lockPanel;
    [SerializeField]
    GameObject btnUse;
    [SerializeField]
    RectTransform upgradeArrow;
    [SerializeField]
    GameObject upgradeBtn;
    [SerializeField]
    GameObject upgradeLight;
    [SerializeField]
    Text itemName;
    [SerializeField]
    Text level;
    [SerializeField]
    Text progress;
    [SerializeField]
    Image progressBar;
    [SerializeField]
    Transform equipRoot;
    [SerializeField]
    Image progressBar1;
    [SerializeField]
    Image progressBar2;
    [SerializeField]
    Text Num1;
    [SerializeField]
    Text Num2;
    [SerializeField]
    RectTransform attr1;
    [SerializeField]
    RectTransform attr2;
    [SerializeField]
    UIPageView allPageview;
    [SerializeField]
    UIPageView ownedPageview;
    [SerializeField]
    EquipShopWindow pWindow;
    [SerializeField]
    GameObject prefab;
    /// <summary>
    /// Rest position for the camera. OnDisable snaps back to it after killing the loop, and
    /// CurrentChangeInit snaps back to it before building a new loop.
    /// </summary>
    Vector3 camPos = new Vector3(0, 10, 0);
    [SerializeField]
    Transform cam;
    /// <summary>
    /// At most one camera loop exists, because both CurrentChangeInit and OnDisable kill the
    /// previous sequence before doing anything else.
    /// </summary>
    Sequence camSeq;

    /// <summary>
    /// allDatas is filled once. ownDatas is rebuilt from allDatas on every DealDatas, so owned bows
    /// keep the same relative order as the full list.
    /// </summary>
    List<Category> allDatas = new List<Category>();
    List<Category> ownDatas = new List<Category>();
    /// <summary>
    /// Cells match their data lists by position, and each cell's Index is the page index that comes
    /// back through OnClickCell.
    /// </summary>
    List<EquipShopItemCell> allCells = new List<EquipShopItemCell>();
    List<EquipShopItemCell> ownCells = new List<EquipShopItemCell>();
    /// <summary>
    /// Page index within whichever list the owned toggle selects. OnClickCell compares against it
    /// to skip reselecting the same cell.
    /// </summary>
    int curIndex = 0;
    Category cateData;
    /// <summary>
    /// Loaded bow models keyed by item id; CurrentChangeInit keeps only the selected one active.
    /// </summary>
    Dictionary<int, GameObject> objs = new Dictionary<int, GameObject>();
    List<int> loadings = new List<int>();
    /// <summary>
    /// One counter serves both the equip and the upgrade responses. It resets on success and when
    /// retries run out.
    /// </summary>
    int tryTime = 0;
    /// <summary>
    /// OnEnable runs before Start on the first activation, while this is still false, so the first
    /// Init happens in Start and later re-enables re-run Init.
    /// </summary>
    bool inited;
    bool dirty;
    /// <summary>
    /// Y positions for the two attribute rows: the Up pair when the upgrade prompt is shown, the
    /// Down pair otherwise.
    /// </summary>
    float attr1UpPos = 139;
    float attr2UpPos = 24;
    float attr1DownPos = 83;
    float attr2DownPos = -71;
    /// <summary>
    /// Stays true until JumpToEquiped first runs, so CreateCells scrolls to the equipped bow only
    /// on the first build.
    /// </summary>
    bool firstIn = true;
    void Awake()
    {
        allPageview.OnCurrentChange = OnCurrentChangeAll;
        ownedPageview.OnCurrentChange = OnCurrentChangeOwned;
        // Listeners are registered here and removed in OnDestroy, not on enable and disable, so
        // messages still arrive while the panel is hidden.
        UnsafeMsgCenter.Instance.Register("Msg_UpgradeBow", OnUpgrade);
        UnsafeMsgCenter.Instance.Register("Msg_EquipOwnStateChange", OnEquipOwnStateChange);
        I2.Loc.LocalizationManager.OnLocalizeEvent += OnLocalized;
    }
    void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_UpgradeBow", OnUpgrade);
        UnsafeMsgCenter.Instance.Remove("Msg_EquipOwnStateChange", OnEquipOwnStateChange);
        I2.Loc.LocalizationManager.OnLocalizeEvent -= OnLocalized;
    }
    void OnDisable()
    {
        // Killing the tween leaves the camera mid-path, so it is put back at rest before the next
        // enable.
        if (camSeq != null)
        {
            camSeq.Kill();
            camSeq = null;
            cam.localPosition = camPos;
        }
    }
    // Use this for initialization
    void Start()
    {

        // Both page views are enlarged by 1.27 when the device DPI helper returns 2 or more.
        if (GameUtil.GetDeviceDpi() >=2)
        {
            allPageview.GetComponent<RectTransform>().localScale = Vector3.one * 1.27f;
            ownedPageview.GetComponent<RectTransform>().localScale = Vector3.one * 1.27f;
        }
        Init();
    }

    void OnEnable()
    {
        if (inited)
        {
            Init();
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Spins the model root 1.2 degrees per frame around Y, so the speed depends on frame rate.
        // CurrentChangeInit and OnEquipLoaded zero the angle whenever a model is shown.
        equipRoot.localEulerAngles += new Vector3(0, -1.2f, 0);
    }
    void DealDatas()
    {
        if (allDatas.Count == 0)
        {
            foreach (var item in GameData.GetInstance().ItemData)
            {
                if (item.Key < 200)
                {
                    allDatas.Add(item.Value);
                }
            }
        }
        if (ownDatas.Count != 0)
        {
            ownDatas.Clear();
        }
        for (int i = 0, count = allDatas.Count; i < count; i++)
        {
            // The owned list is recomputed on every call, so bows unlocked after the first build
            // appear on the next Init.
            if (GameData.GetInstance().IsEquipUnlock(allDatas[i].id))
            {
                ownDatas.Add(allDatas[i]);
            }
        }

        // Only the first Init defaults the selection to the equipped bow. Later Inits keep
        // whatever clicks or page changes set.
        if (!inited)
        {
            int equipId = UserData.GetInstance().GetEquipBow();
            // ItemData is indexed directly, so the equipped id must be one of its keys.
            cateData = GameData.GetInstance().ItemData[equipId];
        }
    }
    /// <summary>
    /// Selects the equipped bow and scrolls each page view to its position. A list that lacks the
    /// bow falls back to page 0; for example, if the equipped bow is absent from ownDatas, the
    /// owned view shows its first page.
    /// </summary>
    void JumpToEquiped()
    {
        int equipId = UserData.GetInstance().GetEquipBow();
        cateData = GameData.GetInstance().ItemData[equipId];
        int page = 0;
        for (int i = 0; i < allDatas.Count; i++)
        {
            if (equipId == allDatas[i].id)
            {
                page = i;
                break;
            }
        }
        allPageview.SetCurrentPage(page);

        page = 0;
        for (int i = 0; i < ownDatas.Count; i++)
        {
            if (equipId == ownDatas[i].id)
            {
                page = i;
                break;
            }
        }
        ownedPageview.SetCurrentPage(page);
        firstIn = false;
    }
    void OnEquipOwnStateChange(object data)
    {
        // The outgoing view is hidden before jumping and the incoming view is shown after, then
        // the details refresh for the equipped bow.
        if (pWindow.OwnedOn)//to owned
        {
            allPageview.gameObject.SetActive(false);
            JumpToEquiped();
            ownedPageview.gameObject.SetActive(true);
            CurrentChangeInit();
        }
        else//to all
        {
            ownedPageview.gameObject.SetActive(false);
            JumpToEquiped();
            allPageview.gameObject.SetActive(true);
            CurrentChangeInit();
        }
    }
    /// <summary>
    /// Reapplies only the localized texts: the name, and the MAX label at top level. The numeric
    /// progress text needs no translation.
    /// </summary>
    void OnLocalized()
    {
        itemName.text = I2.Loc.LocalizationManager.GetTermTranslation(cateData.name);
        BowLevel theBow = GameData.GetInstance().GetBowLevel(cateData.id);
        // The level is the bow-level id's decimal digits after the first three; for example, id
        // 10012 gives "12", which is level 12.
        int level = int.Parse(theBow.id.ToString().Substring(3));
        int max_level = cateData.max_level;
        if (level >= max_level)
        {
            progress.text = I2.Loc.LocalizationManager.GetTermTranslation("MAX");
        }
    }
    public void OnUpgrade(object data)
    {
        CurrentChangeInit();
    }
    void OnCurrentChangeAll(int index)
    {
        // Both page views report changes. Each handler ignores the view the owned toggle is not
        // showing, so the index always points into the list that view displays.
        if (pWindow.OwnedOn)
        {
            return;
        }
        curIndex = index;
        cateData = allDatas[index];
        CurrentChangeInit();
    }
    void OnCurrentChangeOwned(int index)
    {
        if (!pWindow.OwnedOn)
        {
            return;
        }
        curIndex = index;
        cateData = ownDatas[index];
        CurrentChangeInit();
    }
    /// <summary>
    /// Cells for the full list are created once, then reused and refreshed in place because
    /// allDatas is built only once. Owned cells are added only as ownDatas grows.
    /// </summary>
    void CreateCells()
    {
        if (allCells.Count == 0)
        {
            for (int i = 0, count = allDatas.Count; i < count; i++)
            {
                GameObject go = Instantiate(prefab);
                RectTransform rt = go.GetComponent<RectTransform>();
                EquipShopItemCell cell = go.GetComponent<EquipShopItemCell>();
                cell.ItemData = allDatas[i];
                cell.Index = i;
                allCells.Add(cell);
                allPageview.AddPage(rt);
            }
        }
        else
        {
            for (int i = 0, count = allDatas.Count; i < count; i++)
            {
                EquipShopItemCell cell = allCells[i];
                cell.ItemData = allDatas[i];
                cell.Index = i;
                cell.Refresh();
            }
        }

        int ownedCount = ownDatas.Count;
        int curCount = ownCells.Count;
        for (int j = 0; j < ownedCount; j++)
        {
            if (j < curCount)
            {
                EquipShopItemCell cell = ownCells[j];
                Category cata = cell.ItemData;
                // A reused owned cell is refreshed only when its slot now holds a different bow;
                // for example, a newly unlocked bow early in the order shifts every later entry by
                // one.
                if (cata.id != ownDatas[j].id)
                {
                    cell.ItemData = ownDatas[j];
                    cell.Index = j;
                    cell.Refresh();
                }
            }
            else
            {
                GameObject go = Instantiate(prefab);
                RectTransform rt = go.GetComponent<RectTransform>();
                EquipShopItemCell cell = go.GetComponent<EquipShopItemCell>();
                cell.ItemData = ownDatas[j];
                cell.Index = j;
                ownCells.Add(cell);
                ownedPageview.AddPage(rt);
            }
        }
        if (pWindow.OwnedOn)
        {
            ownedPageview.gameObject.SetActive(true);
            allPageview.gameObject.SetActive(false);
        }
        else
        {
            ownedPageview.gameObject.SetActive(false);
            allPageview.gameObject.SetActive(true);
        }
        if (firstIn)
        {
            JumpToEquiped();
        }
    }
    void CurrentChangeInit()//change Current index Data and State
    {
        // The camera loop restarts only while the panel is active in the hierarchy. The loop moves
        // Z to 220 over 2 seconds, Y to 90 over 5, Y to -40 over 7, then to (0, 10, 80) over 2,
        // and pauses 3.5 seconds. That is 19.5 seconds per cycle, repeated endlessly because loops
        // is -1.
        if (gameObject.activeInHierarchy)
        {
            if (camSeq != null)
            {
                camSeq.Kill();
                camSeq = null;
            }
            // The camera resets before the new sequence is built, so its path starts from rest
            // wherever the old loop stopped.
            cam.localPosition = camPos;
            camSeq = DOTween.Sequence();
            camSeq.Append(cam.DOLocalMoveZ(220, 2).SetEase(Ease.Linear));
            camSeq.Append(cam.DOLocalMoveY(90, 5).SetEase(Ease.Linear));
            camSeq.Append(cam.DOLocalMoveY(-40, 7).SetEase(Ease.Linear));
            camSeq.Append(cam.DOLocalMove(new Vector3(0, 10, 80), 2).SetEase(Ease.Linear));
            camSeq.AppendInterval(3.5f);
            camSeq.SetLoops(-1);
        }
        // The bow-level record is read for locked and unlocked bows alike, because both branches
        // show its stats.
        BowLevel theBow = GameData.GetInstance().GetBowLevel(cateData.id);
        bool isUnlock = GameData.GetInstance().IsEquipUnlock(cateData.id);
        itemName.text = I2.Loc.LocalizationManager.GetTermTranslation(cateData.name);
        if (isUnlock)
        {
            unlockPanel.SetActive(true);
            lockPanel.SetActive(false);
            if (UserData.GetInstance().GetEquipBow() == cateData.id)
            {
                btnUse.SetActive(false);
            }
            else
            {
                btnUse.SetActive(true);
            }
            int level = int.Parse(theBow.id.ToString().Substring(3));
            this.level.text = level.ToString();
            // OwnItemDic is read only in the unlocked branch, where an owned entry for the id is
            // expected.
            int exp = GameData.GetInstance().OwnItemDic[cateData.id].exp;
            int max_level = cateData.max_level;
            // The fill is exp divided by exp_to_next; for example, 30 of 120 gives 0.25. At max
            // level the fill is forced to 1 and the text becomes MAX.
            progressBar.fillAmount = exp / (float)theBow.exp_to_next;
            if (level >= max_level)
            {
                progress.text = I2.Loc.LocalizationManager.GetTermTranslation("MAX");
                progressBar.fillAmount = 1;
            }
            else
            {
                progress.text = exp + "/" + theBow.exp_to_next;
            }
            Num1.text = string.Format("{0:F1}", theBow.controllability_show);
            Num2.text = string.Format("{0:F1}", theBow.pull_speed_show);
            progressBar1.fillAmount = 0;
            progressBar2.fillAmount = 0;
            // Both bars restart from empty and animate over 0.3 seconds to value/330 and
            // value/290; for example, a controllability of 165 fills to 0.5.
            progressBar1.DOFillAmount(theBow.controllability_show / 330.0f, 0.3f).SetEase(Ease.Linear);
            progressBar2.DOFillAmount(theBow.pull_speed_show / 290.0f, 0.3f).SetEase((Ease.Linear));
            // The upgrade prompt appears only when the threshold is reached below max level. The
            // attribute rows then move to the Up positions.
            if (exp >= theBow.exp_to_next && level < max_level)
            {
                attr1.anchoredPosition = new Vector2(attr1.anchoredPosition.x, attr1UpPos);
                attr2.anchoredPosition = new Vector2(attr2.anchoredPosition.x, attr2UpPos);
                upgradeArrow.gameObject.SetActive(true);
                upgradeLight.SetActive(true);
                upgradeBtn.SetActive(true);
            }
            else
            {
                attr1.anchoredPosition = new Vector2(attr1.anchoredPosition.x, attr1DownPos);
                attr2.anchoredPosition = new Vector2(attr2.anchoredPosition.x, attr2DownPos);
                upgradeArrow.gameObject.SetActive(false);
                upgradeLight.SetActive(false);
                upgradeBtn.SetActive(false);
            }
        }
        else
        {
            attr1.anchoredPosition = new Vector2(attr1.anchoredPosition.x, attr1DownPos);
            attr2.anchoredPosition = new Vector2(attr2.anchoredPosition.x, attr2DownPos);
            Num1.text = string.Format("{0:F1}", theBow.controllability_show);
            Num2.text = string.Format("{0:F1}", theBow.pull_speed_show);
            progressBar1.fillAmount = 0;
            progressBar2.fillAmount = 0;
            progressBar1.DOFillAmount(theBow.controllability_show / 330.0f, 0.3f).SetEase(Ease.Linear);
            progressBar2.DOFillAmount(theBow.pull_speed_show / 290.0f, 0.3f).SetEase((Ease.Linear));
            unlockPanel.SetActive(false);
            lockPanel.SetActive(true);
        }
        // A cached model is shown alone and its rotation is reset. Otherwise every model is hidden
        // and the selected one is loaded.
        if (objs.ContainsKey(cateData.id))
        {
            foreach (var item in objs)
            {
                if (item.Key == cateData.id)
                {
                    item.Value.SetActive(true);
                }
                else
                {
                    item.Value.SetActive(false);
                }
            }
            equipRoot.localEulerAngles = Vector3.zero;
        }
        else
        {
            foreach (var item in objs)
            {
                item.Value.SetActive(false);
            }
            loadings.Add(cateData.id);
            // OnEquipLoaded reads cateData when the callback runs, so the model is stored under
            // whichever bow is selected at that moment.
            ResourcesManager.LoadSync("prefab/bow/gong_" + cateData.id, OnEquipLoaded);
        }
    }
    void Init()
    {
        DealDatas();
        CreateCells();
        CurrentChangeInit();
        inited = true;
    }
    /// <summary>
    /// Places the model under the spinning root at local z 82 with scale 192. Dictionary.Add throws
    /// if that id is already stored.
    /// </summary>
    void OnEquipLoaded(Object obj)
    {
        GameObject go = Instantiate(obj) as GameObject;
        go.transform.SetParent(equipRoot, false);
        go.transform.localPosition = new Vector3(0, 0, 82);
        go.transform.localScale = new Vector3(192f, 192f, 192f);
        objs.Add(cateData.id, go);
        equipRoot.localEulerAngles = Vector3.zero;
    }
    /// <summary>
    /// Ignores clicks while inactive or on the current index. It calls a full Init, not just
    /// CurrentChangeInit, so the owned list and cells are rebuilt too.
    /// </summary>
    public void OnClickCell(object data)
    {
        if (!gameObject.activeSelf)
            return;
        int index = (int)data;
        if (index != curIndex)
        {
            curIndex = index;
            cateData = pWindow.OwnedOn ? ownDatas[index] : allDatas[index];
            Init();
        }
    }
    public void OnClickGet()
    {
        CoinShopWindow.gotoPage = ShopPageEnum.Box;
        UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage", HomePageEnum.Shop);
    }
    public void OnClickLogin()
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_ReLogin", null);
    }
    public void OnClickUse()
    {
        // The waiting window stays up through automatic retries. Every other response path pops
        // it.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        HttpNetWork.GetInstance().ChangeEquip(cateData.id, OnEquipChange);
    }
    /// <summary>
    /// A lost connection pops the waiting window and offers login. Other errors resend up to
    /// NetRetryLimite times, then reset the counter and offer a retry through OnClickUse. On
    /// success, any code other than "200" shows a tip; otherwise the bow is equipped.
    /// </summary>
    public void OnEquipChange(NetResponse data)
    {
        if (data.IsError)
        {
            if (!HttpNetWork.isConnect)
            {
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (BaseWindow win) =>
                {
                    TipsSingleButtonWindow tWin = (TipsSingleButtonWindow)win;
                    tWin.SetTipInfo("Lose connection,please login!", "Continue");
                    tWin.OnClickButton = OnClickLogin;
                });
            }
            else if (tryTime < ProjectConst.NetRetryLimite)
            {
                tryTime += 1;
                HttpNetWork.GetInstance().ChangeEquip(cateData.id, OnEquipChange);
            }
            else
            {
                tryTime = 0;
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (BaseWindow win) =>
                {
                    TipsDoubleButtonWindow tWin = (TipsDoubleButtonWindow)win;
                    tWin.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                    tWin.OnClickLeftButton = OnClickUse;
                    tWin.OnClickRightButton = null;
                });
            }
        }
        else
        {
            tryTime = 0;
            UIManager.Instance.PopWindow(true);
            EquipChangeCondom re = JsonUtility.FromJson<EquipChangeCondom>(data.Data);
            if (re.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (BaseWindow win) =>
                {
                    TipsSingleButtonWindow tWin = (TipsSingleButtonWindow)win;
                    tWin.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Continue"));
                    tWin.OnClickButton = null;
                });
                return;
            }
            // Local equip state changes only after the server reports "200". The following Init
            // hides the Use button, since the selected bow is now the equipped one.
            UserData.GetInstance().EquipBow(cateData.id);
            Init();
        }
    }
    public void OnClickUpgrade()
    {
        // Logged-in users get the upgrade window, carrying the selected bow; others get a login
        // prompt.
        if (HttpNetWork.isLogin)
        {
            UIManager.Instance.PushWindow(UIWindowName.UpgradeBow, false, true, (BaseWindow win) =>
            {
                UpgradeBowWindow uWin = (UpgradeBowWindow)win;
                uWin.cateData = cateData;
            });
        }
        else
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (BaseWindow win) =>
            {
                TipsDoubleButtonWindow tWin = (TipsDoubleButtonWindow)win;
                tWin.SetTipInfo("Please login first!", "Login", "Cancel");
                tWin.OnClickLeftButton = OnClickLogin;
                tWin.OnClickRightButton = null;
            });
        }
    }
    /// <summary>
    /// Follows the same retry and error pattern as OnEquipChange, with Retry routed to
    /// OnClickUpgrade. On success it updates coins from the response and the local bow level, then
    /// runs Init.
    /// </summary>
    public void OnEquipUpgrade(NetResponse data)
    {
        if (data.IsError)
        {
            if (!HttpNetWork.isConnect)
            {
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (BaseWindow win) =>
                {
                    TipsSingleButtonWindow tWin = (TipsSingleButtonWindow)win;
                    tWin.SetTipInfo("Lose connection,please login!", "Continue");
                    tWin.OnClickButton = OnClickLogin;
                });
            }
            else if (tryTime < ProjectConst.NetRetryLimite)
            {
                tryTime += 1;
                HttpNetWork.GetInstance().UpgradeEquip(cateData.id, OnEquipUpgrade);
            }
            else
            {
                tryTime = 0;
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (BaseWindow win) =>
                {
                    TipsDoubleButtonWindow tWin = (TipsDoubleButtonWindow)win;
                    tWin.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                    tWin.OnClickLeftButton = OnClickUpgrade;
                    tWin.OnClickRightButton = null;
                });
            }
        }
        else
        {
            tryTime = 0;
            UIManager.Instance.PopWindow(true);
            NetBaseData re = JsonUtility.FromJson<NetBaseData>(data.Data);
            if (re.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (BaseWindow win) =>
                {
                    TipsSingleButtonWindow tWin = (TipsSingleButtonWindow)win;
                    tWin.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Continue"));
                    tWin.OnClickButton = null;
                });
                return;
            }
            // The body is parsed twice: first as the base type to check the code, then as the full
            // type to read the coin total.
            EquipCondom condom = JsonUtility.FromJson<EquipCondom>(data.Data);
            long coinChange = condom.data.current_coin;
            UserData.GetInstance().SetCoin(coinChange, true);
            GameData.GetInstance().UpgradeBow(cateData.id);
            Init();
        }
    }
}
