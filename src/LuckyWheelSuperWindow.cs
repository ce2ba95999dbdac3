/*
 * Runs a paid prize-wheel screen: ten reward cells sit around a circle that drifts slowly while
 * idle. A spin first asks the server for a verification code, then for a spin result, then tweens
 * the circle so the winning cell stops at the top. Control passes from OnClickSpin through
 * OnGetVertificationCode and OnGetSpinResult to the BeginSpin coroutine and GetReward. The reward
 * popup's "Msg_RewardAnimOver" message then calls OnRewardAnimOver, which reloads wheel data
 * through OnGetSpinInfo. Update and the tween share curAngle, oldAngle and offset, so both drive
 * the same rotation and tick sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using GameAnalyticsSDK;
using I2.Loc;
using Network;

public class LuckyWheelSuperWindow : BaseWindow
{
    [SerializeField] private RectTransform Circle;
    [SerializeField] private Button btnSpin;
    [SerializeField] private GameObject cellPrefab;
    /// <summary>
    /// Filled once by CreateCells in index order, so cells[i] matches super_lists[i] and the result
    /// index used by BeginSpin.
    /// </summary>
    private List<WheelCell> cells=new List<WheelCell>();
    /// <summary>
    /// Distance in anchored units from the root's center to each cell.
    /// </summary>
    private float r=260f;
    [SerializeField] private RectTransform root;
    /// <summary>
    /// Degrees added to curAngle each frame while idle. A negative z rotation turns the circle
    /// clockwise on screen, and the step is per frame, not scaled by time.
    /// </summary>
    private float speed=-0.3f;
    [SerializeField] private Text price;
    /// <summary>
    /// oldAngle and curAngle hold the previous and current z rotation; their difference feeds
    /// offset for the tick sound.
    /// </summary>
    float oldAngle;
    float curAngle;

    /// <summary>
    /// Degrees turned since the last tick sound.
    /// </summary>
    float offset=0f;
    /// <summary>
    /// True until the first tick. The first tick waits 18 degrees, half of a 36-degree cell, and
    /// later ticks come every 36, so the sounds line up with cell borders.
    /// </summary>
    bool first=true;
    [SerializeField] private GameObject btnClose;
    /// <summary>
    /// True while the idle drift runs; cleared when a spin starts so Update stops adding speed and
    /// the tween alone moves the circle.
    /// </summary>
    private bool beginRotate=false;
    [SerializeField] private Button btnSuper;

    Sequence seq;
    /// <summary>
    /// Retry counter used by OnGetCareerInfo; the other network callbacks reset it to zero.
    /// </summary>
    int tryTime=0;
    /// <summary>
    /// Server spin result read by BeginSpin and GetReward; only a successful OnGetSpinResult sets
    /// it.
    /// </summary>
    LuckyWheelResultData result;
    /// <summary>
    /// Cells are built here, before Start runs Init, so wheelData.super_lists must already be
    /// loaded. The listeners registered here are removed in OnDidExit.
    /// </summary>
    public override void Awake(){
        base.Awake();
        UserData.GetInstance ().freeSpinPoped = true;
        CreateCells();
        UnsafeMsgCenter.Instance.Register ("Msg_RewardAnimOver", OnRewardAnimOver);
        UnsafeMsgCenter.Instance.Register("Msg_HomeShowPage",OnShowShop);

        UnsafeMsgCenter.Instance.RunListener ("Msg_EnableBg", "superwheel");
    }
    AudioClip clip;
    public override void Start()
    {
        base.Start();
        Init();
        clip=SoundManager.GetInstance().GetAudioClip("slots_roll");
    }
    void Update()
    {
        oldAngle=curAngle;
        if(beginRotate){
            curAngle+=speed;
        }
        // When beginRotate is false, curAngle did not change this frame, so this adds zero; during
        // a spin, offset grows only through SetAngle.
        offset+=Mathf.Abs(curAngle-oldAngle);
        if(first){
            if(offset>=18f){
                first=false;
                offset-=18;
                if(!SDKManager.isPlayingVideo){
                    SoundManager.GetInstance().PlayEffect(clip,1f,false);
                }
            }
        }else{
            if(offset>=36f){
                offset-=36;
                if(!SDKManager.isPlayingVideo){
                    SoundManager.GetInstance().PlayEffect(clip,1f,false);
                }
            }
        }
        // Runs every frame, so the angle written by the tween through SetAngle also reaches the
        // screen here.
        Circle.localEulerAngles=new Vector3(0,0,curAngle);
    }
    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    /// <summary>
    /// Spin stays disabled until the 0.3 second fade-in ends, and only then does the idle drift
    /// start.
    /// </summary>
    public override IEnumerator EnterAnimatoion()
    {
        btnSpin.interactable=false;
        canvasGroup.alpha = 0;
        yield return canvasGroup.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
        btnSpin.interactable=true;
        beginRotate=true;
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
        yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    /// <summary>
    /// Unregisters the handlers added in Awake. The background is reset to "normal" only when the
    /// current window is not the normal wheel, which OnClickNormal switches to directly.
    /// </summary>
    public override void OnDidExit()
    {
        SDKManager.SetChallengeEnable (true);
        UnsafeMsgCenter.Instance.RunListener ("Msg_InitDot", null);
        UnsafeMsgCenter.Instance.Remove("Msg_RewardAnimOver", OnRewardAnimOver);
        UnsafeMsgCenter.Instance.Remove("Msg_HomeShowPage",OnShowShop);
        if(UIManager.Instance.CurWindow != UIWindowName.LuckyWheel)
            UnsafeMsgCenter.Instance.RunListener ("Msg_EnableBg", "normal");
        UIManager.Instance.RemoveWindow(WindowName);
    }

    /// <summary>
    /// btnClose is hidden from the start of a spin until GetReward or a failure path shows it
    /// again, so Back does nothing mid-spin.
    /// </summary>
    public override void OnBack()
    {
        if(btnClose.activeSelf){
            UIManager.Instance.PopWindowUtil(UIWindowName.Top,true);
            UIManager.Instance.PushWindow(UIWindowName.Home,false,true,(win)=>{
                HomeWindow homeWindow=win as HomeWindow;
                homeWindow.page=HomePageEnum.Match;
            });
        }
    }
    public void OnClickClose(){
        UIManager.Instance.PopWindowUtil(UIWindowName.Top,true);
        UIManager.Instance.PushWindow(UIWindowName.Home,false,true,(win)=>{
            HomeWindow homeWindow=win as HomeWindow;
            homeWindow.page=HomePageEnum.Match;
        });
    }

    /// <summary>
    /// With enough cash, this locks input, stops the drift and shows Waiting before the
    /// verification request; GetReward or OnClickCancel later undo the lock. Without enough cash it
    /// goes to the shop, either directly through the Msg_HomeShowPage message handled by OnShowShop
    /// or through a confirmation window.
    /// </summary>
    public void OnClickSpin()
    {
        if(UserData.GetInstance().GetCash()>=UserData.GetInstance().wheelData.super_cost){
            SDKManager.SetChallengeEnable (false);

            GameAnalytics.NewDesignEvent ("super_wheel");
            btnClose.SetActive(false);
            btnSuper.gameObject.SetActive(false);
            canvasGroup.interactable=false;
            beginRotate=false;
            btnSpin.interactable=false;
            LobbyWindow.canTouch=false;
            UIManager.Instance.PushWindow(UIWindowName.Waiting,false,false);
            HttpNetWork.GetInstance().GetVertificationCode(OnGetVertificationCode);
        }else{
            if(UserData.GetInstance().NoTipJump2Shop){
                CoinShopWindow.gotoPage=ShopPageEnum.Cash;
                UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage",HomePageEnum.Shop);
            }else{
                UIManager.Instance.PushWindow(UIWindowName.GotoCashShop,false,true);
            }
        }
    }
    public void OnClickNormal(){
        UIManager.Instance.PopWindowUtil(UIWindowName.Top,true);
        UIManager.Instance.PushWindow(UIWindowName.LuckyWheel,false,true);
    }
    /// <summary>
    /// Retry path from the spin-result error dialog; it sends the spin request again with the
    /// verification code already stored, without asking for a new one.
    /// </summary>
    void ResquestRes(){
        UIManager.Instance.PushWindow(UIWindowName.Waiting,false,false);
        HttpNetWork.GetInstance().SpinResult(2,UserData.GetInstance().wheelData.super_resource_id,OnGetSpinResult);
    }
    void OnGetVertificationCode(NetResponse data){
        if(data.IsError){
            UIManager.Instance.PopWindow (true);
            UIManager.Instance.PushWindow (UIWindowName.TipsDoubleButton, false, true, (win) => {
                TipsDoubleButtonWindow tipWin = win as TipsDoubleButtonWindow;
                tipWin.SetTipInfo (data.Error, LocalizationManager.GetTermTranslation ("Retry"), LocalizationManager.GetTermTranslation ("Cancel"));
                tipWin.OnClickLeftButton = OnClickSpin;
                tipWin.OnClickRightButton = OnClickCancel;
            });
        }else{
            // The code is stored on HttpNetWork before the spin request is sent.
            var vet=JsonUtility.FromJson<VertificationCondom>(data.Data);
            HttpNetWork.vertificationCode=vet.data.code;
            HttpNetWork.GetInstance().SpinResult(2,UserData.GetInstance().wheelData.super_resource_id,OnGetSpinResult);
        }
    }
    /// <summary>
    /// Restores the idle state changed at spin start: drift, touch, spin button, close and super
    /// buttons, and the challenge flag.
    /// </summary>
    public void OnClickCancel(){
        beginRotate=true;
        LobbyWindow.canTouch=true;
        btnSpin.interactable=true;
        btnClose.SetActive(true);
        btnSuper.gameObject.SetActive(true);
        SDKManager.SetChallengeEnable (true);
    }
    /// <summary>
    /// When logged in, this fetches career data and OnGetCareerInfo opens Profile. Otherwise it
    /// offers a login prompt whose left button sends Msg_ReLogin.
    /// </summary>
    public void OnClickHead(){
        if(HttpNetWork.isLogin){
            UIManager.Instance.PushWindow(UIWindowName.Waiting,false,false);
            HttpNetWork.GetInstance().GetCareerInfo(OnGetCareerInfo);
        }else{
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton,false,false,(win)=>{
                TipsDoubleButtonWindow tipWin=win as  TipsDoubleButtonWindow;
                tipWin.SetTipInfo(LocalizationManager.GetTermTranslation ("Check your network and login!"),LocalizationManager.GetTermTranslation ("Login"),LocalizationManager.GetTermTranslation ("Cancel"));
                tipWin.OnClickLeftButton=OnClickLogin;
            });
        }
    }
    /// <summary>
    /// Sent when the reward popup finishes. The drift resumes at once while the wheel data reloads,
    /// so the cells and price reflect the server's new lists.
    /// </summary>
    public void OnRewardAnimOver(object data){

        SDKManager.SetChallengeEnable (true);

        beginRotate=true;
        UIManager.Instance.PushWindow(UIWindowName.Waiting,false,false);
        HttpNetWork.GetInstance().GetSpinInfo(OnGetSpinInfo);
    }
    /// <summary>
    /// gotoShop makes this act once per window instance, so repeated Shop messages don't pop and
    /// push Home again; other pages are ignored.
    /// </summary>
    void OnShowShop(object data){
        HomePageEnum page=(HomePageEnum)data;
        if(page!=HomePageEnum.Shop)return;
        if(gotoShop)return;
        gotoShop=true;
        CoinShopWindow.gotoPage=ShopPageEnum.Cash;
        UIManager.Instance.PopWindow(true);
        HomeWindow.ifShopGotoPos=ShopPageEnum.Cash;
        UIManager.Instance.PushWindow(UIWindowName.Home,false,true,(win)=>{
            HomeWindow homeWindow=win as HomeWindow;
            homeWindow.page=HomePageEnum.Shop;
        });
    }

    bool gotoShop=false;
    public void OnClickRetry(){
        UIManager.Instance.PushWindow(UIWindowName.Waiting,false,false);
        HttpNetWork.GetInstance().GetSpinInfo(OnGetSpinInfo);
    }
    /// <summary>
    /// Left button of the spin-info error dialog: leaves for the Home window on its Match page.
    /// </summary>
    public void OnGetSpinInfoCancel(){
        UIManager.Instance.PopWindow(true);
        UIManager.Instance.PushWindow(UIWindowName.Home,false,true,(win)=>{
            HomeWindow homeWindow=win as HomeWindow;
            homeWindow.page=HomePageEnum.Match;
        });
    }
    /// <summary>
    /// Snaps both angles into one turn, then tweens curAngle through SetAngle to a target that puts
    /// the result cell at the top. After that it plays the stop sound and shows the reward.
    /// </summary>
    IEnumerator BeginSpin(){
        DOGetter<float> getter=new DOGetter<float>(GetAngle);
        DOSetter<float> setter=new DOSetter<float>(SetAngle);
        // Brings both angles into (-360, 0]. For example, -725 / 360 = -2.01, CeilToInt gives -2,
        // and -725 + 720 = -5; for a positive 10, the ceiling of 0.03 is 1 and 10 - 360 = -350.
        curAngle-=Mathf.CeilToInt(curAngle/360f)*360;
        oldAngle-=Mathf.CeilToInt(oldAngle/360)*360;
        // The target is -3240 + 36 * index, which equals 36 * index modulo 360. That turns the
        // circle so cell index lands where CreateCells placed cell 0. For index 3 the target is
        // -3132 degrees, about nine clockwise turns.
        var rot=360+result.index*36f-360*10f;
        // Duration is the target divided by -460: index 3 gives 3132 / 460, about 6.8 seconds, and
        // index 0 gives about 7.04.
        var time=rot/(-460);
        yield return DOTween.To(getter,setter,rot,time).SetEase(Ease.OutSine).WaitForCompletion();
        MicData dat=new MicData("slots_stop",false);
        UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT",dat);
        GetReward();
    }
    /// <summary>
    /// item_id 800 shows a coin popup, 900 a cash popup, and any other id a generic item popup; the
    /// balance setters repeat what OnGetSpinResult already applied. Buttons and touch come back,
    /// but beginRotate stays false until OnRewardAnimOver.
    /// </summary>
    void GetReward(){
        if(result.reward.item_id==800){
            UserData.GetInstance().SetCoin(result.current_coin,false);
            UIManager.Instance.PushWindow(UIWindowName.AddCurrency,false,false,(win)=>{
                AddCurrencyWindow addWin=win as AddCurrencyWindow;
                addWin.AnimType=CurrencyAnimType.Coin;
                addWin.AddNum=result.reward.count;
            });
        }else if(result.reward.item_id==900){
            UserData.GetInstance().SetCash(result.current_cash, false);
            UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, false, (win) => {
                AddCurrencyWindow addWin = win as AddCurrencyWindow;
                addWin.AnimType = CurrencyAnimType.Cash;
                addWin.AddNum = result.reward.count;
            });
        }else{
            UIManager.Instance.PushWindow(UIWindowName.GetItem, false, false, (win) => {
                GetItemWindow addWin = win as GetItemWindow;
                addWin.reward = result.reward;
            });
        }
        btnClose.SetActive(true);
        btnSuper.gameObject.SetActive(true);
        canvasGroup.interactable = true;
        LobbyWindow.canTouch = true;
    }
    float GetAngle(){
        return curAngle;
    }
    /// <summary>
    /// DOTween calls this on each tween step. It updates oldAngle and offset as Update does, so
    /// tick sounds keep playing during the spin.
    /// </summary>
    void SetAngle(float angle){
        oldAngle=curAngle;
        curAngle=angle;
        offset+=Mathf.Abs(curAngle-oldAngle);
    }
    /// <summary>
    /// Formats super_cost with group separators, e.g. 1500 becomes "1,500" under an English
    /// culture.
    /// </summary>
    void Init(){
        price.text=string.Format("{0:N0}",UserData.GetInstance().wheelData.super_cost);
    }
    /// <summary>
    /// Places ten cells clockwise from the top. Sine gives x and cosine gives y, so i = 0 sits at
    /// (0, 260), and i = 1 at 36 degrees sits near (152.8, 210.3), turned -36 degrees. super_lists
    /// must hold at least ten entries.
    /// </summary>
    void CreateCells(){
        float rot=0;
        float pY=0;
        float px=0;
        for(int i=0;i<10;i++){
            rot=i*36;
            pY=Mathf.Sin(rot*Mathf.Deg2Rad);
            px=Mathf.Cos(rot*Mathf.Deg2Rad);
            var clone=Instantiate(cellPrefab);
            clone.transform.SetParent(root,false);
            clone.SetActive(true);
            RectTransform rect=clone.GetComponent<RectTransform>();
            rect.anchoredPosition=new Vector2(r*pY,r*px);
            rect.localEulerAngles=new Vector3(0,0,-rot);
            WheelCell cell=clone.GetComponent<WheelCell>();
            cell.data=UserData.GetInstance().wheelData.super_lists[i];
            cells.Add(cell);
        }
    }
    public void OnClickLogin()
    {
        UnsafeMsgCenter.Instance.RunListener ("Msg_ReLogin", null);
    }
    public void OnGetSpinResult(NetResponse data){
        // On a transport error, Waiting is popped first. With no connection the idle state is
        // restored and the tip sends the user to re-login. Otherwise a Retry/Cancel dialog calls
        // ResquestRes or OnClickCancel.
        if(data.IsError){
            if(!HttpNetWork.isConnect){
                OnClickCancel();
                btnClose.SetActive(true);
                btnSuper.gameObject.SetActive(true);
                UIManager.Instance.PopWindow(true);
                //login again
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton,false,false,(win)=>{
                    TipsSingleButtonWindow tipWin=win as  TipsSingleButtonWindow;
                    tipWin.SetTipInfo(LocalizationManager.GetTermTranslation (data.Error),LocalizationManager.GetTermTranslation ("Continue"));
                    tipWin.OnClickButton=OnClickLogin;
                });
            }else{
                btnClose.SetActive(true);
                btnSuper.gameObject.SetActive(true);
                tryTime=0;
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton,false,false,(win)=>{
                    TipsDoubleButtonWindow tipWin=win as  TipsDoubleButtonWindow;
                    tipWin.SetTipInfo (data.Error, LocalizationManager.GetTermTranslation ("Retry"), LocalizationManager.GetTermTranslation ("Cancel"));
                    tipWin.OnClickLeftButton=ResquestRes;
                    tipWin.OnClickRightButton=OnClickCancel;
                });
            }
        }else{
            tryTime=0;
            UIManager.Instance.PopWindow(true);
            var netBase=JsonUtility.FromJson<NetBaseData>(data.Data);
            // On a server-level failure no cash is deducted, and the dialog's button returns to
            // the idle state through OnClickCancel.
            if(netBase.code!="200"){
                btnClose.SetActive(true);
                btnSuper.gameObject.SetActive(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton,false,false,(win)=>{
                    TipsSingleButtonWindow tipWin=win as  TipsSingleButtonWindow;
                    tipWin.SetTipInfo(data.Error,LocalizationManager.GetTermTranslation ("Continue"));
                    tipWin.OnClickButton=OnClickCancel;
                });
            }else{
                // Deducts the cost before super_cost is overwritten two lines below; swapping the
                // order would subtract the new value instead.
                UserData.GetInstance().SetCash(UserData.GetInstance().GetCash()-UserData.GetInstance().wheelData.super_cost,true);
                result=JsonUtility.FromJson<LuckyWheelResultDataCondom>(data.Data).data;
                // Holds until OnGetSpinInfo replaces wheelData with the server's copy.
                UserData.GetInstance().wheelData.super_cost=100;
                UserData.GetInstance().freeSpin=false;
                // The coroutine runs up to its first yield here, but the balance and inventory
                // updates below run in this same call, so they finish before the tween advances.
                StartCoroutine(BeginSpin());
                GameAnalytics.NewResourceEvent (GAResourceFlowType.Sink, "cash", result.cost_cash, "cashItem", "luckyWheel");
                if(result.reward.item_id==800){
                    UserData.GetInstance().SetCoin(result.current_coin,false);
                }else if(result.reward.item_id==900){
                    UserData.GetInstance().SetCash(result.current_cash,false);
                    GameAnalytics.NewResourceEvent (GAResourceFlowType.Source, "cash", result.reward.count, "cashItem", "luckyWheel");
                }else{
                    GameData.GetInstance().AddItem(result.reward.item_id,result.reward.count);
                    GameData.GetInstance().RefreshAndUpdateItemTable();
                }
            }
        }
    }
    /// <summary>
    /// On success this replaces the whole wheelData, records the video timer, rebinds all ten cells
    /// and reprices. On error the dialog's left button is Cancel, which goes Home, and its right
    /// button retries.
    /// </summary>
    public void OnGetSpinInfo(NetResponse data){
        if(data.IsError){
            tryTime=0;
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton,false,false,(win)=>{
                TipsDoubleButtonWindow tipWin=win as  TipsDoubleButtonWindow;
                tipWin.SetTipInfo (data.Error, LocalizationManager.GetTermTranslation ("Cancel"), LocalizationManager.GetTermTranslation ("Retry"));
                tipWin.OnClickLeftButton=OnGetSpinInfoCancel;
                tipWin.OnClickRightButton=OnClickRetry;
            });
        }else{
            tryTime=0;
            UIManager.Instance.PopWindow(true);
            var netBase=JsonUtility.FromJson<NetBaseData>(data.Data);
            if(netBase.code!="200"){
                UIManager.Instance.PushWindow (UIWindowName.TipsSingleButton, false, false, (win) => {
                    TipsSingleButtonWindow tipWin = win as TipsSingleButtonWindow;
                    tipWin.SetTipInfo (data.Error, LocalizationManager.GetTermTranslation ("Continue"));
                    tipWin.OnClickButton = null;
                });
            }else{
                var cond=JsonUtility.FromJson<LuckyWheelCondom>(data.Data);
                UserData.GetInstance().wheelData=cond.data;
                UserData.GetInstance().spinResetTime=cond.data.video_time;
                // Records realtimeSinceStartup as the moment the server's video_time was received.
                TimeManager.GetWheelVideoMoment=Time.realtimeSinceStartup;
                for(int i=0;i<10;i++){
                    cells[i].data=UserData.GetInstance().wheelData.super_lists[i];
                    cells[i].Init();
                }
                btnSpin.interactable=true;
                Init();
            }
        }
    }
    /// <summary>
    /// Errors while connected retry silently until tryTime reaches ProjectConst.NetRetryLimite;
    /// with a limit of 3 that is up to four requests before the Retry/Cancel dialog. Retry restarts
    /// from OnClickHead.
    /// </summary>
    public void OnGetCareerInfo(NetResponse data){
        if(data.IsError){
            // Not connected: the tip's button sends the re-login message instead of retrying.
            if(!HttpNetWork.isConnect){
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton,false,false,(win)=>{
                    TipsSingleButtonWindow tipWin=win as  TipsSingleButtonWindow;
                    tipWin.SetTipInfo(LocalizationManager.GetTermTranslation (data.Error),LocalizationManager.GetTermTranslation ("Continue"));
                    tipWin.OnClickButton=OnClickLogin;
                });
            }else{
                if(tryTime<ProjectConst.NetRetryLimite){
                    tryTime++;
                    HttpNetWork.GetInstance().GetCareerInfo(OnGetCareerInfo);
                }else{
                    tryTime=0;
                    UIManager.Instance.PopWindow(true);
                    UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton,false,false,(win)=>{
                        TipsDoubleButtonWindow tipWin=win as  TipsDoubleButtonWindow;
                        tipWin.SetTipInfo (data.Error, LocalizationManager.GetTermTranslation ("Retry"), LocalizationManager.GetTermTranslation ("Cancel"));
                        tipWin.OnClickLeftButton = OnClickHead;
                        tipWin.OnClickRightButton=null;
                    });
                }
            }
        }else{
            tryTime=0;
            UIManager.Instance.PopWindow(true);
            var netBase=JsonUtility.FromJson<NetBaseData>(data.Data);
            if(netBase.code!="200"){
                UIManager.Instance.PushWindow (UIWindowName.TipsSingleButton, false, false, (win) => {
                    TipsSingleButtonWindow tipWin = win as TipsSingleButtonWindow;
                    tipWin.SetTipInfo (data.Error, LocalizationManager.GetTermTranslation ("Continue"));
                    tipWin.OnClickButton = null;
                });
            }else{
                UserData.GetInstance().careerData=JsonUtility.FromJson<CareerCondom>(data.Data).data;
                UIManager.Instance.PushWindow (UIWindowName.Profile, false, true);
            }
        }
    }
}
