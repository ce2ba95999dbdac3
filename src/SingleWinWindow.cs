/*
 * Shows the single-player win screen, with the score, an animated star rating, buttons for retry,
 * next level and menu, and a rewarded-video button that grants coins. Awake registers for the
 * "Msg_VideoOver" message and OnDidExit removes it, so the listener lasts as long as the window.
 * The CanvasGroup is interactable only between OnDidEnter and OnExit or OnPause, which also gates
 * OnBack. The video flow runs as a chain of callbacks: get a verification code, play the ad,
 * receive the result message, then claim coins from the server, with Waiting and tip windows
 * pushed and popped along the way.
 */
using UnityEngine.UI;

using UnityEngine;

using DG.Tweening;

public class SingleWinWindow : BaseWindow
{
	[SerializeField]
	private RectTransform bg;
	[SerializeField]
	private RectTransform star1;
	[SerializeField]
	private RectTransform star2;
	[SerializeField]
	private RectTransform star3;
	[SerializeField]
	private Text score;
	[SerializeField]
	private GameObject next;
	[SerializeField]
	private Button video;


	public override void Awake()
	{
		base.Awake();
		// Each time this window opens, it counts one more finished game and plays the "success"
		// sound through the message center.
		GameShare.overTime++;
        MicData dd = new MicData("success", false);
        UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", dd); //Play sound
        // Paired with the Remove in OnDidExit; without it, this window's handler would stay
        // registered after the window closes.
        UnsafeMsgCenter.Instance.Register("Msg_VideoOver", OnVideoOver);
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
		canvasGroup.interactable = false;
	}
	
