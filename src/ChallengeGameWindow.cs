/*
 * Drives the in-match HUD of a one-on-one challenge match. It reacts to named messages from
 * UnsafeMsgCenter, registered in Awake and removed in OnDidExit, by running DOTween tweens,
 * Animator flags and coroutines, and it sends follow-up messages when each animation ends. Match
 * state is read throughout from OneVsOneGameConfig (round, turn, turnCount, scores, shot data),
 * and round 4 is handled as a shoot-off. A set ends with ShowScoreAnim, then ShowRoundResultAnim,
 * then OnSetResAnimOver, which flies the cups and calls InitCup. When the match is over,
 * OnSHowFinalRes uploads the result and OnUploadRes routes to retry, cancel or the ChallengeOver
 * window.
 */
using System.Collections;
using System.Collections.Generic;
using Norterix;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;
using System;
using GoogleMobileAds.Api;
using UnityEngine.SceneManagement;
using GGCore;
using Spine.Unity;

public class ChallengeGameWindow : BaseWindow {

	/// <summary>
	/// Self panel, opponent panel and set panel. EnterAnimatoion pushes them off-screen and then
	/// slides them back in.
	/// </summary>
	[SerializeField]
	RectTransform selfBg;
	[SerializeField]
	RectTransform oppBg;
	[SerializeField]
	RectTransform setBg;
	[SerializeField]
	Text setNum;
	[SerializeField]
	Text setScoreNum;
	[SerializeField]
	GameObject pause;

	[SerializeField]
	GameObject windAnimObj = null;
	[SerializeField]
	RectTransform windAnimTrans = null;
	[SerializeField]
	RectTransform windAnimArrowTrans = null;
	[SerializeField]
	Text windText;

	[SerializeField]
	GameObject scoreAnimObj = null;
	[SerializeField]
	RectTransform scoreAnimTrans = null;
	[SerializeField]
	GameObject scoreBot = null;
	[SerializeField]
	Image scoreImg = null;

	/// <summary>
	/// One trophy and one no-trophy marker per side for each of sets 1 to 3. InitCup toggles them,
	/// and the trophy positions are where the flying cups land.
	/// </summary>
	[SerializeField]
	GameObject selfTrophies1;
	[SerializeField]
	GameObject selfTrophies2;
	[SerializeField]
	GameObject selfTrophies3;
	[SerializeField]
	GameObject selfNoTrophies1;
	[SerializeField]
	GameObject selfNoTrophies2;
	[SerializeField]
	GameObject selfNoTrophies3;

	[SerializeField]
	GameObject oppTrophies1;
	[SerializeField]
	GameObject oppTrophies2;
	[SerializeField]
	GameObject oppTrophies3;
	[SerializeField]
	GameObject oppNoTrophies1;
	[SerializeField]
	GameObject oppNoTrophies2;
	[SerializeField]
	GameObject oppNoTrophies3;
	[SerializeField]
	RectTransform selfCupTrans;
	[SerializeField]
	RectTransform oppCupTrans;

	/// <summary>
	/// Shoot-off countdown overlay; its alpha is restored to 0 after each countdown.
	/// </summary>
	[SerializeField]
	Image shootOffBg;
	[SerializeField]
	Text shootOffTime;

    /// <summary>
    /// Countdown bar. Update drives its fill only while it is active, and OnStartCount and OnShoot
    /// show and hide it.
    /// </summary>
    [SerializeField]
    Image progress;

    [SerializeField]
    GameObject oppturn;
    [SerializeField]
    GameObject set_red;
    [SerializeField]
    Text turnTxt;
    [SerializeField]
    GameObject start_red;
    [SerializeField]
    Text startSetNum;

    [SerializeField]
    GameObject round_red;
    [SerializeField]
    Text setResSetNum;
    [SerializeField]
    Text setResDesc;
    [SerializeField]
    Text setResScoreNumSelf;
    [SerializeField]
    Text setResScoreNumOpp;
    [SerializeField]
    Color txtblue;
    [SerializeField]
    Color txtred;

    [SerializeField]
    Image warnImg;
    /// <summary>
    /// Aim reticle. OnAimPos positions it and OnDisableAim parks it off-screen.
    /// </summary>
    [SerializeField]
    RectTransform zhunxing;
    [SerializeField]
    SkeletonGraphic zhunxingAnim;

    Animator anim;
    /// <summary>
    /// Looping blink sequence, kept so WarnAnim and DelayStopWarn can kill it.
    /// </summary>
    Sequence warnSeq;

