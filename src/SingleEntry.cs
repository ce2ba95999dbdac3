/*
 * Drives one arena entry cell on the home screen: Init fills the fee, prize and name from
 * EntryData, and InitVideo sets the free-join video button from login state, ad availability and,
 * for entry 2, a cooldown. The video state is rebuilt on enable, on the home-resume and
 * video-state messages, and when Update sees the entry 2 cooldown run out. Clicking the cell, the
 * search button or the video button is ignored while the shared clickedVideo flag is set, and the
 * entry buttons stay disabled after a click until OnEnable runs again.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using I2.Loc;

public class SingleEntry : MonoBehaviour
{
    public EntryData Data { set; get; }

    [SerializeField]
    private Text Fee;
    [SerializeField]
    private Text Prize;
    [SerializeField]
    private Button self;
    [SerializeField]
    private Text arenaName;
    [SerializeField]
    private Button video;
    [SerializeField]
    private GameObject videoAble;
    [SerializeField]
    private Text videoTxt;
    [SerializeField]
    private Animator videoAnim;
    [SerializeField]
    private Image entryImg;
    [SerializeField]
    private GameObject videoBg;

    /// <summary>
    /// Shared by every entry cell, so one video click blocks clicks on all of them; only
    /// OnClickVideo here sets it.
    /// </summary>
    public static bool clickedVideo;
    private float counter;

    void Awake()
    {
        LocalizationManager.OnLocalizeEvent += OnLocalized;
        UnsafeMsgCenter.Instance.Register("Msg_HomeResume", InitVideo);
        UnsafeMsgCenter.Instance.Register("Msg_VideoStateChange", InitVideo);
    }
    void OnDestroy()
    {
        // Undoes each subscription made in Awake, so that events do not reach a destroyed cell.
        LocalizationManager.OnLocalizeEvent -= OnLocalized;
        UnsafeMsgCenter.Instance.Remove("Msg_HomeResume", InitVideo);
        UnsafeMsgCenter.Instance.Remove("Msg_VideoStateChange", InitVideo);
    }
    void Start()
    {
        if (!HttpNetWork.isLogin)
        {
            // Without a login, the entry image is drawn gray through a UI/Gray shader material.
            var mat = new Material(Shader.Find("UI/Gray"));
            mat.SetFloat("_UseUIGrayScale", 1f);
            entryImg.material = mat;
        }
    }
    void OnEnable()
    {
        InitVideo();
        if (self != null)
            self.interactable = true;
    }
    void InitVideo(object data = null)
    {
        // When ads are not to be shown, the video background is hidden and the button is left as
        // it is.
        if (!SDKManager.GetInstance().ShouldShowAD())
        {
            if (videoBg != null)
                videoBg.SetActive(false);
            return;
        }
        if (HttpNetWork.isLogin)
        {
            if (video != null && Data != null)
            {
                // Entry 1 depends only on ad availability. Entry 2 first checks its free-match
                // cooldown, and other ids leave the button unchanged.
                if (Data.id == 1)
                {
                    if (SDKManager.IsRewardADAvailable("home"))
                    {
                        video.interactable = true;
                        videoAble.SetActive(true);
                        videoTxt.text = LocalizationManager.GetTermTranslation("FREE JOIN");
                        videoAnim.speed = 1;
                        videoAnim.Play("SlotScale_anim", 0, 0);
                    }
                    else
                    {
                        video.interactable = false;
                        videoAble.SetActive(false);
                        videoTxt.text = LocalizationManager.GetTermTranslation("Videon in loading");
                        videoAnim.speed = 0;
                        videoAnim.Play("SlotScale_anim", 0, 0);
                    }
                }
                else if (Data.id == 2)
                {
                    // Remaining cooldown rounded up: a cooldown of 60 with 59.2 elapsed gives
                    // Ceiling(0.8) = 1, so it still counts down.
                    int leftTime = (int)Math.Ceiling(UserData.GetInstance().freeMatchCoolDown - TimeManager.GetFreeMatchThroughTime());
                    if (leftTime > 0)
                    {
                        // The label is left for Update, which writes the countdown every frame.
                        video.interactable = false;
                        videoAble.SetActive(false);
                        videoAnim.speed = 0;
                        videoAnim.Play("SlotScale_anim", 0, 0);
                    }
                    else if (SDKManager.IsRewardADAvailable("home"))
                    {
                        video.interactable = true;
                        videoAble.SetActive(true);
                        videoTxt.text = LocalizationManager.GetTermTranslation("FREE JOIN");
                        videoAnim.speed = 1;
                        videoAnim.Play("SlotScale_anim", 0, 0);
                    }
                    else
                    {
                        video.interactable = false;
                        videoAble.SetActive(false);
                        videoTxt.text = LocalizationManager.GetTermTranslation("Videon in loading");
                        videoAnim.speed = 0;
                        videoAnim.Play("SlotScale_anim", 0, 0);
                    }
                }
            }
        }
        else
        {
            if (video != null)
            {
                video.interactable = false;
                videoAble.SetActive(false);
                videoTxt.text = LocalizationManager.GetTermTranslation("Videon in loading");
                videoAnim.speed = 0;
                videoAnim.Play("SlotScale_anim", 0, 0);
            }
        }
    }
    void Update()
    {
        if (Data == null)
            return;
        if (!SDKManager.GetInstance().ShouldShowAD())
            return;
        if (Data.id == 2)
        {
            // A cooldown of 0 means none is running, so after the reset below this block is
            // skipped.
            if (UserData.GetInstance().freeMatchCoolDown > 0)
            {
                int leftTime = (int)Math.Ceiling(UserData.GetInstance().freeMatchCoolDown - TimeManager.GetFreeMatchThroughTime());
                if (leftTime > 0)
                {
                    videoTxt.text = GameUtil.ConvertToTimeStr(leftTime);
                }
                else
                {
                    // Clears the cooldown once it has run out and rebuilds the button, which can
                    // then offer a free join.
                    UserData.GetInstance().freeMatchCoolDown = 0;
                    InitVideo();
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the texts when the language changes. Prize is only a number and is not touched;
    /// before Init only the fee label is set.
    /// </summary>
    private void OnLocalized()
    {
        if (Data == null)
        {
            Fee.text = LocalizationManager.GetTermTranslation("ENTRY FEE:");
        }
        else
        {
            // N0 gives thousands separators and no decimals, so a fee of 10000 shows as 10,000
            // under an English culture.
            Fee.text = LocalizationManager.GetTermTranslation("ENTRY FEE:") + $"{Data.fee:N0}";
            arenaName.text = LocalizationManager.GetTermTranslation(Data.name);
        }
    }
    public void Init(EntryData data)
    {
        Data = data;
        Fee.text = LocalizationManager.GetTermTranslation("ENTRY FEE:") + $"{Data.fee:N0}";
        Prize.text = $"{Data.price:N0}";
        arenaName.text = LocalizationManager.GetTermTranslation(Data.name);
        self.interactable = true;
        InitVideo();
    }

    public void OnClickSelf()
    {
        if (Data == null)
        {
            // With a login but no data, the click does nothing.
            if (HttpNetWork.isLogin)
            {

            }
            else
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, win =>
                {
                    TipsDoubleButtonWindow tip = win as TipsDoubleButtonWindow;
                    tip.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"),
                    LocalizationManager.GetTermTranslation("Login"), LocalizationManager.GetTermTranslation("Cancel"));
                    tip.OnClickLeftButton = OnClickLogin;
                });
            }
        }
        else
        {
            if (!clickedVideo)
            {
                // Disabled until OnEnable re-enables it, to stop repeated clicks. Short of the fee no
                // match opens, so the arena is made usable again at once.
                self.interactable = false;
                if (video != null)
                    video.interactable = false;
                UnsafeMsgCenter.Instance.RunListener("Msg_ClickEntryCell", Data.id);
                if (Data.fee > UserData.GetInstance().GetCoin())
                    OnEnable();
            }
        }
    }

    public void OnClickWIFI()
    {
        if (!clickedVideo)
        {
            if (Data != null)
            {
                self.interactable = false;
                if (video != null)
                    video.interactable = false;
                // Records the chosen entry in static fields before the windows down to Bg are
                // popped and HomeSearch is pushed.
                HomeGamePanel.lastIndex = Data.id;
                OneVsOneGameConfig.curEntry = Data;
                UIManager.Instance.PopWindowUtil(UIWindowName.Bg, true);
                UIManager.Instance.PushWindow(UIWindowName.HomeSearch);
            }
        }
    }
    public void OnClickVideo()
    {
        if (clickedVideo)
            return;
        if (Data == null)
        {
            if (HttpNetWork.isLogin)
            {
            }
            else
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, win =>
                {
                    TipsDoubleButtonWindow tip = win as TipsDoubleButtonWindow;
                    tip.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"),
                     LocalizationManager.GetTermTranslation("Login"), LocalizationManager.GetTermTranslation("Cancel"));
                    tip.OnClickLeftButton = OnClickLogin;
                });
            }
        }
        else
        {
            // Each arena has its own video position tag and analytics event; both play from the
            // "home" placement, and other ids do nothing.
            if (Data.id == 1)
            {
                clickedVideo = true;
                SDKManager.videoPos = "video_arena1";
                SDKManager.ShowRewardVideo("home");
                GameAnalytics.NewDesignEvent("video_arena1");
            }
            else if (Data.id == 2)
            {
                clickedVideo = true;
                SDKManager.videoPos = "video_arena2";
                SDKManager.ShowRewardVideo("home");
                GameAnalytics.NewDesignEvent("video_arena2");
            }
        }
    }
    public void OnClickLogin()
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_ReLogin", null);
    }
}
