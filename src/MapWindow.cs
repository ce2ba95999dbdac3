/*
 * Shows the level map: it builds one level cell per level across several frames and scrolls to a
 * saved position or to the newest level. It also draws a star progress bar with up to three reward
 * boxes. When logged in, Start sends level-info and star-info requests through the message center,
 * and the replies come back to the listeners registered in Awake, which are removed in OnDidExit.
 * A failed reply schedules the same request again after one second. Box clicks ask the server for
 * a star reward, and a successful reply marks the box claimed, credits coins, cash and cards, and
 * redraws the progress bar. When an "unlockLevel" video completes, the next level is unlocked and
 * uploaded, and the upload reply refreshes the affected cells.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

public class MapWindow : BaseWindow
{
	[SerializeField]
	private RectTransform root;

	[SerializeField]
	private GameObject levelPrefab;

	[SerializeField]
	private Text starNum;

	[SerializeField]
	private Image progressBar;

	[SerializeField]
	private Button box1, box2, box3;

	[SerializeField]
	private Text num1, num2, num3;

	[SerializeField]
	private Image img1, img2, img3;

	[SerializeField]
	private Sprite[] sps;

	[SerializeField]
	private Sprite[] spsOpen;

	/// <summary>
	/// Index i holds the cell for level i + 1. CreateLevels fills it, and GenerateNewPos and
	/// OnUploadComplete read it using newestLevel.
	/// </summary>
	private List<SingleLevel> levels = new List<SingleLevel>();

	private int MaxLevel = ProjectConst.MaxLevels;

	/// <summary>
	/// A 1-based level number, so the newest cell sits at levels[newestLevel - 1].
	/// </summary>
	private int newestLevel = 1;

	/// <summary>
	/// 1-based level numbers used both as indices into starData.levels (minus one) and as keys into
	/// StarDataDic. InitStarProgress sets them, and in single-box mode all three hold the same
	/// level.
	/// </summary>
	private int box1Level, box2Level, box3Level;

	/// <summary>
	/// Level of the box whose reward request is in flight. OnGetReward and OnClickRetry read it
	/// after the request returns.
	/// </summary>
	private int getBoxIndex;

	[SerializeField]
	private ScrollRect scroll;

	private int tryTime = 0;

	/// <summary>
	/// Static, so it survives this window. While it is nonzero, CreateLevels opens the LevelInfo
	/// window for that level; nothing here resets it.
	/// </summary>
	public static int GotoLevel = 0;

	private bool getStarInfo;

	/// <summary>
	/// Static scroll position kept across openings. -999 means "no saved position", and
	/// CreateLevels treats anything below -900 that way and computes a fresh position instead.
	/// </summary>
	private static float verPos = -999;

	/// <summary>
	/// Set on the first Shop request so that repeated broadcasts do not push Home more than once.
	/// </summary>
	private bool gotoShop = false;

	private bool createComplete;
	/// <summary>
	/// Set only by a completed unlock video, so OnUploadComplete ignores uploads that this window
	/// did not start.
	/// </summary>
	private bool justVideo;


	private float counter = 0;


	public override void Awake ()
	{
		base.Awake ();
		// Reward requests send CurMode - 1, which is 0 in this mode.
		GameShare.CurMode = 1;
		// Listeners are registered here, before Start sends requests, so that the replies are not
		// missed.
		UnsafeMsgCenter.Instance.Register ("Msg_HomeShowPage", new funmsg (OnShowShop));
		UnsafeMsgCenter.Instance.Register ("Msg_RequestLevelInfoComplete", new funmsg (OnGetLevelInfo));
		UnsafeMsgCenter.Instance.Register ("Msg_RequestStarInfoComplete", new funmsg (OnGetStarInfo));
		UnsafeMsgCenter.Instance.Register ("Msg_VideoOver", new funmsg (OnVideoOver));
		UnsafeMsgCenter.Instance.Register ("Msg_UploadLevelComplete", new funmsg (OnUploadComplete));
	}

	public override void Start ()
	{
		base.Start ();
		// Online, the cells are built only after level info is available. Offline, they are built
		// at once from local data.
		if (HttpNetWork.isLogin) {
			RequestLevelInfo ();
			RequestStarInfo ();
		} else {
			StartCoroutine (CreateLevels ());
		}
	}

	void Update ()
	{

	}

	#region Enter/Exit

	public override void OnEnter ()
	{
		// Input stays off until the fade-in finishes; OnDidEnter turns it back on.
		canvasGroup.interactable = false;
	}

	public override IEnumerator EnterAnimatoion ()
	{
		canvasGroup.alpha = 0;
		yield return canvasGroup.DOFade (1, 0.6f).SetEase (Ease.Linear).WaitForCompletion ();
	}

	public override void OnDidEnter ()
	{
		canvasGroup.interactable = true;
		UnsafeMsgCenter.Instance.RunListener ("Msg_HideBottom", null);
		// The daily gift window is pushed on top of the map once it is fully shown.
		if (UserData.GetInstance ().day_active) {
			UIManager.Instance.PushWindow (UIWindowName.RandomGift, false, true, null);
		}
	}

	public override void OnPause ()
	{
		canvasGroup.interactable = false;
	}

	public override void OnResume ()
	{
		canvasGroup.interactable = true;
	}

	public override void OnExit ()
	{
		canvasGroup.interactable = false;
	}

	public override IEnumerator ExitAnimatoion ()
	{
		yield return canvasGroup.DOFade (0, 0.3f).SetEase (Ease.Linear).WaitForCompletion ();
	}

	public override void OnDidExit ()
	{
		// Stopping coroutines halts CreateLevels if it is still running. The scroll position is
		// saved so the next opening restores it instead of recomputing.
		StopAllCoroutines ();
		verPos = scroll.verticalNormalizedPosition;
		UnsafeMsgCenter.Instance.Remove ("Msg_HomeShowPage", new funmsg (OnShowShop));
		UnsafeMsgCenter.Instance.Remove ("Msg_RequestLevelInfoComplete", new funmsg (OnGetLevelInfo));
		UnsafeMsgCenter.Instance.Remove ("Msg_RequestStarInfoComplete", new funmsg (OnGetStarInfo));
		UnsafeMsgCenter.Instance.Remove ("Msg_VideoOver", new funmsg (OnVideoOver));
		UnsafeMsgCenter.Instance.Remove ("Msg_UploadLevelComplete", new funmsg (OnUploadComplete));
		UIManager.Instance.RemoveWindow (WindowName);
	}

	#endregion

	public override void OnBack ()
	{
		UIManager.Instance.PopWindow ();
		UIManager.Instance.PushWindow(UIWindowName.Home, false, true, (obj) => {
			HomeWindow homeWin = (HomeWindow)obj;
			homeWin.page = HomePageEnum.Match;
		});
	}

	public void OnClickBack ()
	{
		UIManager.Instance.PopWindow ();
		UIManager.Instance.PushWindow(UIWindowName.Home, false, true, (obj) => {
			HomeWindow homeWin = (HomeWindow)obj;
			homeWin.page = HomePageEnum.Match;
		});
	}

	/// <summary>
	/// Receives a broadcast, so it returns unless this window is active and the page, a boxed
	/// HomePageEnum, is Shop.
	/// </summary>
	private void OnShowShop (object data)
	{
		if (!this.gameObject.activeInHierarchy) {
			return;
		}
		HomePageEnum page = (HomePageEnum)data;
		if (page != HomePageEnum.Shop) {
			return;
		}
		if (gotoShop)
			return;
		gotoShop = true;

		UIManager.Instance.PopWindowUtil (UIWindowName.Top, true);

		UIManager.Instance.PushWindow(UIWindowName.Home, false, true, (obj) => {
			HomeWindow homeWin = (HomeWindow)obj;
			homeWin.page = HomePageEnum.Shop;
		});
	}

	public void OnClickLogin(){
		UnsafeMsgCenter.Instance.RunListener ("Msg_ReLogin", null);
	}

	IEnumerator CreateLevels ()
	{
		newestLevel = GameData.GetNewstLevel ();

		// The LevelInfo window is pushed before the cells exist, so it opens immediately instead
		// of waiting for the build.
		if (GotoLevel != 0) {
			UIManager.Instance.PushWindow (UIWindowName.LevelInfo, false, false, (obj) => {
				LevelInfoWindow levelWin = (LevelInfoWindow)obj;
				levelWin.Level = GotoLevel;
			});
		}

		// Yields when i is 0, 8, 16 and so on, spreading instantiation over frames. A 40-level map
		// therefore takes 5 yields.
		for (int i = 0; i < MaxLevel; i++) {
			GameObject go = GameObject.Instantiate (levelPrefab);
			go.transform.SetParent (root, false);
			go.transform.localScale = Vector3.one;

			SingleLevel level = go.GetComponent<SingleLevel> ();
			levels.Add (level);
			go.SetActive (true);
			level.Level = i + 1;

			if (i % 8 == 0) {
				yield return null;
			}

		}
		// A saved verPos is restored as-is. Only a missing one is computed from the newest cell,
		// which must already exist.
		createComplete = true;
		if (verPos < -900) {
			GenerateNewPos ();
		}

		scroll.verticalNormalizedPosition = verPos;
	}

	private void GenerateNewPos ()
	{
		// deltaY is the scrollable distance, content height minus viewport height. For example,
		// with content 5000 and viewport 1000, deltaY is 4000; a newest cell at y -3000 gives
		// targetY 4000 - 3000 + 100 = 1100 and verPos 0.275. newestLevel must lie between 1 and
		// MaxLevel.
		float height = scroll.content.rect.height;
		float deltaY;
		deltaY = height - scroll.GetComponent<RectTransform> ().rect.height;
		{
			float targetY = deltaY + levels [newestLevel - 1].GetComponent<RectTransform> ().anchoredPosition.y + 100;
			verPos = targetY / deltaY;
		}

	}

	#region lock and star
	
	private void RequestLevelInfo(){
		// If the server level data is already cached, the cells are built without another request.
		if (GameData.GetInstance ().GetServerNormalLevel) {
			StartCoroutine (CreateLevels ());
		} else {
			RequestLevel ();
		}
	}
	
	private void RequestLevel(){
		UnsafeMsgCenter.Instance.RunListener ("Msg_RequestLevelInfo", null);
	}
	
	private void RequestStarInfo(){
		UnsafeMsgCenter.Instance.RunListener ("Msg_RequestStarInfo", null);
	}
	
	/// <summary>
	/// data is a boxed bool. On failure, Invoke calls RequestLevel by name after one second,
	/// repeating until a success arrives.
	/// </summary>
	private void OnGetLevelInfo(object data){
		bool success = (bool)data;
		if (!success) {
			Invoke ("RequestLevel",1f);
		}else{
			StartCoroutine (CreateLevels ());
		}
		
	}
	
	private void OnGetStarInfo(object data){
		bool success = (bool)data;
		if (!success) {
			Invoke ("RequestStarInfo",1f);
		}else{
			getStarInfo = true;
			InitStarProgress();
		}
	}
	
	/// <summary>
	/// Returns the 1-based number of the lowest unclaimed entry, defaulting to the last entry when
	/// none below it is unclaimed. The loop skips the last index because of i &lt; minLevel. For
	/// example, claimed flags [true, true, false, false] give minLevel 2 and return 3; an empty
	/// array returns 0.
	/// </summary>
	private int GennrateMiniLevel(){
		StarLevelData[] data = UserData.GetInstance ().starData.levels;
		int minLevel = data.Length - 1;
		for (int i = data.Length -1 ; i >= 0;i--) {
			if(i < minLevel && !data[i].claimed){
				minLevel = i;
			}
		}
		return minLevel + 1;
	}
	
	/// <summary>
	/// Boxes come in groups of three. start = (miniLevel - 1) / 3 picks the group, and star is the
	/// level just before it. For example, miniLevel 5 gives start 1, star 3, end 6 and boxes for
	/// levels 4, 5 and 6.
	/// </summary>
	private void InitStarProgress(){
		int miniLevel = GennrateMiniLevel ();
		int start = 0;
		if (miniLevel != 1) {
			start = (miniLevel - 1) / 3;
		}
		int star = start * 3;
		int end = star + 3;
		int s1;
		int s2;
		int delta;
		int curStar = UserData.GetInstance ().starData.star;
		
		float box1X;
		float box2X;
		// Both materials use the same shader, with grayscale switched on or off. Fresh instances
		// are created on every call.
		Material grayMat = new Material(Shader.Find("UI/Gray"));
		grayMat.SetFloat("_UseUIGrayScale",1);
		
		Material normalMat = new Material(Shader.Find("UI/Gray"));
		normalMat.SetFloat("_UseUIGrayScale",0);
		
		// Groups 0 to 11 cover box levels 1 to 36 in three-box mode. Later levels show one box per
		// level. starData.levels and StarDataDic must contain box3Level.
		if (start <= 11) {
			box1Level = star + 1;
			box2Level = star + 2;
			box3Level = star + 3;
			StarLevelData remote1 = UserData.GetInstance ().starData.levels [box1Level - 1];
			StarLevelData remote2 = UserData.GetInstance ().starData.levels [box2Level - 1];
			StarLevelData remote3 = UserData.GetInstance ().starData.levels [box3Level - 1];
			
			box1.gameObject.SetActive(true);
			box2.gameObject.SetActive(true);
			box3.gameObject.SetActive(true);

			// s1 is the star count of the previous group's last box, or 0 for the first group, so
			// the bar runs from that count to this group's last box.
			if (star == 0) {
				s1 = 0;
			} else {
				s1 = GameData.GetInstance().StarDataDic [star].star;
			}
			
			s2 = GameData.GetInstance().StarDataDic [end].star;
			delta = s2 - s1;
			int realDelta = curStar - s1;
			// For example, s1 10, s2 25 and curStar 16 give 6 / 15 = 0.4. Clamp01 keeps an
			// overshoot at a full bar.
			float curP = (float)realDelta/(float)delta;
			curP = Mathf.Clamp01(curP);
			progressBar.fillAmount = 0;
			progressBar.DOFillAmount(curP, 0.5f).SetEase(Ease.Linear);
			
			int bs1 = GameData.GetInstance ().StarDataDic [star + 1].star;
			int bs2 = GameData.GetInstance ().StarDataDic [star + 2].star;
			int bs3 = s2;

			// Boxes 1 and 2 are placed along the bar at their fraction of the range. For example,
			// bs1 15 with s1 10 and delta 15 gives 0.333 of the bar width; box 3 keeps its own
			// position.
			box1X = ((float)bs1 - (float)s1) / (float)delta;
			box2X = ((float)bs2 - (float)s1) / (float)delta;
			
			box1.GetComponent<RectTransform> ().anchoredPosition = new Vector2(progressBar.rectTransform.rect.width * box1X,box1.GetComponent<RectTransform> ().anchoredPosition.y);
			box2.GetComponent<RectTransform> ().anchoredPosition = new Vector2(progressBar.rectTransform.rect.width * box2X,box2.GetComponent<RectTransform> ().anchoredPosition.y);
			
			num1.text = bs1.ToString();
			num2.text = bs2.ToString();
			num3.text = bs3.ToString();
			
			// Quality values are 1-based, so quality q uses sprite index q - 1; spsOpen follows
			// the same layout.
			img1.sprite = sps[GameData.GetInstance ().StarDataDic [box1Level].quality-1];
			img2.sprite = sps[GameData.GetInstance ().StarDataDic [box2Level].quality-1];
			img3.sprite = sps[GameData.GetInstance ().StarDataDic [box3Level].quality-1];
			
			// A box the player has reached that is already claimed becomes disabled, grey and
			// shows its open sprite. A reached but unclaimed box becomes clickable and uses normal
			// colours. A box not yet reached becomes disabled and grey.
			if(curStar >= bs3){
				if(remote1.claimed){
					box1.interactable = false;
					img1.sprite = spsOpen[GameData.GetInstance ().StarDataDic [box1Level].quality-1];
					img1.material = grayMat;
				}else{
					box1.interactable = true;
					img1.material = normalMat;
				}
				if(remote2.claimed){
					box2.interactable = false;
					img2.sprite = spsOpen[GameData.GetInstance ().StarDataDic [box2Level].quality-1];
					img2.material = grayMat;
				}else{
					box2.interactable = true;
					img2.material = normalMat;
				}
				if(remote3.claimed){
					box3.interactable = false;
					img3.sprite = spsOpen[GameData.GetInstance ().StarDataDic [box3Level].quality-1];
					img3.material = grayMat;
				}else{
					box3.interactable = true;
					img3.material = normalMat;
				}
			}else if(curStar >= bs2){
				if(remote1.claimed){
					box1.interactable = false;
					img1.sprite = spsOpen[GameData.GetInstance ().StarDataDic [box1Level].quality-1];
					img1.material = grayMat;
				}else{
					box1.interactable = true;
					img1.material = normalMat;
				}
				if(remote2.claimed){
					box2.interactable = false;
					img2.sprite = spsOpen[GameData.GetInstance ().StarDataDic [box2Level].quality-1];
					img2.material = grayMat;
				}else{
					box2.interactable = true;
					img2.material = normalMat;
				}
				box3.interactable = false;
				img3.material = grayMat;
			}else if(curStar >= bs1){
				if(remote1.claimed){
					box1.interactable = false;
					img1.sprite = spsOpen[GameData.GetInstance ().StarDataDic [box1Level].quality-1];
					img1.material = grayMat;
				}else{
					box1.interactable = true;
					img1.material = normalMat;
				}
				box2.interactable = false;
				img2.material = grayMat;
				box3.interactable = false;
				img3.material = grayMat;
			}else{
				box1.interactable = false;
				img1.material = grayMat;
				box2.interactable = false;
				img2.material = grayMat;
				box3.interactable = false;
				img3.material = grayMat;
			}
			starNum.text = UserData.GetInstance().starData.star.ToString()+"/"+ bs3;
		} else {
			// In single-box mode only box 3 is shown, for level miniLevel. The bar spans from the
			// previous level's star count to this level's count and is not clamped.
			star = miniLevel - 1;
			box1Level = star + 1;
			box2Level = star + 1;
			box3Level = star + 1;
			StarLevelData remote3 = UserData.GetInstance ().starData.levels [box3Level - 1];
			
			box1.gameObject.SetActive(false);
			box2.gameObject.SetActive(false);
			box3.gameObject.SetActive(true);
			
			end = star + 1;
			s1 = GameData.GetInstance().StarDataDic [star].star;
			s2 = GameData.GetInstance().StarDataDic [end].star;
			delta = s2 - s1;
			int realDelta = curStar - s1;
			
			progressBar.fillAmount = 0;
			progressBar.DOFillAmount((float)realDelta/(float)delta, 0.5f).SetEase(Ease.Linear);
			
			int bs3 = s2;
			num3.text = bs3.ToString();
			
			img3.sprite = sps[GameData.GetInstance ().StarDataDic [box3Level].quality-1];
			
			if(curStar >= bs3){
				if(remote3.claimed){
					box3.interactable = false;
					// box1Level equals box3Level in this branch, so the quality lookup is the
					// same.
					img3.sprite = spsOpen[GameData.GetInstance ().StarDataDic [box1Level].quality-1];
					img3.material = grayMat;
				}else{
					box3.interactable = true;
					img3.material = normalMat;
				}
			} else {
				box3.interactable = false;
				img3.material = grayMat;
			}
			starNum.text = UserData.GetInstance().starData.star.ToString()+"/"+ bs3;
		}
		
	}
	
	/// <summary>
	/// Offline, the click shows a login prompt whose left button broadcasts Msg_ReLogin. Online, it
	/// records the box level, shows the Waiting window and requests the reward.
	/// </summary>
	public void OnClickBox1(){
		if (!HttpNetWork.isLogin) {
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (obj) => {
				TipsDoubleButtonWindow tipWindow = (TipsDoubleButtonWindow)obj;
				tipWindow.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"),LocalizationManager.GetTermTranslation("Login"),LocalizationManager.GetTermTranslation("Cancel"));
				tipWindow.OnClickLeftButton = OnClickLogin;
			});
			return;
		}
		getBoxIndex = box1Level;
		UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
		BaseAllSceneSingleton<HttpNetWork>.GetInstance ().GetStarReward (GameShare.CurMode - 1, box1Level, OnGetReward);
	}
	
	public void OnClickBox2(){
		if (!HttpNetWork.isLogin) {
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (obj) => {
				TipsDoubleButtonWindow tipWindow = (TipsDoubleButtonWindow)obj;
				tipWindow.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"),LocalizationManager.GetTermTranslation("Login"),LocalizationManager.GetTermTranslation("Cancel"));
				tipWindow.OnClickLeftButton = OnClickLogin;
			});
			return;
		}
		getBoxIndex = box2Level;
		UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
		BaseAllSceneSingleton<HttpNetWork>.GetInstance ().GetStarReward (GameShare.CurMode - 1, box2Level, OnGetReward);
	}
	
	public void OnClickBox3(){
		if (!HttpNetWork.isLogin) {
			UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (obj) => {
				TipsDoubleButtonWindow tipWindow = (TipsDoubleButtonWindow)obj;
				tipWindow.SetTipInfo(LocalizationManager.GetTermTranslation("Lose connection,please login!"),LocalizationManager.GetTermTranslation("Login"),LocalizationManager.GetTermTranslation("Cancel"));
				tipWindow.OnClickLeftButton = OnClickLogin;
			});
			return;
		}
		getBoxIndex = box3Level;
		UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
		BaseAllSceneSingleton<HttpNetWork>.GetInstance ().GetStarReward (GameShare.CurMode - 1, box3Level, OnGetReward);
	}

	/// <summary>
	/// Both branches first pop the Waiting window. On error, Retry resends the request for the same
	/// getBoxIndex.
	/// </summary>
	private void OnGetReward(NetResponse data){
		if (data.IsError) {
			UIManager.Instance.PopWindow ();
			UIManager.Instance.PushWindow (UIWindowName.TipsDoubleButton, false, true, (obj) => {
				TipsDoubleButtonWindow tipWindow = (TipsDoubleButtonWindow)obj;
				tipWindow.SetTipInfo (data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
				tipWindow.OnClickLeftButton = OnClickRetry;
				tipWindow.OnClickRightButton = null;
			});
		} else {
			StarRewardCondom condom = JsonUtility.FromJson<StarRewardCondom> (data.Data);
			OpenBoxReward rewardData = condom.data.reward;
			// The claim is marked locally before InitStarProgress runs, so the redraw shows this
			// box as opened.
			UIManager.Instance.PopWindow ();
			// 收取成功
			UserData.GetInstance ().starData.levels [getBoxIndex - 1].claimed = true;
			InitStarProgress ();
			UserData.GetInstance ().SetCoin (UserData.GetInstance ().GetCoin () + rewardData.coin);
			UserData.GetInstance ().SetCash (UserData.GetInstance ().GetCash () + rewardData.cash);

			// Each card entry adds count items of its id. The item table is refreshed once after
			// the loop.
			int csz = rewardData.cards.Length;
			for (int i = 0; i < csz; i++) {
				int id = rewardData.cards [i].id;
				int count = rewardData.cards [i].count;
				GameData.GetInstance ().AddItem (id, count);
			}
			GameData.GetInstance ().RefreshAndUpdateItemTable ();
			UIManager.Instance.PushWindow (UIWindowName.OpenBox, true, true, (obj) => {
				OpenBoxWindow openWindow = (OpenBoxWindow)obj;
				openWindow.rewardData = rewardData;
				// The box colour comes from the claimed level's quality through GetLevelByQuality.
				openWindow.box = GetLevelByQuality(GameData.GetInstance().StarDataDic[getBoxIndex].quality);
			});
		}
	}
	
	private void OnClickRetry(){
		UIManager.Instance.PushWindow (UIWindowName.Waiting, false, false, null);
		BaseAllSceneSingleton<HttpNetWork>.GetInstance ().GetStarReward (GameShare.CurMode - 1, getBoxIndex, OnGetReward);
	}
	
	#endregion
	
	#region videoRewards
	
	/// <summary>
	/// Acts only when the video position is "unlockLevel" and the video finished. It unlocks the
	/// level after the newest one, and the Waiting window pushed here is popped in
	/// OnUploadComplete.
	/// </summary>
	public void OnVideoOver(object data){
		bool complete = (bool)data;
		if (SDKManager.videoPos == "unlockLevel") {
			if(!complete){
				return;
			}

			Statistics.GA_DesignEvent("single_video_complete");
			justVideo = true;
			UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
			GameData.GetInstance().UnlockLevel(GameData.GetNewstLevel()+1);
			UnsafeMsgCenter.Instance.RunListener ("Msg_UploadLevel", null);
		}
	}
	
	private void OnUploadComplete(object data){
		if (justVideo) {
			// Re-initialises the old newest cell, the newly unlocked one and, when it exists, the
			// one after. Then newestLevel is advanced to match the unlock.
			levels[newestLevel-1].Init ();
			levels[newestLevel].Init();
			if(newestLevel + 1 < MaxLevel)
			{
				levels[newestLevel + 1].Init();
			}
			newestLevel++;
			justVideo = false;
			UIManager.Instance.PopWindow();
		}
	}
	#endregion


	/// <summary>
	/// Maps quality 1 to 4 to Green, Blue, Red and Yellow; any other value falls back to Green.
	/// </summary>
	private BoxLevel GetLevelByQuality (int q)
	{
		if (q == 1) {
			return BoxLevel.Green;
		} else if (q == 2) {
			return BoxLevel.Blue;
		} else if (q == 3) {
			return BoxLevel.Red;
		} else if (q == 4) {
			return BoxLevel.Yellow;
		} else {
			return BoxLevel.Green;
		}
	}

}