    public override void Awake() {
        base.Awake();
        // Msg_Shoot and Msg_StopCount both map to OnShoot. Every name registered here has a
        // matching Remove in OnDidExit, so keep the two lists in step when adding a message.
        UnsafeMsgCenter.Instance.Register("Msg_ShowWindAnim", (funmsg)ShowWindAnim);
        UnsafeMsgCenter.Instance.Register("Msg_ShowScoreAnim", (funmsg)ShowScoreAnim);
        UnsafeMsgCenter.Instance.Register("Msg_ShowTurnAnim", (funmsg)ShowTurnAnim);
        UnsafeMsgCenter.Instance.Register("Msg_ScoreChange", (funmsg)OnScoreChange);
        UnsafeMsgCenter.Instance.Register("Msg_SetChange", (funmsg)OnSetChange);
        UnsafeMsgCenter.Instance.Register("Msg_ShowFinalRes", (funmsg)OnSHowFinalRes);
        UnsafeMsgCenter.Instance.Register("Msg_ShowShootOffAnim", (funmsg)ShowShootOffAnim);
        UnsafeMsgCenter.Instance.Register("Msg_Shoot", (funmsg)OnShoot);
        UnsafeMsgCenter.Instance.Register("Msg_StopCount", (funmsg)OnShoot);
        UnsafeMsgCenter.Instance.Register("Msg_StartCount", (funmsg)OnStartCount);
        UnsafeMsgCenter.Instance.Register("Msg_ScreenBlink", (funmsg)WarnAnim);
        UnsafeMsgCenter.Instance.Register("Msg_AimPos", (funmsg)OnAimPos);
        UnsafeMsgCenter.Instance.Register("Msg_DisableAim", (funmsg)OnDisableAim);
    }

    public override void Start() {
        base.Start();
        // Seeds Unity's random generator with the current millisecond, a value from 0 to 999.
        UnityEngine.Random.InitState(DateTime.Now.Millisecond);
        anim = GetComponent<Animator>();
        Init();
    }

    void Update() {
        if (progress.gameObject.activeSelf) {
            // The fill is counter divided by limite. For example, a counter of 5 against a limite
            // of 10 fills half the bar.
            progress.fillAmount = OneVsOneGameConfig.counter / OneVsOneGameConfig.limite;
        }
    }

    void OnDestroy() {
        
    }

