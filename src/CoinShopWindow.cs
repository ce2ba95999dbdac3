/*
 * Drives the shop window's scroll view. It works out normalized scroll positions for the cash,
 * card and Halloween box sections, and scrolls to the section named by the static gotoPage. On
 * start and on each later enable, it requests both hot (special offer) info and Halloween box info
 * through the message center. Each reply shows or hides its panels, and whichever of the two
 * arrives second starts DelayJump, which recomputes positions a frame later and tweens to the
 * target section. It also opens the player profile from the head button, retrying the career
 * request a limited number of times while connected.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Sections the shop can open at; New has no position of its own and scrolls to normalPos, the top.
/// </summary>
public enum ShopPageEnum {
	New,
	Cash,
	Box,
	Coin,
	HwBox
}
public class CoinShopWindow : MonoBehaviour {
	public SpecialGiftPanel HotPanel1Script;
	public SpecialGiftPanel HotPanel2Script;
	public SpecialGiftPanel HotPanel3Script;
	public GameObject HotPanel1;
	public GameObject HotPanel2;
	public GameObject HotPanel3;
	public GameObject CardsPanel;
	public GameObject CoinPanel;
	public GameObject CashPanel;
	public GameObject HalloweenBoxPanel;
	public GameObject GeneralBoxPanel;
	public ScrollRect scroll;
	/// <summary>
	/// Silent retries of the career request so far, compared against ProjectConst.NetRetryLimite.
	/// </summary>
	private int tryTime;
	/// <summary>
	/// Vertical normalized positions: 1 is the top of the content and 0 the bottom.
	/// </summary>
	private float normalPos = 1f;
	private float cashPos;
	private float boxPos;
	private float hwBoxPos;
	private float coinPos;
	private bool started = false;
	/// <summary>
	/// Set when the hot info reply succeeds; together with halloweenBoxInfoGot it lets the later of
	/// the two replies start the jump.
	/// </summary>
	private bool specialInfoGot = false;
	private bool halloweenBoxInfoGot = false;
	/// <summary>
	/// Static, so other screens can set it before the shop opens.
	/// </summary>
	public static ShopPageEnum gotoPage;

	public void Awake () {
		UnsafeMsgCenter.Instance.Register ("Msg_SpecialStateChange", OnSpecialChange);
		UnsafeMsgCenter.Instance.Register ("Msg_RequestHotInfoComplete", OnGetHotInfo);
        UnsafeMsgCenter.Instance.Register("Msg_RequestHalloweenBoxInfoComplete", OnGetHalloweenBoxInfo);
	}
	void OnDestroy () {
		UnsafeMsgCenter.Instance.Remove ("Msg_SpecialStateChange", OnSpecialChange);
		UnsafeMsgCenter.Instance.Remove ("Msg_RequestHotInfoComplete", OnGetHotInfo);
        UnsafeMsgCenter.Instance.Remove("Msg_RequestHalloweenBoxInfoComplete", OnGetHalloweenBoxInfo);
	}

	void OnDisable () {
		// Stops a pending DelayJump when the window is hidden.
		StopAllCoroutines ();
	}

	private void GenerateCashPos () {
		// Space is how far the content can scroll. Each section's position is (Space + its
		// anchored y) / Space. E.g. content 3000 high in a 1000 high view gives Space 2000, and a
		// panel at y -500 gives (2000 - 500) / 2000 = 0.75.
		float Space = scroll.content.rect.height - scroll.GetComponent<RectTransform>().rect.height;
		float tempCashPos = Space + CashPanel.GetComponent<RectTransform> ().anchoredPosition.y;
		float tempBoxPos = Space + CardsPanel.GetComponent<RectTransform> ().anchoredPosition.y;
        float tempHwBoxPos = Space + HalloweenBoxPanel.GetComponent<RectTransform>().anchoredPosition.y;
		cashPos = tempCashPos / Space;
		boxPos = tempBoxPos / Space;
        hwBoxPos = tempHwBoxPos / Space;
       
	}

	public void Start () {
        GenerateCashPos();
		if (gotoPage == ShopPageEnum.Cash) {
			// Start positions the scroll without animation; DelayJump later corrects it once
			// panels have been shown or hidden.
			scroll.normalizedPosition = new Vector2 (0.5f, cashPos);
		} else if (gotoPage == ShopPageEnum.Coin) {
			scroll.normalizedPosition = new Vector2 (0.5f, coinPos);
		} else if (gotoPage == ShopPageEnum.Box) {
			scroll.normalizedPosition = new Vector2 (0.5f, boxPos);
        } else if (gotoPage == ShopPageEnum.HwBox) {
            scroll.normalizedPosition = new Vector2(0.5f, hwBoxPos);
		} else {
			scroll.normalizedPosition = new Vector2 (0.5f, normalPos);
		}
		// started lets OnEnable skip the first activation, which Unity runs before Start.
		started = true;
		RequestHotInfo ();
        RequestHalloweenBoxInfo();
	}

	public void OnEnable () {
		if (scroll != null && started) {
			// Hot panels 1 and 2 stay hidden until the new hot info reply decides them.
			HotPanel1.SetActive (false);
			HotPanel2.SetActive (false);
			GenerateCashPos ();
			if (gotoPage == ShopPageEnum.Cash) {
				scroll.normalizedPosition = new Vector2 (0.5f, cashPos);
			} else if (gotoPage == ShopPageEnum.Coin) {
				scroll.normalizedPosition = new Vector2 (0.5f, coinPos);
			} else if (gotoPage == ShopPageEnum.Box) {
				scroll.normalizedPosition = new Vector2 (0.5f, boxPos);
            } else if (gotoPage == ShopPageEnum.HwBox) {
                scroll.normalizedPosition = new Vector2(0.5f, hwBoxPos);
			} else {
				scroll.normalizedPosition = new Vector2 (0.5f, normalPos);
			}
			// Both flags are cleared so the jump waits for fresh replies to both requests.
			specialInfoGot = false;
            halloweenBoxInfoGot = false;
			RequestHotInfo ();
            RequestHalloweenBoxInfo();
		}
	}

	private void RequestHotInfo () {
		// When not logged in nothing is sent, so neither a reply nor a jump follows.
		if (HttpNetWork.isLogin) {
			UnsafeMsgCenter.Instance.RunListener ("Msg_RequestHotInfo", null);
		}
	}

    private void RequestHalloweenBoxInfo()
    {
        if (HttpNetWork.isLogin)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestHalloweenBoxInfo", null);
        }
    }

    private void OnGetHalloweenBoxInfo(object data)
    {
        // Replies arriving while the window is inactive are dropped.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        bool son = (bool)data;
        if (son == false)
        {
            // A failed reply retries after half a second; Invoke looks the method up by name.
            Invoke("RequestHalloweenBoxInfo", 0.5f);
        }
        else
        {
            halloweenBoxInfoGot = true;
            // A null or empty list hides both box panels.
            if (UserData.GetInstance().halloweenBoxList == null || UserData.GetInstance().halloweenBoxList.list == null || UserData.GetInstance().halloweenBoxList.list.Length == 0)
            {

                HalloweenBoxPanel.SetActive(false);
                GeneralBoxPanel.SetActive(false);
                
            }
            else
		    {
                HalloweenBoxPanel.SetActive(false);
                GeneralBoxPanel.SetActive(false);
                // An entry with frame 1 decides the Halloween panel and any other frame decides
                // the general panel, each shown only while diff is above 0; a later entry of the
                // same kind overrides an earlier one. E.g. [{frame 1, diff 30}, {frame 2, diff 0}]
                // shows the Halloween panel and hides the general one.
                for (int i = 0; i < UserData.GetInstance().halloweenBoxList.list.Length; i++)
                {
                    if (UserData.GetInstance().halloweenBoxList.list[i].frame == 1)
                    {
                        if (UserData.GetInstance().halloweenBoxList.list[i].diff <= 0)
                        {
                            HalloweenBoxPanel.SetActive(false);
                        }
                        else
                        {
                            HalloweenBoxPanel.SetActive(true);
                        }
                    }
                    else
                    {
                        if (UserData.GetInstance().halloweenBoxList.list[i].diff <= 0)
                        {
                            GeneralBoxPanel.SetActive(false);
                        }
                        else
                        {
                            GeneralBoxPanel.SetActive(true);
                        }
                    }
                    
                }

		    }
            // Only the later of the two replies finds the other flag set and starts the jump.
            if (specialInfoGot) {
			    StartCoroutine (DelayJump ());
		    }
        }
    }

	private void OnGetHotInfo (object data) {
		if (!gameObject.activeInHierarchy) {
			return;
		}
		bool son = (bool)data;
		if (son == false) {
			Invoke ("RequestHotInfo", 0.5f);
		} else {
			specialInfoGot = true;
			// Assumes specialDataList and its list are set; an empty list leaves all three hot
			// panels hidden.
			int listNum = UserData.GetInstance ().specialDataList.list.Length;
			if (listNum == 0) {
				HotPanel1.SetActive (false);
				HotPanel2.SetActive (false);
                HotPanel3.SetActive(false);
			} else {
				HotPanel1.SetActive (false);
				HotPanel2.SetActive (false);
				HotPanel3.SetActive (false);
				// Frame 4 fills HotPanel1, frame 0 fills HotPanel3 and any other frame fills
				// HotPanel2; a later entry for the same panel replaces the sData set by an earlier
				// one.
				for (int i = 0; i < UserData.GetInstance ().specialDataList.list.Length; i++) {
					SpecialData redN = UserData.GetInstance ().specialDataList.list [i];
					if (redN.frame == 4) {
						HotPanel1Script.sData = UserData.GetInstance ().specialDataList.list [i];
						HotPanel1.SetActive (true);
                    }else if (redN.frame == 0){

                        HotPanel3Script.sData = UserData.GetInstance().specialDataList.list[i];
                        HotPanel3.SetActive(true);

					} else {
						HotPanel2Script.sData = UserData.GetInstance ().specialDataList.list [i];
						HotPanel2.SetActive (true);
					}
				}
			}
            if (halloweenBoxInfoGot) {
			    StartCoroutine (DelayJump ());
		    }
		}
	}


	void Update () { 
	}

	/// <summary>
	/// Tweens the vertical position over 0.2 seconds with an OutSine ease; positions must be
	/// current, so DelayJump recomputes them first.
	/// </summary>
	public void JumpTo () {
		if (gotoPage == ShopPageEnum.Cash) {
			scroll.DOVerticalNormalizedPos (cashPos, 0.2f).SetEase (Ease.OutSine);
		} else if (gotoPage == ShopPageEnum.Coin) {
			scroll.DOVerticalNormalizedPos (coinPos, 0.2f).SetEase (Ease.OutSine);
		} else if (gotoPage == ShopPageEnum.Box) {
			scroll.DOVerticalNormalizedPos (boxPos, 0.2f).SetEase (Ease.OutSine);
        } else if (gotoPage == ShopPageEnum.HwBox) {
            scroll.DOVerticalNormalizedPos(hwBoxPos, 0.2f).SetEase(Ease.OutSine);
		} else {
			scroll.DOVerticalNormalizedPos (normalPos, 0.2f).SetEase (Ease.OutSine);
		}
	}
	public void OnClickLogin () {
		UnsafeMsgCenter.Instance.RunListener ("Msg_ReLogin", null);
	}


	public void OnClickHead () {
		// When not logged in, the left button of the tip leads to OnClickLogin.
		if (HttpNetWork.isLogin) {
			UIManager.Instance.PushWindow (UIWindowName.Waiting, false, false);
			HttpNetWork.GetInstance ().GetCareerInfo (OnGetCareerInfo);
		} else {
			UIManager.Instance.PushWindow (UIWindowName.TipsDoubleButton, false, false, (win => {
				TipsDoubleButtonWindow fWin = (TipsDoubleButtonWindow)win;
				fWin.SetTipInfo (I2.Loc.LocalizationManager.GetTermTranslation ("Lose connection,please login!"), I2.Loc.LocalizationManager.GetTermTranslation ("Login"), I2.Loc.LocalizationManager.GetTermTranslation ("Cancel"));
				fWin.OnClickLeftButton = OnClickLogin;
			}));
		}
	}

	public void OnGetCareerInfo (NetResponse data) {
		if (data.IsError) {
			// On a lost connection the waiting window is closed and the tip's button offers a new
			// login.
			if (!HttpNetWork.isConnect) {
				UIManager.Instance.PopWindow (true);
				UIManager.Instance.PushWindow (UIWindowName.TipsSingleButton, false, false, (win => {
					TipsSingleButtonWindow fWin = (TipsSingleButtonWindow)win;
					fWin.SetTipInfo (I2.Loc.LocalizationManager.GetTermTranslation ("Lose connection,please login!"), I2.Loc.LocalizationManager.GetTermTranslation ("Continue"));
					fWin.OnClickButton = OnClickLogin;
				}));
			} else {
				// While connected, failed requests are resent without closing the waiting window
				// until tryTime reaches ProjectConst.NetRetryLimite. Then the counter resets and a
				// dialog offers Retry, which starts again from OnClickHead.
				if (tryTime < ProjectConst.NetRetryLimite) {
					tryTime++;
					HttpNetWork.GetInstance ().GetCareerInfo (OnGetCareerInfo);
				} else {
					tryTime = 0;
					UIManager.Instance.PopWindow (true);
					UIManager.Instance.PushWindow (UIWindowName.TipsDoubleButton, false, false, (win => {
						TipsDoubleButtonWindow fWin = (TipsDoubleButtonWindow)win;
						fWin.SetTipInfo (data.Error, I2.Loc.LocalizationManager.GetTermTranslation ("Retry"), I2.Loc.LocalizationManager.GetTermTranslation ("Cancel"));
						fWin.OnClickLeftButton = OnClickHead;
						fWin.OnClickRightButton = null;
					}));
				}
			}
		} else {
			tryTime = 0;
			UIManager.Instance.PopWindow (true);
			NetBaseData netBase = JsonUtility.FromJson<NetBaseData> (data.Data);
			if (netBase.code != "200") {
				UIManager.Instance.PushWindow (UIWindowName.TipsSingleButton, false, false, (win => {
					TipsSingleButtonWindow fWin = (TipsSingleButtonWindow)win;
					fWin.SetTipInfo (data.Error, I2.Loc.LocalizationManager.GetTermTranslation ("Continue"));
					fWin.OnClickButton = null;
				}));
			} else {
				// Career data is stored before the Profile window is pushed, so the window can
				// read it.
				UserData.GetInstance ().careerData = JsonUtility.FromJson<CareerCondom> (data.Data).data;
				UIManager.Instance.PushWindow (UIWindowName.Profile, false, true, null);
			}
		}
	}

	private void OnSpecialChange (object data) {
		// Only recomputes positions; the scroll itself is not moved.
		GenerateCashPos ();
	}
	private IEnumerator DelayJump () {
		// Waits one frame so that panels shown or hidden in the reply handlers have been laid out
		// before positions are measured.
		yield return null;
		GenerateCashPos ();
		JumpTo ();
	} 
}
