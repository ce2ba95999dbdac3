/*
 * Draws an underline beneath a Text by filling a second, stretched Text with underscores until it
 * is about as wide as the first. The underscore count is the text's preferred width divided by the
 * width of one underscore, rounded.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 对Text的文字下划线
/// 下划线长度要大于文字长度
/// 右对齐并不生效，因此这里需要提前排版好 如“\n\n\n\ttext”
/// </summary>
public class TextUnderline : MonoBehaviour
{
    [SerializeField]
    private Text underline;
    private Text selfText;

    void Awake()
    {
        selfText = this.GetComponent<Text>();
    }

    void Start()
    {
        CreateLink();
    }

    /// <summary>
    /// 创造下划线，根据下划线长度，和文本长度自动补全
    /// 并归零到自己的内容 锚点位置
    /// </summary>
    public void CreateLink()
    {
        var rt = underline.rectTransform;
        // Stretches the underline over its parent with zero offsets.
        rt.anchoredPosition3D = Vector3.zero;
        rt.offsetMax = Vector2.zero;
        rt.offsetMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.anchorMin = Vector2.zero;

        underline.text = "_";
        var uW = underline.preferredWidth;
        Debug.Log(uW);
        var selfW = selfText.preferredWidth;
        Debug.Log(selfW);
        // For example, a 205-wide text and a 10-wide underscore give 21 underscores. The loop adds
        // count minus one to the one already set, so a count of 0 still leaves one.
        int count = (int)Mathf.Round(selfW / uW);
        Debug.Log(count);
        for (int i = 1; i < count; i++)
        {
            underline.text += "_";
        }
    }

    /// <summary>
    /// 设置文本并重新绘制下划线
    /// </summary>
    public void SetText(string content)
    {
        // Redrawn because the underline width depends on the new content.
        selfText.text = content;
        CreateLink();
    }
}