    public override void OnEnter() {
        // Interaction stays off through the enter animation and is turned back on in OnDidEnter.
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion() {
		canvasGroup.alpha = 0;
		// Starting offsets: the self panel moves left by half the screen width, the opponent panel
		// right by half, and the set panel up by 1.5 times its own height.
		selfBg.anchoredPosition += new Vector2 (- Screen.width * 0.5f, 0);
		oppBg.anchoredPosition += new Vector2 (Screen.width * 0.5f, 0);
		setBg.anchoredPosition += new Vector2 (0, setBg.sizeDelta.y * 1.5f);
		yield return canvasGroup.DOFade (1, 0.3f).SetEase (Ease.Linear).WaitForCompletion ();
		// The two side tweens are not awaited. All three tweens last 0.5s, so waiting on the set
		// panel alone covers all of them.
		selfBg.DOAnchorPosX (24, 0.5f, false).SetEase (Ease.Linear);
		oppBg.DOAnchorPosX (-24, 0.5f, false).SetEase (Ease.Linear);
		yield return setBg.DOAnchorPosY (-21, 0.5f, false).SetEase (Ease.Linear).WaitForCompletion ();
    }

    public override void OnDidEnter() {
        canvasGroup.interactable = true;
        // Sent only once the window is visible and interactable, so listeners can start the match
        // flow from here.
        UnsafeMsgCenter.Instance.RunListener("Msg_GameUIEnter");
    }

    public override void OnPause() {
        canvasGroup.interactable = false;
    }

    public override void OnResume() {
        canvasGroup.interactable = true;
    }

    public override void OnExit() {
        canvasGroup.interactable = false;
    }

    public override IEnumerator ExitAnimatoion() {
        yield return canvasGroup.DOFade (0, 0.3f).SetEase (Ease.Linear).WaitForCompletion ();
    }

    public override void OnDidExit() {
        // Removes the window from UIManager and unregisters every handler added in Awake.
        UIManager.Instance.RemoveWindow(WindowName);
        UnsafeMsgCenter.Instance.Remove("Msg_ShowWindAnim", (funmsg)ShowWindAnim);
        UnsafeMsgCenter.Instance.Remove("Msg_ShowScoreAnim", (funmsg)ShowScoreAnim);
        UnsafeMsgCenter.Instance.Remove("Msg_ShowTurnAnim", (funmsg)ShowTurnAnim);
        UnsafeMsgCenter.Instance.Remove("Msg_ScoreChange", (funmsg)OnScoreChange);
        UnsafeMsgCenter.Instance.Remove("Msg_SetChange", (funmsg)OnSetChange);
        UnsafeMsgCenter.Instance.Remove("Msg_ShowFinalRes", (funmsg)OnSHowFinalRes);
        UnsafeMsgCenter.Instance.Remove("Msg_ShowShootOffAnim", (funmsg)ShowShootOffAnim);
        UnsafeMsgCenter.Instance.Remove("Msg_Shoot", (funmsg)OnShoot);
        UnsafeMsgCenter.Instance.Remove("Msg_StopCount", (funmsg)OnShoot);
        UnsafeMsgCenter.Instance.Remove("Msg_StartCount", (funmsg)OnStartCount);
        UnsafeMsgCenter.Instance.Remove("Msg_ScreenBlink", (funmsg)WarnAnim);
        UnsafeMsgCenter.Instance.Remove("Msg_AimPos", (funmsg)OnAimPos);
        UnsafeMsgCenter.Instance.Remove("Msg_DisableAim", (funmsg)OnDisableAim);
    }

    public override void OnBack() {
        // The back button opens the pause dialog only when the window is interactable and the
        // pause button is active in the hierarchy.
        if(canvasGroup.interactable && pause.activeInHierarchy) {
            OnClickPause();
        }
    }

    void Init() {
        // A turn value of 2 marks the opponent's turn and shows the red opponent markers.
        if (OneVsOneGameConfig.turn == 2) {
            oppturn.SetActive(true);
            set_red.SetActive(true);
        }
        else {
            oppturn.SetActive(false);
            set_red.SetActive(false);
        }
        // The initial label is "SET:1" with a colon, while OnSetChange later writes "SET <round>"
        // with a space.
        setNum.text = LocalizationManager.GetTermTranslation("SET") + ":1";
    }

    void ShowWindAnim(object data = null) {
        // With zero or negative wind the animation is skipped, but Msg_WindAnimOver and the
        // countdown still fire, so listeners see the same completion either way.
        if (OneVsOneGameConfig.GetInstance().Wind <= 0) {
            windAnimObj.SetActive(false);
            UnsafeMsgCenter.Instance.RunListener("Msg_WindAnimOver");
            OnStartCount(null);
            return;
        }
        windAnimObj.SetActive(true);
        windText.text = LocalizationManager.GetTermTranslation("WIND") + string.Format(" {0:F1}", OneVsOneGameConfig.GetInstance().Wind);
        // The wind label starts top-centre anchored at y -665 and scaled 1.5. The arrow starts 240
        // units to the left (WindDir 1) or mirrored 240 units to the right, then slides to 0 in
        // 0.3s.
        windAnimTrans.anchorMax = new Vector2(0.5f, 1);
        windAnimTrans.anchorMin = new Vector2(0.5f, 1);
        windAnimTrans.anchoredPosition = new Vector2(0, -665.0f);
        windAnimTrans.localScale = Vector3.one * 1.5f;
        if (OneVsOneGameConfig.GetInstance().WindDir == 1) {
            windAnimArrowTrans.localScale = Vector3.one;
            windAnimArrowTrans.anchoredPosition = new Vector2(-240, -17);
        }
        else {
            windAnimArrowTrans.localScale = new Vector3(-1, 1, 1);
            windAnimArrowTrans.anchoredPosition = new Vector2(240, -17);
        }
        windAnimArrowTrans.DOAnchorPosX(0, 0.3f).SetEase(Ease.OutBack).OnComplete(() => {
            // The label is re-anchored to the top-left corner and offset by half the screen width
            // to start near the same horizontal point. It then pulses, shrinks back to scale 1 and
            // flies to (107, -350).
            windAnimTrans.anchorMax = new Vector2(0, 1);
            windAnimTrans.anchorMin = new Vector2(0, 1);
            windAnimTrans.anchoredPosition = new Vector2(Screen.width * 0.5f, -665.0f);

            windAnimTrans.DOScale(1.5f, 0.1f).OnComplete(() => {
                windAnimTrans.DOScale(1, 0.1f).SetEase(Ease.Linear);
                windAnimTrans.DOAnchorPos(new Vector2(107, -350), 0.6f).SetEase(Ease.OutBack).OnComplete(() => {
                    // Completion signal and countdown start, the same pair as the no-wind path.
                    UnsafeMsgCenter.Instance.RunListener("Msg_WindAnimOver");
                    OnStartCount(null);
                });
            });
        });
    }

    void ShowScoreAnim(object data = null) {
        // Negative grades are clamped to 0. The grade string doubles as the effect name sent with
        // PLAY_EFFECT.
        int grade = OneVsOneGameConfig.CurGrade;
        if (grade < 0)
            grade = 0;
        MicData LKAnim = new MicData(grade.ToString());
        UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", LKAnim);

        string imgName = "score/game_battle_num" + grade;
        // Grades 0 and 11 use a language-specific folder. For example, grade 7 loads
        // "score/game_battle_num7", while grade 11 loads "score/<lang>/game_battle_num11".
        if (grade == 0 || grade == 11) {
            string lang = GameData.GetLanguageImageString(LocalizationManager.CurrentLanguage);
            imgName = "score/" + lang + "/game_battle_num" + grade;
        }
        scoreImg.sprite = Resources.Load<Sprite>(imgName);
        scoreImg.SetNativeSize();
        scoreImg.color = Color.white;
        scoreAnimTrans.anchoredPosition = new Vector2(0, 113);
        scoreAnimObj.SetActive(true);
        CanvasGroup cg = scoreAnimObj.GetComponent<CanvasGroup>();
        cg.alpha = 1.0f;
        // A scoring shot pops up from scale 0 while rising to y 400. Grades above 10 hide
        // scoreBot.
        if(grade > 0) {
            scoreAnimTrans.localScale = Vector3.zero;
            if(grade > 10) {
                scoreBot.SetActive(false);
            }
            else {
                scoreBot.SetActive(true);
            }
            scoreAnimTrans.DOScale(1.0f, 0.4f).SetEase(Ease.OutBack);
            scoreAnimTrans.DOAnchorPosY(400.0f, 0.4f).SetEase(Ease.OutBack).OnComplete(delegate () {
                // Fading to 1 while already at 1 only holds the image for 0.9s before the exit
                // shrink and fade.
                cg.DOFade(1.0f, 0.9f).SetEase(Ease.Linear).OnComplete(() => {
                    scoreAnimTrans.DOScale(1.05f, 0.06f).SetEase(Ease.Linear).OnComplete(() => {
                        scoreAnimTrans.DOScale(0.20f, 0.1f).SetEase(Ease.Linear);
                    });
                    cg.DOFade(0, 0.16f).SetEase(Ease.Linear).OnComplete(() => {
                        scoreAnimObj.SetActive(false);
                        // The set ends after turnCount reaches 3 in regular rounds, or 1 in the
                        // shoot-off. Otherwise the camera returns with 2 when it is this player's
                        // turn and 1 when not.
                        if (OneVsOneGameConfig.round != 4) {
                            if (OneVsOneGameConfig.turnCount == 3) {
                                ShowRoundResultAnim();
                                return;
                            }
                        }
                        else {
                            if (OneVsOneGameConfig.turnCount == 1) {
                                ShowRoundResultAnim();
                                return;
                            }
                        }
                        if(OneVsOneGameConfig.turn == RealPVPGameData.my_index) {
                            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 2);
                        }
                        else {
                            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 1);
                        }
                    });
                });
            });
        }
        else {
            // A zero grade skips the pop-up. It fades in over 0.5s, holds for 1s (a fade to the
            // same alpha) and fades out over 0.5s.
            scoreAnimTrans.localScale = Vector3.one;
            scoreBot.SetActive(false);
            cg.alpha = 0;
            cg.DOFade(1.0f, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate () {
                cg.DOFade(1.0f, 1.0f).SetEase(Ease.Linear).OnComplete(() => {
                    cg.DOFade(0, 0.5f).SetEase(Ease.Linear).OnComplete(() => {
                        scoreAnimObj.SetActive(false);
                        // Same end-of-set check and camera return as the scoring branch.
                        if (OneVsOneGameConfig.round != 4) {
                            if (OneVsOneGameConfig.turnCount == 3) {
                                ShowRoundResultAnim();
                                return;
                            }
                        }
                        else {
                            if (OneVsOneGameConfig.turnCount == 1) {
                                ShowRoundResultAnim();
                                return;
                            }
                        }
                        if (OneVsOneGameConfig.turn == RealPVPGameData.my_index) {
                            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 2);
                        }
                        else {
                            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 1);
                        }
                    });
                });
            });
        }
    }

    void ShowRoundResultAnim() {
        setResSetNum.text = setNum.text;
        // Reads the "self:opp" text written by OnScoreChange. int.Parse is used only outside round
        // 4, where the text holds integers. For example, "23:19" gives YOU WIN in blue.
        string[] scores = setScoreNum.text.Split(new char[] { ':' });
        setResScoreNumSelf.text = scores[0];
        setResScoreNumOpp.text = scores[1];
        if (OneVsOneGameConfig.round != 4) {
            if (int.Parse(scores[0]) > int.Parse(scores[1])) {
                setResDesc.text = LocalizationManager.GetTermTranslation("YOU WIN");
                round_red.SetActive(false);
                setResSetNum.color = txtblue;
            }
            else if (int.Parse(scores[0]) < int.Parse(scores[1])) {
                setResDesc.text = LocalizationManager.GetTermTranslation("OPPONENT WIN");
                round_red.SetActive(true);
                setResSetNum.color = txtred;
            }
            else {
                // A draw uses the blue colour and hides the red marker, like a win.
                setResDesc.text = LocalizationManager.GetTermTranslation("DRAW");
                round_red.SetActive(false);
                setResSetNum.color = txtblue;
            }
        }
        else {
            // In the shoot-off the label text holds distances or dashes, so the result comes from
            // the shot data instead.
            OneShotData selfShot = OneVsOneGameConfig.GetSelfCurrentGrade();
            OneShotData oppShot = OneVsOneGameConfig.GetOppCurrentGradeLocal();
            if (selfShot == null || !selfShot.valid) {
                setResDesc.text = LocalizationManager.GetTermTranslation("OPPONENT WIN");
                round_red.SetActive(true);
                setResSetNum.color = txtred;
            }
            else {
                // In the shoot-off the smaller distance wins and a tie goes to this player. A missing
                // or invalid own shot counts as a loss, a missing or invalid opponent shot as a win.
                if(oppShot == null || !oppShot.valid || selfShot.distance <= oppShot.distance) {
                    setResDesc.text = LocalizationManager.GetTermTranslation("YOU WIN");
                    round_red.SetActive(false);
                    setResSetNum.color = txtblue;
                }
                else {
                    setResDesc.text = LocalizationManager.GetTermTranslation("OPPONENT WIN");
                    round_red.SetActive(true);
                    setResSetNum.color = txtred;
                }
            }
        }
        // Triggers the set-result animation. OnSetResAnimOver clears this flag.
        anim.SetBool("showSetResult", true);
    }

    void ShowTurnAnim(object data = null) {
        // The data must be a boxed int; unboxing null or another type throws.
        int turn = (int)data;
        // Shots per side in the set label: 2 in regular rounds, 1 in the shoot-off. For example,
        // round 2 with palyer1ShotIndex 1 shows "SET 2(2/2)".
        string palyerIdx = "2";
        if (OneVsOneGameConfig.round == 4) {
            palyerIdx = "1";
        }
        if (turn == 2) {
            turnTxt.text = LocalizationManager.GetTermTranslation("Opponent's turn");
            // Round 1 with turnCount 0 is the opening shot, so the "goes first" texts replace the
            // turn texts.
            if(OneVsOneGameConfig.round == 1 && OneVsOneGameConfig.turnCount == 0) {
                turnTxt.text = LocalizationManager.GetTermTranslation("Opponent goes first");
            }
            startSetNum.color = txtred;
            start_red.SetActive(true);
            startSetNum.text = LocalizationManager.GetTermTranslation("SET") + " " + OneVsOneGameConfig.round + "(" + (OneVsOneGameConfig.palyer2ShotIndex + 1) + "/" + palyerIdx + ")";
        }
        else {
            turnTxt.text = LocalizationManager.GetTermTranslation("Your turn");
            if (OneVsOneGameConfig.round == 1 && OneVsOneGameConfig.turnCount == 0) {
                turnTxt.text = LocalizationManager.GetTermTranslation("You go first");
            }
            startSetNum.color = txtblue;
            start_red.SetActive(false);
            startSetNum.text = LocalizationManager.GetTermTranslation("SET") + " " + OneVsOneGameConfig.round + "(" + (OneVsOneGameConfig.palyer1ShotIndex + 1) + "/" + palyerIdx + ")";
        }
        // The opponent marker is hidden while the turn banner plays. OnTurnAnimOver restores it
        // from the current turn.
        oppturn.SetActive(false);
        anim.SetBool("showTurn", true);
    }

    /// <summary>
    /// The colour is set to opaque white first, so the 0.2s fade acts as a short wait. The digits 3
    /// and 2 each show for 1s, 1 shows during the 0.3s fade-out, and then alpha is reset to 0 for
    /// the next use before Msg_Ready.
    /// </summary>
    IEnumerator ShootOffAnim() {
        shootOffBg.gameObject.SetActive(true);
        shootOffBg.color = Color.white;
        yield return shootOffBg.DOFade(1.0f, 0.2f).SetEase(Ease.Linear).WaitForCompletion();
        shootOffTime.text = "3";
        yield return new WaitForSeconds(1.0f);
        shootOffTime.text = "2";
        yield return new WaitForSeconds(1.0f);
        shootOffTime.text = "1";
        yield return shootOffBg.DOFade(0, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
        shootOffBg.gameObject.SetActive(false);
        shootOffBg.color = new Color(1, 1, 1, 0);
        UnsafeMsgCenter.Instance.RunListener("Msg_Ready");
    }

    void ShowShootOffAnim(object data = null) {
        StartCoroutine(ShootOffAnim());
    }

    public void OnScoreChange(object data) {
        // Regular rounds show the set totals, with negatives shown as 0 and cast to int. For
        // example, 27 and -3 show as "27:0".
        if (OneVsOneGameConfig.round != 4) {
            float self = OneVsOneGameConfig.GetRoundTotalScoreSelf(OneVsOneGameConfig.round);
            float opp = OneVsOneGameConfig.GetRoundTotalScoreOpp(OneVsOneGameConfig.round);
            self = self >= 0 ? self : 0;
            opp = opp >= 0 ? opp : 0;
            setScoreNum.text = string.Format("{0:D0}:{1:D0}", (int)self, (int)opp);
        }
        else {
            // Shoot-off distances are shown times 100 with two decimals. For example, 0.1234 shows
            // as "12.34", and a missing or invalid shot shows "-".
            string selfShootScore = "-";
            string oppShootScore = "-";
            OneShotData selfShot = OneVsOneGameConfig.GetSelfCurrentGrade();
            OneShotData oppShot = OneVsOneGameConfig.GetOppCurrentGradeLocal();
            if (selfShot != null && selfShot.valid) {
                selfShootScore = string.Format("{0:F2}", (selfShot.distance * 100.0f));
            }
            if (oppShot != null && oppShot.valid) {
                oppShootScore = string.Format("{0:F2}", (oppShot.distance * 100.0f));
            }
            setScoreNum.text = selfShootScore + ":" + oppShootScore;
        }
    }

    public void OnSetChange(object data) {
        if (OneVsOneGameConfig.round != 4) {
            setNum.text = LocalizationManager.GetTermTranslation("SET") + " " + OneVsOneGameConfig.round;
            setScoreNum.text = "0:0";
        }
        else {
            // The shoot-off label is a literal string, and the score text gets a smaller font of
            // size 38.
            setNum.text = "Shoot off";
            setScoreNum.text = "--:--";
            setScoreNum.fontSize = 38;
        }
    }

    public void OnTurnAnimOver() {
        // Clears the flag set by ShowTurnAnim, resets the opponent markers and then signals
        // Msg_TurnAnimOver.
        anim.SetBool("showTurn", false);
        if (OneVsOneGameConfig.turn == 2) {
            oppturn.SetActive(true);
            set_red.SetActive(true);
        }
        else {
            oppturn.SetActive(false);
            set_red.SetActive(false);
        }
        UnsafeMsgCenter.Instance.RunListener("Msg_TurnAnimOver");
    }

    /// <summary>
    /// Fly target for the self cup: the set 1 or set 2 slot, or the set 3 slot for any other round.
    /// </summary>
    Vector3 GetSelfCupFlyPos() {
        if (OneVsOneGameConfig.round == 1) {
            return selfTrophies1.transform.position;
        }
        else if (OneVsOneGameConfig.round == 2) {
            return selfTrophies2.transform.position;
        }
        else {
            return selfTrophies3.transform.position;
        }
    }

    Vector3 GetOppCupFlyPos() {
        if (OneVsOneGameConfig.round == 1) {
            return oppTrophies1.transform.position;
        }
        else if (OneVsOneGameConfig.round == 2) {
            return oppTrophies2.transform.position;
        }
        else {
            return oppTrophies3.transform.position;
        }
    }

    public void OnSetResAnimOver() {
        anim.SetBool("showSetResult", false);
        // Same camera return rule as ShowScoreAnim.
        if (OneVsOneGameConfig.turn == RealPVPGameData.my_index) {
            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 2);
        }
        else {
            UnsafeMsgCenter.Instance.RunListener("Msg_CameraGoBack", 1);
        }
        // The round is captured into round_ so that the completion callbacks use this value rather
        // than reading OneVsOneGameConfig.round again later.
        int round_ = OneVsOneGameConfig.round;
        if (OneVsOneGameConfig.round != 4) {
            selfCupTrans.localScale = Vector3.one;
            selfCupTrans.anchoredPosition = new Vector2(0, 291);
            oppCupTrans.localScale = Vector3.one;
            oppCupTrans.anchoredPosition = new Vector2(0, 291);
            Vector3 selfpos = GetSelfCupFlyPos();
            Vector3 opppos = GetOppCupFlyPos();
            string sound = "get_cup";
            int self = OneVsOneGameConfig.GetRoundTotalScoreSelf(round_);
            int opp = OneVsOneGameConfig.GetRoundTotalScoreOpp(round_);
            // A tie shows both cups and plays get_cup. Only a loss switches the sound to cup_lose.
            if(self == opp) {
                selfCupTrans.gameObject.SetActive(true);
                oppCupTrans.gameObject.SetActive(true);
            }
            else if(self > opp) {
                selfCupTrans.gameObject.SetActive(true);
                oppCupTrans.gameObject.SetActive(false);
            }
            else {
                selfCupTrans.gameObject.SetActive(false);
                oppCupTrans.gameObject.SetActive(true);
                sound = "cup_lose";
            }
            // Each path runs from the cup's current world position to its trophy slot. Both cups
            // start transparent, fade in over 0.5s, then travel the path while shrinking to 0.18.
            Vector3[] pathSelf = new Vector3[2] { selfCupTrans.position, selfpos };
            Vector3[] pathOpp = new Vector3[2] { oppCupTrans.position, opppos };
            Image img1 = selfCupTrans.GetComponent<Image>();
            Image img2 = oppCupTrans.GetComponent<Image>();
            img1.color = new Color(1, 1, 1, 0);
            img2.color = new Color(1, 1, 1, 0);
            img2.DOFade(1, 0.5f).SetEase(Ease.Linear);
            img1.DOFade(1, 0.5f).SetEase(Ease.Linear).OnComplete(delegate () {
                selfCupTrans.DOPath(pathSelf, 0.5f, PathType.CatmullRom, PathMode.TopDown2D, 10, null).SetEase(Ease.OutQuad);
                selfCupTrans.DOScale(0.18f, 0.5f).SetEase(Ease.OutQuad);
                oppCupTrans.DOPath(pathOpp, 0.5f, PathType.CatmullRom, PathMode.TopDown2D, 10, null).SetEase(Ease.OutQuad);
                // Only the opponent's scale tween carries the completion callback. Both cup tweens
                // share the same 0.5s duration, and the callback runs even when the opponent cup
                // is inactive.
                oppCupTrans.DOScale(0.18f, 0.5f).SetEase(Ease.OutQuad).OnComplete(()=> {
                    InitCup(round_);
                    MicData micData = new MicData(sound);
                    UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", micData);
                    if (OneVsOneGameConfig.pvpover) {
                        OnSHowFinalRes(null);
                    }
                });
            });
        }
        else {
            // The shoot-off has no cups and goes straight to the final result.
            OnSHowFinalRes(null);
        }
    }

    /// <summary>
    /// Hides the flying cups and sets the slot for the given round. The winner gets a trophy and
    /// the loser a no-trophy marker; a tie gives both sides a trophy. Any round other than 1 or 2
    /// uses slot 3.
    /// </summary>
    void InitCup(int round) {
        selfCupTrans.gameObject.SetActive(false);
        oppCupTrans.gameObject.SetActive(false);
        OneVsOneGameConfig instance = OneVsOneGameConfig.GetInstance();
        int self = OneVsOneGameConfig.GetRoundTotalScoreSelf(round);
        int opp = OneVsOneGameConfig.GetRoundTotalScoreOpp(round);
        if(round == 1) {
            if(self > opp) {
                selfNoTrophies1.SetActive(false);
                selfTrophies1.SetActive(true);
                oppNoTrophies1.SetActive(true);
                oppTrophies1.SetActive(false);
            }
            else if(self < opp) {
                selfNoTrophies1.SetActive(true);
                selfTrophies1.SetActive(false);
                oppNoTrophies1.SetActive(false);
                oppTrophies1.SetActive(true);
            }
            else {
                selfNoTrophies1.SetActive(false);
                selfTrophies1.SetActive(true);
                oppNoTrophies1.SetActive(false);
                oppTrophies1.SetActive(true);
            }
        }
        else if(round == 2) {
            if (self > opp) {
                selfNoTrophies2.SetActive(false);
                selfTrophies2.SetActive(true);
                oppNoTrophies2.SetActive(true);
                oppTrophies2.SetActive(false);
            }
            else if (self < opp) {
                selfNoTrophies2.SetActive(true);
                selfTrophies2.SetActive(false);
                oppNoTrophies2.SetActive(false);
                oppTrophies2.SetActive(true);
            }
            else {
                selfNoTrophies2.SetActive(false);
                selfTrophies2.SetActive(true);
                oppNoTrophies2.SetActive(false);
                oppTrophies2.SetActive(true);
            }
        }
        else {
            if (self > opp) {
                selfNoTrophies3.SetActive(false);
                selfTrophies3.SetActive(true);
                oppNoTrophies3.SetActive(true);
                oppTrophies3.SetActive(false);
            }
            else if (self < opp) {
                selfNoTrophies3.SetActive(true);
                selfTrophies3.SetActive(false);
                oppNoTrophies3.SetActive(false);
                oppTrophies3.SetActive(true);
            }
            else {
                selfNoTrophies3.SetActive(false);
                selfTrophies3.SetActive(true);
                oppNoTrophies3.SetActive(false);
                oppTrophies3.SetActive(true);
            }
        }
    }

    public void OnClickPause() {
        // Shows a two-button confirm dialog whose right button calls Quit, and requests an
        // interstitial ad with the "pause" placement.
        UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win)=> {
            TipsDoubleButtonWindow window = (TipsDoubleButtonWindow)win;
            window.SetTipInfo(LocalizationManager.GetTermTranslation("give up have no record"), LocalizationManager.GetTermTranslation("Resume"), LocalizationManager.GetTermTranslation("Leave Game"));
            window.OnClickRightButton = Quit;
        });

        SDKManager.ShowInterstitialAd("pause");
    }

    public void Quit() {
        // Msg_UploadeLose is sent before closing the match. The window stack is then cleared and
        // rebuilt as Bg plus Loading, and the Loading callback spawns the Menu prefab under
        // ManagerScene.CurScene and sets it to open Home.
        UnsafeMsgCenter.Instance.RunListener("Msg_UploadeLose");
        UnsafeMsgCenter.Instance.RunListener("CLOSE_ONEVSONE");
        UIManager.Instance.ClearAllWindow();
        UIManager.Instance.PushWindow(UIWindowName.Bg, false, true, null);
        UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, (win) => {
            ManagerScene.CurSceneController = (GameObject)MonoBehaviour.Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
            ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.Home;
        });
    }

    public void OnSHowFinalRes(object data) {
        // Two Waiting windows are pushed in this method, and the success path of OnUploadRes pops
        // the window stack twice before clearing it.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        // A win or a tied set count plays "win"; only fewer won sets plays "fail".
        if (OneVsOneGameConfig.Player1WonSet > OneVsOneGameConfig.Player2WonSet) {
            MicData micData = new MicData("win");
            UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", micData);
        }
        else if (OneVsOneGameConfig.Player1WonSet == OneVsOneGameConfig.Player2WonSet) {
            MicData micData = new MicData("win");
            UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", micData);
        }
        else {
            MicData micData = new MicData("fail");
            UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", micData);
        }
        // The upload data is serialized with LitJson, and OnUploadRes handles the reply.
        string data2 = LitJson.JsonMapper.ToJson(OneVsOneGameConfig.GetSelfUploadData());
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        HttpNetWork.GetInstance().UploadChallengeResult(data2, OnUploadRes);
    }

    void OnRetry() {
        // Serializes the current upload data again, pushes one Waiting window and sends the same
        // request.
        string data = LitJson.JsonMapper.ToJson(OneVsOneGameConfig.GetSelfUploadData());
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        HttpNetWork.GetInstance().UploadChallengeResult(data, OnUploadRes);
    }

    void OnCancel() {
        // Same return to the menu as Quit, without sending Msg_UploadeLose.
        UnsafeMsgCenter.Instance.RunListener("CLOSE_ONEVSONE");
        UIManager.Instance.ClearAllWindow();
        UIManager.Instance.PushWindow(UIWindowName.Bg, false, true, null);
        UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, (win) => {
            ManagerScene.CurSceneController = (GameObject)MonoBehaviour.Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
            ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.Home;
        });
    }

    public void OnUploadRes(NetResponse data) {
        // A network error pops one window and offers Retry (OnRetry) or Cancel (OnCancel).
        if (data.IsError) {
            UIManager.Instance.PopWindow();
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) => {
                TipsDoubleButtonWindow window = (TipsDoubleButtonWindow)win;
                window.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                window.OnClickLeftButton = OnRetry;
                window.OnClickRightButton = OnCancel;
            });
        }
        else {
            UIManager.Instance.PopWindow();
            NetBaseData baseData = JsonUtility.FromJson<NetBaseData>(data.Data);
            // The server reply counts as successful only if success is the string "true" and code
            // is the string "200". Anything else shows a single-button tip that leads to OnCancel.
            if (baseData.success != "true" || baseData.code != "200") {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) => {
                    TipsSingleButtonWindow window = (TipsSingleButtonWindow)win;
                    window.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
                    window.OnClickButton = OnCancel;
                });
            }
            else {
                // On success the match is closed, background music is paused, and the stack is
                // rebuilt as Bg plus ChallengeOver.
                UIManager.Instance.PopWindow();
                UnsafeMsgCenter.Instance.RunListener("CLOSE_ONEVSONE");
                SoundManager.GetInstance().PauseBGM();
                UIManager.Instance.ClearAllWindow();
                UIManager.Instance.PushWindow(UIWindowName.Bg, false, true, null);
                UIManager.Instance.PushWindow(UIWindowName.ChallengeOver, false, true);
            }
        }
    }

    public void OnStartCount(object data) {
        progress.gameObject.SetActive(true);
        // The fill is reset to 1 here, and Update overwrites it from the counter on every frame
        // while the bar is active.
        progress.fillAmount = 1.0f;
    }

    public void OnShoot(object data) {
        progress.gameObject.SetActive(false);
        progress.fillAmount = 1.0f;
    }

    void WarnAnim(object data) {
        // The data must be a boxed bool. The alarm sound follows the flag whenever sound effects
        // are enabled, but the visual blink runs only when turn is not 2.
        bool isOn = (bool)data;
        if (isOn) {
            if (SoundManager.GetInstance().isEffectOpen()) {
                GetComponent<AudioSource>().Play();
            }
        }
        else {
            GetComponent<AudioSource>().Stop();
        }
        if(OneVsOneGameConfig.turn == 2) {
            return;
        }
        if (!isOn) {
            if(warnSeq != null) {
                warnSeq.Kill();
            }
            warnImg.gameObject.SetActive(false);
            return;
        }

        warnImg.gameObject.SetActive(true);
        warnImg.color = new Color(1, 1, 1, 0);
        // Each blink cycle is a 0.5s fade in plus a 0.5s fade out, looped without end.
        // DelayStopWarn ends it after 4.9s, just under five cycles.
        warnSeq = DOTween.Sequence();
        warnSeq.Append(warnImg.DOFade(1, 0.5f).SetEase(Ease.Linear));
        warnSeq.Append(warnImg.DOFade(0, 0.5f).SetEase(Ease.Linear));
        warnSeq.SetLoops(-1);
        warnSeq.Play();
        StartCoroutine(DelayStopWarn());
    }

    IEnumerator DelayStopWarn() {
        // Stops the blink and hides the image after 4.9s, even if WarnAnim(false) never arrives.
        yield return new WaitForSeconds(4.9f);
        if (warnSeq != null) {
            warnSeq.Kill();
        }
        warnImg.gameObject.SetActive(false);
    }

    public void OnAimPos(object data) {
        // The reticle's world position becomes screen pixels, then an offset from the screen
        // centre, which is where the rect is positioned from.
        Vector2 pos = Camera.main.WorldToScreenPoint(OneVsOneGameConfig.HandBreath1.GetZhunxing().position);
        zhunxing.anchoredPosition = pos - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        // The scale is inversely tied to the field of view. For example, FOV 60 gives 0.73 and FOV
        // 30 gives 1.46, so the reticle grows as the camera zooms in.
        zhunxing.localScale = Vector3.one * (60.0f / Camera.main.fieldOfView) * 0.73f;
        // Playback speed is 0.5 times (1 + aim_speed) of the equipped sight. For example, an
        // aim_speed of 0.2 plays at 0.6, and animation3 is queued to follow.
        zhunxingAnim.AnimationState.SetAnimation(0, "animation2", false).TimeScale = 0.5f * (1 + UserData.GetInstance().GetEquipSightData().aim_speed);
        zhunxingAnim.AnimationState.AddAnimation(0, "animation3", false, 0);
    }

    public void OnDisableAim(object data) {
        // The reticle is hidden by moving it far off-screen rather than deactivating it.
        zhunxing.anchoredPosition = new Vector2(-9999, -9999);
    }

}
