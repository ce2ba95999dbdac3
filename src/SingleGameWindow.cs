/*
 * Runs the in-game HUD for a single-player round: it shows the arrow and bull counts, task stars,
 * the wind and score pop-up animations, the aim item button and the aiming reticle. Almost all
 * updates arrive as UnsafeMsgCenter messages registered in Awake and removed in OnDidExit, and
 * they read their values from SingleGameConfig rather than from the message data. Both pop-up
 * animations chain DOTween callbacks and end by broadcasting a message (Msg_WindAnimOver,
 * Msg_CameraGoBack) that other code waits on. The window lifecycle keeps the canvas
 * non-interactive while it fades in or out.
 */
using DG.Tweening;
using I2.Loc;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// 游戏界面
public class SingleGameWindow : BaseWindow
{
    [SerializeField]
    private Text arrowNum;
    [SerializeField]
    private Text bullNum;

    [SerializeField]
    private GameObject aim;
    [SerializeField]
    private GameObject aimInuse;
    [SerializeField]
    private GameObject aimCanbuy;
    [SerializeField]
    private GameObject pause;

    [SerializeField]
    private RectTransform tipRoot;
    [SerializeField]
    private GameObject tipPrefab;

    [SerializeField]
    private GameObject windAnimObj;
    [SerializeField]
    private RectTransform windAnimTrans;
    [SerializeField]
    private RectTransform windAnimArrowTrans;
    [SerializeField]
    private Text windText;

    [SerializeField]
    private GameObject scoreAnimObj;
    [SerializeField]
    private GameObject scoreBot;
    [SerializeField]
    private RectTransform scoreAnimTrans;
    [SerializeField]
    private Image scoreImg;

    [SerializeField]
    private GameObject[] stars;

    [SerializeField]
    private RectTransform zhunxing;
    [SerializeField]
    private SkeletonGraphic zhunxingAnim;

    [SerializeField]
    private GameObject detailBg;
    [SerializeField]
    private Text task1;
    [SerializeField]
    private Text task2;
    [SerializeField]
    private Text task3;
    [SerializeField]
    private Text task1Num;
    [SerializeField]
    private Text task2Num;
    [SerializeField]
    private Text task3Num;

