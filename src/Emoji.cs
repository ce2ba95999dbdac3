/*
 * Displays one emoji as a pop-up bubble. It scales from 0 to 1 with OutBack over 0.3 s, waits 5 s
 * of unscaled time, then scales to 0 and deactivates its GameObject. SetEmoji called before Start
 * only stores the choice for Start. After Start, SetEmoji cancels any pending countdown or shrink
 * and replays the pop-in with the new sprite.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public enum EmojiEnum
{
    Angry,
    Fear,
    GG,
    Laugh,
    Look,
    Praise,
    Cool,
    Helpless
}

public class Emoji : MonoBehaviour
{
    [SerializeField]
    private Image emojiImg;
    [SerializeField]
    private Sprite[] emojiSps;

    public EmojiEnum emoji { get; set; }

    RectTransform cacheTrans;
    float count;
    bool startCount;
    Tweener outTweener;
    bool started;
    // Use this for initialization
    void Start()
    {
        cacheTrans = transform as RectTransform;
        startCount = false;
        count = 0f;
        // The enum value is used as an array index, so emojiSps must follow EmojiEnum's order and
        // hold at least 8 sprites.
        var index = (int)emoji;
        emojiImg.sprite = emojiSps[index];
        cacheTrans.localScale = Vector3.zero;
        cacheTrans.DOScale(1f, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            DelayDestroy();
        });
        started = true;
    }

    public void SetEmoji(EmojiEnum emj)
    {
        if (!started)
        {
            emoji = emj;
            return;
        }
        startCount = false;
        count = 0f;
        if (outTweener != null)
        {
            // Kill(false) stops the shrink without running its OnComplete, so the object stays
            // active.
            outTweener.Kill(false);
            outTweener = null;
        }
        emoji = emj;
        var index = (int)emoji;
        emojiImg.sprite = emojiSps[index];
        cacheTrans.localScale = Vector3.zero;
        cacheTrans.DOScale(1f, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            DelayDestroy();
        });
    }

    private void DelayDestroy()
    {
        startCount = true;
        count = 0f;
    }

    void Update()
    {
        if (startCount)
        {
            // Unscaled time keeps the 5 s countdown running even when Time.timeScale is 0.
            count += Time.unscaledDeltaTime;
            if (count >= 5f)
            {
                startCount = false;
                outTweener = cacheTrans.DOScale(0f, 0.3f).SetEase(Ease.OutSine).OnComplete(() =>
                {
                    gameObject.SetActive(false);
                });
            }
        }
    }
}
