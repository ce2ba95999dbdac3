/*
 * Shows a long string in a scroll view by splitting it into several Text cells, one per chunk of
 * lines, parented to this object's RectTransform. SetContent splits the string and restarts the
 * CreateTexts coroutine. That coroutine destroys the old cells, creates one new cell per frame,
 * and then sets the content height to the sum of their preferred heights. Update later hides each
 * cell whose position falls outside the visible band of the scroll rect, and it enlarges the
 * content height if the cells have grown. OnDisable stops the coroutine, so a build interrupted by
 * disabling leaves only part of the cells.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;
using System;
using System.IO;

/// <summary>
/// 长文本
/// </summary>
public class LongText : MonoBehaviour
{
    [SerializeField]
    private RectTransform _scrollRect;

    private string _contentTxt;

    private List<string> _contentList;

    [SerializeField]
    private GameObject _txtPrefab;

    private List<Text> _textCells = new List<Text>();

    private RectTransform _rect;

    /// <summary>
    /// Height of the scroll viewport, read once in Start. Visibility tests use half of it above and
    /// below the viewport centre.
    /// </summary>
    private float _scrollH;

    [SerializeField]
    private float _paddingTop = 34;

    /// <summary>
    /// Largest total height applied so far. Update only ever enlarges the content to match it,
    /// never shrinks it.
    /// </summary>
    private float curHeight;

    private float newHeight;

    private void Awake()
    {
        _rect = this.transform as RectTransform;
    }
    private void OnDisable()
    {
        StopAllCoroutines();
    }
    private void Start()
    {
        _scrollH = _scrollRect.rect.height;
    }

    void Update()
    {
        var count = _textCells.Count;
        Vector3 posi;
        float h = 0f;
        float totalH = 0f;
        for (int i = 0; i < count; i++)
        {
            posi = _scrollRect.InverseTransformPoint(_textCells[i].rectTransform.position);

            h = _textCells[i].preferredHeight;
            totalH += h;

            // A cell counts as visible when its y lies between half a viewport below centre and
            // half a viewport plus its own height above. For example, a 600-high viewport and a
            // 100-high cell give y from -300 to 400.
            if (posi.y > _scrollH * 0.5f + h || posi.y < -_scrollH * 0.5f)
            {
                _textCells[i].gameObject.SetActive(false);
            }
            else
            {
                _textCells[i].gameObject.SetActive(true);
            }
        }
        if (totalH > curHeight)
        {
            curHeight = totalH;
            _rect.sizeDelta = new Vector2(_rect.sizeDelta.x, totalH);
        }
    }

    private void ClearAllExist()
    {
        var count = _textCells.Count;
        for (int i = 0; i < count; i++)
        {
            GameObject.Destroy(_textCells[i].gameObject);
        }
        _textCells.Clear();
    }

    private IEnumerator CreateTexts()
    {
        //销毁现有
        ClearAllExist();
        //重新创建
        float totalH = 0f;
        var sz = _contentList.Count;
        for (int i = 0; i < sz; i++)
        {
            GameObject go = GameObject.Instantiate(_txtPrefab) as GameObject;
            Text txt = go.GetComponent<Text>();
            txt.text = _contentList[i];
            // Forces the fitter to resize immediately so that preferredHeight is already valid in
            // this frame.
            txt.GetComponent<ContentSizeFitter>().SetLayoutVertical();
            var h = txt.preferredHeight;
            totalH += h;
            txt.rectTransform.SetParent(_rect, false);
            // Every cell is given the same anchored offset, the top padding below the parent's
            // anchor.
            txt.rectTransform.anchoredPosition = new Vector2(0, -_paddingTop);

            Vector3 posi = _scrollRect.InverseTransformPoint(txt.rectTransform.position);
            if (posi.y > _scrollH * 0.5f + h || posi.y < -_scrollH * 0.5f)
            {
                go.SetActive(false);
            }
            else
            {
                go.SetActive(true);
            }
            _textCells.Add(txt);
            // Creating one cell per frame spreads the instantiation cost across frames.
            yield return null;

        }
        yield return null;
        curHeight = totalH;
        _rect.sizeDelta = new Vector2(_rect.sizeDelta.x, totalH);
    }

    /// <summary>
    /// 生成Text
    /// </summary>
    private void GenerateText()
    {
        // Stopping first keeps two builds from running at once over the same cell list.
        StopAllCoroutines();
        StartCoroutine(CreateTexts());
    }

    public void SetContent(string s, int lines)
    {
        // Empty input clears the cells but leaves the previous _contentTxt and _contentList
        // unchanged.
        if (GameUtil.IsNullOrEmpty(s))
        {
            StopAllCoroutines();
            ClearAllExist();
            return;
        }
        _contentTxt = s;
        _contentList = SpliteInLines(s, lines);
        GenerateText();
    }

    /// <summary>
    /// 以行切分文本
    /// </summary>
    private static List<string> SpliteInLines(string str, int lines)
    {
        // Splitting drops the '\n' separators. They are appended back after every line, including
        // the last.
        string[] strs = str.Split('\n');
        if (strs.Length <= 1)
        {
            List<string> l1 = new List<string>();
            l1.Add(str);
            return l1;
        }
        int ln = lines;
        // Each chunk takes j lines, and the last chunk takes the remainder as well. For example,
        // 30 lines split into 4 chunks gives 7, 7, 7 and 9.
        int j = strs.Length / ln;// 30 / 4 = 7...2
        StringBuilder sb = new StringBuilder(string.Empty);
        List<string> l = new List<string>();
        var i = 0;
        var end = 0;
        // Always produces ln chunks. With fewer lines than chunks j is 0, so the earlier chunks
        // are empty and all lines land in the last one.
        for (int k = 0; k < ln; k++)
        {
            end = k == ln - 1 ? strs.Length : Mathf.Min(i + j, strs.Length);
            for (int m = i; m < end; ++m)
            {
                sb.Append(strs[m]);
                sb.Append("\n");

            }
            l.Add(sb.ToString());
            sb.Remove(0, sb.Length);
            i += j;
        }
        return l;
    }

    private IEnumerator LoadForAndroid(string fromPath, string file, Action<List<string>> handler)
    {
        // The handler receives null on a load error, or the text split into two chunks on success.
        using (WWW w = new WWW(fromPath + "/" + file))
        {
            yield return w;
            if (!string.IsNullOrEmpty(w.error))
            {
                UnityEngine.Debug.LogError(" www read file " + fromPath + "/" + file + " error : " + w.error);
                handler(null);
                yield break;
            }
            handler(SpliteInLines(w.text, 2));
        }
    }

    private List<string> LoadForIOS(string fromPath, string file)
    {
        // Reads synchronously. Any exception is logged and null is returned.
        try
        {
            var c = File.ReadAllText(fromPath + "/" + file);
            return SpliteInLines(c, 2);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Read language file error:" + fromPath + "/" + file + e.Message);
            return null;
        }

    }
}
