/*
 * Runs a horizontal carousel over the children of root, with one item centred at full size and the
 * others placed 800 units apart at 0.85 scale. Drags past a 5-unit threshold, or the left and
 * right buttons, call Move, which tweens every child to its new place, syncs the toggle group and
 * shows or hides the edge buttons. The moved flag blocks further drags until the move finishes.
 * The canvas stays invisible until Init fades it in.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;


public class EquipScrollView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private ShopToggleGroup toggleGroup;
    [SerializeField]
    private RectTransform root;
    private List<RectTransform> transforms = new List<RectTransform>();
    private CanvasGroup canvasGroup;
    private bool inited;
    private bool moved;
    private float xStart;
    private float xCurrent;
    private int currentIndex;
    [SerializeField]
    private GameObject LeftBtn;
    [SerializeField]
    private GameObject RightBtn;

    /// <summary>
    /// Hides the view from the first frame; Init fades alpha back to 1 over 0.5 s.
    /// </summary>
    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
    }

    private void Start()
    {
        Init();
    }

    private void Update()
    {
        
    }

    public void Init()
    {
        // Each child's x is its distance from currentIndex times 800, so with currentIndex 0 and
        // three children the x values are 0, 800 and 1600.
        for (int i = 0, iMax = root.childCount; i < iMax; i++)
        {
            var transform = root.GetChild(i) as RectTransform;
            transforms.Add(transform);
            if (i == currentIndex)
            {
                transform.localScale = Vector3.one;
            }
            else
            {
                transform.localScale = new Vector3(0.85f,0.85f,0.85f);
            }

            transform.anchoredPosition = new Vector2((i - currentIndex) * 800, -263);
        }
        toggleGroup.gameObject.SetActive(true);
        toggleGroup.RefreshToggle(0);
        inited = true;
        canvasGroup.DOFade(1, 0.5f).SetEase(Ease.OutSine);
        canvasGroup.blocksRaycasts = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!inited)
        {
            return;
        }
        xStart = eventData.position.x;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!inited)
        {
            return;
        }

        // moved stays true from a successful Move until the new centre item's scale tween
        // completes.
        if (moved)
        {
            return;
        }
        xCurrent = eventData.position.x;
        // xStart is set only when a drag begins, so a drag held past the threshold can step again
        // once the tween ends. A rightward drag passes 1, which selects the previous index.
        if (xCurrent - xStart >= 5)
        {
            Move(1);
        }
        else if (xCurrent - xStart <= -5)
        {
            Move(-1);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!inited)
        {
            return;
        }
    }

    private void Move(int dir)
    {
        // dir is subtracted, so from index 2, dir 1 gives 1 and dir -1 gives 3. An index outside
        // the list returns before any state changes, leaving moved false.
        var tempIndex = currentIndex - dir;
        if (tempIndex < 0 || tempIndex >= transforms.Count)
        {
            return;
        }

        moved = true;
        currentIndex = tempIndex;
        for (int i = 0, iMax = transforms.Count; i < iMax; i++)
        {
            transforms[i].DOAnchorPosX((i - currentIndex) * 800, 0.3f).SetEase(Ease.OutSine);
            if (i == currentIndex)
            {
                // Only the centre item's tween has a completion callback, which syncs the toggle
                // and releases the drag lock.
                transforms[i].DOScale(1,0.3f).SetEase(Ease.OutSine).OnComplete(()=>
                {
                    toggleGroup.RefreshToggle(currentIndex);
                    moved = false;
                });
            }
            else
            {
                transforms[i].DOScale(0.85f, 0.3f).SetEase(Ease.OutSine); 

            }
        }

        // The left button is hidden on the first item and the right button on the last.
        if (currentIndex == 0)
        {
            LeftBtn.SetActive(false);
            RightBtn.SetActive(true);
        }
        else if(tempIndex == transforms.Count-1)
        {
            LeftBtn.SetActive(true);
            RightBtn.SetActive(false);

        }
        else
        {
            LeftBtn.SetActive(true);
            RightBtn.SetActive(true);
        }
    }

    public void OnClickLeft()
    {
        Move(1);
    }

    public void OnClickRight()
    {
        Move(-1);
    }
}
