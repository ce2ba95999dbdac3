/*
 * Stretches a RectTransform over a safe-area rectangle given in screen pixels by converting that
 * rectangle into anchor fractions.
 */
using UnityEngine;
using DG.Tweening;

public class SetCanvasBounds : MonoBehaviour
{

    /// <summary>
    /// 得知游戏在类似 android 手机上的 "Safe Area":
    /// 目的是将根锚点的min跟max设一下以得到新的"Safe Area"   
    /// </summary>
    RectTransform panel;
    Rect lastSafeArea = new Rect(0, 0, 0, 0);

    void Awake()
    {
    }

    void Start()
    {
    }

    void ApplySafeArea(Rect area)
    {
        // Anchors are screen fractions. On a 1080x2400 screen, an area at (0,80) with size
        // 1080x2240 gives anchorMin (0,0.033) and anchorMax (1,0.967).
        var anchorMin = area.position;
        var anchorMax = area.position + area.size;
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;
        panel.anchorMin = anchorMin;
        panel.anchorMax = anchorMax;

        lastSafeArea = area;
    }

    void Update()
    {
    }
}