	/// <summary>
	/// Fades in over 0.3s and then reveals the stars earned. Each star starts at three times its
	/// size and shrinks to 1 over 0.5s, with a 0.3s gap between stars. When a star lands, the
	/// background shakes and the AudioSource plays if effects are on.
	/// </summary>
	public override System.Collections.IEnumerator EnterAnimatoion()
	{
		canvasGroup.alpha = 0;
		yield return canvasGroup.DOFade(1f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();

		int star = SingleGameConfig.GetInstance().CurData.Star;
		if(star>0){
			star1.localScale = Vector3.one * 3;
			star1.gameObject.SetActive(true);
			star1.DOScale(1f,0.5f).SetEase(Ease.InSine).OnComplete(()=>{
				bg.DOShakeAnchorPos(0.4f,new Vector2(25,25),18,360,false,true);
				if(SoundManager.GetInstance().isEffectOpen()){
					GetComponent<AudioSource>().Play();
				}
			});

			if(star > 1){
				yield return new WaitForSeconds(0.3f);
				// For the second star, star2 is used when TwoComplete is true and star3 otherwise.
				if(SingleGameConfig.GetInstance().CurData.TwoComplete == true){
					star2.localScale = Vector3.one * 3;
					star2.gameObject.SetActive(true);
					star2.DOScale(1f,0.5f).SetEase(Ease.InSine).OnComplete(()=>{
						bg.DOShakeAnchorPos(0.3f,new Vector2(25,25),18,360,false,true);
						if(SoundManager.GetInstance().isEffectOpen()){
							GetComponent<AudioSource>().Play();
						}
					});
				}else {
					star3.localScale = Vector3.one * 3;
					star3.gameObject.SetActive(true);
					star3.DOScale(1f,0.5f).SetEase(Ease.InSine).OnComplete(()=>{
						bg.DOShakeAnchorPos(0.3f,new Vector2(25,25),18,360,false,true);
						if(SoundManager.GetInstance().isEffectOpen()){
							GetComponent<AudioSource>().Play();
						}
					});
				}


				// For the third star, the coroutine waits for the 0.4s shrink to finish before it
				// plays the sound and shakes.
				if(star > 2){
					yield return new WaitForSeconds(0.3f);
					star3.localScale = Vector3.one * 3;
					star3.gameObject.SetActive(true);
					yield return star3.DOScale(1f,0.4f).SetEase(Ease.InSine).WaitForCompletion();
					if(SoundManager.GetInstance().isEffectOpen()){
						GetComponent<AudioSource>().Play();
					}
					bg.DOShakeAnchorPos(0.3f,new Vector2(25,25),18,360,false,true);
				}
			}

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
	
	public override System.Collections.IEnumerator ExitAnimatoion()
	{
		yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
	}
	
	public override void OnDidExit()
	{
        UnsafeMsgCenter.Instance.Remove("Msg_VideoOver", OnVideoOver);
        UIManager.Instance.RemoveWindow(WindowName);
	}
	
	/// <summary>
	/// Acts only while the window accepts input, so a back press during the enter or exit animation
	/// is ignored.
	/// </summary>
	public override void OnBack()
	{
		if(canvasGroup.interactable == true){
			OnClickMenu();
		}
	}
	
	public void OnClickRetry(){
        // Pops this window before sending "Msg_Retry", so the reload runs with the win screen
        // already gone.
        UIManager.Instance.PopWindow(true);
        UnsafeMsgCenter.Instance.RunListener("Msg_Retry", null); //Reload
    }

	/// <summary>
	/// Does the same as OnClickMenu, but also sets MapWindow.GotoLevel to the next level's id so
	/// the map opens on it.
	/// </summary>
	public void OnClickNext(){
        UnsafeMsgCenter.Instance.RunListener("CLOSE_SINGLE", null);
        UIManager.Instance.ClearAllWindow();
		UIManager.Instance.PushWindow(UIWindowName.Bg, false, true, null);
		UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, (win) =>
		{
			// Runs in the Loading window's callback, after every window has been cleared and Bg
			// and Loading pushed; it builds the Menu scene controller under the current scene and
			// sets it to open the Map view.
			ManagerScene.CurSceneController = Object.Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
            ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.Map;
            MapWindow.GotoLevel = SingleGameConfig.nextConfig.levelId;
		});
	}
	public void OnClickMenu(){
        UnsafeMsgCenter.Instance.RunListener("CLOSE_SINGLE", null);
        UIManager.Instance.ClearAllWindow();
		UIManager.Instance.PushWindow(UIWindowName.Bg, false, true, null);
		UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, (win) =>
		{
			ManagerScene.CurSceneController = Object.Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
            ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.Map;
		});
	}
	/// <summary>
	/// Does nothing unless the player is logged in. The Waiting window pushed here is popped in
	/// OnGetVertificationCode on both success and error.
	/// </summary>
	public void OnClickSingleVideo(){
		if(HttpNetWork.isLogin == true){
			UIManager.Instance.PushWindow(UIWindowName.Waiting ,false, false, null);
			HttpNetWork.GetInstance().GetVertificationCode (OnGetVertificationCode);
		}
	}

	/// <summary>
	/// On error, shows a two-button tip whose Retry button calls OnClickSingleVideo again and whose
	/// Cancel button has no handler. On success, stores the code in HttpNetWork.vertificationCode
	/// before the ad is shown.
	/// </summary>
	private void OnGetVertificationCode(NetResponse data){
		if(data.IsError == true){
			UIManager.Instance.PopWindow(true);
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton ,false,true, (win) =>
			                              {
				TipsDoubleButtonWindow window = ((TipsDoubleButtonWindow)win);
				window.SetTipInfo(data.Error,I2.Loc.LocalizationManager.GetTermTranslation("Retry"),I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
				window.OnClickLeftButton = OnClickSingleVideo;
				window.OnClickRightButton = null;
			});
		}else{
			VertificationData sellData = JsonUtility.FromJson<VertificationCondom>(data.Data).data;
            HttpNetWork.vertificationCode = sellData.code;
			UIManager.Instance.PopWindow(true);
			ShowVideo();
		}
	}

	private void ShowVideo(){
		// Setting videoPos tags the ad, so that OnVideoOver handles only videos started from this
		// window.
		SDKManager.videoPos = "single_win_video";
        SDKManager.ShowRewardVideo("success");
		Statistics.GA_DesignEvent ("single_win_video");
	}

	/// <summary>
	/// The payload is a bool telling whether the video finished with a reward. In either case the
	/// button is grayed out and disabled so it can't be used again; only on true does the code
	/// request free coins from the server, showing Waiting meanwhile.
	/// </summary>
	private void OnVideoOver(System.Object data){
		bool s = (bool)data;
		if(SDKManager.videoPos == "single_win_video"){
			video.interactable = false;
			Material final = new Material(Shader.Find("UI/Gray"));
            final.SetFloat("_UseUIGrayScale", 1.0f);
			video.GetComponent<Image>().material = final;
			if(s == true){
				UIManager.Instance.PushWindow(UIWindowName.Waiting ,false, false, null);
				HttpNetWork.GetInstance().GetFreecoin(3,OnSureVideo);
			}
		}
	}

	/// <summary>
	/// Retry handler for OnSureVideo's error tip; it repeats the coin request with the same
	/// argument.
	/// </summary>
	private void ReSureVideo(){
		UIManager.Instance.PushWindow(UIWindowName.Waiting ,false, false, null);
		HttpNetWork.GetInstance().GetFreecoin(3,OnSureVideo);
	}

	/// <summary>
	/// A reply counts as failed if the network reports an error or the JSON code isn't "200". On
	/// success the coin total is set from the server's current_coin rather than added locally, and
	/// the AddCurrency window then plays a 1000-coin animation.
	/// </summary>
	private void OnSureVideo(NetResponse data){
		if(data.IsError == true || JsonUtility.FromJson<CoinShopCondom>(data.Data).code != "200"){
			UIManager.Instance.PopWindow(true);
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton ,false,true, (win) =>
			                              {
				TipsDoubleButtonWindow window = ((TipsDoubleButtonWindow)win);
				window.SetTipInfo(data.Error,I2.Loc.LocalizationManager.GetTermTranslation("Retry"),I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
				window.OnClickLeftButton = ReSureVideo;
				window.OnClickRightButton = null;
			});
		}else{
			CoinShopData sellData = JsonUtility.FromJson<CoinShopCondom>(data.Data).data;
			UserData.GetInstance().SetCoin(sellData.current_coin,true);
			UIManager.Instance.PopWindow(true);
			UIManager.Instance.PushWindow(UIWindowName.AddCurrency ,false,true, (win) =>
			                              {
				                                          AddCurrencyWindow window = ((AddCurrencyWindow)win);
				                                          window.AddNum = 1000;
				                                          window.AnimType = CurrencyAnimType.Coin;
			                              });
		}
	}
	/// <summary>
	/// Shows the score from TotalBull and hides all three stars so EnterAnimatoion can reveal them.
	/// </summary>
	private void Init(){
		score.text = SingleGameConfig.GetInstance().TotalBull.ToString();
		star1.gameObject.SetActive(false);
		star2.gameObject.SetActive(false);
		star3.gameObject.SetActive(false);
		// Hides the Next button on the last level. In mode 1 the last level is
		// ProjectConst.MaxLevels; in any other mode it is level 40.
		if(GameShare.CurMode == 1){
				if(SingleGameConfig.config.levelId == ProjectConst.MaxLevels){
					next.SetActive(false);
				}
		}else{
			if(SingleGameConfig.config.levelId == 40){
				next.SetActive(false);
			}

		}
        // The video button is enabled and shown in color (_UseUIGrayScale 0) only when the player
        // is logged in and a "success" reward ad is available; otherwise it is disabled and gray
        // (1.0).
        if (HttpNetWork.isLogin == true)
        {
            if (SDKManager.IsRewardADAvailable("success") == true)
            {
                video.interactable = true;
                Material final = new Material(Shader.Find("UI/Gray"));
                final.SetFloat("_UseUIGrayScale", 0);
                video.GetComponent<Image>().material = final;
            }
            else
            {
                video.interactable = false;
                Material final = new Material(Shader.Find("UI/Gray"));
                final.SetFloat("_UseUIGrayScale", 1.0f);
                video.GetComponent<Image>().material = final;
            }
        }
        else
        {
            video.interactable = false;
            Material final = new Material(Shader.Find("UI/Gray"));
            final.SetFloat("_UseUIGrayScale", 1.0f);
            video.GetComponent<Image>().material = final;
        }
    }
}
