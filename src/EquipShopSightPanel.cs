/*
 * Drives the sight page of the equipment shop. It lists the items whose category ids lie between
 * 301 and 399 in two page views: one with every such item and one with only the unlocked ones. It
 * shows the details and a 3D model of the selected item, which is held in cateData. Init runs
 * DealDatas, CreateCells and CurrentChangeInit in that order, first from Start and then on each
 * re-enable. Page changes, cell clicks and message-center events update cateData and redraw
 * through CurrentChangeInit. Equip and upgrade requests go over HttpNetWork with a shared retry
 * counter, and successful replies update user data and rerun Init.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;

public class EquipShopSightPanel : MonoBehaviour
{
    #region 定义的变量
    [SerializeField]
    private GameObject unlockPanel;
    [SerializeField]
    private GameObject lockPanel;
    [SerializeField]
    private GameObject btnUse;
    [SerializeField]
    private RectTransform upgradeArrow;
    [SerializeField]
    private GameObject upgradeBtn;
    [SerializeField]
    private GameObject upgradeLight;
    [SerializeField]
    private Text itemName;
    [SerializeField]
    private Text level;
    [SerializeField]
    private Text progress;
    [SerializeField]
    private Image progressBar;

    [SerializeField]
    private Transform equipRoot;

    [SerializeField]
    private Image progressBar1;
    [SerializeField]
    private Image progressBar2;
    [SerializeField]
    private Text Num1;
    [SerializeField]
    private Text Num2;
    [SerializeField]
    private RectTransform attr1;
    [SerializeField]
    private RectTransform attr2;
    [SerializeField]
    private UIPageView allPageview;
    [SerializeField]
    private UIPageView ownedPageview;
    [SerializeField]
    private EquipShopWindow pWindow;
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private Transform cam;

    /// <summary>
    /// Item currently shown; every display and request method reads it, so it must be set before
    /// CurrentChangeInit runs.
    /// </summary>
    private Category cateData;
    /// <summary>
    /// Page index of the shown item in whichever list is active; OnClickCell compares against it so
    /// a click on the same item does nothing.
    /// </summary>
    private int curIndex;
    /// <summary>
    /// Retry counter shared by the equip and upgrade requests; it goes back to 0 on success or when
    /// the retry limit is reached.
    /// </summary>
    private int tryTime;
    /// <summary>
    /// Local position the camera is put back to on every redraw.
    /// </summary>
    private Vector3 camPos = new Vector3(0, 10f, 0);
    private List<Category> allDatas = new List<Category>();
    private List<Category> ownDatas = new List<Category>();
    private List<EquipShopItemCell> allCells = new List<EquipShopItemCell>();
    private List<EquipShopItemCell> ownCells = new List<EquipShopItemCell>();
    /// <summary>
    /// Instantiated sight models keyed by category id; when another item is shown they are hidden,
    /// not destroyed.
    /// </summary>
    private Dictionary<int, GameObject> objs = new Dictionary<int, GameObject>();
    /// <summary>
    /// Set after the first Init; it lets OnEnable skip the call that Start makes, and it stops
    /// DealDatas from resetting cateData on later runs.
    /// </summary>
    private bool inited;
    /// <summary>
    /// Y values for attr1 and attr2: the Up pair is used while the upgrade button shows, the Down
    /// pair otherwise.
    /// </summary>
    private float attr1UpPos = 139f;
    private float attr2UpPos = 24f;
    private float attr1DownPos = 83f;
    private float attr2DownPos = -71f;
    /// <summary>
    /// True until JumpToEquiped first runs, so CreateCells scrolls to the equipped sight only
    /// during the first Init.
    /// </summary>
    private bool firstIn = true;
    #endregion

    #region 性能事件
    /// <summary>
    /// Hooks the page-change callbacks and registers for the upgrade, ownership-change and language
    /// events; OnDestroy removes each registration made here.
    /// </summary>
    void Awake()
    {
        allPageview.OnCurrentChange = OnCurrentChangeAll;
        ownedPageview.OnCurrentChange = OnCurrentChangeOwned;
        UnsafeMsgCenter.Instance.Register("Msg_UpgradeSight", OnUpgrade);
        UnsafeMsgCenter.Instance.Register("Msg_EquipOwnStateChange", OnEquipOwnStateChange);
        LocalizationManager.OnLocalizeEvent += OnLocalized;
    }

    void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_UpgradeSight", OnUpgrade);
        UnsafeMsgCenter.Instance.Remove("Msg_EquipOwnStateChange", OnEquipOwnStateChange);
        LocalizationManager.OnLocalizeEvent -= OnLocalized;
    }

    // Use this for initialization
    void Start()
    {
        // Both page views are scaled by 1.27 when GetDeviceDpi returns 2 or more, before the first
        // Init builds their pages.
        if (GameUtil.GetDeviceDpi() >= 2f)
        {
            //2k、4k分辨率适配
            allPageview.GetComponent<RectTransform>().localScale = Vector3.one * 1.27f;
            ownedPageview.GetComponent<RectTransform>().localScale = Vector3.one * 1.27f;
        }
        Init();
    }

    void OnEnable()
    {
        // Unity calls OnEnable before Start on the first activation, while inited is still false,
        // so only later re-activations refresh here.
        if (inited)
        {
            Init();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
    #endregion

    #region 功能性函数
    private void DealDatas()
    {
        // allDatas is filled only on the first call, and later calls reuse it.
        if (allDatas.Count == 0)
        {
            Dictionary<int, Category>.Enumerator itr = GameData.GetInstance().ItemData.GetEnumerator();
            while (itr.MoveNext())
            {
                int cateId = itr.Current.Key;
                // Keeps only category ids from 301 to 399; for example, 305 is kept, while 300 and
                // 400 are not.
                if (cateId > 300 && cateId < 400)
                {
                    allDatas.Add(itr.Current.Value);
                }
            }
        }
        // ownDatas is rebuilt on each call, so items unlocked since the last Init appear, in the
        // same order as in allDatas.
        if (ownDatas.Count != 0)
        {
            ownDatas.Clear();
        }
        for (int i = 0, count = allDatas.Count; i < count; i++)
        {
            if (GameData.GetInstance().IsEquipUnlock(allDatas[i].id))
            {
                ownDatas.Add(allDatas[i]);
            }
        }
        // cateData starts at the equipped sight only before the first Init; after that it keeps
        // whatever the user selected.
        if (!inited)
        {
            int curEquipment = UserData.GetInstance().GetEquipSight();
            cateData = GameData.GetInstance().ItemData[curEquipment];
        }
    }

    /// <summary>
    /// Selects the equipped sight in both page views and makes it cateData; if the sight is not in
    /// a list, that view goes to page 0.
    /// </summary>
    private void JumpToEquiped()
    {
        int curEquipment = UserData.GetInstance().GetEquipSight();
        cateData = GameData.GetInstance().ItemData[curEquipment];
        int pageInx = 0;
        for (int i = 0; i < allDatas.Count; i++)
        {
            if (curEquipment == allDatas[i].id)
            {
                pageInx = i;
                break;
            }
        }
        allPageview.SetCurrentPage(pageInx);
        pageInx = 0;
        for (int i = 0; i < ownDatas.Count; i++)
        {
            if (curEquipment == ownDatas[i].id)
            {
                pageInx = i;
                break;
            }
        }
        ownedPageview.SetCurrentPage(pageInx);
        // Later CreateCells calls no longer jump, so a rebuild keeps the user's page.
        firstIn = false;
    }

    //交换两个Pageview
    private void OnEquipOwnStateChange(System.Object data)
    {
        // Hides the view being left before jumping and showing the other one, then redraws the
        // details for the equipped sight that JumpToEquiped put in cateData.
        if (pWindow.OwnedOn)
        {
            allPageview.gameObject.SetActive(false);
            JumpToEquiped();
            ownedPageview.gameObject.SetActive(true);
            CurrentChangeInit();
        }
        else
        {
            ownedPageview.gameObject.SetActive(false);
            JumpToEquiped();
            allPageview.gameObject.SetActive(true);
            CurrentChangeInit();
        }
    }

    /// <summary>
    /// Re-translates the name and, at max level, the MAX label; the "exp/next" text contains no
    /// words, so it is left as is.
    /// </summary>
    private void OnLocalized()
    {
        itemName.text = LocalizationManager.GetTermTranslation(cateData.name);
        SightLevel level = GameData.GetInstance().GetSightLevel(cateData.id);
        // The level number is the decimal id with its first three characters removed; for example,
        // an id of 30112 gives "12", so the level is 12.
        int curLvl = int.Parse(level.id.ToString().Substring(3));
        int maxLvl = cateData.max_level;
        if (curLvl >= maxLvl)
        {
            progress.text = LocalizationManager.GetTermTranslation("MAX");
        }
    }

    private void OnCurrentChangeAll(int index)
    {
        // Ignores changes from the all view while the owned view is active, so only the visible
        // list sets cateData; OnCurrentChangeOwned does the reverse.
        if (pWindow.OwnedOn)
        {
            return;
        }
        curIndex = index;
        cateData = allDatas[index];
        CurrentChangeInit();
    }

    private void OnCurrentChangeOwned(int index)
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
    /// Reached through the Msg_UpgradeSight message; it redraws the current item without rebuilding
    /// the lists or cells.
    /// </summary>
    public void OnUpgrade(object data)
    {
        CurrentChangeInit();
    }
    /// <summary>
    /// Redraws everything for cateData: the lock state, level, exp, attribute bars and model.
    /// OwnItemDic is read only in the unlocked branch.
    /// </summary>
    private void CurrentChangeInit()
    {
        cam.localPosition = camPos;
        SightLevel curLevel = GameData.GetInstance().GetSightLevel(cateData.id);
        bool isUnlock = GameData.GetInstance().IsEquipUnlock(cateData.id);
        itemName.text = LocalizationManager.GetTermTranslation(cateData.name);
        if (isUnlock)
        {
            unlockPanel.SetActive(true);
            lockPanel.SetActive(false);
            int curEquipment = UserData.GetInstance().GetEquipSight();
            // The use button is hidden for the sight that is already equipped.
            if (curEquipment == cateData.id)
            {
                btnUse.SetActive(false);
            }
            else
            {
                btnUse.SetActive(true);
            }

            int curLvl = int.Parse(curLevel.id.ToString().Substring(3));
            level.text = curLvl.ToString();
            int exp = GameData.GetInstance().OwnItemDic[cateData.id].exp;
            int maxLvl = cateData.max_level;
            // For example, exp 40 with exp_to_next 100 gives a fill of 0.4 and the text "40/100";
            // at max level these become a full bar and MAX.
            progressBar.fillAmount = (float)exp / (float)curLevel.exp_to_next;
            if (curLvl >= maxLvl)
            {
                progress.text = LocalizationManager.GetTermTranslation("MAX");
                progressBar.fillAmount = 1;
            }
            else
            {
                progress.text = exp + "/" + curLevel.exp_to_next;
            }

            Num1.text = string.Format("{0:F1}", curLevel.aim_speed_show);
            Num2.text = string.Format("{0:F1}", curLevel.zoom_show);
            // The bars are zeroed first so each redraw animates from empty over 0.3 s;
            // aim_speed_show 75 fills half of its 150 scale, and zoom_show 55 fills half of its
            // 110 scale.
            progressBar1.fillAmount = 0;
            progressBar2.fillAmount = 0;
            progressBar1.DOFillAmount((float)curLevel.aim_speed_show / 150f, 0.3f).SetEase(Ease.Linear);
            progressBar2.DOFillAmount((float)curLevel.zoom_show / 110f, 0.3f).SetEase(Ease.Linear);
            // An upgrade is offered only when exp has reached exp_to_next and the level is below
            // max; the attribute blocks then move to the Up positions.
            if (exp >= curLevel.exp_to_next && curLvl < maxLvl)
            {
                upgradeBtn.SetActive(true);
                upgradeArrow.gameObject.SetActive(true);
                upgradeLight.SetActive(true);
                attr1.anchoredPosition = new Vector2(attr1.anchoredPosition.x, attr1UpPos);
                attr2.anchoredPosition = new Vector2(attr2.anchoredPosition.x, attr2UpPos);
            }
            else
            {
                upgradeBtn.SetActive(false);
                upgradeArrow.gameObject.SetActive(false);
                upgradeLight.SetActive(false);
                attr1.anchoredPosition = new Vector2(attr1.anchoredPosition.x, attr1DownPos);
                attr2.anchoredPosition = new Vector2(attr2.anchoredPosition.x, attr2DownPos);
            }
        }
        else
        {
            // Locked items show the same attribute bars, always at the Down positions, with the
            // lock panel in place of level and exp.
            attr1.anchoredPosition = new Vector2(attr1.anchoredPosition.x, attr1DownPos);
            attr2.anchoredPosition = new Vector2(attr2.anchoredPosition.x, attr2DownPos);
            Num1.text = string.Format("{0:F1}", curLevel.aim_speed_show);
            Num2.text = string.Format("{0:F1}", curLevel.zoom_show);
            progressBar1.fillAmount = 0;
            progressBar2.fillAmount = 0;
            progressBar1.DOFillAmount((float)curLevel.aim_speed_show / 150f, 0.3f).SetEase(Ease.Linear);
            progressBar2.DOFillAmount((float)curLevel.zoom_show / 110f, 0.3f).SetEase(Ease.Linear);
            unlockPanel.SetActive(false);
            lockPanel.SetActive(true);
        }
        // Loaded models are cached in objs by category id, so the all and owned lists share the
        // entry of the same sight.
        if (objs.ContainsKey(cateData.id))
        {
            Dictionary<int, GameObject>.Enumerator itr = objs.GetEnumerator();
            while (itr.MoveNext())
            {
                if (itr.Current.Key == cateData.id)
                {
                    itr.Current.Value.SetActive(true);
                }
                else
                {
                    itr.Current.Value.SetActive(false);
                }
            }
            // The model root rotation is zeroed so the shown model starts unrotated; OnEquipLoaded
            // does the same for a new model.
            equipRoot.localEulerAngles = Vector3.zero;
        }
        else
        {
            // No cached model matches, so all of them are hidden while the new one loads.
            Dictionary<int, GameObject>.Enumerator itr = objs.GetEnumerator();
            while (itr.MoveNext())
            {
                itr.Current.Value.SetActive(false);
            }
            // The model is loaded only when no model is cached for cateData.id; OnEquipLoaded stores
            // it under whatever cateData.id is when the callback runs.
            ResourcesManager.LoadSync("prefab/miaozhun/maozhun_" + cateData.id, OnEquipLoaded);
        }
    }

    /// <summary>
    /// Builds or refreshes the cells of both page views. Cells for the all view are created on the
    /// first call and refreshed in place afterwards. Owned cells are reused by position and
    /// refreshed only when their id differs, and new cells are added when the owned list grows.
    /// </summary>
    private void CreateCells()
    {
        if (allCells.Count == 0)
        {
            for (int i = 0, count = allDatas.Count; i < count; i++)
            {
                GameObject ob = Instantiate(prefab);
                RectTransform rec = ob.GetComponent<RectTransform>();
                EquipShopItemCell cell = ob.GetComponent<EquipShopItemCell>();
                cell.ItemData = allDatas[i];
                cell.Index = i;
                allCells.Add(cell);
                allPageview.AddPage(rec);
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
        int ownDataCount = ownDatas.Count;
        int ownCellCount = ownCells.Count;
        for (int i = 0; i < ownDataCount; i++)
        {
            EquipShopItemCell cell;
            if (i < ownCellCount)
            {
                cell = ownCells[i];
                // This local cateData is the cell's data and shadows the field.
                Category cateData = cell.ItemData;
                if (cateData.id != ownDatas[i].id)
                {
                    cell.ItemData = ownDatas[i];
                    cell.Index = i;
                    cell.Refresh();
                }
            }
            else
            {
                GameObject ob = Instantiate(prefab);
                RectTransform rec = ob.GetComponent<RectTransform>();
                cell = ob.GetComponent<EquipShopItemCell>();
                cell.ItemData = ownDatas[i];
                cell.Index = i;
                ownCells.Add(cell);
                ownedPageview.AddPage(rec);
            }
        }
        // Only the page view that matches the window's owned toggle is shown.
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

    /// <summary>
    /// The order matters: the lists must exist before the cells are built, and the cells and the
    /// first jump, which sets cateData, must come before the redraw.
    /// </summary>
    private void Init()
    {
        DealDatas();
        CreateCells();
        CurrentChangeInit();
        inited = true;
    }

    /// <summary>
    /// Instantiates the loaded model under equipRoot while keeping its local values (SetParent with
    /// false). It then positions it, scales it by 192, tilts it -90 degrees on x and adds
    /// ArrowAround.
    /// </summary>
    private void OnEquipLoaded(UnityEngine.Object obj)
    {
        GameObject action = (GameObject)UnityEngine.Object.Instantiate(obj);
        action.transform.SetParent(equipRoot, false);
        action.transform.localPosition = new Vector3(0, 0, -185f);
        action.transform.localScale = new Vector3(192f, 192f, 192f);
        action.transform.localEulerAngles = new Vector3(-90f, 0, 0);
        action.AddComponent<ArrowAround>();
        // Dictionary.Add throws if cateData.id already has a model, so this relies on loading only
        // for ids missing from objs.
        objs.Add(cateData.id, action);
        equipRoot.localEulerAngles = Vector3.zero;
    }

    #endregion

    #region 按钮点击回调
    public void OnClickCell(System.Object data)
    {
        // Clicks are dropped while this panel is inactive; data must be a boxed int, or the cast
        // throws.
        if (!this.gameObject.activeSelf)
        {
            return;
        }
        int index = (int)data;
        if (index != curIndex)
        {
            curIndex = index;
            // The item comes from the list of the active view, so the index lines up with the
            // cell's Index.
            cateData = pWindow.OwnedOn ? ownDatas[index] : allDatas[index];
            Init();
        }
    }

    public void OnClickGet()
    {
        // The static gotoPage is set before the broadcast so the coin shop opens on its Box page.
        CoinShopWindow.gotoPage = ShopPageEnum.Box;
        UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage", HomePageEnum.Shop);
    }

    public void OnClickInfo()
    {

    }

    public void OnClickLogin()
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_ReLogin", null);
    }

    /// <summary>
    /// Fills a single-button tip window with its text, button label and click action.
    /// </summary>
    private void OnSingleTipsLoaded(BaseWindow win, string cs, string bs, Action cb)
    {
        TipsSingleButtonWindow tWin = (TipsSingleButtonWindow)win;
        tWin.SetTipInfo(cs, bs);
        tWin.OnClickButton = cb;
    }

    public void OnClickUse()
    {
        // A Waiting window is pushed here; OnEquipChange pops it in every branch except a silent
        // retry.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().ChangeEquip(cateData.id, OnEquipChange);
    }

    public void OnEquipChange(NetResponse data)
    {
        // When offline, the user gets a login prompt. Otherwise the request is resent silently up
        // to NetRetryLimite times. After that the counter is reset and Retry is offered, which
        // goes through OnClickUse and pushes a new Waiting window.
        if (data.IsError)
        {
            if (!HttpNetWork.isConnect)
            {
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
                {
                    TipsSingleButtonWindow t = (TipsSingleButtonWindow)win;
                    t.SetTipInfo("Lose connection,please login!", "Continue");
                    t.OnClickButton = OnClickLogin;
                });
            }
            else if (tryTime < ProjectConst.NetRetryLimite)
            {
                tryTime++;
                BaseAllSceneSingleton<HttpNetWork>.GetInstance().ChangeEquip(cateData.id, OnEquipChange);
            }
            else
            {
                tryTime = 0;
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
                {
                    TipsDoubleButtonWindow t = (TipsDoubleButtonWindow)win;
                    t.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                    t.OnClickLeftButton = OnClickUse;
                    t.OnClickRightButton = null;
                });
            }
        }
        else
        {
            tryTime = 0;
            UIManager.Instance.PopWindow(true);
            EquipChangeCondom condom = JsonUtility.FromJson<EquipChangeCondom>(data.Data);
            // A reply can arrive without a transport error yet carry a code other than "200"; in
            // that case only a tip is shown and nothing local changes.
            if (condom.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
                {
                    TipsSingleButtonWindow t = (TipsSingleButtonWindow)win;
                    t.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
                    t.OnClickButton = null;
                });
            }
            else
            {
                // The local equip state is written only after the server accepts the change; Init
                // then refreshes the lists, cells and details.
                UserData.GetInstance().EquipSight(cateData.id);
                Init();
            }
        }
    }

    /// <summary>
    /// Opens the upgrade window for cateData when logged in; otherwise it shows a prompt whose
    /// Login button sends Msg_ReLogin.
    /// </summary>
    public void OnClickUpgrade()
    {
        if (HttpNetWork.isLogin)
        {
            UIManager.Instance.PushWindow(UIWindowName.UpgradeSight, false, true, win =>
            {
                UpgradeSightWindow pWin = (UpgradeSightWindow)win;
                pWin.cateData = cateData;
            });
        }
        else
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
            {
                TipsDoubleButtonWindow t = (TipsDoubleButtonWindow)win;
                t.SetTipInfo("Please login first!","Login","Cancel");
                t.OnClickLeftButton = OnClickLogin;
                t.OnClickRightButton = null;
            });
        }
    }

    /// <summary>
    /// Handles an upgrade reply with the same offline, retry and give-up branches as OnEquipChange
    /// but resends UpgradeEquip; its Retry button reopens the upgrade flow through OnClickUpgrade.
    /// </summary>
    public void OnEquipUpgrade(NetResponse data)
    {
        if (data.IsError)
        {
            if (!HttpNetWork.isConnect)
            {
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
                {
                    TipsSingleButtonWindow t = (TipsSingleButtonWindow)win;
                    t.SetTipInfo("Lose connection,please login!", "Continue");
                    t.OnClickButton = OnClickLogin;
                });
            }
            else if (tryTime < ProjectConst.NetRetryLimite)
            {
                tryTime++;
                BaseAllSceneSingleton<HttpNetWork>.GetInstance().UpgradeEquip(cateData.id, OnEquipUpgrade);
            }
            else
            {
                tryTime = 0;
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
                {
                    TipsDoubleButtonWindow t = (TipsDoubleButtonWindow)win;
                    t.SetTipInfo(data.Error, "Retry", "Cancel");
                    t.OnClickLeftButton = OnClickUpgrade;
                    t.OnClickRightButton = null;
                });
            }
        }
        else
        {
            tryTime = 0;
            UIManager.Instance.PopWindow(true);
            NetBaseData baseData = JsonUtility.FromJson<NetBaseData>(data.Data);
            if (baseData.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
                {
                    TipsSingleButtonWindow t = (TipsSingleButtonWindow)win;
                    t.SetTipInfo(data.Error, "Continue");
                    t.OnClickButton = null;
                });
            }
            else
            {
                // The same JSON is parsed twice: first as NetBaseData to check the code, then as
                // EquipCondom to read current_coin.
                EquipCondom condom = JsonUtility.FromJson<EquipCondom>(data.Data);
                long iCash = condom.data.current_coin;
                UserData.GetInstance().SetCoin(iCash, true);
                // Coins are set before the level is raised locally, and Init then redraws with the
                // new level.
                GameData.GetInstance().UpgradeSight(cateData.id);
                Init();
            }
        }
    }
    #endregion
}
