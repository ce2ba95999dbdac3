/*
 * Shows a banner that widens from 90 to 1020 units after a 0.2 second pause, stays open for about
 * three seconds, then shrinks back and destroys itself. txt must be assigned before Start, which
 * copies it to showTxt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class CompleteTip : MonoBehaviour {
	public string txt { get; set; }
	public Text showTxt;
    private RectTransform myTransform;
	void Start () {
		myTransform = transform as RectTransform;
		showTxt.text = txt;
		IntoAct ();
	}
    
	void Update () {
	
	}

	public void IntoAct () {
		myTransform.sizeDelta = new Vector2 (90, 176);	
		Sequence seq = DOTween.Sequence ();
		seq.AppendInterval (0.2f);
		// OutBack overshoots slightly before settling at the full width.
		seq.Append (myTransform.DOSizeDelta (new Vector2 (1020, 176), 0.2f).SetEase (Ease.OutBack));
		seq.SetAutoKill (true);
		seq.Play ();
		StartCoroutine (DelayOut ());
	}	
	
	public void OuttoAct () {
		Sequence seq = DOTween.Sequence ();
		seq.Append (myTransform.DOSizeDelta (new Vector2 (90, 176), 0.2f).SetEase (Ease.OutSine));
		seq.AppendCallback (()=>{
			// Unity's bool check on gameObject skips Destroy when the object is already gone.
			if (gameObject) {
				Destroy (gameObject);
			}
		});

		seq.SetAutoKill (true);
		seq.Play ();
	}
	public IEnumerator DelayOut () {
		// The delay is counted from the start of IntoAct, so after the 0.4 second opening the tip
		// stays fully open for 3.1 seconds.
		yield return new WaitForSeconds (3.5f);
		OuttoAct ();
	}
}
