/*
 * Popup that shows txt. It scales bg in from zero after a 0.3 s delay, and scales it back out
 * before destroying itself when closed, confirmed or backed out of. It pushes itself onto
 * LayerOderManager in Start and removes itself in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class TipsPanel : MonoBehaviour, LayerOderInterface
{
    public RectTransform bg;
    public Text text;

    /// <summary>
    /// Must be set before Start, which copies it into the Text once.
    /// </summary>
    public string txt { get; set; }
    void Start()
    {
        text.text = txt;
        bg.localScale = Vector3.zero;
        StartCoroutine(IntoAct());

        LayerOderManager.GetInstance().Push(this);
    }

    void OnDestroy()
    {
        LayerOderManager.GetInstance().Remove(this);
    }

    /// <summary>
    /// Back behaves like the close button.
    /// </summary>
    public void OnBack()
    {
        OnClickClose();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnClickClose()
    {
        OutToAct();
    }

    public void OnClickOk()
    {
        OutToAct();
    }

    public IEnumerator IntoAct()
    {
        yield return new WaitForSeconds(0.3f);
        bg.DOScale(Vector3.one, .3f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Destruction runs in the sequence callback, so the object stays alive until the 0.3 s shrink
    /// ends.
    /// </summary>
    public void OutToAct()
    {
        Sequence sequence1 = DOTween.Sequence();

        sequence1.Append(bg.DOScale(Vector3.zero, .3f).SetEase(Ease.OutSine));

        sequence1.AppendCallback(() =>
        {
            Destroy(gameObject);
        });

        sequence1.SetAutoKill(true);

        sequence1.Play();
    }
}
