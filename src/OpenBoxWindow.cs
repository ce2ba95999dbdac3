/*
 * Shows the reward of an opened pack one item at a time, then lays all the items out together.
 * Start turns rewardData into a queue of OpenBoxOneCard entries (coin first, then cash, then each
 * card) and counts them in totalReward. Each tap, or the 4-second timer in DelayNext, calls
 * OpenBox. OpenBox dequeues one entry, spawns a large preview under showRoot, and adds a hidden
 * small card plus an empty slot under cardRoot. When the queue empties, allOver is set, and the
 * next tap or timer runs ShowAll, which moves the hidden cards into their slots. The allOver and
 * isShowing flags decide what taps and the back key do.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OpenBoxWindow : BaseWindow
{
	/// <summary>
	/// Converted to int minus one to index boxSps and boxSpOpen, so a value of 1 picks index 0.
	/// </summary>
	public BoxLevel box
	{
		get;
		set;
	}

	/// <summary>
	/// Start reads coin, cash and cards.Length with no null checks, so this and its cards array
	/// must be set before Start runs.
	/// </summary>
	public OpenBoxReward rewardData
	{
		get;
		set;
	}

	public override void Awake()
	{
		base.Awake();
		this.source = base.GetComponent<AudioSource>();
		// Stays registered for the window's whole life and is removed only in OnDidExit.
		UnsafeMsgCenter.Instance.Register("Msg_FirstArrive", this.OnFirstArrive);
	}

	public override void Start()
	{
		base.Start();
		// Coin and cash become entries with ids 800 and 900, which OpenBox and OnFirstArrive use
		// to tell them apart from equipment. They are queued ahead of the cards, so they are shown
		// first. Example: coin 50, cash 0 and 3 cards give totalReward 4, with the coin entry
		// followed by the 3 cards.
		if (this.rewardData.coin > 0)
		{
			this.totalReward++;
			OpenBoxOneCard item = new OpenBoxOneCard
			{
				id = 800,
				count = this.rewardData.coin,
				first_get = false
			};
			this.datas.Enqueue(item);
		}
		if (this.rewardData.cash > 0)
		{
			this.totalReward++;
			OpenBoxOneCard item2 = new OpenBoxOneCard
			{
				id = 900,
				count = this.rewardData.cash,
				first_get = false
			};
			this.datas.Enqueue(item2);
		}
		int num = this.rewardData.cards.Length;
		for (int i = 0; i < num; i++)
		{
			this.datas.Enqueue(this.rewardData.cards[i]);
		}
		this.totalReward += this.rewardData.cards.Length;
		// Shows the closed box; OpenBox swaps in the open sprite at the same index on the first
		// tap.
		this.boxImg.sprite = this.boxSps[(int)(this.box - 1)];
		// Shows the full count before anything is opened; OpenBox later shows how many remain.
		this.cardNum.text = this.totalReward.ToString();
	}

	private void Update()
	{
	}

	public override void OnEnter()
	{
		// Input stays off until OnDidEnter, so no tap can arrive during the fade-in.
		this.canvasGroup.interactable = false;
		MicData micData = new MicData("cardpack_ui", true);
		UnsafeMsgCenter.Instance.RunListener("PLAY_LobbyBGM", micData);
	}

	public override IEnumerator EnterAnimatoion()
	{
		this.canvasGroup.alpha = 0f;
		this.openTxt.gameObject.SetActive(true);
		this.openTxt.localScale = Vector3.one * 0.9f;
		Sequence sequence = DOTween.Sequence();
		sequence.Append(this.openTxt.DOScale(1.1f, 1f).SetEase(Ease.Linear));
		sequence.Append(this.openTxt.DOScale(0.9f, 1f).SetEase(Ease.Linear));
		// Loops forever, pulsing 0.9 → 1.1 → 0.9 every 2 seconds; OnClickBox hides the text rather
		// than stopping the sequence.
		sequence.SetLoops(-1);
		// Only the 0.3 s fade is waited on; the pulse keeps running afterwards.
		yield return this.canvasGroup.DOFade(1f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
		yield break;
	}

	public void EnterEvent()
	{
		MicData micData = new MicData("box_out", false);
		UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", micData);
	}

	public override void OnDidEnter()
	{
		this.canvasGroup.interactable = true;
		this.boxAnim.enabled = true;
		// Restarts the idle animation from time 0 on layer 0.
		this.boxAnim.Play("BoxWaitingJump", 0, 0f);
		// The background trigger and the shadow button start taking taps only once the window has
		// fully entered.
		this.bgTrigger.raycastTarget = true;
		this.shadow.GetComponent<Button>().interactable = true;
	}

	public override void OnPause()
	{
		this.canvasGroup.interactable = false;
	}

	public override void OnResume()
	{
		this.canvasGroup.interactable = true;
	}

	public override void OnExit()
	{
		this.canvasGroup.interactable = false;
	}

	public override IEnumerator ExitAnimatoion()
	{
		yield return this.canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
		yield break;
	}

	public override void OnDidExit()
	{
		MicData micData = new MicData("lobby_bgm", true);
		UnsafeMsgCenter.Instance.RunListener("PLAY_LobbyBGM", micData);
		UIManager.Instance.RemoveWindow(this.WindowName);
		UnsafeMsgCenter.Instance.Remove("Msg_FirstArrive", this.OnFirstArrive);
	}

	/// <summary>
	/// The back key acts like a tap. Before allOver it opens the next item. After allOver the first
	/// press starts ShowAll, and later presses confirm through OnClickOK, but only once Ok is
	/// visible and input is on.
	/// </summary>
	public override void OnBack()
	{
		if (this.allOver)
		{
			if (!this.isShowing)
			{
				this.OnClickBox();
			}
			else if (this.Ok.activeInHierarchy && this.canvasGroup.interactable)
			{
				this.OnClickOK();
			}
		}
		else
		{
			this.OnClickBox();
		}
	}

	public void OnClickBox()
	{
		// After the last item, only the first tap starts ShowAll; isShowing makes later taps
		// return at once. StopAllCoroutines cancels the pending DelayNext so ShowAll does not run
		// twice.
		if (this.allOver)
		{
			if (!this.isShowing)
			{
				this.isShowing = true;
				UnsafeMsgCenter.Instance.RunListener("Msg_CardFlyAway", null);
				base.StopAllCoroutines();
				this.ShowAll();
			}
			return;
		}
		if (this.openTxt.gameObject.activeSelf)
		{
			this.openTxt.gameObject.SetActive(false);
		}
		// Cancelling the pending DelayNext lets a tap skip the 4 s wait without also queuing a
		// second OpenBox from the timer.
		base.StopAllCoroutines();
		UnsafeMsgCenter.Instance.RunListener("Msg_CardFlyAway", null);
		if (SoundManager.GetInstance().isEffectOpen())
		{
			this.shadow.GetComponent<AudioSource>().Play();
		}
		this.OpenBox();
	}

	/// <summary>
	/// Needs at least one entry in datas, because Dequeue on an empty Queue throws. Callers reach
	/// this only while allOver is false, and allOver is set as soon as the queue empties.
	/// </summary>
	private void OpenBox()
	{
		if (SoundManager.GetInstance().isEffectOpen())
		{
			this.boxAnim.GetComponent<AudioSource>().Play();
		}
		this.boxAnim.enabled = true;
		this.boxAnim.Play("boxjump_anim", 0, 0f);
		// On the first open the box switches to its open sprite and the particles, background and
		// counter appear. Later opens replay the smoke and the first child particle system
		// instead.
		if (this.firstTouch)
		{
			this.firstTouch = false;
			this.boxImg.sprite = this.boxSpOpen[(int)(this.box - 1)];
			this.parOpen.gameObject.SetActive(true);
			this.Bg.gameObject.SetActive(true);
			this.cardNumObj.SetActive(true);
		}
		else
		{
			this.parSmoke.gameObject.SetActive(true);
			this.parOpen.GetChild(0).GetComponent<ParticleSystem>().Play();
		}
		this.currentData = this.datas.Dequeue();
		// Shows the entries still left. With 4 entries, the first open shows 3 and the last shows
		// 0.
		this.cardNum.text = this.datas.Count.ToString();
		if (this.datas.Count == 0)
		{
			this.allOver = true;
			this.cardNumObj.SetActive(false);
		}
		// Every branch creates two objects: a visible preview under showRoot, and a hidden card
		// under cardRoot that is added to cards for ShowAll.
		if (this.currentData.id == 800)
		{
			this.currentShowObj = UnityEngine.Object.Instantiate<GameObject>(this.coinShowPrefab);
			RectTransform component = this.currentShowObj.GetComponent<RectTransform>();
			this.currentShowObj.GetComponent<OpenBoxCoinPanel>().data = this.currentData;
			component.SetParent(this.showRoot, false);
			this.currentShowObj.SetActive(true);
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.coinPrefab);
			RectTransform component2 = gameObject.GetComponent<RectTransform>();
			gameObject.GetComponent<OpenBoxCard>().data = this.currentData;
			component2.SetParent(this.cardRoot, false);
			gameObject.SetActive(false);
			this.cards.Add(gameObject.GetComponent<OpenBoxCard>());
		}
		else if (this.currentData.id == 900)
		{
			this.currentShowObj = UnityEngine.Object.Instantiate<GameObject>(this.cashShowPrefab);
			RectTransform component3 = this.currentShowObj.GetComponent<RectTransform>();
			this.currentShowObj.GetComponent<OpenBoxCashPanel>().data = this.currentData;
			component3.SetParent(this.showRoot, false);
			this.currentShowObj.SetActive(true);
			GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(this.cashPrefab);
			RectTransform component4 = gameObject2.GetComponent<RectTransform>();
			gameObject2.GetComponent<OpenBoxCard>().data = this.currentData;
			component4.SetParent(this.cardRoot, false);
			gameObject2.SetActive(false);
			this.cards.Add(gameObject2.GetComponent<OpenBoxCard>());
		}
		else
		{
			this.currentShowObj = UnityEngine.Object.Instantiate<GameObject>(this.equipShowPrefab);
			RectTransform component5 = this.currentShowObj.GetComponent<RectTransform>();
			this.currentShowObj.GetComponent<OpenBoxEquipPanel>().data = this.currentData;
			component5.SetParent(this.showRoot, false);
			this.currentShowObj.SetActive(true);
			GameObject gameObject3 = UnityEngine.Object.Instantiate<GameObject>(this.equipPrefab);
			RectTransform component6 = gameObject3.GetComponent<RectTransform>();
			gameObject3.GetComponent<OpenBoxCard>().data = this.currentData;
			component6.SetParent(this.cardRoot, false);
			gameObject3.SetActive(false);
			this.cards.Add(gameObject3.GetComponent<OpenBoxCard>());
		}
		// One slot per opened item keeps posTemp the same length as cards, so DelayShowAll can
		// pair them by index.
		GameObject gameObject4 = UnityEngine.Object.Instantiate<GameObject>(this.posPrefab);
		gameObject4.transform.SetParent(this.cardRoot, false);
		this.posTemp.Add(gameObject4.transform);
		// Moves on to the next item, or to ShowAll, after 4 seconds unless a tap comes first.
		base.StartCoroutine(this.DelayNext());
	}

	private IEnumerator DelayNext()
	{
		yield return new WaitForSeconds(4f);
		// Sends the same fly-away message as a tap before the next item or the summary appears.
		UnsafeMsgCenter.Instance.RunListener("Msg_CardFlyAway", null);
		if (this.allOver)
		{
			this.ShowAll();
		}
		else
		{
			this.OpenBox();
		}
		yield break;
	}

	private void ShowAll()
	{
		// Setting isShowing here also sends later back presses to OnClickOK.
		this.isShowing = true;
		base.StartCoroutine(this.DelayShowAll());
	}

	private IEnumerator DelayShowAll()
	{
		this.Bg.gameObject.SetActive(false);
		if (SoundManager.GetInstance().isEffectOpen())
		{
			this.boxAnim.GetComponent<AudioSource>().clip = SoundManager.GetInstance().GetAudioClip("box_move_up");
			this.boxAnim.GetComponent<AudioSource>().Play();
		}
		// With more than three rewards, the shadow and the text are raised by addPos: 239 + 140 =
		// 379 and 61 + 140 = 201. Otherwise they go to 239 and 61.
		if (this.totalReward > 3)
		{
			this.shadow.DOAnchorPosY(this.shadowPos3 + this.addPos, 0.5f, false).SetEase(Ease.Linear);
			this.Gettxt.DOAnchorPosY(this.getPos3 + this.addPos, 0.5f, false).SetEase(Ease.Linear);
		}
		else
		{
			this.shadow.DOAnchorPosY(this.shadowPos3, 0.5f, false).SetEase(Ease.Linear);
			this.Gettxt.DOAnchorPosY(this.getPos3, 0.5f, false).SetEase(Ease.Linear);
		}
		// Matches the 0.5 s tweens above, so the text appears only after they finish.
		yield return new WaitForSeconds(0.5f);
		this.Gettxt.gameObject.SetActive(true);
		// Reveals one card every 0.4 s, each placed in the slot made for it. Example: 5 cards take
		// 2.0 s, then 0.2 s more before Ok shows.
		for (int i = 0; i < this.cards.Count; i++)
		{
			this.cards[i].gameObject.SetActive(true);
			this.cards[i].GetComponent<RectTransform>().SetParent(this.posTemp[i], false);
			yield return new WaitForSeconds(0.4f);
		}
		yield return new WaitForSeconds(0.2f);
		this.Ok.SetActive(true);
		yield break;
	}

	public void OnClickOK()
	{
		// Input is turned off before popping, so a second press cannot pop another window.
		this.canvasGroup.interactable = false;
		UIManager.Instance.PopWindow(true);
	}

	/// <summary>
	/// Sends the coin-change message when the item on show is the coin entry, and the cash-change
	/// message for any other item. It relies on currentData having been set by OpenBox.
	/// </summary>
	public void OnFirstArrive(object data)
	{
		if (this.currentData.id == 800)
		{
			UnsafeMsgCenter.Instance.RunListener("Msg_CoinStartChange", data);
		}
		else
		{
			UnsafeMsgCenter.Instance.RunListener("Msg_CashStartChange", data);
		}
	}

	public void OnAllArrive(object data)
	{
	}

	[SerializeField]
	private RectTransform showRoot;

	[SerializeField]
	private RectTransform cardRoot;

	[SerializeField]
	private GameObject equipShowPrefab;

	[SerializeField]
	private GameObject coinShowPrefab;

	[SerializeField]
	private GameObject cashShowPrefab;

	[SerializeField]
	private GameObject equipPrefab;

	[SerializeField]
	private GameObject coinPrefab;

	[SerializeField]
	private GameObject cashPrefab;

	[SerializeField]
	private GameObject posPrefab;

	[SerializeField]
	private RectTransform Bg;

	[SerializeField]
	private Animator bgAnim;

	[SerializeField]
	private Image boxImg;

	[SerializeField]
	private Animator boxAnim;

	[SerializeField]
	private GameObject cardNumObj;

	[SerializeField]
	private Text cardNum;

	public Transform parOpen;

	public Transform parSmoke;

	[SerializeField]
	private RectTransform shadow;

	[SerializeField]
	private RectTransform Gettxt;

	[SerializeField]
	private GameObject Ok;

	[SerializeField]
	private RectTransform openTxt;

	[SerializeField]
	private RawImage bgTrigger;

	/// <summary>
	/// Indexed by box − 1, so it needs one sprite per box level used; boxSpOpen follows the same
	/// layout.
	/// </summary>
	[SerializeField]
	private Sprite[] boxSps;

	[SerializeField]
	private Sprite[] boxSpOpen;

	/// <summary>
	/// Set once the summary layout starts; decides whether taps and back presses start ShowAll or
	/// confirm.
	/// </summary>
	private bool isShowing;

	/// <summary>
	/// Set when the last queued entry is dequeued.
	/// </summary>
	private bool allOver;

	private int totalReward;

	/// <summary>
	/// Filled in Start and drained one entry per OpenBox call.
	/// </summary>
	private Queue<OpenBoxOneCard> datas = new Queue<OpenBoxOneCard>();

	/// <summary>
	/// Parallel to posTemp: cards[i] is placed into posTemp[i] in DelayShowAll.
	/// </summary>
	private List<OpenBoxCard> cards = new List<OpenBoxCard>();

	private OpenBoxOneCard currentData;

	private GameObject currentShowObj;

	private List<Transform> posTemp = new List<Transform>();

	private Action<OpenBoxOneCard> cardDownCallBack;

	/// <summary>
	/// Cleared by the first OpenBox so the open-box setup runs only once.
	/// </summary>
	private bool firstTouch = true;

	/// <summary>
	/// Target Y values for the summary layout; addPos is added to both when there are more than
	/// three rewards.
	/// </summary>
	private float shadowPos3 = 239f;

	private float getPos3 = 61f;

	private float addPos = 140f;

	private AudioSource source;
}
