/*
 * Drives the on-screen HUD of a one-versus-one shooting match. It slides in the player and set
 * panels, plays wind, score, turn, set-result, shoot-off and warning animations, places the aim
 * marker, and runs a scripted opponent emoji reply. Game logic reaches it mostly through named
 * messages that Awake registers on UnsafeMsgCenter and OnDidExit removes; it reads match state
 * from OneVsOneGameConfig's static fields and answers with messages such as Msg_WindAnimOver,
 * Msg_TurnAnimOver, Msg_CameraGoBack and Msg_Ready. A scored shot flows ShowScoreAnim →
 * ShowRoundResultAnim → OnSetResAnimOver → cup flight → OnSHowFinalRes once the match is over.
 * That last step starts a chain of network callbacks that fetches a verification code, uploads the
 * result and ends in FinalRes or the home menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Spine;
using Spine.Unity;
using DG.Tweening;
using System.IO;

/// <summary>
/// Round value 4 is treated throughout as the shoot-off: it compares shot distances instead of
/// points, gives each player a single shot, and skips the cup flight.
/// </summary>
public class OneVsOneGameWindow : BaseWindow
{
    /// <summary>
    /// Self, opponent and set panels that EnterAnimatoion pushes off-screen and then slides back to
    /// fixed anchored positions.
    /// </summary>
    [SerializeField]
    private RectTransform selfBg;
    [SerializeField]
    private RectTransform oppBg;
    [SerializeField]
    private RectTransform setBg;
    [SerializeField]
    private Image oppHead;
    [SerializeField]
    private Text oppName;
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
    /// Per-set trophy slots for rounds 1 to 3: the Trophies objects are the filled markers and the
    /// cup flight targets, the NoTrophies objects are the empty ones, and InitCup toggles each
    /// pair.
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
    /// Cups that appear at (0, 291) after a set and fly into the trophy slot of that round.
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
    /// Shot timer bar; while it is active, Update refills it every frame from
    /// OneVsOneGameConfig.counter over limite.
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
    /// Set label colours: blue for this player's turn, win or draw, and red for the opponent's.
    /// </summary>
    [SerializeField]
    private Color txtblue;
    [SerializeField]
    private Color txtred;
    [SerializeField]
    private Image warnImg;
    /// <summary>
    /// Aim marker that OnAimPos positions and OnDisableAim parks far off-screen.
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
    /// Animator on the same object. Its showTurn and showSetResult bools start the turn and
    /// set-result animations, and OnTurnAnimOver and OnSetResAnimOver clear them.
    /// </summary>
    private Animator anim;
    /// <summary>
    /// Looping blink on warnImg, kept so that a later stop message or DelayStopWarn can kill it.
    /// </summary>
    private Sequence warnSeq;
    /// <summary>
    /// Realtime timestamps (seconds since startup) of the latest emoji from each side, both
    /// starting at 0. A 20 second gap between them gates both ways the opponent can send an emoji.
    /// </summary>
    private float OppEmojiTime;
    private float selfEmojiTime;
    /// <summary>
    /// Last emoji of each side; selfLastEmoji chooses which reply method DelayResponse calls.
    /// </summary>
    private EmojiEnum oppLastEmoji;
    private EmojiEnum selfLastEmoji;

    public OneVsOneGameWindow()
    {
    }

    /// <summary>
    /// Each message name maps to one handler, and Msg_Shoot and Msg_StopCount both hide the timer
    /// bar through OnShoot. OnDidExit removes the same pairs by building new delegates over the
    /// same methods; C# delegates with the same target and method compare equal.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        UnsafeMsgCenter.Instance.Register("Msg_ShowWindAnim", new funmsg(ShowWindAnim));
        UnsafeMsgCenter.Instance.Register("Msg_ShowScoreAnim", new funmsg(ShowScoreAnim));
        UnsafeMsgCenter.Instance.Register("Msg_ShowTurnAnim", new funmsg(ShowTurnAnim));
        UnsafeMsgCenter.Instance.Register("Msg_ScoreChange", new funmsg(OnScoreChange));
        UnsafeMsgCenter.Instance.Register("Msg_SetChange", new funmsg(OnSetChange));
        UnsafeMsgCenter.Instance.Register("Msg_ShowFinalRes", new funmsg(OnSHowFinalRes));
        UnsafeMsgCenter.Instance.Register("Msg_ShowShootOffAnim", new funmsg(ShowShootOffAnim));
        UnsafeMsgCenter.Instance.Register("Msg_Shoot", new funmsg(OnShoot));
        UnsafeMsgCenter.Instance.Register("Msg_StopCount", new funmsg(OnShoot));
        UnsafeMsgCenter.Instance.Register("Msg_StartCount", new funmsg(OnStartCount));
        UnsafeMsgCenter.Instance.Register("Msg_ScreenBlink", new funmsg(WarnAnim));
        UnsafeMsgCenter.Instance.Register("Msg_AimPos", new funmsg(OnAimPos));
        UnsafeMsgCenter.Instance.Register("Msg_DisableAim", new funmsg(OnDisableAim));
        UnsafeMsgCenter.Instance.Register("Msg_SendEmoji", new funmsg(OnSendEmoji));
        UnsafeMsgCenter.Instance.Register("Msg_EmojiPanelCLosed", new funmsg(OnEmojiPanelClosed));
    }

    public override void Start()
    {
        base.Start();
        // Seeds UnityEngine.Random with the current millisecond, so the seed is one of 1000 values
        // (0 to 999). The emoji timing and choices below draw from this generator.
        Random.InitState(System.DateTime.Now.Millisecond);
        // Must be set before any turn or set-result message arrives, because ShowTurnAnim,
        // ShowRoundResultAnim and the two animation-over methods use it.
        anim = GetComponent<Animator>();
        Init();
    }

    private void Update()
    {
        // Runs only while the bar is shown, which is between OnStartCount and OnShoot.
        if (progress.gameObject.activeSelf)
        {
            progress.fillAmount = OneVsOneGameConfig.counter / OneVsOneGameConfig.limite;
        }
    }

    void OnDestroy()
    {
    }

    public override void OnEnter()
    {
        // Input stays off until the entry slide finishes; OnDidEnter turns it back on.
        canvasGroup.interactable = false;
    }

    /// <summary>
    /// Moves the self panel half a screen width left, the opponent panel half a screen width right,
    /// and the set panel up by 1.5 times its height. It then fades the window in over 0.3 s and
    /// slides the panels over 0.5 s to the absolute positions 24, -24 and -21. Only the set panel's
    /// tween is awaited, and it covers the side panels because all three share the same 0.5 s
    /// linear timing.
    /// </summary>
    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
        selfBg.anchoredPosition += new Vector2(-Screen.width * 0.5f, 0);
        oppBg.anchoredPosition += new Vector2(Screen.width * 0.5f, 0);
        setBg.anchoredPosition += new Vector2(0, setBg.sizeDelta.y * 1.5f);

        yield return canvasGroup.DOFade(1f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
        selfBg.DOAnchorPosX(24f, 0.5f).SetEase(Ease.Linear);
        oppBg.DOAnchorPosX(-24f, 0.5f).SetEase(Ease.Linear);
        yield return setBg.DOAnchorPosY(-21f, 0.5f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidEnter()
    {
        canvasGroup.interactable = true;
        // Tells game logic the HUD is ready, after the panels are in place and input is on.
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
    /// Removes the window from UIManager first, then unregisters every message and handler pair
    /// that Awake added.
    /// </summary>
    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(this.WindowName);

        UnsafeMsgCenter.Instance.Remove("Msg_ShowWindAnim", new funmsg(ShowWindAnim));
        UnsafeMsgCenter.Instance.Remove("Msg_ShowScoreAnim", new funmsg(ShowScoreAnim));
        UnsafeMsgCenter.Instance.Remove("Msg_ShowTurnAnim", new funmsg(ShowTurnAnim));
        UnsafeMsgCenter.Instance.Remove("Msg_ScoreChange", new funmsg(OnScoreChange));
        UnsafeMsgCenter.Instance.Remove("Msg_SetChange", new funmsg(OnSetChange));
        UnsafeMsgCenter.Instance.Remove("Msg_ShowFinalRes", new funmsg(OnSHowFinalRes));
        UnsafeMsgCenter.Instance.Remove("Msg_ShowShootOffAnim", new funmsg(ShowShootOffAnim));
        UnsafeMsgCenter.Instance.Remove("Msg_Shoot", new funmsg(OnShoot));
        UnsafeMsgCenter.Instance.Remove("Msg_StopCount", new funmsg(OnShoot));
        UnsafeMsgCenter.Instance.Remove("Msg_StartCount", new funmsg(OnStartCount));
        UnsafeMsgCenter.Instance.Remove("Msg_ScreenBlink", new funmsg(WarnAnim));
        UnsafeMsgCenter.Instance.Remove("Msg_AimPos", new funmsg(OnAimPos));
        UnsafeMsgCenter.Instance.Remove("Msg_DisableAim", new funmsg(OnDisableAim));
        UnsafeMsgCenter.Instance.Remove("Msg_SendEmoji", new funmsg(OnSendEmoji));
        UnsafeMsgCenter.Instance.Remove("Msg_EmojiPanelCLosed", new funmsg(OnEmojiPanelClosed));
    }

    public override void OnBack()
    {
        // The back key acts as the pause button only when the window takes input and the pause
        // button is showing.
        if (canvasGroup.interactable && pause.activeInHierarchy)
        {
            OnClickPause();
        }
    }

    /// <summary>
    /// Fills the opponent panel from OneVsOneGameConfig and shows the opponent-turn markers when
    /// turn is 2, the value this class uses for the opponent throughout.
    /// </summary>
    void Init()
    {
        if (OneVsOneGameConfig.player2Tex != null)
        {
            // Wraps the whole opponent texture in a sprite with a centred pivot. The colour turns
            // white only in this case, so without a texture the image keeps its existing tint.
            oppHead.sprite = Sprite.Create(OneVsOneGameConfig.player2Tex, new Rect(0, 0, OneVsOneGameConfig.player2Tex.width, OneVsOneGameConfig.player2Tex.height), new Vector2(0.5f, 0.5f));
            oppHead.color = Color.white;
        }
        oppName.text = OneVsOneGameConfig.resData.data.opp_info.name;

        if (OneVsOneGameConfig.turn == 2)
        {
            oppturn.SetActive(true);
            set_red.SetActive(true);
        }
        else
        {
            oppturn.SetActive(false);
            set_red.SetActive(false);
        }

        // Starts the set label at set 1 before any Msg_SetChange arrives.
        setNum.text = I2.Loc.LocalizationManager.GetTermTranslation("SET") + ":1";
    }

    /// <summary>
    /// Shows the wind value and direction, then sends Msg_WindAnimOver and starts the shot timer.
    /// With wind 0 or below it skips the animation but still sends the message and starts the
    /// timer, so listeners see the same completion either way.
    /// </summary>
    private void ShowWindAnim(object data = null)
    {
        if (OneVsOneGameConfig.GetInstance().Wind <= 0)
        {
            windAnimObj.SetActive(false);
            UnsafeMsgCenter.Instance.RunListener("Msg_WindAnimOver", null);
            OnStartCount(null);
            return;
        }

        windAnimObj.SetActive(true);
        // Wind is shown with one decimal after the translated WIND term; for example, 3.456 is
        // shown as " 3.5".
        windText.text = I2.Loc.LocalizationManager.GetTermTranslation("WIND") + string.Format(" {0:F1}", OneVsOneGameConfig.GetInstance().Wind);

        // For the first phase, anchors the banner at the top centre, 665 units down and at 1.5×
        // scale.
        windAnimTrans.anchorMax = new Vector2(0.5f, 1f);
        windAnimTrans.anchorMin = new Vector2(0.5f, 1f);
        windAnimTrans.anchoredPosition = new Vector2(0, -665);
        windAnimTrans.localScale = Vector3.one * 1.5f;
        // WindDir 1 keeps the arrow as drawn and starts it 240 units to the left. Any other value
        // mirrors it on X and starts it 240 units to the right. Both cases slide the arrow to x =
        // 0 in 0.3 s.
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
        windAnimArrowTrans.DOAnchorPosX(0f, 0.3f).SetEase(Ease.OutSine).OnComplete(() =>
        {
            // Re-anchors the banner to the top-left corner, so its final position (107, -350) is
            // measured from the left edge. Setting x to half the screen width keeps the banner
            // near the centre before it moves.
            windAnimTrans.anchorMax = new Vector2(0, 1f);
            windAnimTrans.anchorMin = new Vector2(0, 1f);
            windAnimTrans.anchoredPosition = new Vector2(Screen.width * 0.5f, -665);
            // Scaling from 1.5 to 1.5 changes nothing, so this tween acts as a 0.1 s pause before
            // the banner shrinks to 1 and moves for 0.6 s.
            windAnimTrans.DOScale(1.5f, 0.1f).OnComplete(() =>
            {
                windAnimTrans.DOScale(1, 0.1f).SetEase(Ease.Linear);
                windAnimTrans.DOAnchorPos(new Vector2(107f, -350f), 0.6f).SetEase(Ease.OutSine).OnComplete(() =>
                {
                    UnsafeMsgCenter.Instance.RunListener("Msg_WindAnimOver", null);
                    OnStartCount(null);
                });
            });
        });
    }

    /// <summary>
    /// Plays the sound and image for the current grade and animates them. After the fade it either
    /// shows the set result, when the set's last turn is done, or sends Msg_CameraGoBack. That
    /// message carries 2 when turn equals RealPVPGameData.my_index and 1 otherwise.
    /// </summary>
    private void ShowScoreAnim(object data = null)
    {
        int grade = OneVsOneGameConfig.CurGrade;
        // Negative grades are clamped to 0, so every such result shares the grade-0 image and
        // sound.
        if (grade < 0) grade = 0;

        // The grade as text names the sound effect; for example, grade 7 plays "7".
        MicData toplay = new MicData(grade.ToString(), false);
        UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", toplay);

        string path = "score/game_battle_num" + grade;
        // Grades 0 and 11 load from a per-language folder, for example
        // score/<lang>/game_battle_num11. All other grades load score/game_battle_num<grade>.
        if (grade == 0 || grade == 11)
        {
            string c = GameData.GetLanguageImageString(I2.Loc.LocalizationManager.CurrentLanguage);
            path = "score/" + c + "/game_battle_num" + grade;
        }
        scoreImg.sprite = Resources.Load<Sprite>(path);
        scoreImg.SetNativeSize();
        scoreImg.color = Color.white;
        // Each run resets position, alpha and visibility, so a new score starts cleanly even if
        // the previous animation left the object hidden or faded.
        scoreAnimTrans.anchoredPosition = new Vector3(0, 113, 0);
        scoreAnimObj.SetActive(true);
        CanvasGroup cg = scoreAnimObj.GetComponent<CanvasGroup>();
        cg.alpha = 1;
        // A positive grade pops in from scale 0 and rises to y = 400 over 0.4 s. It then holds for
        // 0.9 s, using a fade from 1 to 1 that only waits, and fades out in 0.16 s while briefly
        // growing to 1.05 and shrinking to 0.2.
        if (grade > 0)
        {
            scoreAnimTrans.localScale = Vector3.zero;
            // Grades above 10 hide the bottom strip that is shown for grades 1 to 10.
            if (grade > 10)
            {
                scoreBot.SetActive(false);
            }
            else
            {
                scoreBot.SetActive(true);
            }
            scoreAnimTrans.DOScale(1f, 0.4f).SetEase(Ease.OutBack);
            scoreAnimTrans.DOAnchorPosY(400f, 0.4f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                cg.DOFade(1f, 0.9f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    scoreAnimTrans.DOScale(1.05f, 0.06f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        scoreAnimTrans.DOScale(0.2f, 0.1f).SetEase(Ease.Linear);
                    });
                    cg.DOFade(0, 0.16f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        scoreAnimObj.SetActive(false);

                        // The shoot-off (round 4) ends its set at turnCount 1, and normal sets end
                        // at turnCount 3. In that case ShowRoundResultAnim takes over and the
                        // camera message is left to OnSetResAnimOver.
                        if(OneVsOneGameConfig.round == 4)
                        {
                            if (OneVsOneGameConfig.turnCount == 1)
                            {
                                ShowRoundResultAnim();
                                return;
                            }
                        }
                        else
                        {
                            if (OneVsOneGameConfig.turnCount == 3)
                            {
                                ShowRoundResultAnim();
                                return;
                            }
                        }
                        
                        if (OneVsOneGameConfig.turn == RealPVPGameData.my_index)
                        {
                            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 2);
                        }
                        else
                        {
                            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 1);
                        }
                    });
                });
            });
        }
        else
        {
            // A zero grade skips the pop: the image fades in over 0.5 s, waits 1 s and fades out
            // over 0.5 s. It then runs the same end-of-set check as the branch above.
            scoreAnimTrans.localScale = Vector3.one;
            scoreBot.SetActive(false);
            cg.alpha = 0;
            cg.DOFade(1f, 0.5f).SetEase(Ease.OutSine).OnComplete(() =>
            {
                cg.DOFade(1f, 1f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    cg.DOFade(0, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        scoreAnimObj.SetActive(false);

                        if (OneVsOneGameConfig.round == 4)
                        {
                            if (OneVsOneGameConfig.turnCount == 1)
                            {
                                ShowRoundResultAnim();
                                return;
                            }
                        }
                        else
                        {
                            if (OneVsOneGameConfig.turnCount == 3)
                            {
                                ShowRoundResultAnim();
                                return;
                            }
                        }
                         
                        if (OneVsOneGameConfig.turn == RealPVPGameData.my_index)
                        {
                            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 2);
                        }
                        else
                        {
                            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 1);
                        }
                    });
                });
            });
        }
    }

    /// <summary>
    /// Fills the set-result panel and sets showSetResult to play it. For normal sets the winner
    /// comes from setScoreNum's text, which OnScoreChange and OnSetChange keep as "self:opp"
    /// integers. For example, "12:9" gives YOU WIN in blue, "9:12" gives OPPONENT WIN in red, and
    /// "10:10" gives DRAW in blue. In the shoot-off that text holds distances or dashes, so the
    /// result comes from the shot data instead.
    /// </summary>
    void ShowRoundResultAnim()
    {
        setResSetNum.text = setNum.text;

        // Splits the score label at ':' and copies each side to the result panel. This needs two
        // parts, which every text written by OnScoreChange and OnSetChange has.
        string[] scoreArr = setScoreNum.text.Split(':');
        setResScoreNumSelf.text = scoreArr[0];
        setResScoreNumOpp.text = scoreArr[1];
        if (OneVsOneGameConfig.round != 4) 
        {
            if (int.Parse(scoreArr[0]) > int.Parse(scoreArr[1]))
            {
                setResDesc.text = I2.Loc.LocalizationManager.GetTermTranslation("YOU WIN");
                round_red.SetActive(false);
                setResSetNum.color = txtblue;
            }
            else if (int.Parse(scoreArr[0]) < int.Parse(scoreArr[1]))
            {
                setResDesc.text = I2.Loc.LocalizationManager.GetTermTranslation("OPPONENT WIN");
                round_red.SetActive(true);
                setResSetNum.color = txtred;
            }
            else
            {
                setResDesc.text = I2.Loc.LocalizationManager.GetTermTranslation("DRAW");
                round_red.SetActive(false);
                setResSetNum.color = txtblue;
            }
        }
        else
        {
            OneShotData selfdata = OneVsOneGameConfig.GetSelfCurrentGrade();
            OneShotData oppdata = OneVsOneGameConfig.GetOppCurrentGradeLocal();
            // In the shoot-off, a missing or invalid self shot counts as a loss. Otherwise the
            // smaller distance wins, and equal distances go to this player. If the opponent has no
            // valid shot while this player has one, this player is shown as the winner.
            if (selfdata == null || !selfdata.valid)
            {
                setResDesc.text = I2.Loc.LocalizationManager.GetTermTranslation("OPPONENT WIN");
                round_red.SetActive(true);
                setResSetNum.color = txtred;
            }
            else if(oppdata == null || !oppdata.valid || selfdata.distance <= oppdata.distance)
            {
                setResDesc.text = I2.Loc.LocalizationManager.GetTermTranslation("YOU WIN");
                round_red.SetActive(false);
                setResSetNum.color = txtblue;
            }
            else 
            {
                setResDesc.text = I2.Loc.LocalizationManager.GetTermTranslation("OPPONENT WIN");
                round_red.SetActive(true);
                setResSetNum.color = txtred;
            }
        }
        
        anim.SetBool("showSetResult", true);
    }
    
    /// <summary>
    /// Expects the message data to be a boxed int: 2 means the opponent's turn and any other value
    /// means this player's. The set label shows the round and shot; for example, round 2 with
    /// palyer1ShotIndex 1 reads "SET 2(2/2)", and in the shoot-off the total is 1. The first turn
    /// of the match (round 1, turnCount 0) says who goes first. The opponent-turn marker is hidden
    /// during the animation, and OnTurnAnimOver restores it.
    /// </summary>
    void ShowTurnAnim(object data = null)
    {
        int turn = (int)data;
        string numStr = "2";
        if(OneVsOneGameConfig.round == 4) 
        {
            numStr = "1";
        }
        if (turn == 2)
        {
            turnTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("Opponent's turn");
            if (OneVsOneGameConfig.round == 1 && OneVsOneGameConfig.turnCount == 0)
            {
                turnTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("Opponent goes first");
            }
            startSetNum.color = txtred;
            start_red.SetActive(true);
            startSetNum.text = I2.Loc.LocalizationManager.GetTermTranslation("SET") + " " + OneVsOneGameConfig.round + "(" + (OneVsOneGameConfig.palyer2ShotIndex + 1) + "/" + numStr + ")";
        }
        else
        {
            turnTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("Your turn");
            if (OneVsOneGameConfig.round == 1 && OneVsOneGameConfig.turnCount == 0)
            {
                turnTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("You go first");
            }
            startSetNum.color = txtblue;
            start_red.SetActive(false);
            startSetNum.text = I2.Loc.LocalizationManager.GetTermTranslation("SET") + " " + OneVsOneGameConfig.round + "(" + (OneVsOneGameConfig.palyer1ShotIndex + 1) + "/" + numStr + ")";
        }
        
        oppturn.SetActive(false);
        anim.SetBool("showTurn", true);
    }

    /// <summary>
    /// Shoot-off countdown: fades the backdrop in over 0.2 s, shows 3 and then 2 for one second
    /// each, and fades out over 0.3 s while 1 shows. It then resets the backdrop to transparent and
    /// sends Msg_Ready, about 2.5 s in all.
    /// </summary>
    IEnumerator ShootOffAnim()
    {
        shootOffBg.gameObject.SetActive(true);
        // The colour is set to opaque white before the fade to 1, so the backdrop appears at once
        // and the 0.2 s tween only waits.
        shootOffBg.color = Color.white;
        yield return shootOffBg.DOFade(1f, 0.2f).SetEase(Ease.Linear).WaitForCompletion();
        shootOffTime.text = "3";
        yield return new WaitForSeconds(1f);
        shootOffTime.text = "2";
        yield return new WaitForSeconds(1f);
        shootOffTime.text = "1";
        yield return shootOffBg.DOFade(0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
        shootOffBg.gameObject.SetActive(false);
        shootOffBg.color = new Color(1, 1, 1, 0);
        UnsafeMsgCenter.Instance.RunListener("Msg_Ready", null);
    }

    private void ShowShootOffAnim(object data = null)
    {
        // Runs as a coroutine on this component, so it stops if the object is disabled before
        // Msg_Ready is sent.
        StartCoroutine(ShootOffAnim());
    }

    /// <summary>
    /// Refreshes the score label from OneVsOneGameConfig. In normal sets it shows the round totals,
    /// clamped at 0 and truncated to whole numbers; for example, 12.7 and -3 become "12:0". In the
    /// shoot-off each side shows its shot distance times 100 with two decimals, so 0.0345 becomes
    /// "3.45", or "-" while that side has no valid shot.
    /// </summary>
    public void OnScoreChange(object data)
    {
        if (OneVsOneGameConfig.round != 4)
        {
            float selfScore = 0.0f;
            float oppScore = 0.0f;

            selfScore = OneVsOneGameConfig.GetRoundTotalScoreSelf(OneVsOneGameConfig.round);
            oppScore = OneVsOneGameConfig.GetRoundTotalScoreOpp(OneVsOneGameConfig.round);

            selfScore = selfScore < 0 ? 0 : selfScore;
            oppScore = oppScore < 0 ? 0 : oppScore; 

            setScoreNum.text = string.Format("{0:D0}:{1:D0}", (int)selfScore, (int)oppScore);
        }
        else
        {
            string selfScore = "-";
            string oppScore = "-";

            OneShotData selfdata = OneVsOneGameConfig.GetSelfCurrentGrade();
            OneShotData oppdata = OneVsOneGameConfig.GetOppCurrentGradeLocal();
            if(selfdata != null && selfdata.valid)
            {
                selfScore = string.Format("{0:F2}", selfdata.distance * 100);
            }

            if(oppdata != null && oppdata.valid)
            {
                oppScore = string.Format("{0:F2}", oppdata.distance * 100);
            }

            setScoreNum.text = selfScore + ":" + oppScore;
        }
    }

    /// <summary>
    /// Resets the labels for a new set. The shoot-off uses the fixed title "Shoot off", the score
    /// "--:--" and a font size of 38.
    /// </summary>
    public void OnSetChange(object data)
    {
        if (OneVsOneGameConfig.round != 4)
        {
            setNum.text = I2.Loc.LocalizationManager.GetTermTranslation("SET") + " " + OneVsOneGameConfig.round;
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
    /// Not called from this class. It ends the turn animation started by ShowTurnAnim, shows the
    /// opponent-turn markers only when turn is 2, and sends Msg_TurnAnimOver so game logic can
    /// continue.
    /// </summary>
    public void OnTurnAnimOver()
    {
        anim.SetBool("showTurn", false);
        if(OneVsOneGameConfig.turn == 2)
        {
            oppturn.SetActive(true);
            set_red.SetActive(true);
        }
        else
        {
            oppturn.SetActive(false);
            set_red.SetActive(false);
        }
        UnsafeMsgCenter.Instance.RunListener("Msg_TurnAnimOver", null);
    }

    /// <summary>
    /// Returns the world position of this player's trophy slot for the current round. Rounds 1 and
    /// 2 map to their own slots and any other round maps to slot 3; OnSetResAnimOver calls this
    /// only outside the shoot-off.
    /// </summary>
    Vector3 GetSelfCupFlyPos()
    {
        if (OneVsOneGameConfig.round == 1)
        {
            return selfTrophies1.transform.position;
        }
        else if (OneVsOneGameConfig.round == 2)
        {
            return selfTrophies2.transform.position;
        }
        return selfTrophies3.transform.position;
    }

    /// <summary>
    /// Same mapping as GetSelfCupFlyPos, applied to the opponent's slots.
    /// </summary>
    Vector3 GetOppCupFlyPos()
    {
        if (OneVsOneGameConfig.round == 1)
        {
            return oppTrophies1.transform.position;
        }
        else if (OneVsOneGameConfig.round == 2)
        {
            return oppTrophies2.transform.position;
        }
        return oppTrophies3.transform.position;
    }

    /// <summary>
    /// Runs after the set-result animation: clears showSetResult and sends the camera back (2 on
    /// this player's turn, 1 otherwise). It then flies the cups or, in the shoot-off, goes straight
    /// to the final result.
    /// </summary>
    public void OnSetResAnimOver()
    {
        anim.SetBool("showSetResult", false);
        
        if(OneVsOneGameConfig.turn == RealPVPGameData.my_index)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 2);
        }
        else
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 1);
        }

        // Copies the round so the tween callbacks below mark the set that just ended, even if
        // OneVsOneGameConfig.round changes before they run.
        int round = OneVsOneGameConfig.round;
        if (OneVsOneGameConfig.round != 4)
        {
            selfCupTrans.localScale = Vector3.one;
            selfCupTrans.anchoredPosition = new Vector2(0, 291);

            oppCupTrans.localScale = Vector3.one;
            oppCupTrans.anchoredPosition = new Vector2(0, 291);

            Vector3 cup1flypos = GetSelfCupFlyPos();
            Vector3 cup2flypos = GetOppCupFlyPos();

            string cupSound = "get_cup";
            int selfRoundScore = OneVsOneGameConfig.GetRoundTotalScoreSelf(round);
            int oppRoundScore = OneVsOneGameConfig.GetRoundTotalScoreOpp(round);
            // A draw shows both cups, a win shows only this player's cup, and a loss shows only
            // the opponent's cup with the cup_lose sound. The sound plays when the flight ends.
            if (selfRoundScore == oppRoundScore)
            {
                selfCupTrans.gameObject.SetActive(true);
                oppCupTrans.gameObject.SetActive(true);
            }
            else if (selfRoundScore > oppRoundScore)
            {
                selfCupTrans.gameObject.SetActive(true);
                oppCupTrans.gameObject.SetActive(false);
            }
            else
            {
                selfCupTrans.gameObject.SetActive(false);
                oppCupTrans.gameObject.SetActive(true);
                cupSound = "cup_lose";
            }

            Vector3[] pathSelf = new Vector3[2];
            pathSelf[0] = selfCupTrans.position;
            pathSelf[1] = cup1flypos;

            Vector3[] pathOpp = new Vector3[2];
            pathOpp[0] = oppCupTrans.position;
            pathOpp[1] = cup2flypos;

            Image cup1 = selfCupTrans.GetComponent<Image>();
            Image cup2 = oppCupTrans.GetComponent<Image>();

            // Both cups start fully transparent and fade in over 0.5 s. The flight begins when
            // this player's fade completes, even if that cup is hidden.
            cup1.color = new Color(1, 1, 1, 0);
            cup2.color = new Color(1, 1, 1, 0);

            cup2.DOFade(1f, 0.5f).SetEase(Ease.Linear);
            cup1.DOFade(1f, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
            {
                // Each cup follows a two-point Catmull-Rom path from its current world position to
                // its trophy slot while shrinking to 0.18, both over 0.5 s with OutExpo easing.
                selfCupTrans.DOPath(pathSelf, 0.5f, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.OutExpo);
                selfCupTrans.DOScale(0.18f, 0.5f).SetEase(Ease.OutExpo);

                oppCupTrans.DOPath(pathOpp, 0.5f, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.OutExpo);
                // Only the opponent cup's scale tween has the completion callback. It hides both
                // cups, marks the trophy slots, plays the sound and, if pvpover is set, opens the
                // final result.
                oppCupTrans.DOScale(0.18f, 0.5f).SetEase(Ease.OutExpo).OnComplete(() =>
                {
                    InitCup(round);

                    MicData toplay = new MicData(cupSound, false);
                    UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", toplay);

                    if (OneVsOneGameConfig.pvpover)
                    {
                        OnSHowFinalRes(null);
                    }
                });
            });
        }
        else 
        {
            OnSHowFinalRes(null);
        }
    }

    /// <summary>
    /// Hides the flying cups and sets the filled and empty markers for the given round from the
    /// round totals. The winner gets a filled trophy and the loser an empty one, while a draw fills
    /// both. Rounds other than 1 and 2 use the third set of markers.
    /// </summary>
    void InitCup(int round)
    {
        selfCupTrans.gameObject.SetActive(false);
        oppCupTrans.gameObject.SetActive(false);

        OneVsOneGameConfig loData = OneVsOneGameConfig.GetInstance();

        int selfRoundScore = OneVsOneGameConfig.GetRoundTotalScoreSelf(round);
        int oppRoundScore = OneVsOneGameConfig.GetRoundTotalScoreOpp(round);
        if (round == 1)
        {
            if (selfRoundScore > oppRoundScore)
            {
                selfNoTrophies1.SetActive(false);
                selfTrophies1.SetActive(true);
                oppNoTrophies1.SetActive(true);
                oppTrophies1.SetActive(false);
            }
            else if (selfRoundScore < oppRoundScore)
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
            if (selfRoundScore > oppRoundScore)
            {
                selfNoTrophies2.SetActive(false);
                selfTrophies2.SetActive(true);
                oppNoTrophies2.SetActive(true);
                oppTrophies2.SetActive(false);
            }
            else if (selfRoundScore < oppRoundScore)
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
            if (selfRoundScore > oppRoundScore)
            {
                selfNoTrophies3.SetActive(false);
                selfTrophies3.SetActive(true);
                oppNoTrophies3.SetActive(true);
                oppTrophies3.SetActive(false);
            }
            else if (selfRoundScore < oppRoundScore)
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

    /// <summary>
    /// Opens the two-button leave dialog, whose right button calls Quit. The interstitial ad
    /// request is made right after the push, whatever the player picks.
    /// </summary>
    public void OnClickPause()
    {
        UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false,
            delegate (BaseWindow win)
            {
                TipsDoubleButtonWindow tipWin = win as TipsDoubleButtonWindow;
                tipWin.SetTipInfo(I2.Loc.LocalizationManager.GetTermTranslation("Your rival will win if you leave"), I2.Loc.LocalizationManager.GetTermTranslation("Resume"), I2.Loc.LocalizationManager.GetTermTranslation("Leave Game"));
                tipWin.OnClickRightButton = Quit;
            });
        SDKManager.ShowInterstitialAd("pause");
    }

    /// <summary>
    /// Hides the emoji button while the emoji panel is open; OnEmojiPanelClosed shows it again.
    /// </summary>
    public void OnClickEmoji()
    {
        BtnEmoji.SetActive(false);
        UIManager.Instance.PushWindow(UIWindowName.Emoji, false, true, null);
    }

    /// <summary>
    /// Sends Msg_UploadeLose before CLOSE_ONEVSONE, clears all windows, and pushes the background
    /// and loading windows. The loading window's callback creates the Menu prefab under
    /// ManagerScene.CurScene and points it at the home view.
    /// </summary>
    public void Quit()
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_UploadeLose", null);
        UnsafeMsgCenter.Instance.RunListener("CLOSE_ONEVSONE", null);
        UIManager.Instance.ClearAllWindow();

        UIManager.Instance.PushWindow(UIWindowName.Bg, false, true, null);

        // 进入home页面
        UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, delegate (BaseWindow win)
        {
            // The new Menu object replaces ManagerScene.CurSceneController and is parented with
            // its local values kept rather than its world position.
            ManagerScene.CurSceneController = Object.Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
            (ManagerScene.CurSceneController.GetComponent<Menu>()).GoToView = UIWindowName.Home;
        });
    }

    /// <summary>
    /// Starts the end-of-match chain under a Waiting window: plays win or fail, stores the result
    /// in the pvp record, then requests a verification code. A tie in won sets counts as a win, so
    /// 1 to 1 gives isWon true. The stored round is round - 1, so a match that ends with round 3
    /// records 2.
    /// </summary>
    public void OnSHowFinalRes(object data)
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        bool isWon = OneVsOneGameConfig.Player1WonSet >= OneVsOneGameConfig.Player2WonSet ? true : false;
        if (isWon)
        {
            MicData toplay = new MicData("win", false);
            UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", toplay);
        }
        else
        {
            MicData toplay = new MicData("fail", false);
            UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", toplay);
        }

        UserData.GetInstance().pvpRecord.field = OneVsOneGameConfig.curEntry.id;
        UserData.GetInstance().pvpRecord.round = OneVsOneGameConfig.round - 1;
        UserData.GetInstance().pvpRecord.user_id = UserData.GetInstance().user_id;
        UserData.GetInstance().pvpRecord.win = isWon;
        // The record is written before any network call, and OnUploadRes resets its field to 0
        // once an upload gets a response.
        UserData.GetInstance().WritePvpRecord();

        BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetVertificationCode(OnGetVertificationCode);
    }

    /// <summary>
    /// Retry path from the error dialog: shows Waiting again and repeats the code request with the
    /// same callback.
    /// </summary>
    void ReGetVertification()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetVertificationCode(OnGetVertificationCode);
    }

    /// <summary>
    /// On error, pops the Waiting window and shows the message with Retry (ReGetVertification) and
    /// Cancel (OnCancel). On success, saves the code in HttpNetWork.vertificationCode and in the
    /// pvp record, then uploads the result with the same win rule and round - 1 as OnSHowFinalRes.
    /// </summary>
    void OnGetVertificationCode(NetResponse data)
    {
        if (data.IsError)
        {

            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, 
            (win) =>
            {
                TipsDoubleButtonWindow tipWin = win as TipsDoubleButtonWindow;
                tipWin.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                tipWin.OnClickLeftButton = ReGetVertification;
                tipWin.OnClickRightButton = OnCancel;
            });
        }
        else
        {
            VertificationCondom data1 = JsonUtility.FromJson<VertificationCondom>(data.Data);
            HttpNetWork.vertificationCode = data1.data.code;

            UserData.GetInstance().pvpRecord.vertificationCode = data1.data.code;
            UserData.GetInstance().WritePvpRecord();

            bool isWon = OneVsOneGameConfig.Player1WonSet >= OneVsOneGameConfig.Player2WonSet ? true : false;
            BaseAllSceneSingleton<HttpNetWork>.GetInstance().UploadPvpResult(HttpNetWork.vertificationCode,
                OneVsOneGameConfig.curEntry.id, isWon, OneVsOneGameConfig.round - 1, OnUploadRes);
        }
    }

    /// <summary>
    /// Repeats only the upload and reuses the verification code saved earlier instead of fetching a
    /// new one.
    /// </summary>
    void OnRetry()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
        bool isWon = OneVsOneGameConfig.Player1WonSet >= OneVsOneGameConfig.Player2WonSet ? true : false;
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().UploadPvpResult(HttpNetWork.vertificationCode,
                OneVsOneGameConfig.curEntry.id, isWon, OneVsOneGameConfig.round - 1, OnUploadRes);
    }

    /// <summary>
    /// Same exit to the home menu as Quit, without sending Msg_UploadeLose.
    /// </summary>
    void OnCancel()
    {
        UnsafeMsgCenter.Instance.RunListener("CLOSE_ONEVSONE", null);
        UIManager.Instance.ClearAllWindow();

        UIManager.Instance.PushWindow(UIWindowName.Bg, false, true, null);

        // 进入home页面
        UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, delegate (BaseWindow win)
        {
            ManagerScene.CurSceneController = Object.Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
            (ManagerScene.CurSceneController.GetComponent<Menu>()).GoToView = UIWindowName.Home;
        });
    }

    /// <summary>
    /// A transport error offers Retry or Cancel. A body whose success is not "true" or whose code
    /// is not "200" shows a single Continue dialog that leads home. Otherwise the reward is
    /// applied: a win closes the match and opens FinalRes at once, while a loss first sends
    /// UploadFail and lets OnUploadFail open FinalRes.
    /// </summary>
    public void OnUploadRes(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true,
            (win) =>
            {
                TipsDoubleButtonWindow tipWin = win as TipsDoubleButtonWindow;
                tipWin.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                tipWin.OnClickLeftButton = OnRetry;
                tipWin.OnClickRightButton = OnCancel;
            });
        }
        else
        {
            //上传比赛数据成功后重置字段
            UserData.GetInstance().pvpRecord.field = 0;
            UserData.GetInstance().WritePvpRecord();

            NetBaseData basedata = JsonUtility.FromJson<NetBaseData>(data.Data);
            // success and code are compared as strings, so the body must carry them as the exact
            // text "true" and "200".
            if (basedata.success != "true" || basedata.code != "200")
            {
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true,
                (win) =>
                {
                    TipsSingleButtonWindow tipWin = win as TipsSingleButtonWindow;
                    tipWin.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Continue"));
                    tipWin.OnClickButton = OnCancel;
                });
            }
            else
            {
                // Parses the body a second time into the reward type. popup and special_time go to
                // UserData, and the current realtime is stored in
                // TimeManager.ServerSetPopSpecialAgainMoment.
                PvpRewardData pvpdat = JsonUtility.FromJson<PvpRewardCondom>(data.Data).data;
                UserData.GetInstance().popup = pvpdat.popup;
                UserData.GetInstance().special_time = pvpdat.special_time;
                //特殊商城弹窗间隔
                TimeManager.ServerSetPopSpecialAgainMoment = Time.realtimeSinceStartup;
                //广告额外调整
                int pvpcount = PlayerPrefs.GetInt("totalPvp", 0) + 1;
                // Counts finished matches in PlayerPrefs and reports an event on every tenth. For
                // example, a stored 9 becomes 10, so 0 is stored and the ten-match event is sent.
                // The first-ten event is sent once, guarded by totalPvpCounted.
                if (pvpcount >= 10)
                {
                    PlayerPrefs.SetInt("totalPvp", pvpcount - 10);
                    Statistics.Adjust_Event("ADJUST_EVENT_TOKEN_PVP_TEN");
                    if (PlayerPrefs.GetInt("totalPvpCounted", 0) == 0)
                    {
                        PlayerPrefs.SetInt("totalPvpCounted", 1);
                        Statistics.Adjust_Event("ADJUST_EVENT_TOKEN_PVP_FIRST_TEN");
                    }
                }
                else
                {
                    PlayerPrefs.SetInt("totalPvp", pvpcount);
                }

                // rewardData is stored before the branch because OnUploadFail reads its video_coin
                // after the extra request on a loss.
                OneVsOneGameConfig.rewardData = pvpdat;
                UserData.GetInstance().SetCoin(pvpdat.current_coin, true);
                UserData.GetInstance().SetCash(pvpdat.current_cash, true);

                // Uses the same rule as OnSHowFinalRes, where a tie counts as a win.
                if(OneVsOneGameConfig.Player1WonSet >= OneVsOneGameConfig.Player2WonSet)
                {
                    UnsafeMsgCenter.Instance.RunListener("CLOSE_ONEVSONE", null);
                    SoundManager.GetInstance().PauseBGM();
                    UIManager.Instance.ClearAllWindow();

                    UIManager.Instance.PushWindow(UIWindowName.Bg, false, true, null);

                    UIManager.Instance.PushWindow(UIWindowName.FinalRes, false, true,
                        delegate (BaseWindow win)
                        {
                            FinalResWindow res = win as FinalResWindow;
                            res.videoCoin = pvpdat.video_coin;
                        });
                }
                else
                {
                    BaseAllSceneSingleton<HttpNetWork>.GetInstance().UploadFail(OnUploadFail);
                }
            }
        }
    }

    /// <summary>
    /// Both outcomes close the match and open FinalRes with the video coin from the earlier reward.
    /// Only a successful response also stores the parsed loseGift in OneVsOneGameConfig.
    /// </summary>
    void OnUploadFail(NetResponse data)
    {
        if (data.IsError)
        {
            UnsafeMsgCenter.Instance.RunListener("CLOSE_ONEVSONE", null);
            SoundManager.GetInstance().PauseBGM();
            UIManager.Instance.ClearAllWindow();

            UIManager.Instance.PushWindow(UIWindowName.Bg, false, true, null);

            UIManager.Instance.PushWindow(UIWindowName.FinalRes, false, true,
                delegate (BaseWindow win)
                {
                    FinalResWindow res = win as FinalResWindow;
                    res.videoCoin = OneVsOneGameConfig.rewardData.video_coin;
                });
        }
        else
        {
            LoseGiftData data1 = JsonUtility.FromJson<LoseGiftCondom>(data.Data).data;
            OneVsOneGameConfig.loseGift = data1;

            UnsafeMsgCenter.Instance.RunListener("CLOSE_ONEVSONE", null);
            SoundManager.GetInstance().PauseBGM();
            UIManager.Instance.ClearAllWindow();

            UIManager.Instance.PushWindow(UIWindowName.Bg, false, true, null);

            UIManager.Instance.PushWindow(UIWindowName.FinalRes, false, true,
                delegate (BaseWindow win)
                {
                    FinalResWindow res = win as FinalResWindow;
                    res.videoCoin = OneVsOneGameConfig.rewardData.video_coin;
                });
        }
    }

    /// <summary>
    /// Shows the shot timer full; Update then drives its fill until OnShoot hides it.
    /// </summary>
    public void OnStartCount(object data)
    {
        progress.gameObject.SetActive(true);
        progress.fillAmount = 1f;
    }

    /// <summary>
    /// Handles both Msg_Shoot and Msg_StopCount, and resets the fill to 1 so the next start begins
    /// full.
    /// </summary>
    public void OnShoot(object data)
    {
        progress.gameObject.SetActive(false);
        progress.fillAmount = 1f;
    }

    /// <summary>
    /// Expects a boxed bool: true starts the warning and false stops it. The sound follows the flag
    /// on both turns and starts only if effects are on. When turn is 2 the method returns before
    /// touching the visual blink.
    /// </summary>
    void WarnAnim(object data)
    {
        bool open = (bool)data;
        if (open)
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

        //是对手开枪不用做什么
        if (OneVsOneGameConfig.turn == 2)
        {
            return;
        }

        if (!open)
        {
            if (warnSeq != null)
            {
                warnSeq.Kill(false);
            }
            warnImg.gameObject.SetActive(false);
            return;
        }


        // The blink fades warnImg in and out over 0.5 s each, a 1 s cycle repeated without limit,
        // until a stop message or DelayStopWarn kills it.
        warnImg.gameObject.SetActive(true);
        warnImg.color = new Color(1, 1, 1, 0);
        warnSeq = DOTween.Sequence();
        warnSeq.Append(warnImg.DOFade(1f, 0.5f).SetEase(Ease.Linear));
        warnSeq.Append(warnImg.DOFade(0, 0.5f).SetEase(Ease.Linear));
        warnSeq.SetLoops(-1);
        warnSeq.Play();

        StartCoroutine(DelayStopWarn());
    }

    /// <summary>
    /// Hides the blink 4.9 s after it starts, even if no stop message arrives; the audio is left to
    /// WarnAnim.
    /// </summary>
    IEnumerator DelayStopWarn()
    {
        yield return new WaitForSeconds(4.9f);

        if (warnSeq != null)
        {
            warnSeq.Kill(false);
        }
        warnImg.gameObject.SetActive(false);
    }

    //调整瞄准镜和准星
    public void OnAimPos(object data)
    {
        // Projects the aim point from HandBreath1 into screen pixels and shifts it by half the
        // screen size so that (0, 0) is the screen centre. For example, (700, 400) on a 1280×720
        // screen becomes (60, 40).
        Vector2 pos = Camera.main.WorldToScreenPoint(OneVsOneGameConfig.HandBreath1.GetZhunxing().position);
        zhunxing.anchoredPosition = pos - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        // The scale grows as the field of view narrows: 60° gives 0.73 and 30° gives 1.46.
        zhunxing.localScale = Vector3.one * (60f / Camera.main.fieldOfView) * 0.73f;

        // Plays animation2 once at a speed of half plus half per unit of the equipped sight's
        // aim_speed, so aim_speed 0 gives 0.5 and 1 gives 1.0. animation3 is then queued on the
        // same track with no delay.
        zhunxingAnim.AnimationState.SetAnimation(0, "animation2", false).TimeScale = 0.5f * (1f + (float)UserData.GetInstance().GetEquipSightData().aim_speed);
        zhunxingAnim.AnimationState.AddAnimation(0, "animation3", false, 0f);
    }

    /// <summary>
    /// Hides the marker by moving it to (-9999, -9999) rather than deactivating it, so OnAimPos
    /// only has to set a new position.
    /// </summary>
    public void OnDisableAim(object data)
    {
        zhunxing.anchoredPosition = new Vector2(-9999, -9999);
    }

    /// <summary>
    /// True while this player's last emoji came at most 6 s after the opponent's last one.
    /// </summary>
    bool IsReseponse()
    {
        if(selfEmojiTime - OppEmojiTime <= 6.0f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Random.Range(1, 101) yields 1 to 100, so values 1 to 69 (69 of 100) schedule a reply.
    /// OppEmojiTime is set at scheduling time, so emojis sent within the next 20 s do not schedule
    /// another reply.
    /// </summary>
    void Reseponse()
    {
        int random = Random.Range(1, 101);
        if (random < 70)
        {
            OppEmojiTime = Time.realtimeSinceStartup;
            StartCoroutine(DelayResponse(5.0f));
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Waits a random float from 1 to tm seconds, then replies to selfLastEmoji as it is at that
    /// moment, so an emoji sent during the wait changes the reply. Cool is answered like Look and
    /// Helpless like GG; any other value sends nothing.
    /// </summary>
    IEnumerator DelayResponse(float tm)
    {
        float random = Random.Range(1, tm);
        yield return new WaitForSeconds(random);

        switch (selfLastEmoji)
        {
            case EmojiEnum.Angry:
                ReAngry();
                break;
            case EmojiEnum.Fear:
                ReFear();
                break;
            case EmojiEnum.GG:
                ReGG();
                break;
            case EmojiEnum.Laugh:
                ReLaugh();
                break;
            case EmojiEnum.Look:
                ReLook();
                break;
            case EmojiEnum.Praise:
                RePraise();
                break;
            case EmojiEnum.Cool:
                ReLook();
                break;
            case EmojiEnum.Helpless:
                ReGG();
                break;
            default:
                break;
        }
    }

    //生气
    void ReAngry()
    {
        
        // Each Re method shows the opponent's emoji, records it as oppLastEmoji and stamps
        // OppEmojiTime, which restarts the 20 second gap checked by OnSendEmoji and SendEmoji.
        oppEmoji.gameObject.SetActive(true);
        List<int> emojis = new List<int>() { 4, 1,3,5 };
        List<int> weight = new List<int>() { 25, 25, 25,25 };
        EmojiEnum emoji = RandomEmoji(emojis, weight);
        oppEmoji.SetEmoji(emoji);
        oppLastEmoji = emoji;
        OppEmojiTime = Time.realtimeSinceStartup;
    }

    //怕
    void ReFear()
    {
        oppEmoji.gameObject.SetActive(true);
        List<int> emojis = new List<int>() { 4, 1,5 };
        List<int> weight = new List<int>() { 20, 30, 50 };
        EmojiEnum emoji = RandomEmoji(emojis, weight);
        oppEmoji.SetEmoji(emoji);
        oppLastEmoji = emoji;
        OppEmojiTime = Time.realtimeSinceStartup;
    }

    //可惜
    void ReGG()
    {
        oppEmoji.gameObject.SetActive(true);
        List<int> emojis = new List<int>() { 4, 3, 2, 0,5 };
        List<int> weight = new List<int>() { 20, 20, 40, 20,20 };
        EmojiEnum emoji = RandomEmoji(emojis, weight);
        oppEmoji.SetEmoji(emoji);
        oppLastEmoji = emoji;
        OppEmojiTime = Time.realtimeSinceStartup;
    }

    //哈哈
    void ReLaugh()
    {
        oppEmoji.gameObject.SetActive(true);
        List<int> emojis = new List<int>() { 4, 1,3,5 };
        List<int> weight = new List<int>() { 30, 10, 40, 20 };
        EmojiEnum emoji = RandomEmoji(emojis, weight);
        oppEmoji.SetEmoji(emoji);
        oppLastEmoji = emoji;
        OppEmojiTime = Time.realtimeSinceStartup;
    }

    //看我
    void ReLook()
    {
        oppEmoji.gameObject.SetActive(true);
        List<int> emojis = new List<int>() { 4, 3, 5 };
        List<int> weight = new List<int>() { 40, 40, 20 };
        EmojiEnum emoji = RandomEmoji(emojis, weight);
        oppEmoji.SetEmoji(emoji);
        oppLastEmoji = emoji;
        OppEmojiTime = Time.realtimeSinceStartup;
    }

    //符号点赞
    void RePraise()
    {
        oppEmoji.gameObject.SetActive(true);
        List<int> emojis = new List<int>() { 4, 3, 0, 5 };
        List<int> weight = new List<int>() { 30, 30, 20, 30 };
        EmojiEnum emoji = RandomEmoji(emojis, weight);
        oppEmoji.SetEmoji(emoji);
        oppLastEmoji = emoji;
        OppEmojiTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Returns Random.Range(0, 8) cast to EmojiEnum, an integer from 0 to 7 picked uniformly.
    /// </summary>
    EmojiEnum RandomEmoji(List<int> emojis, List<int> weight)
    {
        int emojiIndex = 0;
        emojiIndex = Random.Range(0, 8);
       return (EmojiEnum)emojiIndex;
    }

    /// <summary>
    /// Expects the message data to be an EmojiEnum. Shows and records this player's emoji, then
    /// rolls for an opponent reply when at least 20 s have passed since the opponent's last emoji.
    /// For example, opponent at 100 s and player at 125 s is a 25 s gap, so Reseponse rolls.
    /// </summary>
    public void OnSendEmoji(object data)
    {
        selfEmoji.gameObject.SetActive(true);
        selfEmoji.SetEmoji((EmojiEnum)data);
        selfLastEmoji = (EmojiEnum)data;
        selfEmojiTime = Time.realtimeSinceStartup;

      
        if(!IsReseponse() && (selfEmojiTime - OppEmojiTime >= 20.0f) )
        {
            Reseponse();
           
        }
    }

    /// <summary>
    /// Restores the emoji button that OnClickEmoji hid.
    /// </summary>
    public void OnEmojiPanelClosed(object data)
    {
        BtnEmoji.SetActive(true);
    }

    /// <summary>
    /// Not called from this class. It lets the opponent send an emoji unprompted when at least 20 s
    /// have passed since its last one, with a 20% chance (1 to 20 of 1 to 100) of starting
    /// DelaySend.
    /// </summary>
    public void SendEmoji()
    {
        if (selfEmojiTime - OppEmojiTime >= 20.0f)
        {
            int random = Random.Range(1, 101);
            if (random <= 20)
            {
                StartCoroutine(DelaySend());
            }
            else
            {
                return;
            }
        }
    }

    /// <summary>
    /// Waits 1 to 5 s, then sends Laugh with a 10% chance (1 to 10 of 1 to 100). Otherwise it sends
    /// Angry when Player1WonSet is ahead of Player2WonSet and Praise when it is not, stamping
    /// OppEmojiTime each time.
    /// </summary>
    IEnumerator DelaySend()
    {
        float random = Random.Range(1.0f, 5.0f);
        yield return new WaitForSeconds(random);
        random = Random.Range(1, 101);
        if(random <= 10.0f)
        {
            EmojiEnum emo = EmojiEnum.Laugh;
            oppEmoji.SetEmoji(emo);
            oppLastEmoji = emo;
            OppEmojiTime = Time.realtimeSinceStartup;
            yield break;
        }

        if(OneVsOneGameConfig.Player1WonSet > OneVsOneGameConfig.Player2WonSet)
        {
            EmojiEnum emo = EmojiEnum.Angry;
            oppEmoji.SetEmoji(emo);
            oppLastEmoji = emo;
            OppEmojiTime = Time.realtimeSinceStartup;
        }
        else
        {
            EmojiEnum emo = EmojiEnum.Praise;
            oppEmoji.SetEmoji(emo);
            oppLastEmoji = emo;
            OppEmojiTime = Time.realtimeSinceStartup;
        }
    }

}
