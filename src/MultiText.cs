/*
 * Fills a fixed set of Text components from a list of strings, then sets a container's height to
 * fit them. SetContent writes the strings and blanks any unused Texts. It then waits for the end
 * of the frame before calling Refresh, so the Text sizes have been laid out first. Init caches
 * each Text's RectTransform once, either from Awake or on first Refresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MultiText : MonoBehaviour {
    public RectTransform rect;

    /// <summary>
    /// 必须存在一个 Text
    /// </summary>
    private RectTransform[] textsRect;
    public Text[] texts;

    public void Refresh()
    {
        Init();

        float h = 0;
        foreach (var item in textsRect)
        {
            h += item.sizeDelta.y;
        }
        // The new height is the sum of the Text heights plus 20 of padding: Texts 30 and 50 tall
        // give 100.
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, h + 20f);
    }
    void Awake()
    {
        Init();
    }

    private void Init()
    {
        // The cache is built only once, so Texts added to the array later are not measured.
        if (textsRect == null)
        {
            textsRect = new RectTransform[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                textsRect[i] = texts[i].GetComponent<RectTransform>();
            }
        }
    }

    public CanvasGroup getCanvasGroup()
    {
        return GetComponent<CanvasGroup>();
    }
    public void SetContent(List<string> strs)
    {
        if (strs == null)
            return;
        int conLen = strs.Count;
        int txtLen = texts.Length;
        for (int i = 0; i < conLen; i++)
        {
            var str = strs[i];
            if (i >= txtLen) // 超出了，全部赋给最后一个
            {
                // Each extra string overwrites the one before it: with 3 Texts and 5 strings, the
                // last Text ends up showing strs[4].
                texts[txtLen - 1].text = str;
            }
            else
            {
                texts[i].text = str;
            }
        }
        for (int i = conLen; i < txtLen; i++)
        {
            texts[i].text = string.Empty;
        }
        StartCoroutine(RefreshWait());
    }
    IEnumerator RefreshWait()
    {
        yield return new WaitForEndOfFrame();
        Refresh();
    }
}
