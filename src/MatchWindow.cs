/*
 * Runs the one-on-one matchmaking screen. On entry it fades in and animates the dots, then after
 * three seconds asks the server for an opponent. A good reply goes to
 * OneVsOneGameConfig.CheckData, and the opponent's head texture is then loaded, either bundled or
 * downloaded with retries. Once the name and flag are filled in, paid matches ask the server to
 * take the entry fee before the match-over animation plays, while free matches go straight to it.
 * Message-center events start the coin sound and then load the game prefab once. Request failures
 * offer retry or cancel, and cancel returns to the home window on its match page.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;


public class MatchWindow : BaseWindow
{
    #region Variables
    [SerializeField]private GameObject matchText;
    [SerializeField]private Text selfFee;
	[SerializeField]private Text oppFee;
	[SerializeField]private Text oppName;
	[SerializeField]private Image oppCountry;
	[SerializeField]private Image oppHead;
	[SerializeField]private GameObject totalObj;
	[SerializeField]private Text totalFee;
	[SerializeField]private UICoinAnimation selfCoinAnim;
    [SerializeField]private UICoinAnimation oppCoinAnim;
	[SerializeField]private Sprite coinSprite;
	[SerializeField]private GameObject cancelObj;
	[SerializeField]private GameObject searching;
	[SerializeField]private GameObject searchOver;
	[SerializeField]private Text dotTxt;
    [SerializeField]private Image selfImg;
    [SerializeField] private Sprite coinSp;
    [SerializeField] private Sprite freeSp;

    /// <summary>
    /// Counts failed head-icon downloads against ProjectConst.NetRetryLimite. It is reset to zero
    /// whenever a match or deduction response arrives without a transport error.
    /// </summary>
    private int tryTime=0;
    #endregion
    #region Events
    public override void Awake()
	{
		base.Awake();
		// These handlers are removed in OnDidExit with the same method groups. Without that
		// removal, the message center would keep calling a window that has left.
		UnsafeMsgCenter.Instance.Register("Msg_FirstArrive", OnFirstArrive);
		UnsafeMsgCenter.Instance.Register("Msg_AllArrive", OnAllArrive);
		// The background is switched to "match" here and set back to "normal" in OnDidExit.
		UnsafeMsgCenter.Instance.RunListener("Msg_EnableBg","match");
	}
	
	public override void Start()
	{
		base.Start();
		Init();
	}

	private void Update()
	{
		
	}

	public override void OnEnter()
	{
		// Input stays blocked during the fade-in and is enabled in OnDidEnter. Until then, OnBack
		// cannot cancel.
		canvasGroup.interactable = false;
	}

	public override IEnumerator EnterAnimatoion()
	{
		canvasGroup.alpha = 0;
		yield return canvasGroup.DOFade(1,0.3f).SetEase(Ease.Linear).WaitForCompletion();
		// DotAnim is started by name so that ShowMatchOverAnim can stop it with
		// StopCoroutine("DotAnim"). A string-based stop only finds coroutines that were started by
		// string.
		StartCoroutine("DotAnim");
	}

	public override void OnDidEnter()
	{
		canvasGroup.interactable = true;
		// If the window exits within the three-second delay, the StopAllCoroutines call in OnExit
		// cancels the pending request.
		StartCoroutine(DelayMatch());
	}

	public override void OnPause()
	{
	}

	public override void OnResume()
	{
	}

	public override void OnExit()
	{
		canvasGroup.interactable = false;
		StopAllCoroutines();
	}

	public override IEnumerator ExitAnimatoion()
	{
		yield return canvasGroup.DOFade(0,0.3f).SetEase(Ease.Linear).WaitForCompletion();
	}

	public override void OnDidExit()
	{
		StopAllCoroutines();
		UnsafeMsgCenter.Instance.Remove("Msg_FirstArrive", OnFirstArrive);
		UnsafeMsgCenter.Instance.Remove("Msg_AllArrive", OnAllArrive);
		UIManager.Instance.RemoveWindow(WindowName);
		UnsafeMsgCenter.Instance.RunListener("Msg_EnableBg","normal");
	}

	public override void OnBack()
	{
		// MatchRequest hides cancelObj, so once the request has gone out, back presses are
		// ignored.
		if (canvasGroup.interactable && cancelObj.activeInHierarchy)
		{
			OnCancel();
		}
	}

	IEnumerator DelayMatch()
	{
		yield return new WaitForSeconds(3);
		MatchRequest();
	}

	IEnumerator DotAnim()
	{
		// Each cycle steps through four dot states, 0.6 s each, which is 2.4 s per cycle. It runs
		// until ShowMatchOverAnim or a StopAllCoroutines call ends it.
		while (true)
		{
			dotTxt.text = String.Empty;
			yield return new WaitForSeconds(0.6f);
			dotTxt.text = ".";
			yield return new WaitForSeconds(0.6f);
			dotTxt.text = ". .";
			yield return new WaitForSeconds(0.6f);
			dotTxt.text = ". . .";
			yield return new WaitForSeconds(0.6f);
		}
	}
	
	void ShowMatchOverAnim()
	{
		StopCoroutine("DotAnim");
		searching.SetActive(false);
		searchOver.SetActive(true);
		var sound = this.GetComponent<AudioSource>();
		sound.Stop();
		MicData effectMicData = new MicData("match_over", false);
		UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", effectMicData);

		GameShare.CurMode = 3;
		matchText.SetActive(false);
		totalObj.SetActive(true);
		selfFee.GetComponent<NumberChange>().Change(0,2);
		oppFee.GetComponent<NumberChange>().Change(0,2);
		// Both coin animations fly from their own positions to totalObj, starting and ending at
		// 100×100.
		selfCoinAnim.Animate(coinSprite, selfCoinAnim.transform.position, totalObj.transform.position, new Vector2(100f, 100f), new Vector2(100f, 100f));
		oppCoinAnim.Animate(coinSprite, oppCoinAnim.transform.position, totalObj.transform.position, new Vector2(100f, 100f), new Vector2(100f, 100f));
	}

	IEnumerator GotoPvpScene()
	{
        yield return new WaitForSeconds(1);
		UIManager.Instance.ClearAllWindow();
		UIManager.Instance.PushWindow(UIWindowName.Loading,false,true,null);
		UnsafeMsgCenter.Instance.RunListener("CLOSE_MENU", null);
		ManagerScene.CurSceneController =
			UnityEngine.Object.Instantiate(Resources.Load("prefab/gamelogic/OneVsOneGame")) as GameObject;
		ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, true);
	}
	#endregion
	#region OtherFunc
	/// <summary>
	/// This flag makes sure the game scene loads only once, even if Msg_AllArrive is delivered
	/// several times.
	/// </summary>
	private bool GotoPvp;
	public void OnFirstArrive(object data)
	{
		// The total counts up to twice the entry fee, so a fee of 500 shows 1000.
		totalFee.GetComponent<NumberChange>().Change(0,OneVsOneGameConfig.curEntry.fee*2,2);
		var sound = this.GetComponent<AudioSource>();
		// The sound only starts if it is not already playing, so repeated first-arrive messages do
		// not restart the loop.
		if (SoundManager.GetInstance().isEffectOpen() && !sound.isPlaying)
		{
			sound.clip = SoundManager.GetInstance().GetAudioClip("fly_coins");
			sound.loop = true;
			sound.Play();
		}
	}

	public void OnAllArrive(object data)
	{
		if (GotoPvp)
		{
			return;
		}

		var sound = this.GetComponent<AudioSource>();
		// Stops the looping "fly_coins" sound before the scene switch.
		sound.Stop();
		GotoPvp = true;
		StartCoroutine(GotoPvpScene());
	}
	#endregion
	#region LogicFunc

	private void Init()
	{
		SoundManager.GetInstance().PauseBGM();
		if (SoundManager.GetInstance().isEffectOpen())
		{
			AudioSource sound = this.GetComponent<AudioSource>();
			AudioClip clip = SoundManager.GetInstance().GetAudioClip("matching");
			sound.clip = clip;
			sound.loop = true;
			sound.Play();
		}


		// FreeMatch is read here, during Start. It must therefore be set before the window's first
		// frame.
		if (FreeMatch)
		{
            selfImg.sprite = freeSp;
            // Only the free sprite is resized to its native size; the coin sprite keeps the
            // image's current rect.
            selfImg.SetNativeSize();
        }
        else
        {
            selfImg.sprite = coinSp;
        }

        // "N0" adds group separators and drops decimals, so 12000 becomes "12,000" under an
        // English culture.
        selfFee.text = String.Format("{0:N0}", OneVsOneGameConfig.curEntry.fee);
		oppFee.text = String.Format("{0:N0}", OneVsOneGameConfig.curEntry.fee);
	}

	// 匹配请求.
	public void MatchRequest()
	{
		// Hiding cancel here also disables OnBack while the request is pending.
		cancelObj.SetActive(false);
		HttpNetWork.GetInstance().GetMatchResult(OneVsOneGameConfig.pvpEntry, FreeMatch, OnGetMatchInfo);
	}

	// 金币扣减.
	public void DecreaseCoinRequest()
	{
		// This is only called from LoadOver for paid matches, or from the retry button.
		// OnDecreaseCoin updates the local balance once the server accepts.
		HttpNetWork.GetInstance().DecreaseCurrency(0, OneVsOneGameConfig.curEntry.fee, OnDecreaseCoin);
	}

	public void OnCancel()
	{
		// Stops the dots, the delayed request and any head download before leaving for the home
		// window.
		StopAllCoroutines();
		SoundManager.GetInstance().StopEffect();
		SoundManager.GetInstance().ResumeBGM();
		UIManager.Instance.PopWindow(true);
		UIManager.Instance.PushWindow(UIWindowName.Top, false, true, null);
		UIManager.Instance.PushWindow(UIWindowName.Home,false,true, (win)=>
		{
			HomeWindow homeWin = (HomeWindow)win;
			homeWin.page = HomePageEnum.Match;
		});
        
    }

    IEnumerator LoadHeadIcon()
	{
		// The texture is cleared first, so that a missing or failed icon leaves it null. LoadOver
		// then keeps the default head.
		OneVsOneGameConfig.player2Tex = null;
		if (OneVsOneGameConfig.resData.data.opp_info.head_id != 0)
		{
			OneVsOneGameConfig.player2Tex = Resources.Load<Texture2D>("head/head_" + OneVsOneGameConfig.resData.data.opp_info.head_id);
			LoadOver();
		}
		else
		{
			string url = OneVsOneGameConfig.resData.data.opp_info.icon_url;
			if (GameUtil.IsNullOrEmpty(url))
			{
				LoadOver();
			}
			else
			{
				UnityWebRequest req = UnityWebRequest.GetTexture(url);
				req.timeout = 30;
				yield return req.Send();
				// Transport errors and non-200 codes both count as failures. Each retry starts a
				// fresh coroutine. Once the limit is reached, LoadOver runs without a texture so
				// the match still goes ahead.
				if (req.isError || req.responseCode != 200)
				{
					tryTime++;
					if (tryTime < ProjectConst.NetRetryLimite)
					{
						StartCoroutine(LoadHeadIcon());
					}
					else {
						LoadOver();
					}
				}
				else
				{
					OneVsOneGameConfig.player2Tex = DownloadHandlerTexture.GetContent(req);
					// Clamp keeps the edges of the downloaded texture from wrapping when it is
					// sampled.
					OneVsOneGameConfig.player2Tex.wrapMode = TextureWrapMode.Clamp;
					OneVsOneGameConfig.player2Tex.Apply();
					LoadOver();
				}
			}
		}
	}

	private void LoadOver()
	{
		if (OneVsOneGameConfig.player2Tex != null)
		{
			// The sprite covers the whole texture with a centred pivot. The color is set to white
			// so that the texture shows untinted.
			oppHead.sprite = Sprite.Create(OneVsOneGameConfig.player2Tex, new Rect(0, 0, OneVsOneGameConfig.player2Tex.width, OneVsOneGameConfig.player2Tex.height), new Vector2(0.5f, 0.5f));
			oppHead.color = Color.white;
		}

		oppName.text = OneVsOneGameConfig.resData.data.opp_info.name;
		// For the country code "TPE", the flag named by that code is loaded only when the system
		// language is Chinese or Chinese Traditional. Any other language loads the "TW" flag.
		if (OneVsOneGameConfig.resData.data.opp_info.country == "TPE")
		{
			if (Application.systemLanguage == SystemLanguage.ChineseTraditional || Application.systemLanguage == SystemLanguage.Chinese)
			{
				oppCountry.sprite = Resources.Load<Sprite>("game_flag/" + OneVsOneGameConfig.resData.data.opp_info.country);
			}
			else
			{
				oppCountry.sprite = Resources.Load<Sprite>("game_flag/TW");
			}
		}
		else
		{
			oppCountry.sprite = Resources.Load<Sprite>("game_flag/" + OneVsOneGameConfig.resData.data.opp_info.country);
		}

		if (!FreeMatch)
		{
			DecreaseCoinRequest();
		}
		else
		{
			ShowMatchOverAnim();
		}
	}
	#endregion
	#region ServerFunc

	public void OnGetMatchInfo(NetResponse data)
	{
		if (data.IsError)
		{
            // A transport failure offers Retry, which sends MatchRequest again, or Cancel.
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
            {
				TipsDoubleButtonWindow tips = (TipsDoubleButtonWindow) win;
				tips.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"),
					LocalizationManager.GetTermTranslation("Cancel"));
				tips.OnClickLeftButton = MatchRequest;
				tips.OnClickRightButton = OnCancel;
			});
		}
		else
		{
            tryTime = 0;
            var baseData = JsonUtility.FromJson<NetBaseData>(data.Data);
			if (baseData.code != "200")
			{
                // A server code other than "200" offers only a button that cancels back to home.
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (win) =>
                {
					TipsSingleButtonWindow tips = (TipsSingleButtonWindow) win;
					tips.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
					tips.OnClickButton = OnCancel;
				});
			}
			else
			{
				var matchData = JsonUtility.FromJson<PvpCondom>(data.Data);
                
                // This runs before LoadHeadIcon, which reads the opponent info from
                // OneVsOneGameConfig.resData.
                OneVsOneGameConfig.CheckData(matchData);
				if (FreeMatch && OneVsOneGameConfig.pvpEntry == 2) {
					// A free match with pvpEntry 2 starts a cooldown of 86400 seconds (24 hours),
					// measured from the current Time.time.
					UserData.GetInstance().freeMatchCoolDown = 60*60*24;
					TimeManager.GetFreeMatchMoment = Time.time;
				}
				StartCoroutine(LoadHeadIcon());
			}
		}

	}

	public void OnDecreaseCoin(NetResponse data)
	{
		if (data.IsError)
		{
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
            {
				TipsDoubleButtonWindow tips = (TipsDoubleButtonWindow) win;
				tips.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"),
					LocalizationManager.GetTermTranslation("Cancel"));
				tips.OnClickLeftButton = DecreaseCoinRequest;
				tips.OnClickRightButton = OnCancel;
			});
		}
		else
		{
            tryTime = 0;
            var baseData = JsonUtility.FromJson<NetBaseData>(data.Data);
			if (baseData.code != "200")
			{
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (win) =>
                {
					TipsSingleButtonWindow tips = (TipsSingleButtonWindow) win;
					tips.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
					tips.OnClickButton = OnCancel;
				});
			}
			else
			{
				Debug.Log("JinRu: !!!!!!!!!!!!!!!!!!!!!!!");
				Debug.Log("JinRu: !!!!!!!!!!!!!!!!!!!!!!!entry: " + OneVsOneGameConfig.pvpEntry);
				Debug.Log("JinRu: !!!!!!!!!!!!!!!!!!!!!!!coin: " + OneVsOneGameConfig.curEntry.fee);
				// The balance is reduced locally only after the server confirms, so 3000 coins
				// with a fee of 500 leaves 2500.
				UserData.GetInstance().SetCoin(UserData.GetInstance().GetCoin() - OneVsOneGameConfig.curEntry.fee,true);
				ShowMatchOverAnim();
			}
		}

	}
    #endregion


    public bool FreeMatch { get; set; }
}
