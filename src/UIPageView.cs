/*
 * A paged horizontal ScrollRect that snaps to whole pages. Awake places content's existing
 * children at equal steps of page width plus spacing. It also builds pagesPos, one normalized
 * horizontal position per page spread evenly from 0 to 1, and widens content so the last page can
 * be reached. While no drag is active, Update eases horizontalNormalizedPosition toward
 * targethorizontal. OnEndDrag projects where a fling would stop, picks the nearest entry in
 * pagesPos and passes it to SetCurrentPage, which sets the target and reports page changes.
 * AddPage and InsertPage extend pages and rebuild pagesPos.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 目前问题
/// 不支持垂直运动
/// 不支持反向滚动
/// </summary>
public class UIPageView : ScrollRect
{
    private RectTransform myTransform;
    private RectTransform root;
    private HorizontalLayoutGroup layout;

    private List<RectTransform> pages = new List<RectTransform>();
    /// <summary>
    /// Normalized scroll position of each page. With 5 pages the values are 0, 0.25, 0.5, 0.75 and
    /// 1.
    /// </summary>
    private List<float> pagesPos = new List<float>();
    private int currentPageIndex = 0;
    private int prePageIndex = 0;
    private float targethorizontal;

    [SerializeField]
    private int spacing = 100;

    private bool isDrag = false;

    /// <summary>
    /// 页面更改回调
    /// </summary>
    /// <param name="index">序号</param>
    public delegate void CurChangeDelegate(int index);
    public CurChangeDelegate OnCurrentChange;

    [SerializeField]
    private GameObject prefab;
    private int realInstancePageNum = 0;
    /// <summary>
    /// Never changed in this class, so OnEndDrag always clears isDrag and goes on to snap.
    /// </summary>
    private int fingerId = 0;
    float speed = 0f;
    /// <summary>
    /// Lerp rate used for snapping. OnEndDrag resets it from the fling speed.
    /// </summary>
    private float smooth = 4f;
    private bool inited = false;

    protected override void Awake()
    {
        base.Awake();

        myTransform = this.transform as RectTransform;
        root = this.content;
        // Skipped outside play mode, so an editor-time Awake does not rearrange children.
        if (Application.isPlaying)
            GeneratePages();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected void Update()
    {
        if (!isDrag && pagesPos.Count > 0)
        {
            // Each frame covers a fraction deltaTime*smooth of the remaining gap, which gives an
            // easing that slows as it arrives.
            this.horizontalNormalizedPosition = Mathf.Lerp(this.horizontalNormalizedPosition, targethorizontal, Time.deltaTime * smooth);
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        isDrag = true;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        if (fingerId == 0)
        {

            isDrag = false;
        }
        else
        {
            return;
        }
        float absSpeed = 0;
        float dis = 0f;
        speed = this.velocity.x;
        // A release with zero velocity keeps the previous target, so the view eases back to the
        // current page.
        if (speed == 0)
            return;
        speed = Mathf.Clamp(speed, -1000, 1000);
        // For example, speed 500 gives smooth 5. Speeds of 600 or more give 6, and speeds of 400
        // or less give 4.
        smooth = Mathf.Abs(speed / 100f);
        smooth = Mathf.Clamp(smooth, 4, 6);
        //逆运动加速度
        absSpeed = Mathf.Abs(speed * 0.7f);
        // Stopping distance v²/(2a), with deceleration 0.7·|v|, reduces to |v|/1.4. For example, a
        // speed of 700 gives 500 units.
        dis = speed * speed / (2 * absSpeed);
        // Positive velocity lowers the normalized position, so the projected distance is negated.
        if (speed > 0)
            dis = -dis;
        var temp = 0f;
        // Divides by content width to turn distance into normalized units, then clamps the result
        // to 0..1.
        temp = this.horizontalNormalizedPosition + dis / content.GetComponent<RectTransform>().sizeDelta.x;
        temp = temp > 1 ? 1 : temp;
        temp = temp < 0 ? 0 : temp;

        //get nearest
        int minIndex = 0;
        // pagesPos is indexed directly here, so at least one page must exist.
        float minDistance = Mathf.Abs(pagesPos[minIndex] - temp);
        for (int i = 1; i < pagesPos.Count; i++)
        {
            float dis1 = Mathf.Abs(pagesPos[i] - temp);
            if (dis1 < minDistance)
            {
                minIndex = i;
                minDistance = dis1;
            }
        }
        SetCurrentPage(minIndex);
    }



    /// <summary>
    /// 根据Page 数量改变root.anchors（位置尺寸）
    /// </summary>
    private void InitContentLayoutSize()
    {
        float pageWidth;
        var r = prefab.GetComponent<RectTransform>().rect;
        pageWidth = r.width;
        // Content width is the viewport width plus one step per extra page. For example, a 1080
        // viewport, 600 page width, 100 spacing and 3 pages give 2480.
        var width = this.myTransform.rect.width + (realInstancePageNum - 1) * (pageWidth + spacing);
        this.content.sizeDelta = new Vector2(width, this.content.sizeDelta.y);
    }

    /// <summary>
    /// 根据Page数量，加入居中点左边
    /// </summary>
    private void InitPoslist()
    {
        for (int i = 0; i < realInstancePageNum; i++)
        {
            // A single page maps to 0. Otherwise page i maps to i/(n-1).
            pagesPos.Add(realInstancePageNum > 1 ? i / (float)(realInstancePageNum - 1) : 0f);
        }
        if (pagesPos.Count > 0)
        {
            targethorizontal = pagesPos[currentPageIndex];
            this.horizontalNormalizedPosition = targethorizontal;
            if (OnCurrentChange != null)
                OnCurrentChange(currentPageIndex);
        }
    }

    private void UpdatePoslist()
    {
        pagesPos.Clear();
        for (int i = 0; i < realInstancePageNum; i++)
        {
            pagesPos.Add(realInstancePageNum > 1 ? i / (float)(realInstancePageNum - 1) : 0f);
        }
    }

    private void GeneratePages()
    {
        float pageWidth;
        var r = prefab.GetComponent<RectTransform>().rect;
        pageWidth = r.width;
        var childCount = root.childCount;
        // Takes the larger of the current count and the number of children already under content.
        if (realInstancePageNum < childCount)
        {
            realInstancePageNum = childCount;
        }
        //Page 居中坐标
        for (int i = 0; i < realInstancePageNum; i++)
        {
            RectTransform temp = root.GetChild(i) as RectTransform;
            // Page i is offset half a viewport plus i steps, so it lines up with the even spacing
            // of pagesPos.
            temp.anchoredPosition = new Vector2(myTransform.rect.width * 0.5f + i * (pageWidth + spacing), 0);
            pages.Add(temp);
        }
        InitPoslist();
        InitContentLayoutSize();
        inited = true;
    }

    /// <summary>
    /// 数量无限，append 默认prefab
    /// </summary>
    public void AddPage()
    {
        AddPage(1);
    }

    public void AddPage(int num)
    {
        for (int n = 0; n < num; n++)
        {
            GameObject go = GameObject.Instantiate(prefab) as GameObject;
            RectTransform temp = go.GetComponent<RectTransform>();
            temp.SetParent(root, false);
            // Appended one step past the current last page.
            temp.anchoredPosition = new Vector2(myTransform.rect.width * 0.5f + realInstancePageNum * (temp.rect.width + spacing), 0);
            pages.Add(temp);
            realInstancePageNum++;
        }
        UpdatePoslist();
        InitContentLayoutSize();
    }
    /// <summary>
    /// 从外部加入RectTransform
    /// </summary>
    /// <param name="trans">可视模型</param>
    public void AddPage(RectTransform trans)
    {
        trans.SetParent(root, false);
        trans.anchoredPosition = new Vector2(myTransform.rect.width * 0.5f + realInstancePageNum * (trans.rect.width + spacing), 0);
        trans.gameObject.SetActive(true);
        pages.Add(trans);
        realInstancePageNum++;
        if (pages.Count > realInstancePageNum)
        {
            realInstancePageNum = pages.Count;
        }
        UpdatePoslist();

        InitContentLayoutSize();
    }

    /// <summary>
    /// 从Page 列表对应的Index(0开始)
    /// </summary>
    /// <param name="index"></param>
    public void InsertPage(int index)
    {
        GameObject go = GameObject.Instantiate(prefab) as GameObject;
        RectTransform temp = go.GetComponent<RectTransform>();
        temp.SetParent(root, false);
        // Sibling order is kept the same as the order of the pages list.
        temp.SetSiblingIndex(index);
        pages.Insert(index, temp);
        realInstancePageNum++;
        UpdatePoslist();
    }

    public void InsertPage(int index, RectTransform trans)
    {
        trans.SetParent(root, false);
        trans.SetSiblingIndex(index);
        pages.Insert(index, trans);
        realInstancePageNum++;
        UpdatePoslist();
    }


    public void RemovePage(int index)
    {
    }

    public void RemovePage(RectTransform trans)
    {
    }

    /// <summary>
    /// 强制切换到指定页
    /// </summary>
    /// <param name="index"></param>
    public void SetCurrentPage(int index)
    {
        // Clamps into 0..count-1. For example, index 7 with 5 pages becomes 4, and -2 becomes 0.
        index = index <= realInstancePageNum - 1 ? index : realInstancePageNum - 1;
        index = index >= 0 ? index : 0;
        if (inited)
        {
            targethorizontal = pagesPos[index];
            prePageIndex = currentPageIndex;
            currentPageIndex = index;

            // OnCurrentChange and the "Msg_EquipSwitch" message fire only when the page actually
            // changes.
            if (prePageIndex != currentPageIndex)
            {
                if (OnCurrentChange != null)
                    OnCurrentChange(currentPageIndex);
                UnsafeMsgCenter.Instance.RunListener("Msg_EquipSwitch", currentPageIndex);
            }
        }
        else
        {
            // Before initialisation only the index is stored. InitPoslist later uses it as the
            // starting page.
            prePageIndex = index;
            currentPageIndex = index;
        }
    }

}
