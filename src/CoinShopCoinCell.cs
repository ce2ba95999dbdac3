/*
 * Shows one coin pack. Awake finds the "num" text, the text under "btnBuy" and the "hot" marker,
 * and Start fills them from data. A click sends the pack id as "Msg_ClickCoinShopCell". data must
 * be set before Start runs.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.Events;

public class CoinShopCoinCell : MonoBehaviour {
	private Text num;
	private Text price;
	private Button self;
	private GameObject tag;
	public CoinConfig data { get; set; }
	
	void Awake () {
		self = GetComponent<Button> ();
		num = transform.Find ("num").GetComponent<Text> ();
		price = transform.Find ("btnBuy").GetComponentInChildren<Text> ();
		tag = transform.Find ("hot").gameObject;
	}

	void Start () {
		self.onClick.AddListener (OnClickSelf);
		Init ();
	}
	
	void Update () {
	
	}

	private void Init () {
		// N0 uses the current culture, e.g. 12000 becomes "12,000" under en-US.
		num.text = string.Format ("{0:N0}", data.realNum);
		price.text = string.Format ("{0:N0}", data.price);
		// The hot marker is shown only when desc is non-empty.
		if (string.IsNullOrEmpty (data.desc)) {
			tag.SetActive (false);
		} else {
			tag.SetActive (true);
		}
	}

	public void OnClickSelf () {
		UnsafeMsgCenter.Instance.RunListener ("Msg_ClickCoinShopCell", data.id);
	}
}
