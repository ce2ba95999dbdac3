/*
 * Moves a RectTransform back and forth between pos1 and pos2 in an endless loop, taking 0.3 s per
 * leg.
 */
using DG.Tweening;
using UnityEngine;

public class HandAct : MonoBehaviour
{
    RectTransform myTransform;

    public Vector2 pos1 = new Vector2(-387, 90);
    public Vector2 pos2 = new Vector2(-424, 127);
    // Use this for initialization
    void Start()
    {
        myTransform = GetComponent<RectTransform>();

        Sequence sequence1 = DOTween.Sequence();

        sequence1.Append(myTransform.DOAnchorPos(pos1, .3f));
        sequence1.Append(myTransform.DOAnchorPos(pos2, .3f));

        // A loop count of -1 repeats forever, so the sequence never completes on its own.
        sequence1.SetLoops(-1);

        sequence1.SetAutoKill(true);

        sequence1.Play();
    }

    // Update is called once per frame
    void Update()
    {

    }

   
}
