/*
 * Shows the end-of-match results of a two-player Wi-Fi match. Start runs Init, which binds both
 * players' info panels, fills the per-round score texts from OneVsOneGameConfig, and turns on the
 * round 3 and 4 rows when totalRounds reaches those counts. TextAnimation then reveals the rounds
 * one at a time, giving each round's winner a cup, an effect and the win colour, and ends by
 * showing the coin change from the bet. DOwinAnim separately shows the match winner's badge by
 * comparing sets won. The lifecycle overrides switch canvasGroup.interactable so that back input
 * only acts between OnDidEnter and a pause or exit.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WifiOverWindow : BaseWindow
{

    /// <summary>
    /// Index i of each cup array belongs to round i+1. The Cups objects mark a won or tied round
    /// and the NoCups objects mark a lost round.
    /// </summary>
    [SerializeField] GameObject[] selfCups = new GameObject[3];
    [SerializeField] GameObject[] oppCups = new GameObject[3];
    [SerializeField] GameObject[] selfNoCups = new GameObject[3];
    [SerializeField] GameObject[] oppNoCups = new GameObject[3];

    /// <summary>
    /// Entries 0 to 2 hold the round 1 to 3 totals, and entry 3 holds the round 4 distance text.
    /// TextAnimation activates each entry as its round is revealed.
    /// </summary>
    [SerializeField] Text[] selfScore = new Text[4];
    [SerializeField] Text[] oppScore = new Text[4];

    /// <summary>
    /// Effect objects for each round, switched on together with that side's cup.
    /// </summary>
    [SerializeField] GameObject[] selfEff = new GameObject[3];
    [SerializeField] GameObject[] oppEff = new GameObject[3];

    [SerializeField] WifiPlayerInfoComponent selfComp;
    [SerializeField] WifiPlayerInfoComponent oppComp;

    [SerializeField] GameObject selfWin;
    [SerializeField] GameObject oppWin;

    [SerializeField] Text selfCoin;
    [SerializeField] Text oppCoin;

    /// <summary>
    /// Rows for rounds 3 and 4. Init activates them from totalRounds, and TextAnimation reads their
    /// activeSelf to decide how many rounds to reveal, so Init must have run before the animation
    /// starts.
    /// </summary>
    [SerializeField] GameObject set3;
    [SerializeField] GameObject set4;

    [SerializeField] GameObject eff;

    /// <summary>
    /// A tied round gives both sides winTxtColor.
    /// </summary>
    [SerializeField] Color winTxtColor;
    [SerializeField] Color loseTxtColor;

    #region Override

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

    private void Update()
    {

    }

    public override void OnEnter()
    {
        // Input stays off while entering and is switched on only in OnDidEnter.
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        // There is no enter animation, so the window appears at once.
        yield break;
    }

    public void DoTextAnimation()
    {
        StartCoroutine(TextAnimation());
    }
    // 执行胜负动画
    public void DOwinAnim()
    {
        // Player1WonSet is shown on the self side and Player2WonSet on the opponent side. Equal
        // set counts hide both badges, so a draw shows no winner.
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
        }
    }

    public void DoBoxAnim()
    {
        // Starts the same coroutine as DoTextAnimation.
        DoTextAnimation();
    }

    // 轮次及杯子动画
    private IEnumerator TextAnimation()
    {
        // Round 1 is always revealed. For example, self 120 and opponent 95 show selfCups[0],
        // oppNoCups[0] and selfEff[0]. The comparison uses the raw round totals, while Init clamps
        // the displayed text at zero.
        selfScore[0].gameObject.SetActive(true);
        oppScore[0].gameObject.SetActive(true);
        int round1ScoreSelf = OneVsOneGameConfig.GetRoundTotalScoreSelf(1);
        int round1ScoreOpp = OneVsOneGameConfig.GetRoundTotalScoreOpp(1);
        if (round1ScoreSelf > round1ScoreOpp)
        {
            selfCups[0].SetActive(true);
            oppNoCups[0].SetActive(true);
            selfEff[0].SetActive(true);
            selfScore[0].color = winTxtColor;
            oppScore[0].color = loseTxtColor;
        }
        else if (round1ScoreSelf < round1ScoreOpp)
        {
            selfNoCups[0].SetActive(true);
            oppCups[0].SetActive(true);
            oppEff[0].SetActive(true);
            selfScore[0].color = loseTxtColor;
            oppScore[0].color = winTxtColor;
        }
        else
        {
            selfCups[0].SetActive(true);
            oppCups[0].SetActive(true);
            selfEff[0].SetActive(true);
            oppEff[0].SetActive(true);
            selfScore[0].color = winTxtColor;
            oppScore[0].color = winTxtColor;
        }
        // Requests the "get_cup" effect through the PLAY_EFFECT listener. Each 0.8 second wait
        // spaces out the reveal of the next round.
        MicData dat = new MicData("get_cup", false);
        UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", dat);
        yield return new WaitForSeconds(0.8f);
        dat = new MicData("get_cup", false);
        UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", dat);


        selfScore[1].gameObject.SetActive(true);
        oppScore[1].gameObject.SetActive(true);
        // Round 2 is also always revealed and reuses the round 1 variables with the same win, lose
        // and tie branches.
        round1ScoreSelf = OneVsOneGameConfig.GetRoundTotalScoreSelf(2);
        round1ScoreOpp = OneVsOneGameConfig.GetRoundTotalScoreOpp(2);
        if (round1ScoreSelf > round1ScoreOpp)
        {
            selfCups[1].SetActive(true);
            oppNoCups[1].SetActive(true);
            selfEff[1].SetActive(true);
            selfScore[1].color = winTxtColor;
            oppScore[1].color = loseTxtColor;
        }
        else if (round1ScoreSelf < round1ScoreOpp)
        {
            selfNoCups[1].SetActive(true);
            oppCups[1].SetActive(true);
            oppEff[1].SetActive(true);
            selfScore[1].color = loseTxtColor;
            oppScore[1].color = winTxtColor;
        }
        else
        {
            selfCups[1].SetActive(true);
            oppCups[1].SetActive(true);
            selfEff[1].SetActive(true);
            oppEff[1].SetActive(true);
            selfScore[1].color = winTxtColor;
            oppScore[1].color = winTxtColor;
        }


        // Round 3 is revealed only when Init activated set3, that is when totalRounds >= 3. The
        // round 4 check sits inside this block, so round 4 can only appear after round 3.
        if (set3.activeSelf)
        {
            yield return new WaitForSeconds(0.8f);
            dat = new MicData("get_cup", false);
            UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", dat);
            selfScore[2].gameObject.SetActive(true);
            oppScore[2].gameObject.SetActive(true);
            round1ScoreSelf = OneVsOneGameConfig.GetRoundTotalScoreSelf(3);
            round1ScoreOpp = OneVsOneGameConfig.GetRoundTotalScoreOpp(3);
            if (round1ScoreSelf > round1ScoreOpp)
            {
                selfCups[2].SetActive(true);
                oppNoCups[2].SetActive(true);
                selfEff[2].SetActive(true);
                selfScore[2].color = winTxtColor;
                oppScore[2].color = loseTxtColor;
            }
            else if (round1ScoreSelf < round1ScoreOpp)
            {
                selfNoCups[2].SetActive(true);
                oppCups[2].SetActive(true);
                oppEff[2].SetActive(true);
                selfScore[2].color = loseTxtColor;
                oppScore[2].color = winTxtColor;
            }
            else
            {
                selfCups[2].SetActive(true);
                oppCups[2].SetActive(true);
                selfEff[2].SetActive(true);
                oppEff[2].SetActive(true);
                selfScore[2].color = winTxtColor;
                oppScore[2].color = winTxtColor;
            }
            // Round 4 has no cups. The side with more sets won gets white text and the other gets
            // white at 30% alpha. The else branch also covers equal set counts, in which case the
            // opponent's text is the bright one.
            if (set4.activeSelf)
            {
                yield return new WaitForSeconds(0.8f);
                selfScore[3].gameObject.SetActive(true);
                oppScore[3].gameObject.SetActive(true);
                if (OneVsOneGameConfig.Player1WonSet > OneVsOneGameConfig.Player2WonSet)
                {
                    selfScore[3].color = Color.white;
                    oppScore[3].color = new Color(1, 1, 1, 0.3f);
                }
                else
                {
                    oppScore[3].color = Color.white;
                    selfScore[3].color = new Color(1, 1, 1, 0.3f);
                }
            }

        }

        yield return new WaitForSeconds(0.8f);

        // Coins appear only when logged in and the Wi-Fi result has arrived. Both sides show the
        // self player's bet: with a bet of 1500 the winner gets "+1,500" and the loser "-1,500",
        // since N0 adds group separators for the current culture. A draw or a missing result hides
        // both texts.
        if (HttpNetWork.isLogin && OneVsOneGameConfig.hasGetWifiResult)
        {
            if (OneVsOneGameConfig.Player1WonSet > OneVsOneGameConfig.Player2WonSet)
            {
                selfCoin.text = string.Format("+{0:N0}", RealPVPGameData.selfData.bet);
                oppCoin.text = string.Format("-{0:N0}", RealPVPGameData.selfData.bet);
                selfCoin.gameObject.SetActive(true);
                oppCoin.gameObject.SetActive(true);
            }
            else if (OneVsOneGameConfig.Player1WonSet < OneVsOneGameConfig.Player2WonSet)
            {
                selfCoin.text = string.Format("-{0:N0}", RealPVPGameData.selfData.bet);
                oppCoin.text = string.Format("+{0:N0}", RealPVPGameData.selfData.bet);
                selfCoin.gameObject.SetActive(true);
                oppCoin.gameObject.SetActive(true);
            }
            else
            {
                selfCoin.gameObject.SetActive(false);
                oppCoin.gameObject.SetActive(false);
            }
        }
        else
        {
            selfCoin.gameObject.SetActive(false);
            oppCoin.gameObject.SetActive(false);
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
        // Fades the whole canvas to 0 over 0.3 seconds at a linear rate, and yields until the
        // tween finishes so that OnDidExit runs only after the fade.
        yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        // Removes this window from UIManager by its WindowName once the exit has finished.
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        // Back input is ignored unless the window is interactable, which excludes entering, paused
        // and exiting states.
        if (this.canvasGroup.interactable)
            this.OnClickBack();
    }

    #endregion

    #region Method

    void Init()
    {
        // Binds the data before each panel's own Start reads playerData to draw its name and head.
        selfComp.playerData = RealPVPGameData.selfData;
        oppComp.playerData = RealPVPGameData.oppData;
        selfComp.gameObject.SetActive(true);
        oppComp.gameObject.SetActive(true);
        int round1ScoreSelf = OneVsOneGameConfig.GetRoundTotalScoreSelf(1);
        // Negative round totals are shown as zero. For example, a total of -1 displays "0".
        round1ScoreSelf = round1ScoreSelf >= 0 ? round1ScoreSelf : 0;
        int round1ScoreOpp = OneVsOneGameConfig.GetRoundTotalScoreOpp(1);
        round1ScoreOpp = round1ScoreOpp >= 0 ? round1ScoreOpp : 0;
        selfScore[0].text = round1ScoreSelf.ToString();
        oppScore[0].text = round1ScoreOpp.ToString();

        int round2ScoreSelf = OneVsOneGameConfig.GetRoundTotalScoreSelf(2);
        round2ScoreSelf = round2ScoreSelf >= 0 ? round2ScoreSelf : 0;
        int round2ScoreOpp = OneVsOneGameConfig.GetRoundTotalScoreOpp(2);
        round2ScoreOpp = round2ScoreOpp >= 0 ? round2ScoreOpp : 0;
        selfScore[1].text = round2ScoreSelf.ToString();
        oppScore[1].text = round2ScoreOpp.ToString();
        // totalRounds decides whether the optional rows are shown: 2 shows only rounds 1 and 2, 3
        // adds set3, and 4 or more also adds set4.
        int total = OneVsOneGameConfig.totalRounds;
        if (total >= 3)
        {
            set3.SetActive(true);
            int round3ScoreSelf = OneVsOneGameConfig.GetRoundTotalScoreSelf(3);
            round3ScoreSelf = round3ScoreSelf >= 0 ? round3ScoreSelf : 0;
            int round3ScoreOpp = OneVsOneGameConfig.GetRoundTotalScoreOpp(3);
            round3ScoreOpp = round3ScoreOpp >= 0 ? round3ScoreOpp : 0;
            selfScore[2].text = round3ScoreSelf.ToString();
            oppScore[2].text = round3ScoreOpp.ToString();
        }

        if (total >= 4)
        {
            set4.SetActive(true);
            // Round 4 shows the grade from GetSelfGrade(4, 1) and GetOppGrade(4, 1) rather than a
            // round total. A null or invalid grade shows "-- cm"; otherwise distance is multiplied
            // by 100 and printed with two decimals, so 0.4537 becomes "45.37 cm".
            OneShotData selfGrade4 = OneVsOneGameConfig.GetSelfGrade(4, 1);
            OneShotData oppGrade4 = OneVsOneGameConfig.GetOppGrade(4, 1);
            if (selfGrade4 == null || !selfGrade4.valid)
            {
                selfScore[3].text = "-- cm";
            }
            else
            {
                selfScore[3].text = string.Format("{0:F2} cm", selfGrade4.distance * 100);
            }

            if (oppGrade4 == null || !oppGrade4.valid)
            {
                oppScore[3].text = "-- cm";
            }
            else
            {
                oppScore[3].text = string.Format("{0:F2} cm", oppGrade4.distance * 100);
            }
        }
    }

    #endregion

    #region ui_action

    public void OnClickBack()
    {
        // Clears the battle and opponent data and pops this window. The loading window's callback
        // then instantiates the Menu prefab under CurScene and sends it to the Home view.
        OneVsOneGameConfig.battleData = null;
        RealPVPGameData.oppData = null;
        UIManager.Instance.PopWindow(true);

        UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, (win) =>
        {
            ManagerScene.CurSceneController = Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
            ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.Home;
        });
    }

    /// <summary>
    /// Follows the same teardown and reload as OnClickBack but opens HomeSearch, setting
    /// AutoCreateRoom first when my_index is 1.
    /// </summary>
    public void OnClickAgain()
    {
        OneVsOneGameConfig.battleData = null;
        RealPVPGameData.oppData = null;

        if (RealPVPGameData.my_index == 1)
        {
            HomeSearchWindow.AutoCreateRoom = true;
        }

        UIManager.Instance.PopWindow(true);

        UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, (win) =>
        {
            ManagerScene.CurSceneController = Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
            ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.HomeSearch;
        });
    }

    #endregion
}