    /// <summary>
    /// Each handler registered here is removed in OnDidExit with the same name and delegate, so
    /// both lists must be edited together. Msg_ArrowNum and Msg_HitNum both refresh the same label.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        UnsafeMsgCenter.Instance.Register("Msg_ShowWindAnim", ShowWindAnim);
        UnsafeMsgCenter.Instance.Register("Msg_ShowScoreAnim", ShowScoreAnim);
        UnsafeMsgCenter.Instance.Register("Msg_ArrowNum", OnArrowChange);
        UnsafeMsgCenter.Instance.Register("Msg_HitNum", OnArrowChange);
        UnsafeMsgCenter.Instance.Register("Msg_BullNum", OnBullChange);
        UnsafeMsgCenter.Instance.Register("Msg_TaskComplte", OnTaskComplete);
        UnsafeMsgCenter.Instance.Register("Msg_EnablePasue", OnEnablePause);
        UnsafeMsgCenter.Instance.Register("Msg_RetryUI", Init);
        UnsafeMsgCenter.Instance.Register("Msg_ChangeAim", OnChangeAim);
        UnsafeMsgCenter.Instance.Register("Msg_AimPos", OnAimPos);
        UnsafeMsgCenter.Instance.Register("Msg_DisableAim", OnDisableAim);
        UnsafeMsgCenter.Instance.Register("Msg_EnableAimItem", OnEnableAimItem);
    }

    /// <summary>
    /// Init fills the HUD once at start; Msg_RetryUI calls it again to reset the same state for a
    /// retry.
    /// </summary>
    public override void Start()
    {
        base.Start();
        Init();
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Input stays off until the fade-in ends and OnDidEnter turns it back on.
    /// </summary>
    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    /// <summary>
    /// Alpha is forced to 0 first so the 0.3 s linear fade always starts from invisible.
    /// </summary>
    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0f;
        yield return canvasGroup.DOFade(1f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    /// <summary>
    /// Msg_GameUIEnter is sent only after the fade-in, so listeners start once the HUD is visible
    /// and usable.
    /// </summary>
    public override void OnDidEnter()
    {
        canvasGroup.interactable = true;

        UnsafeMsgCenter.Instance.RunListener("Msg_GameUIEnter", null);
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
        yield return canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    /// <summary>
    /// Unregisters every handler before the window is removed, so messages sent later do not reach
    /// this destroyed window.
    /// </summary>
    public override void OnDidExit()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_ShowWindAnim", ShowWindAnim);
        UnsafeMsgCenter.Instance.Remove("Msg_ShowScoreAnim", ShowScoreAnim);
        UnsafeMsgCenter.Instance.Remove("Msg_ArrowNum", OnArrowChange);
        UnsafeMsgCenter.Instance.Remove("Msg_HitNum", OnArrowChange);
        UnsafeMsgCenter.Instance.Remove("Msg_BullNum", OnBullChange);
        UnsafeMsgCenter.Instance.Remove("Msg_TaskComplte", OnTaskComplete);
        UnsafeMsgCenter.Instance.Remove("Msg_EnablePasue", OnEnablePause);
        UnsafeMsgCenter.Instance.Remove("Msg_RetryUI", Init);
        UnsafeMsgCenter.Instance.Remove("Msg_ChangeAim", OnChangeAim);
        UnsafeMsgCenter.Instance.Remove("Msg_AimPos", OnAimPos);
        UnsafeMsgCenter.Instance.Remove("Msg_DisableAim", OnDisableAim);
        UnsafeMsgCenter.Instance.Remove("Msg_EnableAimItem", OnEnableAimItem);

        UIManager.Instance.RemoveWindow(WindowName);
    }

    /// <summary>
    /// The back key opens the pause dialog only while the HUD accepts input and the pause button is
    /// shown; during fades, while paused, or after OnEnablePause(false) it does nothing.
    /// </summary>
    public override void OnBack()
    { 
        if (canvasGroup.interactable && pause.activeInHierarchy)
        {
            OnClickPause();
        }
    }

    /// <summary>
    /// With no wind the banner is hidden and Msg_WindAnimOver is still sent at once, so code
    /// waiting for that message continues either way.
    /// </summary>
    private void ShowWindAnim(object data = null)
    {
        if (SingleGameConfig.GetInstance().Wind <= 0f)
        {
            windAnimObj.SetActive(false);            
            UnsafeMsgCenter.Instance.RunListener("Msg_WindAnimOver", null);
            return;
        }

        windAnimObj.SetActive(true);
        // The value is shown with one decimal, e.g. a wind of 2.46 displays as the translated term
        // followed by " 2.5".
        windText.text = LocalizationManager.GetTermTranslation("WIND") + string.Format(" {0:F1}", SingleGameConfig.GetInstance().Wind);

        // Anchored at the top centre, 665 units down, for the first stage of the animation.
        windAnimTrans.anchorMax = new Vector2(0.5f, 1f);
        windAnimTrans.anchorMin = new Vector2(0.5f, 1f);
        windAnimTrans.anchoredPosition = new Vector2(0f, -665f);

        // WindDir 1 starts the arrow 240 units to the left facing normally; any other value starts
        // it 240 to the right, mirrored by a -1 x scale. Both then slide to x 0 in 0.5 s.
        if (SingleGameConfig.GetInstance().WindDir == 1)
        {
            windAnimArrowTrans.localScale = Vector3.one;
            windAnimArrowTrans.anchoredPosition = new Vector2(-240f, -17f);
        }
        else
        {
            windAnimArrowTrans.localScale = new Vector3(-1f, 1f, 1f);
            windAnimArrowTrans.anchoredPosition = new Vector2(240f, -17f);
        }
        windAnimArrowTrans.DOAnchorPosX(0f, 0.5f).SetEase(Ease.OutSine).OnComplete(() => {

            // Re-anchors to the top-left corner and sets x to half the screen width, so the final
            // move to (107, -312) is measured from that corner.
            windAnimTrans.anchorMax = new Vector2(0f, 1f);
            windAnimTrans.anchorMin = new Vector2(0f, 1f);
            windAnimTrans.anchoredPosition = new Vector2(Screen.width * 0.5f, -665f);

            // Scales to 1 over one second before the 0.8 s move; the whole sequence takes about
            // 2.3 s before Msg_WindAnimOver is sent.
            windAnimTrans.DOScale(1f, 1f).OnComplete(() => { 

                windAnimTrans.DOAnchorPos(new Vector2(107f, -312f), 0.8f).SetEase(Ease.OutSine).OnComplete(() => {

                    UnsafeMsgCenter.Instance.RunListener("Msg_WindAnimOver", null);
                });
            });
        });

        
    }

    // Msg_ShowScoreAnim
    private void ShowScoreAnim(object data = null)
    {
        // Negative bull values are clamped to 0, e.g. -1 plays the zero case. The number as a
        // string is sent with PLAY_EFFECT to pick the sound.
        int bull = SingleGameConfig.GetInstance().CurBull;
        bull = bull >= 0 ? bull : 0;
        MicData micData = new MicData(bull.ToString(), false);
        UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", micData);

        // 图集
        string path = "score/game_battle_num" + bull;
        // Only the 0 and 11 images are looked up under a per-language folder; every other number
        // uses the shared path.
        if (bull == 0 || bull == 11)
        {
            string curLang = GameData.GetLanguageImageString(LocalizationManager.CurrentLanguage);
            path = "score/" + curLang + "/game_battle_num" + bull;
        }
        scoreImg.sprite = Resources.Load<Sprite>(path);
        scoreImg.SetNativeSize();
        // Colour and alpha are reset here because earlier runs end with the group faded out.
        scoreImg.color = Color.white;

        // 动画
        scoreAnimTrans.anchoredPosition = new Vector2(0f, 113f);
        scoreAnimObj.SetActive(true);

        CanvasGroup cg = scoreAnimObj.GetComponent<CanvasGroup>();
        cg.alpha = 1f;

        // Above 10 and from 1 to 10 the number pops from scale 0 while rising from y 113 to 400 in
        // 0.4 s. Fading to an alpha that is already 1 works as a 0.5 s hold, then it fades out
        // over 1 s. In total that is 1.9 s before Msg_CameraGoBack. The only difference between
        // these two branches is whether scoreBot is shown.
        if (bull > 10)
        {
            scoreBot.SetActive(false);
            scoreAnimTrans.localScale = Vector3.zero;
            scoreAnimTrans.DOScale(1f, 0.4f).SetEase(Ease.OutBack);
            scoreAnimTrans.DOAnchorPosY(400f, 0.4f).SetEase(Ease.OutBack).OnComplete(delegate
            {
                cg.DOFade(1f, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    cg.DOFade(0f, 1f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", null);
                        scoreAnimObj.SetActive(false);
                    });
                });
            });
        }
        else if (bull > 0)
        {
            scoreBot.SetActive(true);
            scoreAnimTrans.localScale = Vector3.zero;
            scoreAnimTrans.DOScale(1f, 0.4f).SetEase(Ease.OutBack);
            scoreAnimTrans.DOAnchorPosY(400f, 0.4f).SetEase(Ease.OutBack).OnComplete(delegate
            {
                cg.DOFade(1f, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    cg.DOFade(0f, 1f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", null);
                        scoreAnimObj.SetActive(false);
                    });
                });
            });
        }
        else
        {
            // For zero there is no movement: fade in 0.5 s, hold 1 s (fade to 1 again), fade out
            // 0.5 s, 2 s in total.
            scoreBot.SetActive(false);
            scoreAnimTrans.localScale = Vector3.one;
            cg.alpha = 0f;

            cg.DOFade(1f, 0.5f).SetEase(Ease.OutSine).OnComplete(delegate
            {
                cg.DOFade(1f, 1f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    cg.DOFade(0f, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", null);
                        scoreAnimObj.SetActive(false);
                    });
                });
            });
        }

    }

    #region 界面点击事件

    public void OnClickPause()
    {
        // Only the right button ("Leave Game") is given a handler, and it runs Quit. The
        // interstitial ad is requested as soon as the dialog is pushed.
        UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (BaseWindow win) =>
        {
            TipsDoubleButtonWindow w = (TipsDoubleButtonWindow)win;
            w.SetTipInfo(LocalizationManager.GetTermTranslation("Do you want to exit game?"),
                LocalizationManager.GetTermTranslation("Resume"), LocalizationManager.GetTermTranslation("Leave Game"));
            w.OnClickRightButton = Quit;
        });
        SDKManager.ShowInterstitialAd("pause");

    }

    /// <summary>
    /// Sends CLOSE_SINGLE first, then clears the window stack and shows Bg and Loading. When
    /// Loading is ready its callback creates the Menu prefab under the current scene and tells it
    /// to open the Map view.
    /// </summary>
    public void Quit()
    {
        UnsafeMsgCenter.Instance.RunListener("CLOSE_SINGLE", null);
        UIManager.Instance.ClearAllWindow();
        UIManager.Instance.PushWindow(UIWindowName.Bg, false, true);
        UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, (BaseWindow win) => {
            ManagerScene.CurSceneController = GameObject.Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
            ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.Map;
        });    }

    /// <summary>
    /// Shows SingleGameConfig.HitNum and ignores the message data, so either registered message
    /// refreshes it the same way.
    /// </summary>
    public void OnArrowChange(object data)
    {
        arrowNum.text = SingleGameConfig.GetInstance().HitNum.ToString();
    }

    /// <summary>
    /// Shows the running total against task one's target, e.g. "35/50".
    /// </summary>
    public void OnBullChange(object data)
    {
        bullNum.text = SingleGameConfig.GetInstance().TotalBull + "/" + SingleGameConfig.config.taskOneScore;
    }

    /// <summary>
    /// The data must be an int star number starting at 1; star 2 turns on stars[1]. Stars are only
    /// turned off again by Init.
    /// </summary>
    public void OnTaskComplete(object data)
    {
        int star = (int)data;
        stars[star - 1].SetActive(true);
    }

    /// <summary>
    /// The button is disabled first so repeated taps cannot open several windows. It is enabled
    /// again by OnClickContinue on the offline tip, by Msg_EnableAimItem, or by OnChangeAim when no
    /// aim is owned.
    /// </summary>
    public void OnClickAim()
    {
        aim.GetComponent<Button>().interactable = false;

        if (HttpNetWork.isLogin)
        {
            UIManager.Instance.PushWindow(UIWindowName.BuyAim, false, true);
        }
        else
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (BaseWindow win) =>
            {
                TipsSingleButtonWindow w = (TipsSingleButtonWindow)win;
                w.SetTipInfo(LocalizationManager.GetTermTranslation("You can not buy this item offline!"),
                    LocalizationManager.GetTermTranslation("Continue"));
                w.OnClickButton = OnClickContinue;
            });
        }
    }

    public void OnClickContinue()
    {
        aim.GetComponent<Button>().interactable = true;
    }

    public void OnEnableAimItem(object data)
    {
        aim.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Owning the aim shows the in-use badge and keeps the button disabled; otherwise the buy badge
    /// is shown and the button can be tapped.
    /// </summary>
    public void OnChangeAim(object data)
    {
        if (SingleGameConfig.GetInstance().HaveAim)
        {
            aimCanbuy.SetActive(false);
            aimInuse.SetActive(true);
            aim.GetComponent<Button>().interactable = false;
        }
        else
        {
            aimCanbuy.SetActive(true);
            aimInuse.SetActive(false);
            aim.GetComponent<Button>().interactable = true;
        } 
    }

    /// <summary>
    /// Resets the aim item, counters, stars and detail panel. Level data comes from LevelDic when
    /// GameShare.CurMode is 1 and from SuperLevelDic otherwise, using the same levelId key. Task
    /// one always uses description type 1; tasks two and three use the types stored on the level.
    /// </summary>
    public void Init(object data = null)
    {
        aimCanbuy.SetActive(true);
        aimInuse.SetActive(false);
        aim.GetComponent<Button>().interactable = true;
        if (HttpNetWork.isLogin) aim.SetActive(true);
        else aim.SetActive(false);
        OnArrowChange(null); OnBullChange(null);

        stars[0].SetActive(false); stars[1].SetActive(false); stars[2].SetActive(false);
        detailBg.SetActive(false);

        LevelInfo levelInfo = null;
        int level = SingleGameConfig.config.levelId;
        if (GameShare.CurMode == 1)
        {
            levelInfo = GameData.GetInstance().LevelDic[level];
        }
        else
        {
            levelInfo = GameData.GetInstance().SuperLevelDic[level];
        }
        task1.text = GameData.GetInstance().GetTaskDesc(1); task1Num.text = levelInfo.taskOneScore.ToString();
        task2.text = GameData.GetInstance().GetTaskDesc(levelInfo.taskTwoType); task2Num.text = levelInfo.taskTwoNum.ToString();
        task3.text = GameData.GetInstance().GetTaskDesc(levelInfo.taskThreeType); task3Num.text = levelInfo.taskThreeNum.ToString();
    }

    /// <summary>
    /// The detail panel is visible only while the top area is held down.
    /// </summary>
    public void OnPressDownTop()
    {
        detailBg.SetActive(true);
    }

    public void OnPressUpTop()
    {
        detailBg.SetActive(false);
    }

    /// <summary>
    /// The data must be a bool. The aim button follows it only when logged in and stays hidden
    /// offline, whatever the value.
    /// </summary>
    public void OnEnablePause(object data)
    {
        bool isEnable = (bool)data;

        if (HttpNetWork.isLogin) aim.SetActive(isEnable);
        else aim.SetActive(false);

        pause.SetActive(isEnable);
    }

    public void OnAimPos(object data)
    {
        // Projects the reticle's world position to screen pixels, then subtracts half the screen
        // size to get an offset from the screen centre.
        Vector2 sceencePos = Camera.main.WorldToScreenPoint(SingleGameConfig.HandBreath.GetZhunxing().position);
        zhunxing.anchoredPosition = sceencePos - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        // The scale follows the camera zoom, e.g. a field of view of 60 gives 0.73 and 30 gives
        // 1.46.
        zhunxing.localScale = Vector3.one * (60f / Camera.main.fieldOfView) * 0.73f;
        // Playback speed grows with the equipped sight's aim_speed, e.g. 0.2 gives 0.5 × 1.2 =
        // 0.6. animation3 is queued to play right after animation2.
        zhunxingAnim.AnimationState.SetAnimation(0, "animation2", false).TimeScale = 0.5f * (1 + UserData.GetInstance().GetEquipSightData().aim_speed);
        zhunxingAnim.AnimationState.AddAnimation(0, "animation3", false, 0f);
    }

    public void OnDisableAim(object data)
    {
        // Hides the reticle by moving it two screen sizes down and left of centre, leaving the
        // object active.
        zhunxing.anchoredPosition = new Vector2(-Screen.width * 2, -Screen.height * 2);
    }

    #endregion
}
