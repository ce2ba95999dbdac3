/*
 * Runs the bonus screen: a timed free coin claim, coin and cash claims paid for by watching a
 * reward video, a video box progress bar, and Facebook share or login buttons. Start shows the
 * waiting panel, shows or hides sections by ad policy, channel and Facebook login state, then
 * broadcasts "Msg_RequestBonusInfo". The "Msg_RequestBonusInfoComplete" handler retries after one
 * second on failure; on success it takes UserData's bonusData into inboxData and calls Init. A
 * video claim fetches a verification code, stores it in HttpNetWork.vertificationCode and shows
 * the video, and a true "Msg_VideoOver" then requests the reward chosen by SDKManager.videoPos.
 * Network errors on reward requests retry every half second, server rejections open a tip window,
 * and Update counts down the free claim and re-runs Init when the timer reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using System.Collections.Generic;
using I2.Loc;
using GameAnalyticsSDK;

/// <summary>
/// 每日奖励界面
/// </summary>
public class BonusWindow : MonoBehaviour 
{
    /// <summary>
    /// Shown while bonus info is being fetched; OnGetBonusInfo hides it and shows content once the
    /// data arrives.
    /// </summary>
    [SerializeField]
    private GameObject waiting;
    [SerializeField]
    private GameObject content;
    [SerializeField]
    private Text freeTime;
    [SerializeField]
    private Text vedioNum;
    [SerializeField]
    private Text vedioNumCash;
    [SerializeField]
    private Button freeBtn;
    [SerializeField]
    private Button vvedioBtn;
    [SerializeField]
    private Button vvedioBtnCash;
    [SerializeField]
    private Image vvedioImg;
    [SerializeField]
    private Image vvedioImgCash;
    [SerializeField]
    private GameObject FBshare;
    [SerializeField]
    private GameObject Normalshare;
    [SerializeField]
    private GameObject log;
    [SerializeField]
    private GameObject FreeCoinObj;
    [SerializeField]
    private GameObject FreeCashObj;
    [SerializeField]
    private Image VideoBoxImg;
    [SerializeField]
    private GameObject VideoBoxNotGet;
    [SerializeField]
    private GameObject VideoBoxGot;
    [SerializeField]
    private Text VideoBoxProgressTxt;
    [SerializeField]
    private Image VideoBoxProgress;
    [SerializeField]
    private Sprite[] VideoBoxSprites;

    private float counter = 0.0f;
    /// <summary>
    /// Set at the end of Init. InitVideo returns early until then, so a video state message that
    /// arrives before the bonus data (while inboxData is still null) does nothing.
    /// </summary>
    private bool inited = false;

    /// <summary>
    /// Points at UserData's bonusData from OnGetBonusInfo and stays null until then. Update reads
    /// it only while content is active, and content is activated only after this is assigned.
    /// </summary>
    private BonusData inboxData;

    /// <summary>
    /// Registers three message handlers. OnDestroy removes the same three name and handler pairs,
    /// so the two lists must be changed together.
    /// </summary>
    public void Awake()
    {
        InterstitialController.ReFresh();
        UnsafeMsgCenter.Instance.Register("Msg_VideoOver", OnVideoOver);
        UnsafeMsgCenter.Instance.Register("Msg_VideoStateChange", InitVideo);
        UnsafeMsgCenter.Instance.Register("Msg_RequestBonusInfoComplete", OnGetBonusInfo);
    }

    void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_VideoOver", OnVideoOver);
        UnsafeMsgCenter.Instance.Remove("Msg_VideoStateChange", InitVideo);
        UnsafeMsgCenter.Instance.Remove("Msg_RequestBonusInfoComplete", OnGetBonusInfo);
    }

    public void Start()
    {
        waiting.SetActive(true);
        content.SetActive(false);

        // When ShouldShowAD returns false, both video claim sections are hidden.
        if (SDKManager.GetInstance().ShouldShowAD() == false)
        {
            FreeCashObj.SetActive(false);
            FreeCoinObj.SetActive(false);
        }
        else
        {
            FreeCashObj.SetActive(true);
            FreeCoinObj.SetActive(true);
        }

        // The LORROFEN channel hides all Facebook UI. On any other channel the login state chooses
        // between the two share buttons and the login button.
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            FBshare.SetActive(false);
            Normalshare.SetActive(false);
            log.SetActive(false);
        }
        else
        {
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                log.SetActive(false);

                FBshare.SetActive(true);
                Normalshare.SetActive(true);
            }
            else
            {
                FBshare.SetActive(false);
                Normalshare.SetActive(false);
                log.SetActive(true);
            }
        }

        // Runs last, after the sections are set, and sends the request only if this object is
        // active in the hierarchy.
        RequestBonus();
    }

    /// <summary>
    /// 点击视频宝箱事件
    /// </summary>
    public void OnClickVideoBox()
    {
        Debug.Log("点击视频宝箱按钮");
        UIManager.Instance.PushWindow(UIWindowName.VideoTask,false,true);   
    }

    public void OnClickFB()
    {        
        // Facebook login is attempted only when HttpNetWork.isLogin is true. The result goes to
        // OnLoginResult with the five read permissions listed below.
        if (HttpNetWork.isLogin)
        {
            List<string> permissions = new List<string>();
            permissions.Add("public_profile");
            permissions.Add("email");
            permissions.Add("user_friends");
            permissions.Add("user_gender");
            permissions.Add("user_birthday");

            Facebook.Unity.FB.LogInWithReadPermissions(permissions, this.OnLoginResult);
        }
    }

    public void OnClickFBShare()
    {
        GameAnalytics.NewDesignEvent("share");

        // Shares the user's normal_deeplink with fixed title and description text. ShareResult
        // receives the outcome.
        SDKManager.Share(UserData.GetInstance().normal_deeplink
            , "Become an archer now!"
            , "Your friends invite you to play Archery Elite!"
            , ShareResult);     
    }

    public void OnClickNormalShare()
    {
        GameAnalytics.NewDesignEvent("share");

        SDKManager.ShareNormal(UserData.GetInstance().normal_deeplink, string.Empty, string.Empty);
    }

    void ShareResult(Facebook.Unity.IShareResult res)
    {
        // A share counts as complete only when it has no error and was not cancelled, and only
        // then are the two completion events sent.
        if (string.IsNullOrEmpty(res.Error) == true &&
            res.Cancelled == false)
        {
            GameAnalytics.NewDesignEvent("share_complete");
            Statistics.Adjust_Event("YOUR_SHARE_EVENT_TOKEN");
        }
    }

    /// <summary>
    /// Starts the share reward chain: it pushes a Waiting window, which the callbacks pop, then
    /// requests a fresh verification code. It is also the Retry target when fetching that code
    /// fails.
    /// </summary>
    void OnShareSuccess()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false);
        HttpNetWork.GetInstance().GetVertificationCode(OnGetShareVertificationCode);        
    }

    void OnGetShareVertificationCode(NetResponse data)
    {
        // On error the Waiting window is popped first so the tip window replaces it. Retry
        // restarts the chain from fetching the code, and Cancel only closes the tip.
        if (data.IsError == true)
        {
            UIManager.Instance.PopWindow();
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) =>
            {
                TipsDoubleButtonWindow tipWindow = win as TipsDoubleButtonWindow;
                tipWindow.SetTipInfo(data.Error
                    , LocalizationManager.GetTermTranslation("Retry")
                    , LocalizationManager.GetTermTranslation("Cancel"));

                tipWindow.OnClickLeftButton = OnShareSuccess;
                tipWindow.OnClickRightButton = null;
            });
        }
        else
        {
            VertificationCondom json = JsonUtility.FromJson<VertificationCondom>(data.Data);           
            // The code is kept in a static field so ReGetSahreReward can request the reward again
            // without fetching a new code.
            HttpNetWork.vertificationCode = json.data.code;

            HttpNetWork.GetInstance().ShareReward(HttpNetWork.vertificationCode, OnGetShareReward);
        }
    }

    /// <summary>
    /// Retry path that reuses the stored verification code. It pushes its own Waiting window
    /// because the earlier one was already popped.
    /// </summary>
    void ReGetSahreReward()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false);        
        HttpNetWork.GetInstance().ShareReward(HttpNetWork.vertificationCode, OnGetShareReward);
    }

    void OnGetShareReward(NetResponse data)
    {
        if (data.IsError == true)
        {
            UIManager.Instance.PopWindow();
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) =>
            {
                TipsDoubleButtonWindow tipWindow = win as TipsDoubleButtonWindow;
                tipWindow.SetTipInfo(data.Error
                    , LocalizationManager.GetTermTranslation("Retry")
                    , LocalizationManager.GetTermTranslation("Cancel"));

                tipWindow.OnClickLeftButton = ReGetSahreReward;
                tipWindow.OnClickRightButton = null;
            });
        }
        else
        {
            // Waiting is popped before the code check, so both the rejection and the success
            // branch open their window on a clean stack.
            UIManager.Instance.PopWindow();
            CoinShopCondom json = JsonUtility.FromJson<CoinShopCondom>(data.Data);
            // Any code other than "200" shows the same Retry/Cancel dialog, and Retry calls
            // ReGetSahreReward.
            if (json.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) =>
                {
                    TipsDoubleButtonWindow tipWindow = win as TipsDoubleButtonWindow;
                    tipWindow.SetTipInfo(data.Error
                        , LocalizationManager.GetTermTranslation("Retry")
                        , LocalizationManager.GetTermTranslation("Cancel"));

                    tipWindow.OnClickLeftButton = ReGetSahreReward;
                    tipWindow.OnClickRightButton = null;
                });
            }
            else
            {
                // Marks the share reward as received and adds share_reward to the local cash
                // total. The reward window then animates the same amount as cash.
                UserData.GetInstance().share_receive = false;

                UserData.GetInstance().SetCash(UserData.GetInstance().GetCash() + UserData.GetInstance().share_reward, false);
                UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, true, (BaseWindow win) =>
                {
                    AddCurrencyWindow addCoinWindow = win as AddCurrencyWindow;
                    addCoinWindow.AnimType = CurrencyAnimType.Cash;
                    addCoinWindow.AddNum = UserData.GetInstance().share_reward;
                });                
            }
        }
    }

    /// <summary>
    /// Errors, cancels and a missing access token all return without changing state. On success the
    /// token and Facebook user id are stored, every window is cleared and the Login window is
    /// opened with AutoLog set.
    /// </summary>
    private void OnLoginResult(Facebook.Unity.ILoginResult res)
    {
        if (GameUtil.IsNullOrEmpty(res.Error) == false)
        {
            return;
        }
        if (res.Cancelled == true)
        {
            return;
        }
        if (res.AccessToken != null)
        {
            Facebook.Unity.AccessToken.CurrentAccessToken = res.AccessToken;
            UserData.GetInstance().facebook_id = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;

            UIManager.Instance.ClearAllWindow();
            UIManager.Instance.PushWindow(UIWindowName.Login, false, true, (BaseWindow win) =>
            {
                LoginWindow loginWindow = win as LoginWindow;
                loginWindow.AutoLog = true;
            });
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Counts down to the next free claim while content is visible and the claim is not yet
    /// available. With reset_time 3600 and an elapsed time of 3599.7, the floor is 3599 and 1
    /// second is shown. Once the elapsed time reaches 3600, time is 0 or less, so receive is set
    /// and Init enables the button. Setting receive stops this branch, so Init runs once per
    /// expiry.
    /// </summary>
    void Update()
    {
        if (content.activeSelf == true && inboxData.receive == false)
        {
            int time = inboxData.reset_time - Mathf.FloorToInt(TimeManager.GetBonusThroughTime());
            if (time <= 0)
            {
                inboxData.receive = true;
                Init();
            }
            else
            {
                freeTime.text = GameUtil.ConvertToTimeStr(time);
            }
        }
    }

    /// <summary>
    /// Hides only the waiting panel; content and the window stack are left as they are.
    /// </summary>
    public void OnClickClose()
    {
        waiting.SetActive(false);
    }

    void RequestBonus()
    {
        // The inactive check also applies to the one-second retries scheduled by OnGetBonusInfo.
        if (this.gameObject.activeInHierarchy == true)
        {
           UnsafeMsgCenter.Instance.RunListener("Msg_RequestBonusInfo", null);
        }  
    }

    void OnGetBonusInfo(object data)
    {
        // The message payload must be a bool; any other type throws here.
        bool bSuccess = (bool)data;

        if (bSuccess == false)
        {
            // Invoke finds the method by name, so renaming RequestBonus breaks this retry. Retries
            // repeat every second until a request succeeds.
            Invoke("RequestBonus", 1.0f);
        }
        else
        {
            //刷新数据
            inboxData = UserData.GetInstance().bonusData;

            content.SetActive(true);
            waiting.SetActive(false);
            Init();
        } 
    }

    /// <summary>
    /// Handler for "Msg_VideoStateChange". It repeats Init's video button graying and video box
    /// progress steps and leaves the free claim and amount labels untouched.
    /// </summary>
    void InitVideo(object data)
    {
        if (inited == false)
        {
            return;
        }

        // A new "UI/Gray" material is created on each call and shared by all four video images.
        // _UseUIGrayScale is 0 when a "main" reward ad is available and 1 otherwise.
        if (SDKManager.IsRewardADAvailable("main") == true)
        {
            vvedioBtn.interactable = true;
            vvedioBtnCash.interactable = true;
            Material material = new Material(Shader.Find("UI/Gray"));
            material.SetFloat("_UseUIGrayScale", 0);
            vvedioBtn.GetComponent<Image>().material = material;
            vvedioBtnCash.GetComponent<Image>().material = material;
            vvedioImg.material = material;
            vvedioImgCash.material = material;
        }
        else
        {
            vvedioBtn.interactable = false;
            vvedioBtnCash.interactable = false;
            Material material = new Material(Shader.Find("UI/Gray"));
            material.SetFloat("_UseUIGrayScale", 1);
            vvedioBtn.GetComponent<Image>().material = material;
            vvedioBtnCash.GetComponent<Image>().material = material;
            vvedioImg.material = material;
            vvedioImgCash.material = material;
        }

		// The video box limit and its date are kept in PlayerPrefs. A zero limit or an empty date
		// seeds both from inboxData.video_box_target and today's date.
		int task_limit=PlayerPrefs.GetInt ("VideoTaskLimit", 0);
		string task_date = PlayerPrefs.GetString ("VideoTaskDate",string.Empty);

		if(task_limit==0 || string.IsNullOrEmpty(task_date)==true)
		{
			task_date=GameUtil.ConvertDateTimeString(System.DateTime.Now);
			task_limit=inboxData.video_box_target;

			PlayerPrefs.SetInt("VideoTaskLimit",task_limit);
			PlayerPrefs.SetString("VideoTaskDate",task_date);			
		}
		else
		{
			//判断是否跨天了
			System.DateTime serverDate=GameUtil.GetTime(task_date);
			
			// Only the DayOfYear of the stored date and of now are compared. When they differ, the
			// limit and date are reseeded from the current target.
			if(serverDate.DayOfYear!=System.DateTime.Now.DayOfYear)
			{
				//重新获取
				task_date=GameUtil.ConvertDateTimeString(System.DateTime.Now);
				task_limit=inboxData.video_box_target;
				
				PlayerPrefs.SetInt("VideoTaskLimit",task_limit);
				PlayerPrefs.SetString("VideoTaskDate",task_date);
			}		
		}
		//判断是否能领取
		if(inboxData.video_box_receive==true)
		{
			// Progress is rewarded plus interstitial plays, capped at the limit. With 3 rewarded
			// and 4 interstitial against a limit of 5, the text reads "5/5" and the bar fill is 1.
			int progress=InterstitialController.OpData.rewardCount+InterstitialController.OpData.interstitialCount;

            //最多前端显示到上限，后续不再显示计数
            progress =(progress<=task_limit)?progress:task_limit;

			VideoBoxProgressTxt.text=progress+"/"+task_limit;
			
			float value=(float)progress/(float)task_limit;
			
			VideoBoxProgress.fillAmount=value;
			
			VideoBoxNotGet.SetActive(true);
			VideoBoxGot.SetActive(false);
		}
		else
		{
			// Once video_box_receive is false, the bar is shown full with the limit on both sides,
			// and the Got marker replaces the NotGet marker.
			int progress=task_limit;
			
			VideoBoxProgressTxt.text=progress+"/"+task_limit;
			VideoBoxProgress.fillAmount=1;
			
			VideoBoxNotGet.SetActive(false);
			VideoBoxGot.SetActive(true);				
		}
    }

    /// <summary>
    /// Redraws the whole panel from inboxData: ad button graying, free claim button and label,
    /// video amounts, box sprite and box progress. It is called after bonus info arrives, when the
    /// countdown expires and after each successful claim.
    /// </summary>
    void Init()
    {
        if (SDKManager.IsRewardADAvailable("main") == true)
        {
            vvedioBtn.interactable = true;
            vvedioBtnCash.interactable = true;
            Material material = new Material(Shader.Find("UI/Gray"));
            material.SetFloat("_UseUIGrayScale", 0);
            vvedioBtn.GetComponent<Image>().material = material;
            vvedioBtnCash.GetComponent<Image>().material = material;
            vvedioImg.material = material;
            vvedioImgCash.material = material;
        }
        else
        {
            vvedioBtn.interactable = false;
            vvedioBtnCash.interactable = false;
            Material material = new Material(Shader.Find("UI/Gray"));
            material.SetFloat("_UseUIGrayScale", 1);
            vvedioBtn.GetComponent<Image>().material = material;
            vvedioBtnCash.GetComponent<Image>().material = material;
            vvedioImg.material = material;
            vvedioImgCash.material = material;
        }

        // When receive is true the free claim is available, and the freeTime label shows the coin
        // amount instead of the countdown Update writes there.
        if (inboxData.receive == true)
        {
            freeBtn.interactable = true;
            // "{0:N0}" adds group separators and no decimals, so 12500 shows as "12,500" under an
            // English culture.
            freeTime.text = string.Format("{0:N0}",inboxData.free_coin);
        }
        else
        {
            freeBtn.interactable = false;                     
        }

        
        vedioNum.text = string.Format("{0:N0}",inboxData.video_coin);
        vedioNumCash.text = string.Format("{0:N0}", inboxData.video_cash);

        // video_box_quality is 1-based: quality 1 selects VideoBoxSprites[0].
        VideoBoxImg.sprite = VideoBoxSprites[inboxData.video_box_quality - 1];

        {
			// Same PlayerPrefs seeding and day-change reset as in InitVideo, run here so the box
			// state is also refreshed by claims and countdown expiry.
			int task_limit=PlayerPrefs.GetInt ("VideoTaskLimit", 0);
			string task_date = PlayerPrefs.GetString ("VideoTaskDate",string.Empty);

			if(task_limit==0 || string.IsNullOrEmpty(task_date)==true)
			{
				task_date=GameUtil.ConvertDateTimeString(System.DateTime.Now);
				task_limit=inboxData.video_box_target;

                PlayerPrefs.SetInt("VideoTaskLimit", task_limit);
                PlayerPrefs.SetString("VideoTaskDate", task_date);	
			}
			else
			{
				//判断是否跨天了
				System.DateTime serverDate=GameUtil.GetTime(task_date);
				
				if(serverDate.DayOfYear!=System.DateTime.Now.DayOfYear)
				{
					//重新获取
					task_date=GameUtil.ConvertDateTimeString(System.DateTime.Now);
					task_limit=inboxData.video_box_target;

                    PlayerPrefs.SetInt("VideoTaskLimit", task_limit);
                    PlayerPrefs.SetString("VideoTaskDate", task_date);	
				}				
			}
            //判断是否能领取
            if (inboxData.video_box_receive == true)
            {
                int progress = InterstitialController.OpData.rewardCount + InterstitialController.OpData.interstitialCount;
                //最多前端显示到上限，后续不再显示计数
                progress = (progress <= task_limit) ? progress : task_limit;
                VideoBoxProgressTxt.text = progress + "/" + task_limit;

                float value = (float)progress / (float)task_limit;

                VideoBoxProgress.fillAmount = value;

                VideoBoxNotGet.SetActive(true);
                VideoBoxGot.SetActive(false);
            }
            else
            {
                int progress =task_limit;
                
                VideoBoxProgressTxt.text = progress + "/" + task_limit;
                VideoBoxProgress.fillAmount = 1;
                
                VideoBoxNotGet.SetActive(false);
                VideoBoxGot.SetActive(true);                
            }
        }
        inited=true;
    }

    /// <summary>
    /// 点击免费金币事件
    /// </summary>
    public void OnClickFree()
    {
        // The button is disabled to block repeat taps. OnGetFreeCoin enables it again only once a
        // non-error response arrives; network errors keep retrying with the button off.
        freeBtn.interactable = false;
        UIManager.Instance.PushWindow(UIWindowName.Waiting,false);
        GetFreeCoin();
    }

    void GetFreeCoin()
    {
        // Passes 0 for the free claim; OnVideoOver passes 1 for the coin video and 2 for the cash
        // video.
        HttpNetWork.GetInstance().GetFreecoin(0, OnGetFreeCoin);
    }

    public void OnClickVideoCoin()
    {
        // videoPos records which claim started the flow so ShowVideo and OnVideoOver can route to
        // coin or cash.
        SDKManager.videoPos = "bonus1";

        UIManager.Instance.PushWindow(UIWindowName.Waiting, false);
        HttpNetWork.GetInstance().GetVertificationCode(OnGetVertificationCode);
    }

    public void OnClickVideoCash()
    {
        SDKManager.videoPos = "bonus2";

        UIManager.Instance.PushWindow(UIWindowName.Waiting, false);
        HttpNetWork.GetInstance().GetVertificationCode(OnGetVertificationCode);
    }

    void ShowVideo()
    {
        // Waiting is popped just before the video is shown. Each branch shows the same "main"
        // placement and sends different analytics events.
        if (SDKManager.videoPos == "bonus1")
        {
            UIManager.Instance.PopWindow();

            SDKManager.ShowRewardVideo("main");
            Statistics.GA_DesignEvent("video_coins");
        }
        else if (SDKManager.videoPos == "bonus2")
        {
            UIManager.Instance.PopWindow();

            SDKManager.ShowRewardVideo("main");
            Statistics.GA_DesignEvent("video_cash");
            Statistics.GA_DesignEvent("test_cash");
        }
    }

    void ReClickVideo()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false);
        HttpNetWork.GetInstance().GetVertificationCode(OnGetVertificationCode);
    }

    void OnGetVertificationCode(NetResponse data)
    {
        // On failure Retry calls ReClickVideo, which fetches a new code; on success the code is
        // stored and the video is shown.
        if (data.IsError == true)
        {
            UIManager.Instance.PopWindow();
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (BaseWindow win) =>
            {
                TipsDoubleButtonWindow tipWindow = win as TipsDoubleButtonWindow;
                tipWindow.SetTipInfo(data.Error
                    , LocalizationManager.GetTermTranslation("Retry")
                    , LocalizationManager.GetTermTranslation("Cancel"));

                tipWindow.OnClickLeftButton = ReClickVideo;
                tipWindow.OnClickRightButton = null;
            });
        }
        else
        {
            VertificationCondom json = JsonUtility.FromJson<VertificationCondom>(data.Data);
            HttpNetWork.vertificationCode = json.data.code;

            ShowVideo();
        }
    }

    public void OnVideoOver(object data)
    {
        // Video completions belonging to other screens share this message and are ignored here.
        if (SDKManager.videoPos != "bonus1" && SDKManager.videoPos != "bonus2")
        {
            return;
        }

        // A false payload means the video did not finish, so no reward is requested.
        bool vaule = (bool)data;
        if (!vaule)
        {
            return;
        }

        if (SDKManager.videoPos == "bonus1")
        {
            UIManager.Instance.PushWindow(UIWindowName.Waiting, false);

            Statistics.GA_DesignEvent("video_coins_complete");

            // A new Waiting window covers the reward request; OnGetVideoCoin pops it once a
            // non-error response arrives.
            HttpNetWork.GetInstance().GetFreecoin(1, OnGetVideoCoin);
        }
        else if (SDKManager.videoPos == "bonus2")
        {
            UIManager.Instance.PushWindow(UIWindowName.Waiting, false);

            Statistics.GA_DesignEvent("video_cash_complete");

            HttpNetWork.GetInstance().GetFreecoin(2, OnGetVideoCash);
        }
    }

    /// <summary>
    /// Retry targets called by name through Invoke from the two reward callbacks below.
    /// </summary>
    void GetVideoCoin()
    {
        HttpNetWork.GetInstance().GetFreecoin(1, OnGetVideoCoin);
    }

    void GetVideoCash()
    {
        HttpNetWork.GetInstance().GetFreecoin(2, OnGetVideoCash);
    }


    void OnGetFreeCoin(NetResponse data)
    {
        if (data.IsError == true)
        {            
            // Network errors retry every 0.5 seconds with the Waiting window left open, for as
            // long as the errors continue.
            Invoke("GetFreeCoin", 0.5f);
        }
        else
        {
            freeBtn.interactable = true;
            UIManager.Instance.PopWindow();
            NetBaseData json = JsonUtility.FromJson<NetBaseData>(data.Data);
            // The claim is accepted only when code is "200" and success is "true"; otherwise a
            // Continue tip shows data.Error.
            if (json.code != "200" || json.success !="true")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (BaseWindow win) =>
                {
                    TipsSingleButtonWindow tipWindow = win as TipsSingleButtonWindow;
                    tipWindow.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
                    tipWindow.OnClickButton = null;
                }); 
            }
            else 
            {
                BonusCondom condom = JsonUtility.FromJson<BonusCondom>(data.Data);
                // The coin total is set to the server's current_coin instead of being added
                // locally. The window animates inboxData.free_coin.
                UserData.GetInstance().SetCoin(condom.data.current_coin, false);

                UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, true, (BaseWindow win) =>
                {
                    AddCurrencyWindow addCoinWindow = win as AddCurrencyWindow;
                    addCoinWindow.AddNum = inboxData.free_coin;
                    addCoinWindow.AnimType = CurrencyAnimType.Coin;
                });

                // Restarts the countdown: receive becomes false, reset_time comes from the server
                // and the bonus time is reset, so Init disables the button and Update resumes
                // counting.
                inboxData.receive = false;
                inboxData.reset_time = condom.data.reset_time;
                TimeManager.ServerSetBonusTime();
                Init();
                UserData.GetInstance().bonus = false;
                // Lowers the bonus flag and broadcasts "Msg_InitDot" after the local state is
                // updated.
                UnsafeMsgCenter.Instance.RunListener("Msg_InitDot", null);
            }
        }  
    }

    void OnGetVideoCoin(NetResponse data)
    {
        if (data.IsError == true)
        {
            Invoke("GetVideoCoin", 0.5f);
        }
        else
        {
            UIManager.Instance.PopWindow();
            NetBaseData json = JsonUtility.FromJson<NetBaseData>(data.Data);
            if (json.code != "200" || json.success !="true")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (BaseWindow win) =>
                {
                    TipsSingleButtonWindow tipWindow = win as TipsSingleButtonWindow;
                    tipWindow.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
                    tipWindow.OnClickButton = null;
                });
            }
            else
            {
                BonusCondom condom = JsonUtility.FromJson<BonusCondom>(data.Data);
                // The server's current_coin replaces the local coin total; the window animates
                // inboxData.video_coin.
                UserData.GetInstance().SetCoin(condom.data.current_coin, false);

                UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, true, (BaseWindow win) =>
                {
                    AddCurrencyWindow addCoinWindow = win as AddCurrencyWindow;
                    addCoinWindow.AddNum = inboxData.video_coin;
                    addCoinWindow.AnimType = CurrencyAnimType.Coin;
                });
                UnsafeMsgCenter.Instance.RunListener("Msg_InitDot", null);
                Init();
            }
        } 
    }

    void OnGetVideoCash(NetResponse data)
    {
        if (data.IsError == true)
        {
            Invoke("GetVideoCash", 0.5f);
        }
        else
        {
            UIManager.Instance.PopWindow();
            NetBaseData json = JsonUtility.FromJson<NetBaseData>(data.Data);
            if (json.code != "200" || json.success !="true")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton,false, false, (BaseWindow win) =>
                {
                    TipsSingleButtonWindow tipWindow = win as TipsSingleButtonWindow;
                    tipWindow.SetTipInfo(data.Error, "Continue");
                    tipWindow.OnClickButton = null;
                });
            }
            else
            {
                BonusCondom condom = JsonUtility.FromJson<BonusCondom>(data.Data);
                // The server's current_cash replaces the local cash total; the analytics source
                // event and the window both use inboxData.video_cash.
                UserData.GetInstance().SetCash(condom.data.current_cash, false);

                GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "cash", inboxData.video_cash, "cashItem", "video");

                UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, true, (BaseWindow win) =>
                {
                    AddCurrencyWindow addCoinWindow = win as AddCurrencyWindow;
                    addCoinWindow.AddNum = inboxData.video_cash;
                    addCoinWindow.AnimType = CurrencyAnimType.Cash;
                });
                UnsafeMsgCenter.Instance.RunListener("Msg_InitDot", null);
                Init();
            }
        }
    }
}
