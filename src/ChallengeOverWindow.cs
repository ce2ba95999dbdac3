/*
 * Shows the end-of-match result for a one-versus-one game. It writes both players' set totals from
 * OneVsOneGameConfig, slides the two player panels and the score board in, marks the winner or a
 * draw, and fades in a bubble when the local player did not lose. Input is blocked from OnEnter
 * until OnDidEnter and again on pause or exit, and OnDidExit removes the window from UIManager.
 * Back clears the opponent record and pushes a Loading window whose callback builds the Menu
 * prefab aimed at Home. Share uploads the local record, and a "200" reply shares the returned
 * challenge id through Facebook when logged in, or through the normal share otherwise.
 */
using DG.Tweening;
using Facebook.Unity;
using GameAnalyticsSDK;
using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChallengeOverWindow : BaseWindow
{
    /// <summary>
    /// Local player's panel. EnterAnimatoion pushes it one screen width left and then bounces it to
    /// x = -248.
    /// </summary>
    [SerializeField]
    private RectTransform selfBg;
    [SerializeField]
    private RectTransform oppBg;
    /// <summary>
    /// Scaled to zero on entry. Only DoBubbleAnim activates it, and only when Player1WonSet is at
    /// least Player2WonSet.
    /// </summary>
    [SerializeField]
    private RectTransform bubble;
    [SerializeField]
    private Text selfScore;
    [SerializeField]
    private Text oppScore;
    /// <summary>
    /// Win markers. DOwinAnim activates at most one of selfWin and oppWin and plays win_scale_anim
    /// on it.
    /// </summary>
    [SerializeField]
    private GameObject selfWin;
    [SerializeField]
    private GameObject oppWin;    
    [SerializeField]
    private RectTransform scoreBg;
    [SerializeField]
    private RectTransform back;
    /// <summary>
    /// Activated only on a tie, and grown from scale zero.
    /// </summary>
    [SerializeField]
    private RectTransform draw;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        Init();
        SDKManager.SetChallengeEnable(true);
    }

    void Update()
    {

    }

    public override void OnEnter()
    {
        // Blocks clicks until OnDidEnter, so Back cannot fire mid-animation. OnBack checks this
        // same flag.
        canvasGroup.interactable = false;
    }

    /// <summary>
    /// Offsets every element from its laid-out spot, then tweens each one to a fixed target, so the
    /// coded targets decide the final positions. Timeline: the panels bounce for 0.8 s, the score
    /// board starts at 0.7 s, the result and back button start at 1.2 s, and the coroutine ends at
    /// 1.6 s. The bubble is scheduled 0.66 s after 1.2 s, so it fades in from about 1.86 s to 2.16
    /// s, after this coroutine has finished.
    /// </summary>
    public override IEnumerator EnterAnimatoion()
    {        
        canvasGroup.alpha = 1;
        // The -= is relative, so the start point is the layout position minus Screen.width. For
        // example, on a 1080-pixel-wide screen a panel laid out at x = -248 starts at -1328.
        selfBg.anchoredPosition -= new Vector2(Screen.width,0);
        oppBg.anchoredPosition += new Vector2(Screen.width, 0);
        draw.localScale = Vector3.zero;
        // The score board starts 500 units low and transparent, then rises and fades in together.
        scoreBg.anchoredPosition -= new Vector2(0, 500);
        CanvasGroup scoreBgCanvas = scoreBg.GetComponent<CanvasGroup>();
        scoreBgCanvas.alpha = 0;
        back.anchoredPosition -= new Vector2(0,500);
        CanvasGroup backCanvas = scoreBg.GetComponent<CanvasGroup>();
        backCanvas.alpha = 0;
        bubble.localScale = Vector3.zero;
        //背景进场
        selfBg.DOAnchorPosX(-248, 0.8f).SetEase(Ease.OutBounce);
        oppBg.DOAnchorPosX(248, 0.8f).SetEase(Ease.OutBounce);

        // Waits 0.7 s, slightly less than the 0.8 s bounce, so the score board starts moving while
        // the panels are still settling.
        yield return new WaitForSeconds(0.7f);
        //计分板进场
        scoreBg.DOAnchorPosY(-312, 0.6f).SetEase(Ease.OutSine);
        scoreBgCanvas.DOFade(1, 0.6f).SetEase(Ease.InSine);
        yield return new WaitForSeconds(0.5f);
        //胜平败Draw        
        DOwinAnim();
        back.DOAnchorPosY(147, 0.4f).SetEase(Ease.OutSine);
        backCanvas.DOFade(1, 0.4f).SetEase(Ease.InSine);
        yield return new WaitForSeconds(0.4f);
    }

    /// <summary>
    /// Compares the set counts. A higher Player1WonSet shows selfWin, a higher Player2WonSet shows
    /// oppWin, and equal counts hide both and scale draw in over 0.3 s. For example, 3 vs 1 plays
    /// the win animation on selfWin, and 2 vs 2 shows draw.
    /// </summary>
    public void DOwinAnim()
    {        
        if (OneVsOneGameConfig.Player1WonSet > OneVsOneGameConfig.Player2WonSet)
        {
            selfWin.SetActive(true);
            oppWin.SetActive(false);            
            selfWin.GetComponent<Animator>().Play("win_scale_anim");
            
        }
        else if (OneVsOneGameConfig.Player1WonSet < OneVsOneGameConfig.Player2WonSet)
        {
            selfWin.SetActive(false);
            oppWin.SetActive(true);
            oppWin.GetComponent<Animator>().Play("win_scale_anim");
        }
        else
        {
            selfWin.SetActive(false);
            oppWin.SetActive(false);            
            draw.gameObject.SetActive(true);
            draw.DOScale(1, 0.3f).SetEase(Ease.OutBack);
        }
        // Invoke finds the method by its string name, so this text must match DoBubbleAnim
        // exactly. It runs after 0.66 s whichever branch was taken.
        Invoke("DoBubbleAnim",0.66f);
    }

    /// <summary>
    /// Acts on a win or a draw (e.g. 3–1 or 2–2, but not 1–3) by activating the bubble and fading
    /// its CanvasGroup from 0 to 1 over 0.3 s. On a loss it does nothing.
    /// </summary>
    public void DoBubbleAnim()
    {

        if (OneVsOneGameConfig.Player1WonSet >= OneVsOneGameConfig.Player2WonSet)
        {
            bubble.gameObject.SetActive(true);
            CanvasGroup bubbleGroup = bubble.GetComponent<CanvasGroup>();
            bubbleGroup.alpha = 0;
            bubbleGroup.DOFade(1, 0.3f).SetEase(Ease.Linear);
        }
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
        // Yielding WaitForCompletion keeps this coroutine alive until the 0.3 s fade has ended.
        yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        // Ignores a back request while input is blocked, that is, during the enter or exit
        // animations or while paused.
        if (canvasGroup.interactable)
        {
            OnClickBack();
        }
    }

    /// <summary>
    /// Writes the raw set counts as text. It is called once, from Start.
    /// </summary>
    private void Init()
    {        
        selfScore.text = OneVsOneGameConfig.Player1WonSet.ToString();
        oppScore.text = OneVsOneGameConfig.Player2WonSet.ToString();
    }

    public void OnClickBack()
    {
        // OnClickShare passes this field to ConvertToDataPvpData, so after this line it holds
        // null.
        OneVsOneGameConfig.oppRecordData = null;
        UIManager.Instance.PopWindow();
        // Pops this window first, then pushes Loading. The callback instantiates the Menu prefab
        // under ManagerScene.CurScene and tells it to open Home. SetParent with false keeps the
        // prefab's local layout instead of its world position.
        UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, win =>
        {
            ManagerScene.CurSceneController = Object.Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
            ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.Home;
        });
    }

    /// <summary>
    /// The opponent record is converted before UploadShareResult serialises selfRecordData with
    /// LitJson.
    /// </summary>
    public void OnClickShare()
    {
        OneVsOneGameConfig.ConvertToDataPvpData(OneVsOneGameConfig.oppRecordData);
        UploadShareResult();
    }

    private void UploadShareResult()
    {
        // A Waiting window covers the screen during the request. Both branches of OnUploaded pop
        // it before doing anything else.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        HttpNetWork.GetInstance().UploadShareData(LitJson.JsonMapper.ToJson(OneVsOneGameConfig.selfRecordData), OnUploaded);
    }

    /// <summary>
    /// Two failure levels are handled: a transport error (IsError), and a parsed reply whose code
    /// is not the string "200". Both show a Cancel/Retry dialog whose right button calls
    /// UploadShareResult again, and each retry pushes a new Waiting window. Only a "200" reply
    /// passes challenge_id on to UploadSuccess.
    /// </summary>
    private void OnUploaded(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow();
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, win =>
            {
                TipsDoubleButtonWindow tip = (TipsDoubleButtonWindow)win;
                tip.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Retry"));
                tip.OnClickRightButton = delegate ()
                {
                    UploadShareResult();
                };
            });
        }
        else
        {
            UIManager.Instance.PopWindow();
            // data.Data is parsed with Unity's JsonUtility, and code is then compared as a string.
            UploadChallengeWrapper wrapper = JsonUtility.FromJson<UploadChallengeWrapper>(data.Data);
            if (wrapper.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, win =>
                {
                    TipsDoubleButtonWindow tip = (TipsDoubleButtonWindow)win;
                    tip.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Retry"));
                    tip.OnClickRightButton = delegate ()
                    {
                        UploadShareResult();
                    };
                });
            }
            else
            {
                UploadSuccess(wrapper.data.challenge_id);
            }
        }
    }

    /// <summary>
    /// Sends the share analytics event, then uses the Facebook share when the SDK reports a
    /// logged-in user and the platform share otherwise.
    /// </summary>
    private void UploadSuccess(string code)
    {
        Statistics.GA_DesignEvent("data_pvp_share");
        if (FB.IsLoggedIn)
        {
            FBShare(code);
        }
        else
        {
            NormalShare(code);
        }
    }

    public void NormalShare(string code)
    {
        Statistics.GA_DesignEvent("share_challenge_Normal");
        string tex3 = LocalizationManager.GetTermTranslation("Who will compete with me!");
        // Appends race_id (the uploaded challenge id) and user_id to challenge_deeplink with &, so
        // the deeplink is expected to already carry a query string. For example, a deeplink ending
        // in ?a=1 with code 77 and user 5 becomes ?a=1&race_id=77&user_id=5.
        SDKManager.ShareNormal(UserData.GetInstance().challenge_deeplink + "&race_id=" + code + "&user_id=" + UserData.GetInstance().user_id, tex3, LocalizationManager.GetTermTranslation("Hit the bullseye, who can beat me in the \"Archery Elite™\"!"));
    }

    /// <summary>
    /// Builds the same link and texts as NormalShare, but passes FBShareResult to receive the
    /// outcome.
    /// </summary>
    public void FBShare(string code)
    {
        Statistics.GA_DesignEvent("share_challenge_FB");
        string tex3 = LocalizationManager.GetTermTranslation("Who will compete with me!");
        // SDKManager.Share(url, subject, message, callback)
        SDKManager.Share(UserData.GetInstance().challenge_deeplink + "&race_id=" + code + "&user_id=" + UserData.GetInstance().user_id, tex3, LocalizationManager.GetTermTranslation("Hit the bullseye, who can beat me in the \"Archery Elite™\"!"), FBShareResult);
    }

    /// <summary>
    /// Counts the share as complete only when the error text is empty or null and the user did not
    /// cancel. It then sends one GameAnalytics design event and one Adjust event.
    /// </summary>
    private void FBShareResult(IShareResult res)
    {
        if (string.IsNullOrEmpty(res.Error) && !res.Cancelled)
        {
            GameAnalytics.NewDesignEvent("share_challenge_complete");
            Statistics.Adjust_Event("3akbdi");
        }
    }

    /// <summary>
    /// Starts the reward chain: fetch a verification code, keep it in
    /// HttpNetWork.vertificationCode, then request the share reward with it.
    /// </summary>
    private void OnShareSuccess()
    {        
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        HttpNetWork.GetInstance().GetVertificationCode(OnGetShareVertificationCode);
    }

    private void OnGetShareVertificationCode(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow();
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, win =>
            {
                TipsDoubleButtonWindow tip = (TipsDoubleButtonWindow)win;
                // In these dialogs the left button is Retry and the right is Cancel (its handler
                // cleared), which is the reverse of the upload dialogs.
                tip.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                tip.OnClickLeftButton = delegate ()
                {
                    OnShareSuccess();
                };
                tip.OnClickRightButton = null;
            });
        }
        else
        {            
            VertificationData vData = JsonUtility.FromJson<VertificationCondom>(data.Data).data;
            // Stored in a static field so that ReGetSahreReward can repeat the reward request with
            // the same code instead of fetching a new one.
            HttpNetWork.vertificationCode = vData.code;
            HttpNetWork.GetInstance().ShareReward(HttpNetWork.vertificationCode, OnGetShareReward);
        }
    }

    private void ReGetSahreReward()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        HttpNetWork.GetInstance().ShareReward(HttpNetWork.vertificationCode, OnGetShareReward);
    }

    /// <summary>
    /// Handles failures the same way as OnGetShareVertificationCode. A transport error or a
    /// non-"200" code both offer Retry on the left, which reruns only the reward request through
    /// ReGetSahreReward.
    /// </summary>
    private void OnGetShareReward(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow();
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, win =>
            {
                TipsDoubleButtonWindow tip = (TipsDoubleButtonWindow)win;
                tip.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                tip.OnClickLeftButton = delegate ()
                {
                    ReGetSahreReward();
                };
                tip.OnClickRightButton = null;
            });
        }
        else
        {
            UIManager.Instance.PopWindow();
            CoinShopCondom condom = JsonUtility.FromJson<CoinShopCondom>(data.Data);            
            if (condom.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, win =>
                {
                    TipsDoubleButtonWindow tip = (TipsDoubleButtonWindow)win;
                    tip.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                    tip.OnClickLeftButton = delegate ()
                    {
                        ReGetSahreReward();
                    };
                    tip.OnClickRightButton = null;
                });
            }
            else
            {                
                // On success the share_receive flag is cleared, share_reward is added to cash, and
                // AddCurrency animates that amount. For example, 1,000 cash with a share_reward of
                // 50 leaves 1,050.
                UserData.GetInstance().share_receive = false;
                UserData.GetInstance().SetCash(UserData.GetInstance().GetCash() + UserData.GetInstance().share_reward);
                UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, true, win =>
                {
                    AddCurrencyWindow aw = (AddCurrencyWindow)win;
                    aw.AnimType = CurrencyAnimType.Cash;
                    aw.AddNum = UserData.GetInstance().share_reward;                    
                });
            }
        }
    }
}
