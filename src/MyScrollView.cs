/*
 * A horizontal carousel that lays out max cells side by side at a fixed spacing and scales up the
 * centred cell. Init instantiates every cell from the prefab and centres currentIndex. A
 * horizontal drag of at least 5 pixels calls Move, which tweens every visible cell one slot with
 * DOTween. Further moves are locked until the centre cell's scale tween completes. HideCell and
 * ShowCell only mark the layout dirty. Update then rebuilds it from root's active children once no
 * move is running, recentring on the first visible one. transforms holds every cell, and
 * visibleList holds the indices of the active cells in child order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// 水平排列ScrollView
/// </summary>
public class MyScrollView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private RectTransform root;

    [Header("正常缩放值")]
    [SerializeField]
    private float normalScale = 0.83f;
    [Header("中间最大的单元缩放值")]
    [SerializeField]
    private float midScale = 1f;
    [Header("间距")]
    [SerializeField]
    private float space = 800f;
    [Header("单元运动时间")]
    [SerializeField]
    private float moveTime = 0.3f;
    [Header("初始居中序号")]
    [SerializeField]
    private int midIndex = 0;
    /// <summary>
    /// 单元个数
    /// </summary>
    public int max { get; set; }

    /// <summary>
    /// 创建时回调
    /// </summary>
    public delegate void CreateCellDelegate(int index, RectTransform trans);
    /// <summary>
    /// 当前居中单元改变回调
    /// </summary>
    public delegate void ValueChangeDelegate(int curindex, RectTransform trans);
    public CreateCellDelegate OnCellCreated = null;
    public ValueChangeDelegate OnValueChange = null;

    private CanvasGroup canvasGroup;
    private List<RectTransform> transforms = new List<RectTransform>();
    private List<int> visibleList = new List<int>();
    private int minIndex = 0;
    private int maxIndex;

    private bool inited = false;
    private bool moved = false;

    private float xStart = 0;
    private float xCurrent = 0;

    private int currentIndex = 0;
    private int currentListIndex = 0;
    private bool dirty = false;

    private void Awake()
    {
        // Clamps the configured start index against max as it stands when Awake runs.
        currentIndex = midIndex <= max ? midIndex : max;
        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null)
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        // Raycasts stay blocked until Init finishes, so drags cannot reach a view that is not
        // built yet.
        canvasGroup.blocksRaycasts = false;
    }

    private void Start()
    {
        Init();
    }

    private void Update()
    {
        // Deferring the rebuild while moved is true keeps it from snapping cells into place in the
        // middle of a tween.
        if (dirty && !moved)
        {
            CalNewPos();
            dirty = false;
        }
    }

    public void Init()
    {
        RectTransform temp;
        for (int i = 0; i < max; i++)
        {
            GameObject go = GameObject.Instantiate(prefab) as GameObject;
            temp = go.transform as RectTransform;
            temp.SetParent(root, false);
            go.SetActive(true);
            transforms.Add(temp);
            visibleList.Add(i);
            if (i == currentIndex)
            {

                temp.localScale = midScale * Vector3.one;
            }
            else
            {
                temp.localScale = normalScale * Vector3.one;
            }
            // Cells are placed relative to the centre. For example, with space 800 and
            // currentIndex 2, cell 0 sits at x -1600 and cell 3 at 800.
            temp.anchoredPosition = new Vector2((i - currentIndex) * space, 0);
            if (OnCellCreated != null)
                OnCellCreated(i, temp);
        }
        minIndex = 0;
        maxIndex = max - 1;
        // Before any cell is hidden, visibleList holds 0 to max-1, so the list position and the
        // cell index coincide.
        currentListIndex = currentIndex;

        inited = true;
        canvasGroup.blocksRaycasts = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (inited)
        {
            xStart = eventData.position.x;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (inited && !moved)
        {
            xCurrent = eventData.position.x;
            // Only the offset from the drag start counts. While the finger stays more than 5
            // pixels away, each finished tween lets another move begin within the same drag.
            if (xCurrent - xStart >= 5)
            {
                Move(1);
            }
            else if (xCurrent - xStart <= -5)
            {
                Move(-1);

            }

        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (inited)
        {

        }
    }

    /// <summary>
    /// 移动方向：向右1，向左-1
    /// </summary>
    /// <param name="dir"></param>
    private void Move(int dir)
    {
        // Dragging right (dir 1) brings the left neighbour to the centre, so the list position
        // decreases. At either end of the list the move is refused.
        var tempIndex = currentListIndex - dir;
        if (tempIndex < 0 || tempIndex >= visibleList.Count)
        {
            return;
        }

        // Set before the tweens start. It is cleared only by the completion callback of the centre
        // cell's scale tween.
        moved = true;

        currentListIndex = tempIndex;

        currentIndex = visibleList[currentListIndex];
        int sz = visibleList.Count;
        int tempCell = 0;
        RectTransform temp;
        for (int i = 0; i < sz; i++)
        {
            tempCell = visibleList[i];
            temp = transforms[tempCell];
            // Positions come from the list slot, not the cell index, so hidden cells leave no gap.
            temp.DOAnchorPosX((i - currentListIndex) * space, moveTime).SetEase(Ease.Linear);
            if (tempCell == currentIndex)
            {
                if (OnValueChange != null)
                    OnValueChange(currentIndex, temp);

                temp.DOScale(midScale, moveTime).SetEase(Ease.Linear).OnComplete(() =>
                {
                    moved = false;
                });
            }
            else
            {
                temp.DOScale(normalScale, moveTime).SetEase(Ease.Linear);
            }
        }
    }

    /// <summary>
    /// 隐藏当前序号的Cell
    /// </summary>
    /// <param name="index"></param>
    public void HideCell(int index)
    {
        // The index refers to transforms, whose order after a rebuild is root's child order.
        RectTransform temp = transforms[index];
        if (temp.gameObject.activeSelf)
        {
            dirty = true;
            temp.gameObject.SetActive(false);
        }
    }

    public void ShowCell(int index)
    {
        var temp = transforms[index];
        if (!temp.gameObject.activeSelf)
        {
            dirty = true;
            temp.gameObject.SetActive(true);
        }
    }

    private void CalNewPos()
    {
        RectTransform temp;
        var count = root.childCount;
        visibleList.Clear();
        // Both lists are rebuilt from root's children, so their order follows sibling order.
        transforms.Clear();
        bool hasCenter = false;
        int visNum = 0;
        for (int i = 0; i < count; i++)
        {
            temp = root.GetChild(i) as RectTransform;
            transforms.Add(temp);
            if (temp.gameObject.activeSelf)
            {
                //默认当前当前显示第一个
                if (!hasCenter)
                {
                    hasCenter = true;
                    currentListIndex = 0;
                    // The first active child always becomes the centre. OnValueChange fires for it
                    // on every rebuild, even if it was already the centre.
                    currentIndex = i;
                    if (OnValueChange != null)
                        OnValueChange(currentIndex, temp);
                }
                visibleList.Add(i);
                if (i == currentIndex)
                {
                    temp.localScale = midScale * Vector3.one;
                }
                else
                {
                    temp.localScale = normalScale * Vector3.one;
                }
                // visNum counts only active cells, so positions are contiguous. With
                // currentListIndex 0, the centre sits at 0 and the next visible cell at space.
                temp.anchoredPosition = new Vector2((visNum - currentListIndex) * space, 0);
                visNum++;
            }
        }

        // With every cell hidden visibleList is empty and the bounds stay as they were.
        if (visibleList.Count > 0)
        {
            minIndex = visibleList[0];
            maxIndex = visibleList[visibleList.Count - 1];
        }
    }
}
