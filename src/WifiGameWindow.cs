/*
 * Drives the heads-up display of a two-player match. Awake subscribes handlers to the message
 * center, and OnDidExit unsubscribes them. The handlers read OneVsOneGameConfig and then update
 * the set and score labels and the trophy icons, or play the wind, score, turn, shoot-off, warning
 * and aim animations. The chain runs like this: the wind animation starts the shot timer; the
 * score animation leads either to a camera message or to the set-result Animator state; that state
 * leads to OnSetResAnimOver, which flies the cups and may start result polling. Round 4 is treated
 * as a shoot-off, where shot distance replaces points, and polling ends in OnSHowFinalRes, which
 * swaps every window for the game-over screen.
 */
using System.Collections;
using DG.Tweening;
using I2.Loc;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class WifiGameWindow : BaseWindow
{
    [SerializeField]
    private WifiPlayerInfoComponent selfComp;
    [SerializeField]
    private WifiPlayerInfoComponent oppComp;
    [SerializeField]
    private RectTransform selfBg;
    [SerializeField]
    private RectTransform oppBg;
    [SerializeField]
    private RectTransform setBg;
    [SerializeField]
    private Text setNum;
    [SerializeField]
    private Text setScoreNum;
    [SerializeField]
    private GameObject pause;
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
    private RectTransform scoreAnimTrans;
    [SerializeField]
    private GameObject scoreBot;
    [SerializeField]
    private Image scoreImg;
    /// <summary>
    /// Trophy and NoTrophies objects come in pairs for sets 1 to 3, one set of pairs per player;
    /// InitCup switches each pair, and the Trophies objects' world positions are also the targets
    /// the flying cups travel to.
    /// </summary>
    [SerializeField]
    private GameObject selfTrophies1;
    [SerializeField]
    private GameObject selfTrophies2;
    [SerializeField]
    private GameObject selfTrophies3;
    [SerializeField]
    private GameObject selfNoTrophies1;
    [SerializeField]
    private GameObject selfNoTrophies2;
    [SerializeField]
    private GameObject selfNoTrophies3;
    [SerializeField]
    private GameObject oppTrophies1;
    [SerializeField]
    private GameObject oppTrophies2;
    [SerializeField]
    private GameObject oppTrophies3;
    [SerializeField]
    private GameObject oppNoTrophies1;
    [SerializeField]
    private GameObject oppNoTrophies2;
    [SerializeField]
    private GameObject oppNoTrophies3;
    /// <summary>
    /// Cup images that OnSetResAnimOver fades in at the centre and then flies into the trophy slot
    /// for the current set; InitCup hides them again.
    /// </summary>
    [SerializeField]
    private RectTransform selfCupTrans;
    [SerializeField]
    private RectTransform oppCupTrans;
    [SerializeField]
    private Image shootOffBg;
    [SerializeField]
    private Text shootOffTime;
    /// <summary>
    /// Shot timer bar; it stays visible from OnStartCount until OnShoot, and Update refills it each
    /// frame while it is active.
    /// </summary>
    [SerializeField]
    private Image progress;
    [SerializeField]
    private GameObject oppturn;
    [SerializeField]
    private GameObject set_red;
    [SerializeField]
    private Text turnTxt;
    [SerializeField]
    private GameObject start_red;
    [SerializeField]
    private Text startSetNum;
    [SerializeField]
    private GameObject round_red;
    [SerializeField]
    private Text setResSetNum;
    [SerializeField]
    private Text setResDesc;
    [SerializeField]
    private Text setResScoreNumSelf;
    [SerializeField]
    private Text setResScoreNumOpp;
    /// <summary>
    /// txtblue marks the local player's side and txtred the opponent's, for the set labels in the
    /// turn and set-result banners.
    /// </summary>
    [SerializeField]
    private Color txtblue;
    [SerializeField]
    private Color txtred;
    [SerializeField]
    private Image warnImg;
    /// <summary>
    /// Moved by OnAimPos to the projected aim point, and parked far off screen by OnDisableAim
    /// instead of being deactivated.
    /// </summary>
    [SerializeField]
    private RectTransform zhunxing;
    [SerializeField]
    private SkeletonGraphic zhunxingAnim;
    [SerializeField]
    private Emoji selfEmoji;
    [SerializeField]
    private Emoji oppEmoji;
    [SerializeField]
    private GameObject BtnEmoji;
    /// <summary>
    /// Animator driven by the bools "showTurn" and "showSetResult"; in the code here they are
    /// cleared only in OnTurnAnimOver and OnSetResAnimOver.
    /// </summary>
    private Animator anim;
    /// <summary>
    /// Looping flash sequence from WarnAnim; it is killed either by a false blink message or by
    /// DelayStopWarn.
    /// </summary>
    private Sequence warnSeq;
    private float OppEmojiTime;
    private float selfEmojiTime;
    private EmojiEnum oppLastEmoji;
    /// <summary>
    /// selfLastEmoji is what RequestSendEmoji sends, so a retry always resends the most recently
    /// chosen emoji.
    /// </summary>
    private EmojiEnum selfLastEmoji;
    /// <summary>
    /// Set in OnDestroy so that a late network callback in OnEmojiResponse stops instead of
    /// scheduling more retries.
    /// </summary>
    private bool isDestroy;
    /// <summary>
    /// Counts error responses from the result request; on the third error the final screen is shown
    /// without server data.
    /// </summary>
    private int resultFailNum = 0;
    /// <summary>
    /// Set false while the trophy flight after a set is running, and true once it ends, or at once
    /// for the shoot-off.
    /// </summary>
    private bool cupFlyOver = true;

    /// <summary>
    /// Registers seventeen handlers; Msg_Shoot and Msg_StopCount both go to OnShoot. Every Register
    /// here has a matching Remove with the same delegate in OnDidExit, and the two lists must be
    /// kept in step.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        UnsafeMsgCenter.Instance.Register("Msg_ShowWindAnim", ShowWindAnim);
        UnsafeMsgCenter.Instance.Register("Msg_ShowScoreAnim", ShowScoreAnim);
        UnsafeMsgCenter.Instance.Register("Msg_ShowTurnAnim", ShowTurnAnim);
        UnsafeMsgCenter.Instance.Register("Msg_ScoreChange", OnScoreChange);
        UnsafeMsgCenter.Instance.Register("Msg_SetChange", OnSetChange);
        UnsafeMsgCenter.Instance.Register("Msg_ShowFinalRes", OnSHowFinalRes);
        UnsafeMsgCenter.Instance.Register("Msg_ShowShootOffAnim", ShowShootOffAnim);
        UnsafeMsgCenter.Instance.Register("Msg_Shoot", OnShoot);
        UnsafeMsgCenter.Instance.Register("Msg_StopCount", OnShoot);
        UnsafeMsgCenter.Instance.Register("Msg_StartCount", OnStartCount);
        UnsafeMsgCenter.Instance.Register("Msg_ScreenBlink", WarnAnim);
        UnsafeMsgCenter.Instance.Register("Msg_AimPos", OnAimPos);
        UnsafeMsgCenter.Instance.Register("Msg_DisableAim", OnDisableAim);
        UnsafeMsgCenter.Instance.Register("Msg_SendEmoji", OnSendEmoji);
        UnsafeMsgCenter.Instance.Register("Msg_EmojiPanelCLosed", OnEmojiPanelClosed);
        UnsafeMsgCenter.Instance.Register("Msg_SendEmojiOpp", OppEmoji);
        UnsafeMsgCenter.Instance.Register("Msg_SetToGameSate", SetToState);
    }

    public override void Start()
    {
        base.Start();
        // Seeds Unity's Random from the millisecond part of the clock, which gives at most 1000
        // distinct seeds.
        Random.InitState(System.DateTime.Now.Millisecond);
        // The Animator must be fetched before any message can reach ShowTurnAnim or
        // ShowRoundResultAnim, because both use anim.
        anim = GetComponent<Animator>();
        Init();
    }
    private void Update()
    {
        if (progress.gameObject.activeSelf)
        {
            // Fill is the ratio of OneVsOneGameConfig.counter to limite, recomputed every frame
            // while the bar is shown.
            progress.fillAmount = OneVsOneGameConfig.counter / OneVsOneGameConfig.limite;
        }
    }

    private void OnDestroy()
    {
        isDestroy = true;
    }

    /// <summary>
    /// Input stays off during the entry animation and is turned on in OnDidEnter; OnBack also
    /// checks this flag.
    /// </summary>
    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }
    /// <summary>
    /// The panels are pushed off screen: the self panel left by half a screen width, the opponent
    /// panel right by the same amount, and the set panel up by 1.5 times its own height. After a
    /// 0.3 s fade-in they slide to the absolute targets x 24, x -24 and y -21. Because the targets
    /// are absolute, the end layout does not depend on the offsets.
    /// </summary>
    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
        selfBg.anchoredPosition += new Vector2(-Screen.width * 0.5f, 0);
        oppBg.anchoredPosition += new Vector2(Screen.width * 0.5f, 0);
        setBg.anchoredPosition += new Vector2(0, setBg.sizeDelta.y * 1.5f);

        yield return canvasGroup.DOFade(1, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
        selfBg.DOAnchorPosX(24, 0.5f).SetEase(Ease.Linear);
        oppBg.DOAnchorPosX(-24, 0.5f).SetEase(Ease.Linear);
        // All three slides last 0.5 s, so waiting on the set panel alone is enough for all of them
        // to finish.
        yield return setBg.DOAnchorPosY(-21, 0.5f).SetEase(Ease.Linear).WaitForCompletion();
        yield break;
    }

    public override void OnDidEnter()
    {
        canvasGroup.interactable = true;
        // Tells other listeners that the HUD is fully on screen and clickable.
        UnsafeMsgCenter.Instance.RunListener("Msg_GameUIEnter");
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
        yield break;
    }
    /// <summary>
    /// Removes the same handlers that Awake registered, then drops this window from the UIManager's
    /// records.
    /// </summary>
    public override void OnDidExit()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_ShowWindAnim", ShowWindAnim);
        UnsafeMsgCenter.Instance.Remove("Msg_ShowScoreAnim", ShowScoreAnim);
        UnsafeMsgCenter.Instance.Remove("Msg_ShowTurnAnim", ShowTurnAnim);
        UnsafeMsgCenter.Instance.Remove("Msg_ScoreChange", OnScoreChange);
        UnsafeMsgCenter.Instance.Remove("Msg_SetChange", OnSetChange);
        UnsafeMsgCenter.Instance.Remove("Msg_ShowFinalRes", OnSHowFinalRes);
        UnsafeMsgCenter.Instance.Remove("Msg_ShowShootOffAnim", ShowShootOffAnim);
        UnsafeMsgCenter.Instance.Remove("Msg_Shoot", OnShoot);
        UnsafeMsgCenter.Instance.Remove("Msg_StopCount", OnShoot);
        UnsafeMsgCenter.Instance.Remove("Msg_StartCount", OnStartCount);
        UnsafeMsgCenter.Instance.Remove("Msg_ScreenBlink", WarnAnim);
        UnsafeMsgCenter.Instance.Remove("Msg_AimPos", OnAimPos);
        UnsafeMsgCenter.Instance.Remove("Msg_DisableAim", OnDisableAim);
        UnsafeMsgCenter.Instance.Remove("Msg_SendEmoji", OnSendEmoji);
        UnsafeMsgCenter.Instance.Remove("Msg_EmojiPanelCLosed", OnEmojiPanelClosed);
        UnsafeMsgCenter.Instance.Remove("Msg_SendEmojiOpp", OppEmoji);
        UnsafeMsgCenter.Instance.Remove("Msg_SetToGameSate", SetToState);
        UIManager.Instance.RemoveWindow(this.WindowName);
    }
    public override void OnBack()
    {
        // The back key opens the leave prompt only while the HUD accepts input and the pause
        // button is visible in the hierarchy.
        if (canvasGroup.interactable && pause.activeInHierarchy)
        {
            OnClickPause();
        }
    }

    /// <summary>
    /// Rebuilds the HUD for whatever state the config already holds. OnSetChange runs first because
    /// it resets the score text, which OnScoreChange then overwrites. Trophy rows are filled for
    /// the finished sets, round - 1 capped at 3: round 2 fills set 1, and round 4, the shoot-off,
    /// fills all three.
    /// </summary>
    private void SetToState(object data)
    {
        OnSetChange(null);
        OnScoreChange(null);
        int roundNeedShowTrophy = OneVsOneGameConfig.round - 1;
        roundNeedShowTrophy = roundNeedShowTrophy < 3 ? roundNeedShowTrophy : 3;
        for (int i = 1; i <= roundNeedShowTrophy; i++)
        {
            InitCup(i);
        }
    }

    private void Init()
    {
        selfComp.playerData = RealPVPGameData.selfData;
        oppComp.playerData = RealPVPGameData.oppData;

        selfComp.gameObject.SetActive(true);
        oppComp.gameObject.SetActive(true);

        // When the opponent shoots first, the opponent-turn marker and the red set badge are shown
        // from the start; OnTurnAnimOver keeps them in step afterwards.
        if (!OneVsOneGameConfig.IsMyTurn())
        {
            oppturn.SetActive(true);
            set_red.SetActive(true);
        }
        else
        {
            oppturn.SetActive(false);
            set_red.SetActive(false);
        }
        // This label uses "SET:" followed by the round, while OnSetChange later writes it as "SET
        // " followed by the round.
        setNum.text = LocalizationManager.GetTermTranslation("SET") + ":" + OneVsOneGameConfig.round;
    }

    //显示风速动画
    private void ShowWindAnim(object data = null)
    {
        // With no wind the animation is skipped, but the same end message and timer start are
        // still sent, so listeners see one ending either way.
        if (OneVsOneGameConfig.GetInstance().Wind <= 0)
        {
            windAnimObj.SetActive(false);
            UnsafeMsgCenter.Instance.RunListener("Msg_WindAnimOver");
            OnStartCount(null);
            return;
        }

        windAnimObj.SetActive(true);
        windText.text = LocalizationManager.GetTermTranslation("WIND") + string.Format(" {0:F1}", OneVsOneGameConfig.GetInstance().Wind);
        // The panel starts anchored at the top centre, 665 units down, at 1.5 times its size.
        windAnimTrans.anchorMax = new Vector2(0.5f, 1);
        windAnimTrans.anchorMin = new Vector2(0.5f, 1);
        windAnimTrans.anchoredPosition = new Vector2(0, -665);
        windAnimTrans.localScale = Vector3.one * 1.5f;
        // WindDir 1 keeps the arrow unmirrored and starts it at x -240; any other value mirrors it
        // and starts it at x 240. Either way it slides to 0 in 0.3 s.
        if (OneVsOneGameConfig.GetInstance().WindDir == 1)
        {
            windAnimArrowTrans.localScale = Vector3.one;
            windAnimArrowTrans.anchoredPosition = new Vector2(-240, -17);
        }
        else
        {
            windAnimArrowTrans.localScale = new Vector3(-1, 1, 1);
            windAnimArrowTrans.anchoredPosition = new Vector2(240, -17);
        }
        windAnimArrowTrans.DOAnchorPosX(0, 0.3f).SetEase(Ease.OutSine).OnComplete(() =>
        {
            // The panel is re-anchored to the top-left corner and placed half a screen width
            // across, so the following move to (107, -350) is measured from that corner.
            windAnimTrans.anchorMax = new Vector2(0, 1);
            windAnimTrans.anchorMin = new Vector2(0, 1);
            windAnimTrans.anchoredPosition = new Vector2(Screen.width * .5f, -665);
            // Scaling to 1.5 when the scale is already 1.5 acts as a 0.1 s pause before the panel
            // shrinks to 1 and moves over 0.6 s.
            windAnimTrans.DOScale(1.5f, 0.1f).OnComplete(() =>
            {
                windAnimTrans.DOScale(1f, 0.1f).SetEase(Ease.Linear);
                windAnimTrans.DOAnchorPos(new Vector2(107, -350), 0.6f).SetEase(Ease.OutSine).OnComplete(() =>
                {
                    UnsafeMsgCenter.Instance.RunListener("Msg_WindAnimOver");
                    OnStartCount(null);
                    return;
                });
                return;
            });
            return;
        });
    }

    //单把比分动画
    private void ShowScoreAnim(object data = null)
    {
        // The grade of the last shot. A negative grade is clamped to 0, so it plays the zero sound
        // and image; the sound effect is keyed by the grade as a string.
        int curGrade = OneVsOneGameConfig.CurGrade;
        if (curGrade < 0)
        {
            curGrade = 0;
        }
        MicData effectData = new MicData(curGrade.ToString(), false);
        UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", effectData);
        string imgPath = "score/game_battle_num" + curGrade;
        // Grades 0 and 11 load from a per-language subfolder. For example, grade 11 loads
        // "score/<lang>/game_battle_num11", while grade 7 loads "score/game_battle_num7".
        if (curGrade == 0 || curGrade == 11)
        {
            var lang = GameData.GetLanguageImageString(I2.Loc.LocalizationManager.CurrentLanguage);
            imgPath = "score/" + lang + "/game_battle_num" + curGrade;
        }
        scoreImg.sprite = Resources.Load<Sprite>(imgPath);
        scoreImg.SetNativeSize();
        scoreImg.color = Color.white;
        scoreAnimTrans.anchoredPosition = new Vector2(0, 113);
        scoreAnimObj.SetActive(true);
        var cg = scoreAnimObj.GetComponent<CanvasGroup>();
        cg.alpha = 1;
        
        //打进了计分的一箭
        if (curGrade >= 1)
        {
            scoreAnimTrans.localScale = Vector3.zero;
            if(curGrade > 10)
            {
                scoreBot.SetActive(false);
            }
            else
            {
                scoreBot.SetActive(true);
            }

            scoreAnimTrans.DOScale(1, 0.4f).SetEase(Ease.OutBack);
            scoreAnimTrans.DOAnchorPosY(400, 0.4f).SetEase(Ease.OutBack).OnComplete(delegate ()
            {
                // Fading to 1 while alpha is already 1 is a 0.9 s hold, followed by a 0.06 s bump
                // to 1.05 and then a shrink to 0.2 as the image fades out over 0.16 s.
                cg.DOFade(1, 0.9f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    scoreAnimTrans.DOScale(1.05f, 0.06f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        scoreAnimTrans.DOScale(0.2f, 0.1f).SetEase(Ease.Linear);
                        return;
                    });
                    cg.DOFade(0, 0.16f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        scoreAnimObj.SetActive(false);
                        // A set ends after three turns in rounds 1 to 3, or after one turn in the
                        // shoot-off. At that point the set-result banner is shown instead of
                        // moving the camera. This rule also appears in the zero-grade branch, and
                        // both copies must be changed together.
                        if (OneVsOneGameConfig.round != 4)
                        {
                            if (OneVsOneGameConfig.turnCount == 3)
                            {
                                ShowRoundResultAnim();
                                return;
                            }
                        }
                        else
                        {
                            if (OneVsOneGameConfig.turnCount == 1)
                            {
                                ShowRoundResultAnim();
                                return;
                            }
                        }
                        //镜头切到谁身上
                        if (OneVsOneGameConfig.turn == RealPVPGameData.my_index)
                        {
                            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 2);
                        }
                        else
                        {
                            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 1);
                        }
                        return;
                    });
                    return;
                });
                return;
            });
        }
        else
        {
            // A miss, or grade 0, is shown at full scale without scoreBot: it fades in over 0.5 s,
            // holds for 1 s, then fades out over 0.5 s.
            scoreAnimTrans.localScale = Vector3.one;
            scoreBot.SetActive(false);
            cg.alpha = 0;
            cg.DOFade(1, 0.5f).SetEase(Ease.OutSine).OnComplete(delegate ()
            {
                cg.DOFade(1, 1f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    cg.DOFade(0, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        scoreAnimObj.SetActive(false);

                        if (OneVsOneGameConfig.round != 4)
                        {
                            if (OneVsOneGameConfig.turnCount == 3)
                            {
                                ShowRoundResultAnim();
                                return;
                            }
                        }
                        else
                        {
                            if (OneVsOneGameConfig.turnCount == 1)
                            {
                                ShowRoundResultAnim();
                                return;
                            }
                        }

                        //镜头切到谁身上
                        if (OneVsOneGameConfig.turn == RealPVPGameData.my_index)
                        {
                            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 2);
                        }
                        else
                        {
                            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 1);
                        }
                        return;
                    });
                    return;
                });
                return;
            });
        }
    }

    /// <summary>
    /// Reads the result back from the HUD text, not from the config, so setScoreNum must hold "a:b"
    /// by now. In rounds 1 to 3 both halves are parsed as integers: "18:17" gives YOU WIN in blue,
    /// "17:18" gives OPPONENT WIN in red, and a tie gives DRAW in blue.
    /// </summary>
    private void ShowRoundResultAnim()
    {
        setResSetNum.text = setNum.text;
        var scoreStrs = setScoreNum.text.Split(':');
        setResScoreNumSelf.text = scoreStrs[0];
        setResScoreNumOpp.text = scoreStrs[1];
        if (OneVsOneGameConfig.round != 4)
        {
            if (int.Parse(scoreStrs[0]) > int.Parse(scoreStrs[1]))
            {
                setResDesc.text = LocalizationManager.GetTermTranslation("YOU WIN");
                round_red.SetActive(false);
                setResSetNum.color = txtblue;
            }
            else if (int.Parse(scoreStrs[0]) < int.Parse(scoreStrs[1]))
            {
                setResDesc.text = LocalizationManager.GetTermTranslation("OPPONENT WIN");
                round_red.SetActive(true);
                setResSetNum.color = txtred;
            }
            else
            {
                setResDesc.text = LocalizationManager.GetTermTranslation("DRAW");
                round_red.SetActive(false);
                setResSetNum.color = txtblue;
            }
        }
        else
        {
            // In the shoot-off, the local player wins if only their shot is valid, or if both are
            // valid and their distance is smaller or equal. For example, 0.12 against 0.30 is a
            // win, and equal distances also go to the local player. Every other case counts as an
            // opponent win.
            OneShotData myData = OneVsOneGameConfig.GetSelfCurrentGrade();
            OneShotData oppData = OneVsOneGameConfig.GetOppCurrentGradeLocal();

            if (myData != null && myData.valid && (oppData == null || !oppData.valid))
            {
                setResDesc.text = LocalizationManager.GetTermTranslation("YOU WIN");
                round_red.SetActive(false);
                setResSetNum.color = txtblue;
            }
            else if (myData != null && myData.valid && myData.distance <= oppData.distance)
            {
                setResDesc.text = LocalizationManager.GetTermTranslation("YOU WIN");
                round_red.SetActive(false);
                setResSetNum.color = txtblue;
            }
            else
            {
                setResDesc.text = LocalizationManager.GetTermTranslation("OPPONENT WIN");
                round_red.SetActive(true);
                setResSetNum.color = txtred;
            }
        }
        // OnSetResAnimOver clears this bool and continues to the cup flight.
        anim.SetBool("showSetResult", true);
    }

    //显示回合动画
    private void ShowTurnAnim(object data = null)
    {
        // The data must be a boxed int, because the unboxing cast throws on anything else.
        int previousPlayer = (int)data;
        // Each player takes 2 shots per set, and 1 in the shoot-off; this is the denominator of
        // the banner counter.
        string shootCount = "2";
        if (OneVsOneGameConfig.round == 4)
        { 
            shootCount = "1";
        }
        if (!OneVsOneGameConfig.IsMyTurn())
        {
            turnTxt.text = LocalizationManager.GetTermTranslation("Opponent's turn");
            // The very first turn of the match, round 1 with turnCount 0, uses the "goes first"
            // wording instead of "turn".
            if (OneVsOneGameConfig.round == 1 && OneVsOneGameConfig.turnCount == 0)
            {
                turnTxt.text = LocalizationManager.GetTermTranslation("Opponent goes first");
            }

            startSetNum.color = txtred;
            start_red.SetActive(true);
            // Shot indexes are zero-based, so 1 is added. For example, round 2 with a shot index
            // of 1 shows "SET 2(2/2)".
            startSetNum.text = LocalizationManager.GetTermTranslation("SET") + " " + OneVsOneGameConfig.round + "(" + (OneVsOneGameConfig.palyer2ShotIndex + 1) + "/" + shootCount + ")";
        }
        else
        {
            turnTxt.text = LocalizationManager.GetTermTranslation("Your turn");
            if (OneVsOneGameConfig.round == 1 && OneVsOneGameConfig.turnCount == 0)
            {
                turnTxt.text = LocalizationManager.GetTermTranslation("You go first");
            }
            startSetNum.color = txtblue;
            start_red.SetActive(false);
            startSetNum.text = LocalizationManager.GetTermTranslation("SET") + " " + OneVsOneGameConfig.round + "(" + (OneVsOneGameConfig.palyer1ShotIndex + 1) + "/" + shootCount + ")";
        }
        // The turn marker is hidden while the banner plays, and OnTurnAnimOver shows it again for
        // the right player.
        oppturn.SetActive(false);
        anim.SetBool("showTurn", true);
    }

    //Shoot-off倒计时动画
    private IEnumerator ShootOffAnim()
    {
        // The background is set fully opaque, so the 0.2 s fade to 1 only adds a delay. "3" and
        // "2" each stay for one second, and "1" is visible only during the 0.3 s fade-out.
        shootOffBg.gameObject.SetActive(true);
        shootOffBg.color = Color.white;
        yield return shootOffBg.DOFade(1, 0.2f).SetEase(Ease.Linear).WaitForCompletion();

        shootOffTime.text = "3";
        yield return new WaitForSeconds(1f);

        shootOffTime.text = "2";
        yield return new WaitForSeconds(1f);

        shootOffTime.text = "1";

        yield return shootOffBg.DOFade(0, 0.3f).SetEase(Ease.Linear).WaitForCompletion();

        shootOffBg.gameObject.SetActive(false);
        // Alpha is reset to 0 so the next run starts from the same state, and Msg_Ready then lets
        // play continue.
        shootOffBg.color = new Color(1, 1, 1, 0);
        UnsafeMsgCenter.Instance.RunListener("Msg_Ready");

    }

    private void ShowShootOffAnim(object data = null)
    {
        StartCoroutine(ShootOffAnim());
    }

    public void OnScoreChange(object data)
    {
        // In rounds 1 to 3 the set totals are clamped at 0 and shown as whole numbers, for example
        // "18:17".
        if (OneVsOneGameConfig.round != 4)
        {
            float scoreSelf = 0;
            float scoreOpp = 0;
            scoreSelf = OneVsOneGameConfig.GetRoundTotalScoreSelf(OneVsOneGameConfig.round);
            scoreOpp = OneVsOneGameConfig.GetRoundTotalScoreOpp(OneVsOneGameConfig.round);
            scoreSelf = scoreSelf < 0 ? 0 : scoreSelf;
            scoreOpp = scoreOpp < 0 ? 0 : scoreOpp;
            setScoreNum.text = string.Format("{0:D0}:{1:D0}", (int)scoreSelf, (int)scoreOpp);
        }
        else
        {
            // In the shoot-off each side shows its distance times 100 to two decimals, for example
            // 0.1234 becomes "12.34". A side with no shot, or an invalid one, shows "-".
            // ShowRoundResultAnim later splits this text on the colon.
            string res1 = "-";
            string res2 = "-";
            OneShotData data1 = OneVsOneGameConfig.GetSelfCurrentGrade();
            OneShotData data2 = OneVsOneGameConfig.GetOppCurrentGradeLocal();
            if (data1 != null && data1.valid)
            {
                res1 = string.Format("{0:F2}", data1.distance*100);
            }
            if (data2 != null && data2.valid)
            {
                res2 = string.Format("{0:F2}", data2.distance*100);
            }
            setScoreNum.text = res1 + ":" + res2;
        }
    }

    public void OnSetChange(object data)
    {
        if (OneVsOneGameConfig.round != 4)
        {
            // A new regular set resets the score text to "0:0"; the shoot-off instead shows
            // placeholders and uses a smaller font for the longer distance text.
            setNum.text = LocalizationManager.GetTermTranslation("SET") + " " + OneVsOneGameConfig.round;
            setScoreNum.text = "0:0";
        }
        else
        {
            setNum.text = "Shoot off";
            setScoreNum.text = "--:--";
            setScoreNum.fontSize = 38;
        }
    }

    /// <summary>
    /// Clears the turn banner state, sets the turn marker and red badge for whoever now shoots,
    /// then announces the end of the banner.
    /// </summary>
    public void OnTurnAnimOver()
    {
        anim.SetBool("showTurn", false);
        if (OneVsOneGameConfig.IsMyTurn())
        {
            oppturn.SetActive(false);
            set_red.SetActive(false);
        }
        else
        {
            oppturn.SetActive(true);
            set_red.SetActive(true);
        }
        UnsafeMsgCenter.Instance.RunListener("Msg_TurnAnimOver");
    }

    /// <summary>
    /// Gives the world position of the trophy slot for the current set; any round other than 1 or 2
    /// maps to slot 3. OnSetResAnimOver calls it only outside the shoot-off.
    /// </summary>
    private Vector3 GetSelfCupFlyPos()
    {
        if (OneVsOneGameConfig.round == 1)
        {
            return selfTrophies1.transform.position;
        }
        else if (OneVsOneGameConfig.round == 2)
        {
            return selfTrophies2.transform.position;
        }
        else 
        {
            return selfTrophies3.transform.position;
        }
    }

    /// <summary>
    /// This is the opponent's version of GetSelfCupFlyPos, with the same round-to-slot mapping.
    /// </summary>
    private Vector3 GetOppCupFlyPos()
    {
        if (OneVsOneGameConfig.round == 1)
        {
            return oppTrophies1.transform.position;
        }
        else if (OneVsOneGameConfig.round == 2)
        {
            return oppTrophies2.transform.position;
        }
        else
        {
            return oppTrophies3.transform.position;
        }
    }

    public void OnSetResAnimOver()
    {
        anim.SetBool("showSetResult", false);
        // The cup flight is now in progress; it is set back to true in the flight's completion
        // callback.
        this.cupFlyOver = false;
        if (OneVsOneGameConfig.turn == RealPVPGameData.my_index)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 2);
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 1);
        }

        // The round is copied here so the delayed callbacks update the set that just ended, even
        // if the config moves on during the flight.
        int round = OneVsOneGameConfig.round;
        if (OneVsOneGameConfig.round != 4)
        {
            // Both cups restart at (0, 291) at full size. A tie shows both cups, a win shows only
            // the local cup, and a loss shows only the opponent's cup and switches the sound to
            // "cup_lose".
            selfCupTrans.localScale = Vector3.one;
            selfCupTrans.anchoredPosition = new Vector2(0, 291);
            oppCupTrans.localScale = Vector3.one;
            oppCupTrans.anchoredPosition = new Vector2(0, 291);
            var posSelf = GetSelfCupFlyPos();
            var posOpp = GetOppCupFlyPos();
            var sound = "get_cup";
            int roundScoreSelf = OneVsOneGameConfig.GetRoundTotalScoreSelf(round);
            int roundScoreOpp = OneVsOneGameConfig.GetRoundTotalScoreOpp(round);
            if (roundScoreSelf == roundScoreOpp) 
            {
                selfCupTrans.gameObject.SetActive(true);
                oppCupTrans.gameObject.SetActive(true);
            }
            else if (roundScoreSelf > roundScoreOpp)
            {
                selfCupTrans.gameObject.SetActive(true);
                oppCupTrans.gameObject.SetActive(false);
            }
            else
            {
                selfCupTrans.gameObject.SetActive(false);
                oppCupTrans.gameObject.SetActive(true);
                sound = "cup_lose";
            }
            // Each flight path has two points, from the cup's current world position to its trophy
            // slot.
            Vector3[] pathSelf = new Vector3[2];
            pathSelf[0] = selfCupTrans.position;
            pathSelf[1] = posSelf;
            Vector3[] pathOpp = new Vector3[2];
            pathOpp[0] = oppCupTrans.position;
            pathOpp[1] = posOpp;

                var selfCupCanvas = selfCupTrans.GetComponent<Image>();
                var oppCupCanvas = oppCupTrans.GetComponent<Image>();
                selfCupCanvas.color = new Color(1, 1, 1, 0);
                oppCupCanvas.color = new Color(1, 1, 1, 0);
                oppCupCanvas.DOFade(1, 0.5f).SetEase(Ease.Linear);
                // The cups fade in over 0.5 s, then both follow their path and shrink to 0.18 over
                // 0.5 s. The finishing work hangs on the opponent cup's scale tween.
                selfCupCanvas.DOFade(1, 0.5f).SetEase(Ease.Linear).OnComplete(delegate ()
                {
                    selfCupTrans.DOPath(pathSelf, 0.5f, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.OutExpo);
                    selfCupTrans.DOScale(0.18f, 0.5f).SetEase(Ease.OutExpo);
                    oppCupTrans.DOPath(pathOpp, 0.5f, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.OutExpo);
                    oppCupTrans.DOScale(0.18f, 0.5f).SetEase(Ease.OutExpo).OnComplete(() =>
                    {
                        // InitCup hides both flying cups and turns on the final trophy icons for
                        // this set.
                        InitCup(round);
                        MicData effectData = new MicData(sound, false);
                        UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", effectData);
                        cupFlyOver = true;
                        // Result polling starts only once the match is marked over; the shoot-off
                        // branch below always starts it.
                        if (OneVsOneGameConfig.pvpover)
                        {
                            RequestResult();
                        }
                        return;
                    });
                });
        }
        else 
        {
            cupFlyOver = true;
            RequestResult();
        }
    }

    private void RequestResult()
    {
        // The pause button is disabled so the leave prompt cannot open while results are pending.
        this.pause.GetComponent<Button>().interactable = false;
        if (HttpNetWork.isLogin)
        {
            //显示loading
            if (UIManager.Instance.CurWindow == UIWindowName.WifiGame)
            {
                UIManager.Instance.PushWindow(UIWindowName.Waiting);
            }
            // RequestResult is also called by name through Invoke for retries, so it must keep
            // this name.
            HttpNetWork.GetInstance().RequestWifiResult(OnRequestRes);
        }
        else 
        {
            // Without a login there is no server result, and the final screen is shown at once.
            OnSHowFinalRes(null);
        }
	}

	private void OnRequestRes(NetResponse data)
	{
        if (data.IsError)
        {
            // On an error, the third failure gives up and shows the final screen; earlier failures
            // close Waiting and retry after 1 s.
            resultFailNum++;
            if (resultFailNum >= 3)
            {
                OnSHowFinalRes(null);
            }
            else
            {
                if (UIManager.Instance.CurWindow == UIWindowName.Waiting)
                {
                    UIManager.Instance.PopWindow(true);
                }
                base.Invoke("RequestResult", 1);
            }
        }
        else
        {
            var resData = JsonUtility.FromJson<GameOverDataWrapper>(data.Data);
            var isFinished = resData.data.isFinished;
            // The server reports whether the match is finished. If it is, the flag is set, the
            // coin total is stored and the final screen is shown. If not, the request repeats
            // every second with Waiting left on screen.
            if (isFinished)
            {
                OneVsOneGameConfig.hasGetWifiResult = true;
                UserData.GetInstance().SetCoin(resData.data.player.total_coin, true);
                OnSHowFinalRes(null);
            }
            else
            {
                OneVsOneGameConfig.hasGetWifiResult = false;
                base.Invoke("RequestResult", 1);
            }
        }
	}

    /// <summary>
    /// Sets the trophy row for one set from the two set totals: the winner's trophy and the loser's
    /// "no trophy" icon are turned on, and a tie turns on both trophies. Any round other than 1 or
    /// 2 writes to slot 3.
    /// </summary>
    private void InitCup(int round)
    {
        selfCupTrans.gameObject.SetActive(false);
        oppCupTrans.gameObject.SetActive(false);
        var config = OneVsOneGameConfig.GetInstance();
        int selfScore = OneVsOneGameConfig.GetRoundTotalScoreSelf(round);
        int oppScore = OneVsOneGameConfig.GetRoundTotalScoreOpp(round);
        if (round == 1)
        {
            if (selfScore > oppScore)
            {
                selfNoTrophies1.SetActive(false);
                selfTrophies1.SetActive(true);
                oppNoTrophies1.SetActive(true);
                oppTrophies1.SetActive(false);
            }
            else if (selfScore < oppScore)
            {
                selfNoTrophies1.SetActive(true);
                selfTrophies1.SetActive(false);
                oppNoTrophies1.SetActive(false);
                oppTrophies1.SetActive(true);
            }
            else
            {
                selfNoTrophies1.SetActive(false);
                selfTrophies1.SetActive(true);
                oppNoTrophies1.SetActive(false);
                oppTrophies1.SetActive(true);
            }
        }
        else if (round == 2)
        {
            if (selfScore > oppScore)
            {
                selfNoTrophies2.SetActive(false);
                selfTrophies2.SetActive(true);
                oppNoTrophies2.SetActive(true);
                oppTrophies2.SetActive(false);
            }
            else if (selfScore < oppScore)
            {
                selfNoTrophies2.SetActive(true);
                selfTrophies2.SetActive(false);
                oppNoTrophies2.SetActive(false);
                oppTrophies2.SetActive(true);
            }
            else
            {
                selfNoTrophies2.SetActive(false);
                selfTrophies2.SetActive(true);
                oppNoTrophies2.SetActive(false);
                oppTrophies2.SetActive(true);
            }
        }
        else
        {
            if (selfScore > oppScore)
            {
                selfNoTrophies3.SetActive(false);
                selfTrophies3.SetActive(true);
                oppNoTrophies3.SetActive(true);
                oppTrophies3.SetActive(false);
            }
            else if (selfScore < oppScore)
            {
                selfNoTrophies3.SetActive(true);
                selfTrophies3.SetActive(false);
                oppNoTrophies3.SetActive(false);
                oppTrophies3.SetActive(true);
            }
            else
            {
                selfNoTrophies3.SetActive(false);
                selfTrophies3.SetActive(true);
                oppNoTrophies3.SetActive(false);
                oppTrophies3.SetActive(true);
            }
        }
    }

    public void OnClickPause()
    {
        // Opens a two-button prompt over this window; only the right button, labelled "Leave
        // Game", is wired here, to Quit.
        UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
        {
            var doubleButtonWindow = (TipsDoubleButtonWindow)win;
            doubleButtonWindow.SetTipInfo(LocalizationManager.GetTermTranslation("leaving will dismiss the room"),
                LocalizationManager.GetTermTranslation("Resume"),
                LocalizationManager.GetTermTranslation("Leave Game"));
            doubleButtonWindow.OnClickRightButton = Quit;
        });

    }

    public void OnClickEmoji()
    {
        // The emoji button stays hidden until the panel sends Msg_EmojiPanelCLosed, which
        // OnEmojiPanelClosed handles.
        BtnEmoji.SetActive(false);
        UIManager.Instance.PushWindow(UIWindowName.Emoji, false, true);
    }

    public void Quit()
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_QuitRoom");
    }

    public void OnSHowFinalRes(object data)
    {
        // Waiting is pushed first, then ClearAllWindow removes every window, before the background
        // and game-over windows are pushed.
        UIManager.Instance.PushWindow(UIWindowName.Waiting);

        // The result counts as a win unless Player1WonSet is lower than Player2WonSet, so equal
        // set counts such as 1 and 1 play the win sound.
        var isWin = OneVsOneGameConfig.Player1WonSet < OneVsOneGameConfig.Player2WonSet ? false : true;

        if (isWin)
        {
            MicData effectWin = new MicData("win", false);
            UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", effectWin);
        }
        else
        {
            MicData effectLose = new MicData("fail", false);
            UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", effectLose);
        }
        
        // Closing the match and pausing the music happen before the windows are swapped.
        UnsafeMsgCenter.Instance.RunListener("CLOSE_ONEVSONE");
        SoundManager.GetInstance().PauseBGM();
        UIManager.Instance.ClearAllWindow();
        UIManager.Instance.PushWindow(UIWindowName.Bg, false, true);
        UIManager.Instance.PushWindow(UIWindowName.WifiOver, false, true);
    }

    public void OnStartCount(object data)
    {
        // The timer bar is shown full; Update then drives it from the config counter.
        progress.gameObject.SetActive(true);
        progress.fillAmount = 1;
    }

    public void OnShoot(object data)
    {
        // Both the shot and the timer-stop message hide the bar and reset it to full for next
        // time.
        progress.gameObject.SetActive(false);
        progress.fillAmount = 1;
    }

    private void WarnAnim(object data)
    {
        // The data must be a boxed bool. The alarm sound follows it for either player's turn, if
        // effects are enabled, but the flashing overlay is handled only on the local player's
        // turn.
        bool show = (bool)data;
        if (show)
        {
            if (SoundManager.GetInstance().isEffectOpen())
            {
                GetComponent<AudioSource>().Play();
            }
        }
        else
        {
            GetComponent<AudioSource>().Stop();
        }

		if (!OneVsOneGameConfig.IsMyTurn())
		{
            return;
        }

        // A false message stops the loop at its current alpha and hides the overlay.
        if (!show)
        {
            if (warnSeq != null)
            {
                warnSeq.Kill(false);
            }
            warnImg.gameObject.SetActive(false);
            return;
        }
        warnImg.gameObject.SetActive(true);
        // The overlay starts transparent and loops endlessly, 0.5 s in and 0.5 s out;
        // DelayStopWarn ends it after 4.9 s unless a false message ends it first.
        warnImg.color = new Color(1, 1, 1, 0);
        warnSeq = DOTween.Sequence();
        warnSeq.Append(warnImg.DOFade(1, 0.5f).SetEase(Ease.Linear));
        warnSeq.Append(warnImg.DOFade(0, 0.5f).SetEase(Ease.Linear));
        warnSeq.SetLoops(-1);
        warnSeq.Play();
        StartCoroutine(DelayStopWarn());
    }

    /// <summary>
    /// Kills the flash loop and hides the overlay 4.9 s after it was started.
    /// </summary>
    private IEnumerator DelayStopWarn()
    {
        yield return new WaitForSeconds(4.9f);
        if (warnSeq != null)
        {
            warnSeq.Kill(false);
        }
        warnImg.gameObject.SetActive(false);
    }

    public void OnAimPos(object data)
    {
        // Projects the aim point into screen pixels and subtracts half the screen size, giving an
        // offset measured from the screen centre.
        var screenPosition = (Vector2)Camera.main.WorldToScreenPoint(OneVsOneGameConfig.HandBreath1.GetZhunxing().position);
        zhunxing.anchoredPosition = screenPosition - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

        // The size scales inversely with field of view: a FOV of 60 gives 0.73, and a FOV of 30
        // gives 1.46.
        zhunxing.localScale =
            Vector3.one * (60 / Camera.main.fieldOfView) * 0.73f;

        // "animation2" plays once at 0.5 times (1 + aim_speed); an aim_speed of 0.2 gives 0.6.
        // "animation3" is queued to play after it.
        zhunxingAnim.AnimationState.SetAnimation(0, "animation2", false).TimeScale = 0.5f * (1 + UserData.GetInstance().GetEquipSightData().aim_speed);
        zhunxingAnim.AnimationState.AddAnimation(0, "animation3", false, 0);
    }

    public void OnDisableAim(object data)
    {
        zhunxing.anchoredPosition = new Vector2(-9999, -9999);
    }

    /// <summary>
    /// Shows the local emoji at once, records it and its time, then sends it to the server.
    /// </summary>
    public void OnSendEmoji(object data)
    {
        var emojiEnum = (EmojiEnum)data;
        selfEmoji.gameObject.SetActive(true);
        selfEmoji.SetEmoji(emojiEnum);
        selfLastEmoji = emojiEnum;
        selfEmojiTime = Time.realtimeSinceStartup;
        RequestSendEmoji();
    }

    private void RequestSendEmoji()
    {
        // Sends the stored selfLastEmoji, so a retry picks up any emoji chosen after the first
        // send.
        int emoji = (int)selfLastEmoji;
        HttpNetWork.GetInstance().SendEmoji(emoji, OnEmojiResponse);
    }

    /// <summary>
    /// Shows a received opponent emoji and records it; nothing is sent back to the server.
    /// </summary>
    public void OppEmoji(object data)
    {
        var emojiEnum = (EmojiEnum)data;
        oppEmoji.gameObject.SetActive(true);
        oppEmoji.SetEmoji(emojiEnum);
        oppLastEmoji = emojiEnum;
        OppEmojiTime = Time.realtimeSinceStartup;
    }

    private void OnEmojiResponse(NetResponse data)
    {
        //这段代码是考虑到其他协程调用，若this不存在，则做return处理
        if (this == null || isDestroy)
        {
            return;
        }
        
        // A failed send retries by name after 1 s with no retry limit, until it succeeds or the
        // window is destroyed.
        if (data.IsError)
        {
            Invoke("RequestSendEmoji", 1);
        }
    }
    
    public void OnEmojiPanelClosed(object data)
    {
        BtnEmoji.SetActive(true);
    }
}
