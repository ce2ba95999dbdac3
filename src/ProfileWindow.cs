/*
 * Shows a career profile card, either for the local player or for a ranked player, and lets the
 * local player change head, flag and name, or reset their career for cash. IsSelf decides the data
 * source: the local player's values come from UserData, while for another player the caller must
 * set IsSelf false and supply CData and RData before Start runs Init. Init fills every label and
 * image once, and the handlers registered in Awake redraw the flag, name and head as edits and
 * downloads finish. The reset flow runs from OnClickReset through ResetSure, OnClickSure and the
 * network request to OnResetCareerInfo, which rebuilds the view through Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using I2.Loc;
using ArabicSupport;
using DG.Tweening;
using Facebook.Unity;

public class ProfileWindow : BaseWindow {

    public RectTransform Bg;
    private Vector3 heroPos = new Vector3(83, -205, 250);
    private Vector3 heroAngle = new Vector3(0, -87.06f, 0);
    public CanvasGroup CareerPanel;
    public CanvasGroup EquipPanel;

    /// <summary>
    /// For the local player Init overwrites this from UserData; for another player it must be
    /// assigned before Start, because Init reads it without a null check.
    /// </summary>
    public CareerData CData { get; set; }
    /// <summary>
    /// Read only when IsSelf is false, by the flag, name and head methods, which require it to be
    /// set.
    /// </summary>
    public RankCellData RData { get; set; }

    [SerializeField]
    private Image bowImg;
    [SerializeField]
    private Image arrowImg;
    [SerializeField]
    private Image sightImg;

    [SerializeField]
    private Text weekWinTxt;
    [SerializeField]
    private Text recordTxt;
    [SerializeField]
    private Text rateTxt;
    [SerializeField]
    private Text tenPointTxt;
    [SerializeField]
    private Text bestShootOffTxt;
    [SerializeField]
    private Text twoRoundWonTxt;
    [SerializeField]
    private Toggle careerToogle;
    [SerializeField]
    private Button resetBtn;
    [SerializeField]
    private Button challengeBtn;
    [SerializeField]
    private Button EditNameBtn;
    [SerializeField]
    private GameObject EditNameObj;

    [SerializeField]
    private Text idTxt;

    [SerializeField]
    private GameObject editPen;

    [SerializeField]
    private GameObject selectHeadPanel;

    [SerializeField]
    private RectTransform selectHeadContent;

    [SerializeField]
    private Text myName;

    [SerializeField]
    private Image flag;

    [SerializeField]
    private Image head;

    /// <summary>
    /// Static, so one value is shared by all instances; OnShowShop acts only while it is true, and
    /// OnDidExit clears it.
    /// </summary>
    public static bool IsOnHome;

    /// <summary>
    /// Defaults to true, so a window shows the local player unless the caller sets this to false
    /// before Start.
    /// </summary>
    public bool IsSelf = true;
    /// <summary>
    /// Counts consecutive failed reset requests; it returns to zero on success and when the retry
    /// limit is reached.
    /// </summary>
    int tryTime = 0;

    /// <summary>
    /// Set once the window has popped itself to reveal the shop, so repeated shop messages cause no
    /// further pops.
    /// </summary>
    bool gotoShop = false;

    /// <summary>
    /// Cache key of the head texture this window waits for when it shows another player;
    /// OnHeadDownloaded ignores downloads with any other key.
    /// </summary>
    private string uuid = string.Empty;

    public override void Awake()
    {
        base.Awake();
        // Each handler registered here is removed in OnDidExit, so all of them stay active from
        // Awake until the window has finished exiting.
        UnsafeMsgCenter.Instance.Register("Msg_HomeShowPage", OnShowShop);
        UnsafeMsgCenter.Instance.Register("Msg_NationUpdate", OnNationChange);
        UnsafeMsgCenter.Instance.Register("Msg_HeadDownloaded", OnHeadDownloaded);
        UnsafeMsgCenter.Instance.Register("Msg_FBRequested", OnFBRequested);
        UnsafeMsgCenter.Instance.Register("Msg_NameUpdate", OnNameChange);
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        // Switching the toggle on shows the career stats panel, and switching it off shows the
        // equipment panel.
        careerToogle.onValueChanged.AddListener(OnCareerChange);
        // By this point Init needs CData, and also RData when the window shows another player.
        Init();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void OnEnter() {
        
    }

    public override IEnumerator EnterAnimatoion()
    {
        // Input stays off until OnDidEnter, so taps cannot land during the slide.
        canvasGroup.interactable = false;
        canvasGroup.alpha = 0;
        // Shifts the background one screen width to the left, so it slides back to anchored x 0
        // while the group fades in over the same 0.25 s; the coroutine waits only on the slide.
        Bg.anchoredPosition += new Vector2(-Screen.width, 0);
        canvasGroup.DOFade(1, 0.25f).SetEase(Ease.InFlash); ;
        yield return Bg.DOAnchorPosX(0, 0.25f, false).SetEase(Ease.InFlash).WaitForCompletion();

    }

    public override void OnDidEnter()
    {
        canvasGroup.interactable = true;
        // The first_head setting defaults to 1, so the head picker opens by itself on the first
        // visit; OnClickChangeHead writes 0, so this happens only once.
        if (IsSelf && PlayerPrefs.GetInt("first_head", 1) == 1)
        {
            OnClickChangeHead();
        }
    }

    public override void OnPause()
    {
        canvasGroup.interactable = false;
    }

    public override void OnResume()
    {
        canvasGroup.interactable = true;
    }

    public override void OnExit(){
        canvasGroup.interactable = false;
    }

    public override IEnumerator ExitAnimatoion()
    {
        // The slide to the right takes 0.3 s, and the fade starts 0.04 s later and lasts 0.2 s, so
        // the coroutine returns at about 0.24 s, before the slide has ended.
        Bg.DOAnchorPosX(Screen.width, 0.3f,false).SetEase(Ease.OutFlash);
        yield return new WaitForSeconds(0.04f);
        yield return canvasGroup.DOFade(0, 0.2f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit(){
        UnsafeMsgCenter.Instance.Remove("Msg_HomeShowPage", OnShowShop);
        UnsafeMsgCenter.Instance.Remove("Msg_NationUpdate", OnNationChange);
        UnsafeMsgCenter.Instance.Remove("Msg_HeadDownloaded", OnHeadDownloaded);
        UnsafeMsgCenter.Instance.Remove("Msg_FBRequested", OnFBRequested);
        UnsafeMsgCenter.Instance.Remove("Msg_NameUpdate", OnNameChange);
        // Unregisters the window from UIManager and clears the static IsOnHome, which must be set
        // again before OnShowShop will act.
        UIManager.Instance.RemoveWindow(this.WindowName);
        IsOnHome = false;
    }

    public override void OnBack()
    {
        // Back is ignored while input is disabled, which covers the transitions and the time
        // another window is pushed on top.
        if (canvasGroup.interactable)
        {
            OnClickClose();
        }
    }

    private void ShowEquipPanel()
    {
        EquipPanel.gameObject.SetActive(true);
        CareerPanel.gameObject.SetActive(false);
    }

    private void ShowCareerPanel()
    {
        EquipPanel.gameObject.SetActive(false);
        CareerPanel.gameObject.SetActive(true);
    }

    public void OnCareerChange(bool b)
    {
        if (b)
        {
            ShowCareerPanel();
        }
        else
        {
            ShowEquipPanel();
        }
    }

    /// <summary>
    /// Only the local player can change the head. Clearing first_head stops the automatic prompt
    /// and hides the pen hint the next time Init runs. The picker content grows from zero scale
    /// with an overshoot ease.
    /// </summary>
    public void OnClickChangeHead()
    {
        if (IsSelf)
        {
            PlayerPrefs.SetInt("first_head", 0);
            selectHeadPanel.SetActive(true);
            selectHeadContent.localScale = Vector3.zero;
            selectHeadContent.DOScale(1, 0.4f).SetEase(Ease.OutBack);
        }
    }


    public void OnClickFlag()
    {
        if (IsSelf)
        {
            UIManager.Instance.PushWindow(UIWindowName.Flag, true, true);
        }
    }

    public void OnClickEditName()
    {
        if (IsSelf)
        {
            UIManager.Instance.PushWindow(UIWindowName.EditName);
        }
    }

    /// <summary>
    /// Challenge records open only when logged in; otherwise the click does nothing.
    /// </summary>
    public void OnClickChallengeRecord()
    {
        if (HttpNetWork.isLogin)
        {
            UIManager.Instance.PushWindow(UIWindowName.ChallengeRecord, true);
        }
    }

    public void OnClickClose()
    {
        UIManager.Instance.PopWindow();
        
    }

    public void OnClickSure()
    {
        // Compares current cash with the reset cost on the local career data; for example, with 50
        // cash and a cost of 80 the player is sent to the cash shop instead.
        if (UserData.GetInstance().GetCash() >= UserData.GetInstance().careerData.cost_cash)
        {
            // OnResetCareerInfo pops this Waiting window both on success and after the last failed
            // retry.
            UIManager.Instance.PushWindow(UIWindowName.Waiting);
            HttpNetWork.GetInstance().ResetCareerInfo(OnResetCareerInfo);
        }
        else
        {
            CoinShopWindow.gotoPage = ShopPageEnum.Cash;
            // Broadcasts a shop request; this window's own OnShowShop receives it and pops the
            // profile when it was opened from home.
            UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage", HomePageEnum.Shop);
        }
    }

    //生涯重置
    public void OnClickReset()
    {
        // The confirm window's continue button calls OnClickSure, so cash is checked after
        // confirmation and again on every retry.
        UIManager.Instance.PushWindow(UIWindowName.ResetSure, false, true, (w) => {
            ResetSureWindow win = w as ResetSureWindow;
            win.OnClickContinueButton = OnClickSure;
        });
    }

    private void Init()
    {
        if (IsSelf)
        {
            CData = UserData.GetInstance().careerData;
        }
        if (IsSelf)
        {
            EditNameBtn.interactable = true;
            EditNameObj.SetActive(true);
            resetBtn.gameObject.SetActive(true);
            challengeBtn.gameObject.SetActive(true);
            // The pen hint shows until the player has opened the head picker once.
            if (PlayerPrefs.GetInt("first_head", 1) == 1)
            {
                editPen.SetActive(true);
            }
            else
            {
                editPen.SetActive(false);
            }

            // For a career marked empty, the reset button stays visible but cannot be pressed.
            if (CData.empty)
            {
                resetBtn.interactable = false;
            }
            else
            {
                resetBtn.interactable = true;

            }
        }
        else
        {
            EditNameBtn.interactable = true;
            EditNameObj.SetActive(true);
            editPen.SetActive(false);
            resetBtn.gameObject.SetActive(false);
            challengeBtn.gameObject.SetActive(false);


        }
        idTxt.text = "ID:" + CData.guest_id;

        recordTxt.text = CData.record;
        rateTxt.text = CData.rate;
        tenPointTxt.text = CData.ten_point.ToString();
        bestShootOffTxt.text = CData.best_shoot_off;
        twoRoundWonTxt.text = CData.two_round_won.ToString();

        // N0 adds group separators and no decimals in the current culture; for example, 12345
        // becomes 12,345.
        weekWinTxt.text = string.Format("{0:N0}", CData.weekly_win);

        // Each icon name is the first three characters of the equipment value's string form; for
        // example, a bow value of 101002 loads icon/101. A value shorter than three characters
        // makes Substring throw.
        bowImg.sprite = Resources.Load<Sprite>("icon/"+ CData.bow.ToString().Substring(0, 3));
        arrowImg.sprite = Resources.Load<Sprite>("icon/"+ CData.arrow.ToString().Substring(0, 3));
        sightImg.sprite = Resources.Load<Sprite>("icon/"+ CData.sight.ToString().Substring(0,3));
        // Calls the message handlers directly with null to draw the flag, name and head once; none
        // of them reads the argument.
        OnNationChange(null);
        OnNameChange(null);
        OnHeadChange(null);
    }

    public void OnResetCareerInfo(NetResponse data)
    {
        if (data.IsError)
        {
            // Retries without telling the player, so a limit of N allows up to N+1 requests before
            // the error dialog appears.
            if (tryTime < ProjectConst.NetRetryLimite)
            {
                tryTime++;
                HttpNetWork.GetInstance().ResetCareerInfo(OnResetCareerInfo);
            }
            else
            {
                // Resets the counter so a retry from the dialog gets the full allowance again; the
                // pop removes the Waiting window before the dialog is pushed.
                tryTime = 0;
                UIManager.Instance.PopWindow();
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (w)=> {
                    TipsDoubleButtonWindow win = w as TipsDoubleButtonWindow;
                    win.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                    // Retry goes back through OnClickSure, which checks cash again and pushes a
                    // new Waiting window.
                    win.OnClickLeftButton = OnClickSure;
                    win.OnClickRightButton = null;
                });
            }
        }
        else
        {
            tryTime = 0;
            UIManager.Instance.PopWindow();
            NetBaseData netbase = JsonUtility.FromJson<NetBaseData>(data.Data);
            // Any code other than "200" shows a tip and leaves local cash and career data
            // unchanged.
            if (netbase.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (w) =>
                {
                    TipsSingleButtonWindow win = w as TipsSingleButtonWindow;
                    win.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
					win.OnClickButton = null;
                });
            }
            else
            {
                //播放重置音效
                MicData mic = new MicData("reset_success", false);
                UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", mic);


                //扣除钻石数量
                UserData.GetInstance().SetCash(UserData.GetInstance().GetCash() - UserData.GetInstance().careerData.cost_cash);
                //重置本地的Career数据
                UserData.GetInstance().careerData = JsonUtility.FromJson<CareerCondom>(data.Data).data;

                //GameAnalysis——生涯重置
                GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "cash", UserData.GetInstance().careerData.cost_cash, "cashItem", "resetCareer");

                // Init rereads careerData from UserData, so it must run after the replacement
                // above to show the reset values.
                Init();
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (w) =>
                {
                    TipsSingleButtonWindow win = w as TipsSingleButtonWindow;
                    string msg = LocalizationManager.GetTermTranslation("Reset success!");
                    string btn2 = LocalizationManager.GetTermTranslation("Continue");
                    win.SetTipInfo(msg, btn2);
					win.OnClickButton = null;
                });
            }
        }
    }

    private void OnShowShop(object data)
    {
        // The cast expects every sender to pass a HomePageEnum; pages other than Shop are ignored.
        HomePageEnum p = (HomePageEnum)data;
        if (p!=HomePageEnum.Shop)
        {
            return;
        }

        if (gotoShop)
        {
            return;
        }

        // The window pops itself only when it was opened from home, and gotoShop blocks a second
        // pop.
        if (IsOnHome)
        {
            gotoShop = true;
            CoinShopWindow.gotoPage = ShopPageEnum.Cash;
            UIManager.Instance.PopWindow();
        }
    }

    public void OnNationChange(object data)
    {
        // Called both from Init and from messages, so a missing flag image just skips the update.
        if (flag == null)
        {
            return;
        }
        //个人子界面的国旗显示
        string countrystr = UserData.GetInstance().GetNation();
        // Another player's country comes from RData; an empty value falls back to the sprite named
        // AC.
        if (!IsSelf)
        {
            countrystr = RData.country;
        }
        if (GameUtil.IsNullOrEmpty(countrystr))
        {
            countrystr = "AC";
        }
        // TPE keeps its own flag sprite only when the system language is Chinese or Simplified
        // Chinese; any other language loads game_flag/TW instead.
        if (countrystr == "TPE")
        {
            //计算机系统语言
            if (Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.Chinese)
            {
                countrystr = "game_flag/" + countrystr;
            }
            else
            {
                countrystr = "game_flag/TW";
            }
        }
        else
        {
            countrystr = "game_flag/" + countrystr;
        }
        Sprite s = Resources.Load<Sprite>(countrystr);
        flag.sprite = s;
    }

    public void OnNameChange(object data)
    {
        if (myName == null)
        {
            return;
        }
        //个人界面的名字显示
        if (IsSelf)
        {
            //判断是否连接Facebook
            if (FB.IsLoggedIn)
            {
                //判断本地是否储存了Facebook上拉取的名字，第一次本地没有储存
                if (GameUtil.IsNullOrEmpty(UserData.GetInstance().facebook_name))
                {
                    Debug.Log("FFFFFFF----开始拉取facebook个人信息");
                    myName.text = UserData.GetInstance().user_name;
                    UnsafeMsgCenter.Instance.RunListener("Msg_RequesteFB", UserData.GetInstance().facebook_id);
                }
                else {
                    Debug.Log("FFFFFFF----已经拉取facebook个人信息");
                    myName.text = UserData.GetInstance().facebook_name;
                }
            }
            else
            {
                myName.text = UserData.GetInstance().user_name;
            }
        }
        else {
            //排行榜名字显示
            if (GameUtil.IsNullOrEmpty(RData.facebook_id) || !FB.IsLoggedIn)
            {
                if (!GameUtil.IsNullOrEmpty(RData.user_name))
                {
                    myName.text = RData.user_name;
                }
                else
                {
                    myName.text = RData.name;
                }
            }
            else
            {
                // For a ranked player with a Facebook id, the cached Facebook name is used if
                // there is one; otherwise user_name shows while a fetch is broadcast.
                string facebook_name = UserData.GetInstance().GetRankFBName(RData.facebook_id);
                if (facebook_name != string.Empty)
                {
                    myName.text = facebook_name;
                    Debug.Log("FFFFFFFFFFFFF_RANKNAME: " + RData.facebook_id + "___" + facebook_name);
                }
                else
                {
                    myName.text = RData.user_name;
                    UnsafeMsgCenter.Instance.RunListener("Msg_RequesteFB", RData.facebook_id);
                }
            }
        }
    }

    public void OnHeadChange(object data)
    {
        if (head == null)
        {
            return;
        }

        // The local head is chosen in this order: a nonzero built-in head index, then
        // GameShare.player1Tex, then a download of the Facebook profile picture keyed by
        // facebook_id. If none applies, the image is left as it is.
        if (IsSelf)
        {
            if (UserData.GetInstance().selectHead != 0)
            {
                head.color = Color.white;
                head.sprite = Resources.Load<Sprite>("head/head_" + UserData.GetInstance().selectHead);
            }
            else
            {
                if (GameShare.player1Tex != null)
                {
                    head.color = Color.white;
                    // Wraps the whole texture in a sprite with a centred pivot; every downloaded
                    // head in this class is built the same way.
                    head.sprite = Sprite.Create(GameShare.player1Tex,
                    new Rect(0f, 0f, GameShare.player1Tex.width, GameShare.player1Tex.height), new Vector2(0.5f, 0.5f));

                }
                else if (!GameUtil.IsNullOrEmpty(UserData.GetInstance().facebook_id))
                {
                    TextureDownloadUnit unit = new TextureDownloadUnit(UserData.GetInstance().facebook_id, @"http://graph.facebook.com/" + UserData.GetInstance().facebook_id + "/picture?type=large");
                    // This only requests the download; OnHeadDownloaded draws the head when a
                    // message with the matching key arrives.
                    UnsafeMsgCenter.Instance.RunListener("Msg_DownLoadHead", unit);
                    
                }
            }
            
        }
        else
        {
            // Other players use head_id first, then a Facebook picture keyed by facebook_id, then
            // head_url keyed by name. The key is kept in uuid so that only the matching download
            // updates this window.
            if (RData.head_id != 0)
            {
                head.color = Color.white;
                head.sprite = Resources.Load<Sprite>("head/head_" + RData.head_id);
            }
            else
            {
                if (!GameUtil.IsNullOrEmpty(RData.facebook_id))
                {
                    uuid = RData.facebook_id;
                    // A cached texture is drawn at once; otherwise a download is requested and
                    // drawing waits for OnHeadDownloaded.
                    Texture2D t = UserData.GetInstance().GetTexture(uuid);
                    if (t != null)
                    {
                        head.sprite = Sprite.Create(t,
                        new Rect(0f, 0f, t.width, t.height), new Vector2(0.5f, 0.5f));
                        head.color = Color.white;
                    }
                    else
                    {
                        TextureDownloadUnit unit = new TextureDownloadUnit(uuid, @"http://graph.facebook.com/" + RData.facebook_id + "/picture?type=large");
                        UnsafeMsgCenter.Instance.RunListener("Msg_DownLoadHead", unit);
                    }
                }
                else if (!GameUtil.IsNullOrEmpty(RData.head_url))
                {
                    uuid = RData.name;
                    Texture2D t = UserData.GetInstance().GetTexture(uuid);
                    if (t != null)
                    {
                        head.sprite = Sprite.Create(t,
                        new Rect(0f, 0f, t.width, t.height), new Vector2(0.5f, 0.5f));
                        head.color = Color.white;
                    }
                    else
                    {
                        TextureDownloadUnit unit = new TextureDownloadUnit(uuid, RData.head_url);
                        UnsafeMsgCenter.Instance.RunListener("Msg_DownLoadHead", unit);
                    }
                }
            }
            
        }
        
    }

    /// <summary>
    /// Download messages reach every listener, so each window checks the key before redrawing.
    /// </summary>
    void OnHeadDownloaded(object dat)
    {
        string uuid = (string)dat;
        if (IsSelf)
        {
            // The local view accepts either the Facebook id or the user id as its key, and redraws
            // in OnHeadChange's order without the download step.
            if (uuid != UserData.GetInstance().facebook_id && uuid != UserData.GetInstance().user_id)
            {
                return;
            }
            if (UserData.GetInstance().selectHead != 0)
            {
                head.color = Color.white;
                head.sprite = Resources.Load<Sprite>("head/head_" + UserData.GetInstance().selectHead);
            }
            else if (GameShare.player1Tex != null) {
                head.color = Color.white;
                head.sprite = Sprite.Create(GameShare.player1Tex,
            new Rect(0f, 0f, GameShare.player1Tex.width, GameShare.player1Tex.height), new Vector2(0.5f, 0.5f));
            }

        }
        else
        {
            
            if (uuid != this.uuid)
            {
                return;
            }
            if (RData.head_id != 0)
            {
                head.color = Color.white;
                head.sprite = Resources.Load<Sprite>("head/head_" + RData.head_id);
            }
            else
            {
                Texture2D t = null;
                // If the other player's key is the local player's own Facebook id, the texture
                // comes from GameShare.player1Tex rather than the UserData cache.
                if (this.uuid == UserData.GetInstance().facebook_id)
                {
                    t = GameShare.player1Tex;
                }
                else
                {
                    t = UserData.GetInstance().GetTexture(this.uuid);
                }
                if (t != null)
                {
                    head.sprite = Sprite.Create(t,
                    new Rect(0f, 0f, t.width, t.height), new Vector2(0.5f, 0.5f));
                    head.color = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// Answers the Msg_RequesteFB broadcasts from OnNameChange, and updates the name only when the
    /// fetched id is the one this window shows.
    /// </summary>
    void OnFBRequested(object dat) {
        string uuid = (string)dat;
        if (IsSelf)
        {
            if (uuid != UserData.GetInstance().facebook_id)
            {
                return;
            }
            myName.text = UserData.GetInstance().facebook_name;
        }
        else {
            if (uuid != RData.facebook_id)
            {
                return;
            }
            myName.text = UserData.GetInstance().GetRankFBName(RData.facebook_id);
        }
    }
}
