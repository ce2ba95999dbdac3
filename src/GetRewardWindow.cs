/*
 * Shows a list of rewards as cards that appear one at a time, then an OK button that closes the
 * window. Init runs from Start and needs rewardList set beforehand. It makes a position
 * placeholder and a hidden card for each reward. The ShowAll coroutine then moves each card into
 * its placeholder and reveals it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GetRewardWindow : BaseWindow
{
    [SerializeField]
    RectTransform cardRoot;
    [SerializeField]
    GameObject equipPrefab;
    [SerializeField]
    GameObject coinPrefab;
    [SerializeField]
    GameObject cashPrefab;
    [SerializeField]
    GameObject posPrefab;
    [SerializeField]
    GameObject btnOk;

    List<Transform> cards = new List<Transform>();
    List<Transform> poses = new List<Transform>();

    /// <summary>
    /// Must be set before Start; each entry gets one placeholder and one card, in list order.
    /// </summary>
    public List<RewardData> rewardList { get; set; }

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
		Init();
    }


    void Update()
    {

    }

    #region State

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;

        yield return canvasGroup.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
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

        yield return canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        // Back closes the window only while it is interactable, so it does nothing during the
        // fades.
        if (canvasGroup.interactable)
        {
            OnClickOK();
        }
    }
    #endregion

	void Init() {	
        btnOk.SetActive(false);	
		int count = rewardList.Count;
		for (int i = 0; i < count; i++) {
			GameObject pos = Instantiate(posPrefab);
            pos.transform.SetParent(cardRoot, false);
            poses.Add(pos.transform);

            GameObject prefab = null;
            // Picks the card prefab by exact item_id, 800 for coin and 900 for cash; every other
            // id uses the equip card.
            if (rewardList[i].item_id == 800) {
                prefab = Instantiate(coinPrefab);
            } else if (rewardList[i].item_id == 900) {
                prefab = Instantiate(cashPrefab);
            } else {
                prefab = Instantiate(equipPrefab);
            }

			RectTransform card = prefab.GetComponent<RectTransform> ();
			prefab.GetComponent<GetRewardCard>().data = rewardList [i];
			card.SetParent (cardRoot, false);
			// Cards stay hidden under cardRoot until ShowAll moves them into their placeholders.
			prefab.SetActive (false);
			cards.Add (card);
		}

		StartCoroutine (ShowAll ());
	}

	IEnumerator ShowAll() {
		// One frame passes before the first card moves.
		yield return null;
		int sz = rewardList.Count;
		for (int i = 0; i < sz; i++) {
            cards[i].SetParent(poses[i], false);
            cards[i].gameObject.SetActive(true);
            // Cards appear 0.4 s apart and OK only after the last wait, so with three rewards OK
            // shows after about 1.2 s.
            yield return new WaitForSeconds(0.4f);
		}
        this.btnOk.SetActive(true);
	}

    #region Action
    public void  OnClickOK()
    {
        UIManager.Instance.PopWindow();
    }
    #endregion



}
