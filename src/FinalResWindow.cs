/*
 * Shows the end-of-match result screen for a one-versus-one game, reading all match data from the
 * static OneVsOneGameConfig. Awake subscribes five message-center handlers that OnDidExit removes,
 * and Start calls Init to fill in names, per-round scores, coin amounts and the reward box. A
 * caller then drives the reveal through DOwinAnim and DoBoxAnim; DoBoxAnim starts the
 * TextAnimation coroutine, which reveals each round and finally moves the stake coins to the
 * winner. The buttons start network round trips that show a Waiting window, pop it, then push
 * either a result or a retry dialog. Back, play-again and shop navigation all pop this window and
 * rebuild the Menu prefab behind a Loading window.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Facebook.Unity;
using I2.Loc;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class FinalResWindow : BaseWindow
{
	#region  old GameResWindow code
	/// <summary>
	/// Cup, no-cup and effect arrays are indexed by round minus one, so index 0 is round 1 and
	/// index 2 is round 3.
	/// </summary>
	[SerializeField]
	private GameObject[] selfCups = new GameObject[3];
	[SerializeField]
	private GameObject[] oppCups = new GameObject[3];
	[SerializeField]
	private GameObject[] selfNoCups = new GameObject[3];
	[SerializeField]
	private GameObject[] oppNoCups = new GameObject[3];
	[SerializeField]
	private GameObject selfWin;
	[SerializeField]
	private GameObject oppWin;
	/// <summary>
	/// Init activates set3 and set4 from the normal round count, and TextAnimation reads their
	/// activeSelf to decide how many rows to reveal, so Init must run before the reveal.
	/// </summary>
	[SerializeField]
	private GameObject set3;
	[SerializeField]
	private GameObject set4;
	[SerializeField]
	private Text oppName;
	[SerializeField]
	private Image oppHead;

	/// <summary>
	/// Entries 0 to 2 hold the round 1 to 3 totals; entry 3 holds the round 4 distance text in
	/// centimetres.
	/// </summary>
	[SerializeField]
	private Text[] selfScore = new Text[4];
	[SerializeField]
	private Text[] oppScore = new Text[4];

	[SerializeField]
	private GameObject[] selfEff = new GameObject[3];
	[SerializeField]
	private GameObject[] oppEff = new GameObject[3];
	/// <summary>
	/// DoBoxAnim turns this on only when the player won more sets than the opponent.
	/// </summary>
	[SerializeField]
	private GameObject eff;





	[SerializeField]
    private GameObject selfCoinObj;
    [SerializeField]
    private GameObject oppCoinObj;
	[SerializeField]
	private Text selfCoin;
    [SerializeField]
    private Text oppCoin;

    /// <summary>
    /// Each animator's position is also used as the start point for the other side's flying coins,
    /// so the coins travel from the loser to the winner.
    /// </summary>
    [SerializeField]
    private UICoinAnimation coinAnimSelf;
    [SerializeField]
    private UICoinAnimation coinAnimOpp;

    [SerializeField]
    private Sprite coinSprite;

	[SerializeField]
	private Color winTxtColor;
	[SerializeField]
	private Color loseTxtColor;

	#endregion

	/// <summary>
	/// Assigned from outside; Init formats it into the video button label, and OnSureVideo shows it
	/// as the amount gained, so it must be set before Start runs.
	/// </summary>
	public int videoCoin{ set; get; }


	[SerializeField]
	private Button box;
	[SerializeField]
	private Button video;
	[SerializeField]
	private Text videoTxt;
	[SerializeField]
	private GameObject fullObj;
	/// <summary>
	/// Both sprite arrays are indexed by rewardData.box_quality minus one, so quality 1 picks
	/// element 0.
	/// </summary>
	[SerializeField]
	private Sprite[] boxes;
	[SerializeField]
	private Sprite[] openedBoxes;

    [SerializeField]
    private RectTransform bubble;

    /// <summary>
    /// Set by the first shop navigation so that a repeated Msg_HomeShowPage message cannot start a
    /// second scene reload.
    /// </summary>
    private bool gotoShop = false;

    public override void Awake()
	{
		base.Awake();
		// Each Register here is paired with a Remove in OnDidExit that uses the same message name
		// and handler.
		UnsafeMsgCenter.Instance.Register(nameof(MsgEnum.Msg_FirstArrive), OnFirstArrive);
		UnsafeMsgCenter.Instance.Register(nameof(MsgEnum.Msg_AllArrive), OnAllArrive);
		UnsafeMsgCenter.Instance.Register(nameof(MsgEnum.Msg_EnableQuikOpen), OnEnableQuik);
		UnsafeMsgCenter.Instance.Register(nameof(MsgEnum.Msg_VideoOver), OnVideoOver);
		UnsafeMsgCenter.Instance.Register(nameof(MsgEnum.Msg_HomeShowPage), OnShowShop);

	}


	public override void Start()
	{
		base.Start();
		// Init fills in the labels and box state before the challenge feature is enabled.
		Init();
		SDKManager.SetChallengeEnable(true);
	}



	void Update()
	{

	}

	public override void OnEnter()
	{
		// Input stays off until OnDidEnter, and OnBack checks this flag, so taps during the
		// transition are ignored.
		canvasGroup.interactable = false;
	}

	public override IEnumerator EnterAnimatoion()
	{
		// Yields at once, so the window has no entry animation of its own.
		yield break;
	}



	public void DoTextAnimation()
	{
		StartCoroutine(TextAnimation());
	}

	public void DOwinAnim()
	{
		// Only a strict lead in sets counts as a player win; a tie shows the opponent's banner.
		if (OneVsOneGameConfig.Player1WonSet > OneVsOneGameConfig.Player2WonSet)
		{
			selfWin.SetActive(true);
			oppWin.SetActive(false);
			
			selfWin.GetComponent<Animator>().Play("win_scale_anim");
		}
		else
		{
			selfWin.SetActive(false);
			oppWin.SetActive(true);
			oppWin.GetComponent<Animator>().Play("win_scale_anim");

		}
		// Invoke looks the method up by its string name, so renaming DoBubbleAnim stops the bubble
		// from appearing.
		Invoke("DoBubbleAnim", 0.66f);
	}

    public void DoBubbleAnim()
    {
        // Uses >= rather than >, so the bubble also fades in when sets are tied.
        if (OneVsOneGameConfig.Player1WonSet >= OneVsOneGameConfig.Player2WonSet)
        {
            bubble.gameObject.SetActive(true);
            CanvasGroup group = bubble.GetComponent<CanvasGroup>();
            group.alpha = 0;
            group.DOFade(1, 0.3f).SetEase(Ease.Linear);
        }
    }
    

    public void DoBoxAnim()
	{
		if (SoundManager.GetInstance().isEffectOpen())
		{
			box.GetComponent<AudioSource>().Play();
		}
		// The left box animation plays on a player win and the right one otherwise, with the glow
		// only on a win.
		if (OneVsOneGameConfig.Player1WonSet > OneVsOneGameConfig.Player2WonSet)
		{
			box.gameObject.SetActive(true);
			box.GetComponent<Animator>().Play("box_anim_left");
			eff.SetActive(true);
		}
		else
		{
			box.gameObject.SetActive(true);
			box.GetComponent<Animator>().Play("box_anim_right");
			eff.SetActive(false);
		}
		DoTextAnimation();
    }

	/// <summary>
	/// Reveals round 1 at once, then round 2, then the optional round 3 and round 4 rows, with a
	/// 0.8 s wait before each later row and before the coin transfer.
	/// </summary>
	IEnumerator TextAnimation()
	{
		selfScore[0].gameObject.SetActive(true);
		oppScore[0].gameObject.SetActive(true);
		int round1ScoreSelf = OneVsOneGameConfig.GetRoundTotalScoreSelf(1);
		int round1ScoreOpp = OneVsOneGameConfig.GetRoundTotalScoreOpp(1);

		// In a tied round, both sides get a cup and the win colour.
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

		// The cup sound plays for rounds 1 to 3 only; the round 4 row is revealed silently.
		MicData cData = new MicData("get_cup", false);
		UnsafeMsgCenter.Instance.RunListener(nameof(MsgEnum.PLAY_EFFECT), cData);


		yield return new WaitForSeconds(.8f);

		cData = new MicData("get_cup", false);
		UnsafeMsgCenter.Instance.RunListener(nameof(MsgEnum.PLAY_EFFECT), cData);

		selfScore[1].gameObject.SetActive(true);
		oppScore[1].gameObject.SetActive(true);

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

		if (set3.activeSelf)
		{
			yield return new WaitForSeconds(.8f);

			cData = new MicData("get_cup", false);
			UnsafeMsgCenter.Instance.RunListener(nameof(MsgEnum.PLAY_EFFECT), cData);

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

			if (set4.activeSelf)
			{
				yield return new WaitForSeconds(.8f);

				selfScore[3].gameObject.SetActive(true);
				oppScore[3].gameObject.SetActive(true);



				// The round 4 row is coloured by overall sets won, not by distance: the winner is
				// opaque white and the other side is white at 30% alpha.
				if (OneVsOneGameConfig.Player1WonSet > OneVsOneGameConfig.Player2WonSet)
				{
					selfScore[3].color = Color.white;
					oppScore[3].color = new Color(1, 1, 1, .3f);

				}
				else
				{
					oppScore[3].color = Color.white;
					selfScore[3].color = new Color(1, 1, 1, .3f);

				}

			}
		}

        yield return new WaitForSeconds(.8f);

        // With a fee of 100, the winner's counter runs from 100 to 200 and the loser's runs from
        // 100 to 0. A tie in sets takes the opponent branch.
        if (OneVsOneGameConfig.Player1WonSet > OneVsOneGameConfig.Player2WonSet)
        {
			coinAnimSelf.Animate(coinSprite, coinAnimOpp.transform.position, selfCoinObj.transform.position, new Vector2(100, 100));
			selfCoin.GetComponent<NumberChange>().Change(OneVsOneGameConfig.curEntry.fee, OneVsOneGameConfig.curEntry.fee * 2, 2);
			oppCoin.GetComponent<NumberChange>().Change(OneVsOneGameConfig.curEntry.fee, 0, 2);
		}
        else
        {
			coinAnimOpp.Animate(coinSprite, coinAnimSelf.transform.position, oppCoinObj.transform.position, new Vector2(100, 100));
			oppCoin.GetComponent<NumberChange>().Change(OneVsOneGameConfig.curEntry.fee, OneVsOneGameConfig.curEntry.fee * 2, 2);
			selfCoin.GetComponent<NumberChange>().Change(OneVsOneGameConfig.curEntry.fee, 0, 2);
		}
			
    }

	public override void OnDidEnter()
	{
		canvasGroup.interactable = true;

		// After five or more arena wins, and if the user has not yet rated and the rate flag is
		// set, the counter resets and the rating window opens. Otherwise the lose-gift offer is
		// considered.
		if(SDKManager.PvpWinNum >= 5 && PlayerPrefs.GetInt("rate", 0) == 0 && UserData.GetInstance().rate)
		{
			SDKManager.PvpWinNum = 0;
			UIManager.Instance.PushWindow(UIWindowName.Rate);
		}else
		{
			// The lose-gift popup appears only when the "pay_estimate" switch is on, the player
			// lost, and the gift data asks for a popup.
			if(!SDKManager.SwitchState("pay_estimate"))
			{
				return;
			}
			if(OneVsOneGameConfig.Player1WonSet < OneVsOneGameConfig.Player2WonSet)
			{
				if(OneVsOneGameConfig.loseGift != null && OneVsOneGameConfig.loseGift.popup)
				{
					UIManager.Instance.PushWindow(UIWindowName.LoseGift, false, true, (win) =>
					{
						LoseGiftWindow loseGiftWindow = (LoseGiftWindow)win;
						loseGiftWindow.sData = OneVsOneGameConfig.loseGift;
					});
				}
			}
		}

	}

	public override void OnPause()
	{
		canvasGroup.interactable = false;

	}

	public override void OnResume()
	{
		// Stops the looping coin sound started in OnFirstArrive when a window that covered this
		// one closes.
		selfCoin.GetComponent<AudioSource>().Stop();
		canvasGroup.interactable = true;
	}

	public override void OnExit()
	{
		canvasGroup.interactable = false;
	}

	public override IEnumerator ExitAnimatoion()
	{
		// Fades the whole window out over 0.3 s and finishes only when the tween completes.
		yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
	}

	public override void OnDidExit()
	{
		UnsafeMsgCenter.Instance.Remove(nameof(MsgEnum.Msg_FirstArrive), OnFirstArrive);	
		UnsafeMsgCenter.Instance.Remove(nameof(MsgEnum.Msg_AllArrive), OnAllArrive);	
		UnsafeMsgCenter.Instance.Remove(nameof(MsgEnum.Msg_EnableQuikOpen), OnEnableQuik);	
		UnsafeMsgCenter.Instance.Remove(nameof(MsgEnum.Msg_VideoOver), OnVideoOver);	
		UnsafeMsgCenter.Instance.Remove(nameof(MsgEnum.Msg_HomeShowPage), OnShowShop);
		// Handlers are removed before the window is removed, so no message reaches a window that
		// has been torn down.
		UIManager.Instance.RemoveWindow(WindowName) ;

	}

	public override void OnBack()
	{
		if (canvasGroup.interactable)
		{
			OnClickBack();
		}
	}

	public void OnFirstArrive(object data)
	{
		// Reports the arena entry as a completed progression on a win and as a failed one
		// otherwise, using "arena_" plus pvpEntry as the name.
		if (OneVsOneGameConfig.Player1WonSet > OneVsOneGameConfig.Player2WonSet)
		{
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "arena_" + OneVsOneGameConfig.pvpEntry.ToString());
		}
		else
		{
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "arena_" + OneVsOneGameConfig.pvpEntry.ToString());
		}
		if (SoundManager.GetInstance().isEffectOpen())
		{
			// The fly_coins clip loops on the selfCoin AudioSource until OnAllArrive or OnResume
			// stops it.
			var audioSource = selfCoin.GetComponent<AudioSource>();
			audioSource.clip = SoundManager.GetInstance().GetAudioClip("fly_coins");
			audioSource.loop = true;
			audioSource.Play();
		}

	}

	public void OnAllArrive(object data)
	{
		selfCoin.GetComponent<AudioSource>().Stop();

	}


	void Init()
	{
		videoTxt.text = string.Format("{0:N0}", videoCoin);

		// Shows the closed box for the current quality; OnClickBox later swaps in the opened
		// sprite at the same index.
		box.GetComponent<Image>().sprite = boxes[OneVsOneGameConfig.rewardData.box_quality - 1];
		// The video button is visible only when ads are allowed and a rewarded ad for the
		// "success" placement is ready.
		if (!SDKManager.GetInstance().ShouldShowAD())
		{
			video.gameObject.SetActive(false);
		}
		else
		{
			if (SDKManager.IsRewardADAvailable("success"))
			{
				video.gameObject.SetActive(true);
			}
			else
			{
				video.gameObject.SetActive(false);
			}
		}


		// Every win adds one to the PvpWinNum counter that OnDidEnter checks. The box becomes
		// clickable only when box_count is 4 or more; on a loss, box and fullObj keep their prefab
		// state.
		if (OneVsOneGameConfig.Player1WonSet > OneVsOneGameConfig.Player2WonSet)
		{
			SDKManager.PvpWinNum++;
			if (OneVsOneGameConfig.rewardData.box_count >= 4)
			{
				box.interactable = true;
				fullObj.SetActive(true);
			}
			else
			{
				box.interactable = false;
				fullObj.SetActive(false);
			}
		}



        oppName.text = OneVsOneGameConfig.resData.data.opp_info.name;
        selfCoin.text = string.Format("{0:N0}", OneVsOneGameConfig.curEntry.fee);
        oppCoin.text = string.Format("{0:N0}", OneVsOneGameConfig.curEntry.fee);
        if (OneVsOneGameConfig.player2Tex != null)
		{
			// Builds a sprite from the whole opponent texture with a centred pivot; the white
			// colour shows it without tint.
			Sprite sprite = Sprite.Create(OneVsOneGameConfig.player2Tex, new Rect(0, 0, OneVsOneGameConfig.player2Tex.width, OneVsOneGameConfig.player2Tex.height), new Vector2(0.5f, 0.5f));
			oppHead.sprite = sprite;
            oppHead.color = Color.white;
        }

		selfScore[0].text = OneVsOneGameConfig.GetRoundTotalScoreSelf(1).ToString();
		oppScore[0].text = OneVsOneGameConfig.GetRoundTotalScoreOpp(1).ToString();

		selfScore[1].text = OneVsOneGameConfig.GetRoundTotalScoreSelf(2).ToString();
		oppScore[1].text = OneVsOneGameConfig.GetRoundTotalScoreOpp(2).ToString();

		// Rounds 1 and 2 are always filled; round 3 needs a count of at least 3, and round 4 needs
		// at least 4.
		int num = OneVsOneGameConfig.GetTotalRoundsNormal();

		if (num >= 3)
		{
			set3.SetActive(true);
			selfScore[2].text = OneVsOneGameConfig.GetRoundTotalScoreSelf(3).ToString();
			oppScore[2].text = OneVsOneGameConfig.GetRoundTotalScoreOpp(3).ToString();
		}
		if (num >= 4)
		{
			set4.SetActive(true);

			var selfGrade = OneVsOneGameConfig.GetSelfGrade(4, 1);

			var oppGrade = OneVsOneGameConfig.GetOppGrade(4, 1);
			// Round 4 shows distance in metres times 100 with two decimals, so 0.1234 becomes
			// "12.34 cm". A null or invalid grade shows "-- cm".
			if (selfGrade == null || !selfGrade.valid)
			{
				selfScore[3].text = "-- cm";
			}
			else
			{
				selfScore[3].text = string.Format("{0:F2} cm", selfGrade.distance * 100);
			}
			if (oppGrade == null || !oppGrade.valid)
			{
				oppScore[3].text = "-- cm";
			}
			else
			{
				oppScore[3].text = string.Format("{0:F2} cm", oppGrade.distance * 100);
			}
		}




	}

	public void OnClickBack()
	{
		// Pops this window first, then rebuilds the Menu prefab under the current scene from the
		// Loading window's callback, opening the Home view.
		UIManager.Instance.PopWindow();
		UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, (win) =>
		{
			
			ManagerScene.CurSceneController = Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
			ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
			ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.Home;

		});
	}

	public void OnClickAgain()
	{

		// If the player cannot pay the entry fee again (for example 50 coins against a fee of
		// 100), only the coin-shop prompt opens and this window stays.
		if (UserData.GetInstance().GetCoin() < OneVsOneGameConfig.curEntry.fee)
		{
			UIManager.Instance.PushWindow(UIWindowName.GotoCoinShop);
			return;
		}



		UIManager.Instance.PopWindow();

		UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, (win) =>
		{
			
			ManagerScene.CurSceneController = Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
			ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
			ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.Match;


		});




	}



	public void OnClickVideo()
	{
		UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
		// A fresh verification code is fetched before the ad plays; OnGetVertificationCode stores
		// it and then calls ShowVideo.
		BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetVertificationCode(OnGetVertificationCode);


	}

	void ShowVideo()
	{
		// Both outcomes use the "success" ad placement. videoPos is what lets OnVideoOver
		// recognise the callback, and the analytics event differs by result.
		if (OneVsOneGameConfig.Player1WonSet > OneVsOneGameConfig.Player2WonSet)
		{
			SDKManager.videoPos = "pvpwin";
			SDKManager.ShowRewardVideo("success");
			Statistics.GA_DesignEvent("video_win");
		}
		else
		{
			SDKManager.videoPos = "pvplose";
			SDKManager.ShowRewardVideo("success");
			Statistics.GA_DesignEvent("video_lose");
		}
		
		
	}

	private void OnGetVertificationCode(NetResponse data)
	{
		if (data.IsError)
		{
			// Pops the Waiting window and offers Retry on the left button, which restarts
			// OnClickVideo; Cancel just closes the dialog.
			UIManager.Instance.PopWindow(true);
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
			{
				TipsDoubleButtonWindow tipsWindow = (TipsDoubleButtonWindow)win;
				tipsWindow.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
				tipsWindow.OnClickLeftButton = OnClickVideo;
				tipsWindow.OnClickRightButton = null;
			});
		}
		else
		{
			VertificationCondom data1 = JsonUtility.FromJson<VertificationCondom>(data.Data);

			VertificationData data2 = data1.data;

			// Stored statically, because OnVideoOver later sends this code to the server with
			// PvpOverVideo.
			HttpNetWork.vertificationCode = data2.code;

			UIManager.Instance.PopWindow(true);

			ShowVideo();
		}
	}

	public void OnEnableQuik(object data)
	{
		// Re-enables the box with its closed sprite so it can be opened again.
		fullObj.SetActive(true);
		box.interactable = true;
		box.GetComponent<Image>().sprite = boxes[OneVsOneGameConfig.rewardData.box_quality - 1];
	}


	public void OnClickBox()
	{
		// Disables the box and shows the opened sprite before the QuickOpen window opens.
		box.interactable = false;
		fullObj.SetActive(false);
		box.GetComponent<Image>().sprite = openedBoxes[OneVsOneGameConfig.rewardData.box_quality - 1];
		UIManager.Instance.PushWindow(UIWindowName.QuickOpen);
	}



	public void OnClickShare()
	{
		// Converts resData into OneVsOneGameConfig.selfRecordData, which UploadShareResult then
		// serialises with LitJson.
		OneVsOneGameConfig.ConvertToDataPvpData(OneVsOneGameConfig.resData);
		UploadShareResult();
	}

	private void UploadShareResult()
	{
		UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
		BaseAllSceneSingleton<HttpNetWork>.GetInstance().UploadShareData(JsonMapper.ToJson(OneVsOneGameConfig.selfRecordData), OnUploaded);
	}

	private void OnUploaded(NetResponse data)
	{
		if (data.IsError)
		{
			UIManager.Instance.PopWindow(true);
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
			{
				TipsDoubleButtonWindow tipsWindow = (TipsDoubleButtonWindow)win;
				// In this dialog, Cancel is the left button and Retry is the right, so the retry
				// action is bound to the right button.
				tipsWindow.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Retry"));
				tipsWindow.OnClickRightButton = UploadShareResult;
			});
		}
		else
		{
			UIManager.Instance.PopWindow(true);
			UploadChallengeWrapper d1 = JsonUtility.FromJson<UploadChallengeWrapper>(data.Data);
			// A response without a transport error but with a code other than "200" gets the same
			// retry dialog; only code "200" moves on with the returned challenge_id.
			if(d1.code != "200")
			{
				UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
				{
					TipsDoubleButtonWindow tipsWindow = (TipsDoubleButtonWindow)win;
					tipsWindow.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Cancel"), LocalizationManager.GetTermTranslation("Retry"));
					tipsWindow.OnClickRightButton = UploadShareResult;
				});
			}else
			{
				UploadSuccess(d1.data.challenge_id);
			}

		}

	}



	void UploadSuccess(string code)
	{

		Debug.Log("分享数据：" + UserData.GetInstance().challenge_deeplink + "&race_id=" + code + "&user_id=" + UserData.GetInstance().user_id);

		Statistics.GA_DesignEvent("data_pvp_share");

		// Facebook sharing with a result callback is used when a Facebook session exists;
		// otherwise the platform share sheet is used.
		if (FB.IsLoggedIn)
		{
			FBShare(code);
		}else
		{
			NormalShare(code);
		}
	}

	public void NormalShare(string code)
	{
		Statistics.GA_DesignEvent("share_win_Normal");
		// The link is challenge_deeplink with race_id and user_id appended after '&' as further
		// query parameters.
		SDKManager.ShareNormal($"{UserData.GetInstance().challenge_deeplink}&race_id={code}&user_id={UserData.GetInstance().user_id}",
				I2.Loc.LocalizationManager.GetTermTranslation("Who will compete with me!"),
				I2.Loc.LocalizationManager.GetTermTranslation("Hit the bullseye, who can beat me in the \"Archery Elite™\"!"));

	}

	public void FBShare(string code)
	{
		Statistics.GA_DesignEvent("share_win_FB");
		SDKManager.Share($"{UserData.GetInstance().challenge_deeplink}&race_id={code}&user_id={UserData.GetInstance().user_id}",
			I2.Loc.LocalizationManager.GetTermTranslation("Who will compete with me!"),
			I2.Loc.LocalizationManager.GetTermTranslation("Hit the bullseye, who can beat me in the \"Archery Elite™\"!"), FBShareResult);

	}



	void FBShareResult(IShareResult res)
	{
		// The completion events are counted only when there is no error and the user did not
		// cancel.
		if (string.IsNullOrEmpty(res.Error) && !res.Cancelled)
		{
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("share_win_complete");
			Statistics.Adjust_Event("ADJUST_EVENT_TOKEN");
		}
	}



	private void OnShareSuccess()
	{
		UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
		// Starts a two-step chain: fetch a verification code, then claim the share reward with it
		// in OnGetShareVertificationCode.
		BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetVertificationCode(OnGetShareVertificationCode);
	}

	private void OnGetShareVertificationCode(NetResponse data)
	{
		if (data.IsError)
		{
			UIManager.Instance.PopWindow(true);
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
			{
				TipsDoubleButtonWindow tipsWindow = (TipsDoubleButtonWindow)win;
				tipsWindow.SetTipInfo(data.Error,  LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
				tipsWindow.OnClickLeftButton = OnShareSuccess;
				tipsWindow.OnClickRightButton = null;
			});
		}
		else
		{
			VertificationCondom data1 = JsonUtility.FromJson<VertificationCondom>(data.Data);

			VertificationData data2 = data1.data;

			HttpNetWork.vertificationCode = data2.code;

			UIManager.Instance.PopWindow(true);



			// A second Waiting window is pushed for the reward request after the first one is
			// popped.
			UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);


			BaseAllSceneSingleton<HttpNetWork>.GetInstance().ShareReward(HttpNetWork.vertificationCode, OnGetShareReward);
		}
	}


	void ReGetSahreReward()
	{
		UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
		BaseAllSceneSingleton<HttpNetWork>.GetInstance().ShareReward(HttpNetWork.vertificationCode, OnGetShareReward);
	}

	private void OnGetShareReward(NetResponse data)
	{
		if (data.IsError)
		{
			UIManager.Instance.PopWindow(true);
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
			{
				TipsDoubleButtonWindow tipsWindow = (TipsDoubleButtonWindow)win;
				tipsWindow.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
				tipsWindow.OnClickLeftButton = ReGetSahreReward;
				tipsWindow.OnClickRightButton = null;
			});
		}
		else
		{
			UIManager.Instance.PopWindow(true);


			CoinShopCondom data1 = JsonUtility.FromJson<CoinShopCondom>(data.Data);

			if (data1.code != "200")
			{
				UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
				{
					TipsDoubleButtonWindow tipsWindow = (TipsDoubleButtonWindow)win;
					tipsWindow.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
					tipsWindow.OnClickLeftButton = ReGetSahreReward;
					tipsWindow.OnClickRightButton = null;
				});
			}
			else
			{
				// On code "200", clears share_receive, adds share_reward to the local cash
				// balance, and shows a cash gain animation for the same amount.
				UserData.GetInstance().share_receive = false;
				UserData.GetInstance().SetCash(UserData.GetInstance().GetCash() + UserData.GetInstance().share_reward, false);
				UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, true, (win) =>
				{
					AddCurrencyWindow addCurrencyWindow = (AddCurrencyWindow)win;
					addCurrencyWindow.AnimType = CurrencyAnimType.Cash;
					addCurrencyWindow.AddNum = UserData.GetInstance().share_reward;
				});
			}
		}
	}



	void OnLoginResult(ILoginResult res)
	{
		// Errors and cancellations end silently. A valid token is stored, its user id is saved,
		// every window is cleared, and Login is pushed with AutoLog.
		if (!GameUtil.IsNullOrEmpty(res.Error))
		{
			return;
		}

		if (res.Cancelled)
		{
			return;
		}
		if (res.AccessToken != null)
		{
			AccessToken.CurrentAccessToken = res.AccessToken;
			UserData.GetInstance().facebook_id = AccessToken.CurrentAccessToken.UserId;
			UIManager.Instance.ClearAllWindow();
			UIManager.Instance.PushWindow(UIWindowName.Login, false, true, (win) =>
			{
				LoginWindow loginWindow = (LoginWindow)win;
				loginWindow.AutoLog = true;
			});
		}
	}

	void OnVideoOver(object data)
	{
		bool success = (bool)data;

		// Only videos started from this screen (videoPos "pvpwin" or "pvplose") are handled. The
		// button is disabled and greyed whether or not the video succeeded, so only one attempt is
		// allowed.
		if (SDKManager.videoPos == "pvpwin" || SDKManager.videoPos == "pvplose")
		{
			video.interactable = false;
			// Greys the button with a new material on the "UI/Gray" shader, with _UseUIGrayScale
			// set to 1.
			Material mat = new Material(Shader.Find("UI/Gray"));
			mat.SetFloat("_UseUIGrayScale", 1);
			video.GetComponent<Image>().material = mat;

			if (success)
			{
				UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
				BaseAllSceneSingleton<HttpNetWork>.GetInstance().PvpOverVideo(HttpNetWork.vertificationCode, OnSureVideo);
			}
		}
	}

	void ReSureVideo()
	{
		UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
		BaseAllSceneSingleton<HttpNetWork>.GetInstance().PvpOverVideo(HttpNetWork.vertificationCode, OnSureVideo);
	}

	private void OnSureVideo(NetResponse data)
	{
		// A transport error or a response code other than "200" both lead to the retry dialog,
		// which resends PvpOverVideo with the stored verification code.
		if (data.IsError || JsonUtility.FromJson<CoinShopCondom>(data.Data).code != "200")
		{
			UIManager.Instance.PopWindow(true);
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
			{
				TipsDoubleButtonWindow tipsWindow = (TipsDoubleButtonWindow)win;
				tipsWindow.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
				tipsWindow.OnClickLeftButton = ReSureVideo;
				tipsWindow.OnClickRightButton = null;
			});
		}
		else
		{
			CoinShopCondom data1 = JsonUtility.FromJson<CoinShopCondom>(data.Data);

			CoinShopData data2 = data1.data;

			// The coin balance is replaced with the server's current_coin value rather than added
			// to locally, while the popup shows videoCoin as the amount gained.
			UserData.GetInstance().SetCoin(data2.current_coin, true);
			UIManager.Instance.PopWindow(true);
			UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, true, (win) =>
			{
				AddCurrencyWindow addCurrencyWindow = (AddCurrencyWindow)win;
				addCurrencyWindow.AddNum = videoCoin;
				addCurrencyWindow.AnimType = CurrencyAnimType.Coin;
			});
		}
	}


	void OnShowShop(object data)
	{
		HomePageEnum page = (HomePageEnum)data;
		// Only a request for the Shop page is handled, and only once per window thanks to
		// gotoShop.
		if (page != HomePageEnum.Shop)
		{
			return;
		}

		if (gotoShop)
		{
			return;
		}
		gotoShop = true;

		// These static targets are set before the Menu is rebuilt, so the Home view opens straight
		// onto the coin page of the shop.
		CoinShopWindow.gotoPage = ShopPageEnum.Coin;
		HomeWindow.willGoto = HomePageEnum.Shop;

		UIManager.Instance.PopWindow();

		UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, (win) =>
		{

			ManagerScene.CurSceneController = Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
			ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
			ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.Home;

		});
	}


}
