/*
 * Pulses a Text's alpha linearly between 0.3 and 1 in an endless loop, 0.8 s each way.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TextFade : MonoBehaviour
{
    Text txt;
    void Start()
    {
        txt = GetComponent<Text>();

        Sequence sequence1 = DOTween.Sequence();

        // The first fade starts from whatever alpha the text has.
        sequence1.Append(txt.DOFade(0.3f, .8f).SetEase(Ease.Linear));
        sequence1.Append(txt.DOFade(1f, .8f).SetEase(Ease.Linear));

        sequence1.SetLoops(-1);

        sequence1.SetAutoKill(true);

        sequence1.Play();
    }
    // Update is called once per frame
    void Update()
    {

    }
}
