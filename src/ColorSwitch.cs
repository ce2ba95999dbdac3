/*
 * Cycles a three-image indicator red, yellow, blue and back to red on a timer, with one image
 * fully opaque at a time. Update adds frame time to a counter and calls ChangeColor once the
 * counter reaches ColorTime + 0.6 seconds. ChangeColor tweens the outgoing image up and out, fades
 * the incoming one in with DOTween, and sends PLAY_EFFECT. curColor is static, so other code can
 * read it and a new instance resumes from it. Msg_EnableTargetMove pauses or resumes cycling
 * through a bool payload.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ColorSwitch : MonoBehaviour
{
    public Image Red;
    public Image Yellow;
    public Image Blue;
    /// <summary>
    /// Seconds since the last color change.
    /// </summary>
    float counter;
    /// <summary>
    /// Shared by all instances and never reset in Start.
    /// </summary>
    public static int curColor = 1; //1红，2黄，3蓝
    static int lastColor = 1;

    bool change = true;

    public void Awake()
    {
        UnsafeMsgCenter.Instance.Register("Msg_EnableTargetMove", EnableChange);
    }

    public void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_EnableTargetMove", EnableChange);
    }

    void Start()
    {
        // Starting at the threshold makes the first Update change color at once.
        counter = SingleGameConfig.GetInstance().ColorTime + 0.6f;
        RefreshColor();
    }

    void Update()
    {
        if(change)
        {
            // The extra 0.6 seconds covers the two 0.3-second tween steps. With ColorTime 2, a
            // change happens about every 2.6 seconds, and the reset frame adds no time.
            if(counter >= (SingleGameConfig.GetInstance().ColorTime + 0.6f))
            {
                counter = 0;
                ChangeColor();
            }
            else
            {
                counter += Time.deltaTime;
            }
        }
       
    }

    /// <summary>
    /// Any value other than 1 or 2 shows Blue.
    /// </summary>
    public void RefreshColor()
    {
        Red.transform.localScale = Vector3.one;
        Yellow.transform.localScale = Vector3.one;
        Blue.transform.localScale = Vector3.one;
        if (curColor == 1)
        {
            Red.color = new Color(1, 1, 1, 1);
            Yellow.color = new Color(1, 1, 1, 0);
            Blue.color = new Color(1, 1, 1, 0);
        }
        else if (curColor == 2)
        {
            Red.color = new Color(1, 1, 1, 0);
            Yellow.color = new Color(1, 1, 1, 1);
            Blue.color = new Color(1, 1, 1, 0);
        }
        else
        {
            Red.color = new Color(1, 1, 1, 0);
            Yellow.color = new Color(1, 1, 1, 0);
            Blue.color = new Color(1, 1, 1, 1);
        }
    }

    public void ChangeColor()
    {
        lastColor = curColor;
        curColor++;
        // Wraps 3 back to 1.
        if (curColor == 4)
        {
            curColor = 1;
        }

        Sequence seq1 = DOTween.Sequence();
        Sequence seq2 = DOTween.Sequence();

        if (lastColor == 1)
        {
            // The outgoing image grows to 1.2 over 0.3 seconds and then fades to transparent over
            // another 0.3 seconds.
            seq1.Append(Red.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f)).SetEase(Ease.OutBack);
            seq1.Append(Red.DOColor(new Color(1, 1, 1, 0), 0.3f));

            seq1.SetAutoKill(true);
        }
        else if (lastColor == 2)
        {
            seq1.Append(Yellow.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f)).SetEase(Ease.OutBack);
            seq1.Append(Yellow.DOColor(new Color(1, 1, 1, 0), 0.3f));

            seq1.SetAutoKill(true);
        }
        else
        {
            seq1.Append(Blue.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f)).SetEase(Ease.OutBack);
            seq1.Append(Blue.DOColor(new Color(1, 1, 1, 0), 0.3f));

            seq1.SetAutoKill(true);
        }


        if (curColor == 1)
        {
            // Scale is reset to 1 because an earlier outgoing tween left this image at 1.2. The
            // 0.3-second wait lines up the fade-in with the old image's fade-out.
            Red.transform.localScale = Vector3.one;
            seq2.AppendInterval(0.3f);
            seq2.Append(Red.DOColor(new Color(1, 1, 1, 1), 0.3f));
            seq2.SetAutoKill(true);
        }
        else if (curColor == 2)
        {
            Yellow.transform.localScale = Vector3.one;
            seq2.AppendInterval(0.3f);
            seq2.Append(Yellow.DOColor(new Color(1, 1, 1, 1), 0.3f));
            seq2.SetAutoKill(true);
        }
        else
        {
            Blue.transform.localScale = Vector3.one;
            seq2.AppendInterval(0.3f);
            seq2.Append(Blue.DOColor(new Color(1, 1, 1, 1), 0.3f));
            seq2.SetAutoKill(true);
        }

        seq1.Play();
        seq2.Play();

        // Requests the one-shot "switch" sound effect.
        MicData md = default(MicData);
        md.loop = false;
        md.path = "switch";
        UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", md);
        
    }

    public void EnableChange(object data)
    {
        // The payload must be a boxed bool. Any other type makes the cast throw.
        bool flag = (bool)data;
        change = flag;
    }
}
