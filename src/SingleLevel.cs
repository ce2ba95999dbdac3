/*
 * Shows one level button on the single-player map: its number, locked or video-unlock state,
 * current marker and earned stars, all taken from GameData, UserData and ad availability. Level
 * must be set before Start, because Start caches the Image components that Init uses. Tapping an
 * unlocked level opens its info window; tapping a video-locked one starts a rewarded video.
 */
using UnityEngine;
using UnityEngine.UI;

// 单机地图关卡
public class SingleLevel : MonoBehaviour
{
    [SerializeField]
    private Text levelTxt;
    [SerializeField]
    private GameObject current;
    [SerializeField]
    private GameObject locked;
    public GameObject videoLocked;
    [SerializeField]
    private GameObject star1;
    [SerializeField]
    private GameObject star2;
    [SerializeField]
    private GameObject star3;

    [SerializeField]
    private Sprite special;

    private Image self;
    private Image lockImg;
    private Image videoImg;

    public int Level { get; set; }
    private int MaxLevel = ProjectConst.MaxLevels;

    void Start()
    {
        self = GetComponent<Image>();
        lockImg = locked.GetComponent<Image>();
        videoImg = videoLocked.GetComponent<Image>();

        Init();
    }
    
    void Update()
    {
        
    }

    /// <summary>
    /// Re-checks only the video lock, marking the level after the newest one as video-unlockable
    /// when logged in and an ad is ready. It also hides the current marker and stars.
    /// </summary>
    public void InitVideo()
    {
        int newestLevel = GameData.GetNewstLevel();

        if (HttpNetWork.isLogin && Level == newestLevel + 1 && SDKManager.IsRewardADAvailable("start"))
        {
            videoLocked.SetActive(true);
            locked.SetActive(false);
        }
        else
        {
            locked.SetActive(true);
            videoLocked.SetActive(false);
        }

        current.SetActive(false);
        star1.SetActive(false);
        star2.SetActive(false);
        star3.SetActive(false);
    }

    public void Init()
    {
        int newestLevel = GameData.GetNewstLevel();
        levelTxt.text = Level.ToString();

        // Every fifth level (5, 10, 15...) uses the special sprite for the button and both lock
        // overlays.
        if (Level % 5 == 0)
        {
            self.sprite = special;
            lockImg.sprite = special;
            videoImg.sprite = special;
        }
        // 解锁了的状态
        if (GameData.GetInstance().IsLevelUnlock(Level)) 
        {
            locked.SetActive(false);
            videoLocked.SetActive(false);
            // The newest unlocked level shows the current marker without stars, except at
            // MaxLevel, where its stars are shown instead.
            if (GameData.GetNewstLevel() == Level && Level != MaxLevel)
            {
                current.SetActive(true);
                star1.SetActive(false); star2.SetActive(false); star3.SetActive(false);
            }
            else
            {
                current.SetActive(false);

                LevelData data = GameData.GetInstance().GetLevelData(Level);
                // Any star value other than 1, 2 or 3 shows no stars.
                if (data.Star == 1)
                {
                    star1.SetActive(true); star2.SetActive(false); star3.SetActive(false);
                }
                else if (data.Star == 2)
                {
                    star1.SetActive(true); star2.SetActive(true); star3.SetActive(false);
                }
                else if (data.Star == 3)
                {
                    star1.SetActive(true); star2.SetActive(true); star3.SetActive(true);
                }
                else
                {
                    star1.SetActive(false); star2.SetActive(false); star3.SetActive(false);
                }
            }
        }
        else // 未解锁
        {
            // Only the one level right after the newest can be video-unlocked. That needs a login,
            // an available ad and UserData.map_ad.
            if (HttpNetWork.isLogin && Level == newestLevel + 1 && SDKManager.IsRewardADAvailable("start") && UserData.GetInstance().map_ad)
            {
                videoLocked.SetActive(true);
                locked.SetActive(false);
            }
            else
            {
                locked.SetActive(true);
                videoLocked.SetActive(false);
            }

            current.SetActive(false);
            star1.SetActive(false);  star2.SetActive(false); star3.SetActive(false);
        }
    }

    /// <summary>
    /// A locked level with no video option does nothing. The video path records videoPos as
    /// "unlockLevel" before showing the ad.
    /// </summary>
    public void OnClickSelf()
    {
        bool isUnlock = GameData.GetInstance().IsLevelUnlock(Level);
        if (isUnlock)
        {
            UIManager.Instance.PushWindow(UIWindowName.LevelInfo, false, false, (BaseWindow win) =>
            {
                LevelInfoWindow w = (LevelInfoWindow)win;
                w.Level = Level;
            });
        }
        else if (videoLocked.activeSelf)
        {
            Statistics.GA_DesignEvent("single_video");
            SDKManager.videoPos = "unlockLevel";
            SDKManager.ShowRewardVideo("start");
        }
    }
}
