/*
 * Drives the arrow equipment shop panel, which pages through every arrow item or only the unlocked
 * ones, depending on pWindow.OwnedOn, and shows the selected arrow's name, level, experience,
 * defence bar, upgrade state and 3D model. Init rebuilds the item lists, fills both page views
 * with cells and redraws the details from cateData, in that order, because each step reads what
 * the step before it set. Page changes, clicks and messages all update cateData and then redraw.
 * Equip and upgrade requests go to the server, and their responses share one retry counter before
 * the panel shows an error dialog. While the panel is active, a looping camera sequence plays
 * around the model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using DG.Tweening;

public class EquipShopArrowPanel : MonoBehaviour
{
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
    private Text Num1;
    [SerializeField]
    private RectTransform attr1;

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
    /// Camera rest position: the sequence starts here, its last step returns here, and it is
    /// restored whenever the sequence is killed.
    /// </summary>
    private Vector3 camPos = new Vector3(0, 10, 0);
    private Sequence camSeq;


    /// <summary>
    /// allDatas and allCells line up by index, as do ownDatas and ownCells; a cell's Index is its
    /// position in its own list.
    /// </summary>
    private List<Category> allDatas = new List<Category>();
    private List<Category> ownDatas = new List<Category>();
    private List<EquipShopItemCell> allCells = new List<EquipShopItemCell>();
    private List<EquipShopItemCell> ownCells = new List<EquipShopItemCell>();

    /// <summary>
    /// Loaded models are keyed by item id, so each arrow keeps its own model in both views.
    /// </summary>
    private Dictionary<int, GameObject> objs = new Dictionary<int, GameObject>();
    /// <summary>
    /// The arrow now shown. Nearly every method reads it, including OnEquipLoaded when a model load
    /// completes.
    /// </summary>
    private Category cateData;
    private int curIndex;
    /// <summary>
    /// Shared by the equip and upgrade responses; it resets to 0 on success or once the retry limit
    /// is reached.
    /// </summary>
    private int tryTime;
    private float attr1UpPos = 85; 
    /// <summary>
    /// Has no initializer, so it holds 0 unless assigned.
    /// </summary>
    private float attr1DownPos ;
    /// <summary>
    /// Set after the first Init. It makes OnEnable rebuild the panel and stops DealDatas from
    /// resetting the selection to the equipped arrow.
    /// </summary>
    private bool inited;

    private void Awake()
    {
        allPageview.OnCurrentChange = OnCurrentChangeAll;
        ownedPageview.OnCurrentChange = OnCurrentChangeOwned;
        // Both message handlers are removed again in OnDestroy.
        UnsafeMsgCenter.Instance.Register("Msg_UpgradeArrow", OnUpgrade);
        UnsafeMsgCenter.Instance.Register("Msg_EquipOwnStateChange", OnEquipOwnStateChange);
        LocalizationManager.OnLocalizeEvent += OnLocalized;
        
    }

    private void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_UpgradeArrow", OnUpgrade);
        UnsafeMsgCenter.Instance.Remove("Msg_EquipOwnStateChange", OnEquipOwnStateChange);
        LocalizationManager.OnLocalizeEvent -= OnLocalized;
    }

    private void OnDisable()
    {
        // Kills the endless loop and snaps the camera back, so the next redraw starts the sequence
        // from camPos.
        if (camSeq != null)
        {
            camSeq.Kill();
            camSeq = null;
            cam.localPosition = camPos;
        }
    }

    private void OnCurrentChangeAll(int index)
    {
        // Both page views report changes, and each handler ignores events unless its view matches
        // the current mode, so the hidden view cannot overwrite cateData or curIndex.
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

    private void OnLocalized()
    {
        // Only the name and the MAX label use translated terms; the numbers need no refresh.
        itemName.text = LocalizationManager.GetTermTranslation(cateData.name);
        var data = GameData.GetInstance().GetArrowLevel(cateData.id);

        // The level is parsed from the characters after the first three of the level record's id,
        // as in CurrentChangeInit.
        var currlevel = int.Parse(data.id.ToString().Substring(3));
        var maxlevel = cateData.max_level;
        if(currlevel >= maxlevel)
        {
            progress.text = LocalizationManager.GetTermTranslation("MAX");
        }
    }
    public void OnUpgrade(object data)
    {
        CurrentChangeInit();
    }

    /// <summary>
    /// allDatas is filled only once, with the ItemData entries whose keys are 201 through 299, in
    /// dictionary order. ownDatas is rebuilt on every call from allDatas, in the same order,
    /// keeping only unlocked items. Before the first Init, cateData is set to the equipped arrow.
    /// </summary>
    private void DealDatas()
    {
        if (allDatas.Count == 0)
        {
            foreach (var item in GameData.GetInstance().ItemData)
            {
                if (item.Key > 200 && item.Key < 300)
                {
                    allDatas.Add(item.Value);
                }
            }
        }

        if (ownDatas.Count != 0)
        {
            ownDatas.Clear();
        }
        for (int i = 0, iMax = allDatas.Count; i < iMax; i++)
        {
            if (GameData.GetInstance().IsEquipUnlock(allDatas[i].id))
            {
                ownDatas.Add(allDatas[i]);
            }
        }
        if (inited)
        {
            return;
        }
        int equipID = UserData.GetInstance().GetEquipArrow();
        cateData = GameData.GetInstance().ItemData[equipID];
        
    }

    /// <summary>
    /// Makes CreateCells jump to the equipped arrow only on the first build; OnEquipOwnStateChange
    /// calls JumpToEquiped directly after that.
    /// </summary>
    private bool firstIn = true;
    /// <summary>
    /// Finds the equipped arrow's position in each list and turns both page views to it. If the
    /// arrow is missing from a list, that view falls back to page 0; for example, an equipped id at
    /// allDatas index 3 gives allIndex 3.
    /// </summary>
    private void JumpToEquiped()
    {
        int equipID = UserData.GetInstance().GetEquipArrow();
        cateData = GameData.GetInstance().ItemData[equipID];
        int allIndex = 0;
        for (int i = 0; i < allDatas.Count; i++)
        {
            if (equipID == allDatas[i].id)
            {
                allIndex = i;
                break;
            }
        }
        allPageview.SetCurrentPage(allIndex);
        int ownIndex = 0;
        for (int i = 0; i < ownDatas.Count; i++)
        {
            if (equipID == ownDatas[i].id)
            {
                ownIndex = i;
                break;
            }
        }
        ownedPageview.SetCurrentPage(ownIndex);
        firstIn = false;
    }

    /// <summary>
    /// Runs when the mode flips: it hides the outgoing view, repositions both views on the equipped
    /// arrow, shows the incoming view, then redraws for the equipped arrow.
    /// </summary>
    private void OnEquipOwnStateChange(object data)
    {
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

    private void CurrentChangeInit()
    {
        // The camera loop is rebuilt only while the panel is active in the hierarchy. One cycle
        // lasts 2 + 5 + 7 + 2 + 3.5 = 19.5 s, and SetLoops(-1) repeats it until it is killed.
        if (gameObject.activeInHierarchy)
        {
            if (camSeq != null)
            {
                camSeq.Kill();
                camSeq = null;
            }
            cam.localPosition = camPos;
            camSeq = DOTween.Sequence();
            camSeq.Append(cam.DOLocalMoveZ(92, 2).SetEase(Ease.OutSine));
            camSeq.Append(cam.DOLocalMove(new Vector3(28, 52, 92), 5).SetEase(Ease.OutSine));
            camSeq.Append(cam.DOLocalMove(new Vector3(-28, -28, 92), 7).SetEase(Ease.OutSine));
            camSeq.Append(cam.DOLocalMove(new Vector3(0, 10, 0), 2).SetEase(Ease.OutSine));
            camSeq.AppendInterval(3.5f);
            camSeq.SetLoops(-1);
        }
        var data = GameData.GetInstance().GetArrowLevel(cateData.id);
        // The level record is read for locked arrows as well, because their defence value is still
        // shown.
        var isUnlock = GameData.GetInstance().IsEquipUnlock(cateData.id);
        
        itemName.text = LocalizationManager.GetTermTranslation(cateData.name);
        if (isUnlock)
        {
            unlockPanel.SetActive(true);
            lockPanel.SetActive(false);
            // The Use button is hidden when this arrow is already equipped.
            if (UserData.GetInstance().GetEquipArrow() == cateData.id)
            {
                btnUse.SetActive(false);
            }
            else
            {
                btnUse.SetActive(true);
            }
            var currlevel = int.Parse(data.id.ToString().Substring(3));
            level.text = currlevel.ToString();
            // OwnItemDic is read only on the unlocked path, where the item is owned.
            int currExp = GameData.GetInstance().OwnItemDic[cateData.id].exp;
            int maxlevel = cateData.max_level;
            // Fill is the share of experience toward the next level, for example 30 of 120 gives
            // 0.25; at max level it is forced to 1 and the text shows MAX.
            progressBar.fillAmount = (float)currExp/data.exp_to_next;
            if (currlevel >= maxlevel)
            {
                progress.text = LocalizationManager.GetTermTranslation("MAX");
                progressBar.fillAmount = 1;
                
            }
            else
            {
                progress.text = currExp +"/"+data.exp_to_next;
            }
            Num1.text = string.Format("{0:F1}", data.defend_show);
            progressBar1.fillAmount = 0;
            // The defence bar restarts at 0 and tweens to defend_show / 155 over 0.3 s, so a
            // defend_show of 31 ends at 0.2.
            progressBar1.DOFillAmount(data.defend_show / 155.0f, 0.3f).SetEase(Ease.OutSine);
            // Upgrading is offered only when experience has reached the next-level threshold and
            // the arrow is below its max level; attr1 then moves to attr1UpPos.
            if (currExp >= data.exp_to_next && currlevel < maxlevel)
            {
                upgradeBtn.SetActive(true);
                upgradeArrow.gameObject.SetActive(true);
                upgradeLight.SetActive(true);
                attr1.anchoredPosition = new Vector2(attr1.anchoredPosition.x, attr1UpPos);
            }
            else
            {
                upgradeBtn.SetActive(false);
                upgradeArrow.gameObject.SetActive(false);
                upgradeLight.SetActive(false);
                attr1.anchoredPosition = new Vector2(attr1.anchoredPosition.x, attr1DownPos);
            }
        }
        else
        {
            // Locked arrows show the defence value but no level or experience, and attr1 stays at
            // the lower position.
            attr1.anchoredPosition = new Vector2(attr1.anchoredPosition.x, attr1DownPos);
            Num1.text = string.Format("{0:F1}", data.defend_show);
            progressBar1.fillAmount = 0;
            progressBar1.DOFillAmount(data.defend_show / 155.0f, 0.3f).SetEase(Ease.OutSine);
            unlockPanel.SetActive(false);
            lockPanel.SetActive(true);
        }
        // A cached model is reused and the rest are hidden. Otherwise everything is hidden and a
        // new model is loaded, which OnEquipLoaded stores under the current cateData id.
        if (objs.ContainsKey(cateData.id))
        {
            foreach (var obj in objs)
            {
                if (obj.Key == cateData.id)
                {
                    obj.Value.SetActive(true);
                }
                else
                {
                    obj.Value.SetActive(false);
                }
            }
            equipRoot.localEulerAngles = Vector3.zero;
        }
        else
        {
            foreach (var obj in objs)
            {
                obj.Value.SetActive(false);
            }
            // The model path is built from the item id, and OnEquipLoaded receives the loaded
            // asset.
            ResourcesManager.LoadSync("prefab/arrow/arrow_" + cateData.id, OnEquipLoaded);
        }
    }

    /// <summary>
    /// DealDatas must run before CreateCells, which builds cells from its lists, and
    /// CurrentChangeInit draws whatever cateData they leave.
    /// </summary>
    private void Init()
    {
        DealDatas();
        CreateCells();
        CurrentChangeInit();
        inited = true;

    }


    private void Start()
    {
        // Both page views are enlarged by 1.27 on devices whose reported dpi value is at least 2.
        if (GameUtil.GetDeviceDpi() >= 2)
        {
            allPageview.GetComponent<RectTransform>().localScale = Vector3.one * 1.27f;
            ownedPageview.GetComponent<RectTransform>().localScale = Vector3.one * 1.27f;
        }
        Init();
    }

    /// <summary>
    /// On the first activation OnEnable runs before Start, so inited is false and Start does the
    /// first Init; each later re-enable rebuilds the lists and the view.
    /// </summary>
    private void OnEnable()
    {
        if (inited)
        {
            Init();
        }
    }

    private void Update()
    {
        
    }

    private void CreateCells()
    {
        // All-item cells are created once, then reused with refreshed data, since allDatas does
        // not change after its first fill.
        if (allCells.Count == 0)
        {
            for (int i = 0, iMax = allDatas.Count; i < iMax; i++)
            {
                GameObject go = GameObject.Instantiate(prefab);
                var rect = go.GetComponent<RectTransform>();
                EquipShopItemCell cell = go.GetComponent<EquipShopItemCell>();
                cell.ItemData = allDatas[i];
                cell.Index = i;
                allCells.Add(cell);
                allPageview.AddPage(rect);
            }
        }
        else
        {
            for (int i = 0, iMax = allDatas.Count; i < iMax; i++)
            {
                var cell = allCells[i];
                cell.ItemData = allDatas[i];
                cell.Index = i;
                cell.Refresh();
            }
        }


        var datCount = ownDatas.Count;
        var cellCount = ownCells.Count;
        // Owned cells are reused by position and refreshed only when their item id differs; new
        // cells are appended when ownDatas has grown.
        for (int i = 0; i < datCount; i++)
        {
            EquipShopItemCell cell;
            if (i < cellCount)
            {
                cell = ownCells[i];
                var data = cell.ItemData;
                if (data.id != ownDatas[i].id)
                {
                    cell.ItemData = ownDatas[i];
                    cell.Index = i;
                    cell.Refresh();
                }
            }
            else
            {
                GameObject go = GameObject.Instantiate(prefab);
                var rect = go.GetComponent<RectTransform>();
                cell = go.GetComponent<EquipShopItemCell>();
                cell.ItemData = ownDatas[i];
                cell.Index = i;
                ownCells.Add(cell);
                ownedPageview.AddPage(rect);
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

    private void OnEquipLoaded(UnityEngine.Object obj)
    {
        // The model is placed under equipRoot with a fixed local position, scale and rotation, and
        // it gets an ArrowAround component.
        var equip = GameObject.Instantiate(obj) as GameObject;
        equip.transform.SetParent(equipRoot, false);
        equip.transform.localPosition = new Vector3(40, 50, -185.0f );
        equip.transform.localScale = new Vector3(192, 192, 192);
        equip.transform.localEulerAngles = new Vector3(55,-89,-74);

        equip.AddComponent<ArrowAround>();
        // The model is keyed by the cateData id at the time the load finishes, so the selection
        // must not change during a load.
        objs.Add(cateData.id, equip);
        equipRoot.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// data is the clicked cell's index boxed as an object. Clicking the current index, or clicking
    /// while the panel is inactive, does nothing; otherwise a full Init runs so the lists and cells
    /// are refreshed too.
    /// </summary>
    public void OnClickCell(object data)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        int index = (int)data;
        if (index == curIndex)
        {
            return;
        }
        curIndex = index;
        cateData = pWindow.OwnedOn ? ownDatas[index] : allDatas[index];
        Init();
    }

    public void OnClickGet()
    {
        // Sets the coin shop's page to Box before the home screen switches to the shop.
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
    /// The waiting window pushed here is popped by OnEquipChange on every path except a retry,
    /// which keeps it open.
    /// </summary>
    public void OnClickUse()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().ChangeEquip(cateData.id, OnEquipChange);
    }

    /// <summary>
    /// With no connection, the handler drops the waiting window and offers re-login. With other
    /// errors, it resends up to NetRetryLimite times, then resets the counter and shows the error
    /// with a Retry that calls OnClickUse again. On success the body's code must be "200" before
    /// the equip is recorded locally and the panel is rebuilt.
    /// </summary>
    public void OnEquipChange(NetResponse data)
    {
        if (data.IsError == true)
        {
            if (HttpNetWork.isConnect == false)
            {
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (BaseWindow win) =>
                {
                    var swin = (TipsSingleButtonWindow)win;
                    swin.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"), LocalizationManager.GetTermTranslation("Continue"));
                    swin.OnClickButton = OnClickLogin;
                });
            }
            else
            {
                if (tryTime < ProjectConst.NetRetryLimite)
                {
                    ++tryTime;
                    BaseAllSceneSingleton<HttpNetWork>.GetInstance().ChangeEquip(cateData.id, OnEquipChange);
                }
                else
                {
                    tryTime = 0;
                    UIManager.Instance.PopWindow(true);
                    UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (BaseWindow win) =>
                    {
                        var swin = (TipsDoubleButtonWindow)win;
                        swin.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                        swin.OnClickLeftButton = OnClickUse;
                        swin.OnClickRightButton = null;
                    });
                }
            }
        }
        else
        {
            tryTime = 0;
            UIManager.Instance.PopWindow(true);
            EquipChangeCondom condom = UnityEngine.JsonUtility.FromJson<EquipChangeCondom>(data.Data);
            if (condom.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (BaseWindow win) =>
                {
                    var swin = (TipsSingleButtonWindow)win;
                    swin.SetTipInfo(data.Error, "Continue");
                    swin.OnClickButton = null;
                });
            }
            else
            {
                UserData.GetInstance().EquipArrow(cateData.id);
                Init();
            }
        }

    }

    /// <summary>
    /// When logged in, opens the upgrade window with the current arrow; otherwise shows a prompt
    /// whose left button starts re-login.
    /// </summary>
    public void OnClickUpgrade()
    {
        if (HttpNetWork.isLogin == true)
        {
            UIManager.Instance.PushWindow(UIWindowName.UpgradeArrow, false, true, (BaseWindow win) =>
            {
                var swin = (UpgradeArrowWindow)win;
                swin.cateData = cateData;
            });
        }
        else
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (BaseWindow win) =>
            {
                var swin = (TipsDoubleButtonWindow)win;
                swin.SetTipInfo("Please login first!", "Login", "Cancel");
                swin.OnClickLeftButton = OnClickLogin;
                swin.OnClickRightButton = null;
            });
        }
    }

    /// <summary>
    /// Follows the same error and retry pattern as OnEquipChange, except that Retry calls
    /// OnClickUpgrade, which reopens the upgrade window instead of resending the request.
    /// </summary>
    public void OnEquipUpgrade(NetResponse data)
    {
        if (data.IsError == true)
        {
            if (HttpNetWork.isConnect == false)
            {
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (BaseWindow win) =>
                {
                    var swin = (TipsSingleButtonWindow)win;
                    swin.SetTipInfo("Lose connection,please login!", "Continue");
                    swin.OnClickButton = OnClickLogin;
                });
            }
            else
            {
                if (tryTime < ProjectConst.NetRetryLimite)
                {
                    ++tryTime;
                    BaseAllSceneSingleton<HttpNetWork>.GetInstance().UpgradeEquip(cateData.id, OnEquipUpgrade);
                }
                else
                {
                    tryTime = 0;
                    UIManager.Instance.PopWindow(true);
                    UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (BaseWindow win) =>
                    {
                        var swin = (TipsDoubleButtonWindow)win;
                        swin.SetTipInfo(data.Error, "Retry", "Cancel");
                        swin.OnClickLeftButton = OnClickUpgrade;
                        swin.OnClickRightButton = null;
                    });
                }
            }
        }
        else
        {
            tryTime = 0;
            UIManager.Instance.PopWindow(true);
            // The body is parsed twice: first as NetBaseData to check the code, then as
            // EquipCondom to read the new coin balance.
            NetBaseData condom = UnityEngine.JsonUtility.FromJson<NetBaseData>(data.Data);
            if (condom.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (BaseWindow win) =>
                {
                    var swin = (TipsSingleButtonWindow)win;
                    swin.SetTipInfo(data.Error, "Continue");
                    swin.OnClickButton = null;
                });
            }
            else
            {
                EquipCondom upgrateArrow = UnityEngine.JsonUtility.FromJson<EquipCondom>(data.Data);
                long coin = upgrateArrow.data.current_coin;
                UserData.GetInstance().SetCoin(coin, true);
                // Raises the arrow's level locally, and Init then redraws the panel from the
                // updated data.
                GameData.GetInstance().UpgradeArrow(cateData.id);
                Init();
            }
        }
    }
}
