/*
 * Enlarges a background rect just enough to cover the screen. It compares the screen's
 * height/width ratio with 16:9 portrait and scales from a 1080-wide or 1920-tall reference. It
 * never shrinks the rect.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BgScaler : MonoBehaviour
{
    RectTransform myTrans;

    float imgDpi = 1f;
    float deviceDpi = 1f;
    private void Awake()
    {
        myTrans = transform as RectTransform;
    }
    void Start()
    {
        //广角的目标dpi
        imgDpi = 16f / 9f;

        deviceDpi = (float)Screen.height / (float)Screen.width;
        // Example: on a 1080x2400 screen deviceDpi is about 2.22, so this branch runs. The first
        // scale is 1, and with a sizeDelta.y of 1920 the scale becomes 2400/1920 = 1.25.
        if (deviceDpi >= imgDpi)
        {
            float scale = Screen.width / 1080f;

            float width = myTrans.sizeDelta.y * scale;

            scale = Screen.height / (width);
            // Values of 1 or below leave localScale untouched.
            if (scale > 1)
            {
                myTrans.localScale = Vector3.one * scale;
            }
        }
        else
        {
            float scale = Screen.height / 1920f;
            float width = myTrans.sizeDelta.x * scale;
            scale = Screen.width / width;
            if (scale > 1)
            {
                myTrans.localScale = Vector3.one * scale;
            }
        }


    }
}
