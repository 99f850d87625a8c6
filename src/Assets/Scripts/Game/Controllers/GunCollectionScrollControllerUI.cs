/*
 * Builds a paged gun collection inside a horizontal ScrollRect and snaps it to whole pages. Init
 * groups each level's collectible grades into pages of nine elements and pads each level's last
 * page with empty elements. The current position is read from the layout's anchored x offset as a
 * fractional page index. Both the buttons and drag release turn a target page into a clamped
 * normalized scroll value and tween to it with DOTween. Pointer and drag callbacks cancel the
 * tween and set the flags that Update uses to snap once a released drag slows down.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class GunCollectionScrollControllerUI : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IPointerDownHandler,
    IPointerUpHandler
{
    /// <summary>
    /// Duration in seconds of every snap and button scroll tween.
    /// </summary>
    [SerializeField] private float _scrollTime = 0.3f;

    /// <summary>
    /// Horizontal ScrollRect velocity below which a released drag stops coasting and snaps to the
    /// nearest page.
    /// </summary>
    [SerializeField] private float _cancelDragSpeed = 10f;

    [SerializeField] private GunCollectionElementUI _elementPrefab;
    [SerializeField] private PageGunsCollectionUI _pagePrefab;
    [SerializeField] private RectTransform _viewportTransform;
    [SerializeField] private HorizontalLayoutGroup _horizontalLayout;

    public int PagesCount => _scrollRect.content.childCount;

    /// <summary>
    /// One-based page number from the rounded fractional index, so an index of 2.4 gives page 3.
    /// </summary>
    public int CurrentPageNumber => Mathf.RoundToInt(GetCurrentPageIndex()) + 1;

    public PageGunsCollectionUI CurrentPage => GetIndexedPage(GetCurrentPageIndex());

    private ScrollRect _scrollRect;
    private Tweener _scrollTweener;
    /// <summary>
    /// Set when a drag ends and cleared when Update snaps or any tween starts; together with the
    /// pointer flag it delays snapping until the finger is up and the inertia has slowed.
    /// </summary>
    private bool _stopAfterGrag;
    private bool _pointerDown;

    void Awake()
    {
        _scrollRect = GetComponent<ScrollRect>();
        _scrollRect.onValueChanged.AddListener(OnScroll);
    }

    void Update()
    {
        // The flag is cleared before snapping, so the snap runs once for each drag.
        if (Math.Abs(_scrollRect.velocity.x) < _cancelDragSpeed && _stopAfterGrag && !_pointerDown)
        {
            _stopAfterGrag = false;

            var page = GetIndexedPage(GetCurrentPageIndex());
            // Clamping keeps the target within 0..1 even when the page's offset ratio falls
            // outside that range.
            var scroll = Mathf.Clamp01(GetScrollValue(page));
            ScrollTo(scroll, _scrollTime);
        }
    }

    public void Init()
    {
        // Stops any running tween so it cannot keep moving content that is being rebuilt.
        CancelScrollTo();

        _scrollRect.horizontalNormalizedPosition = 0;
        foreach (Transform child in _scrollRect.content)
        {
            Destroy(child.gameObject);
        }
        // Destroy only takes effect at the end of the frame, so the children are detached now so
        // that childCount and the page names count only the new pages.
        _scrollRect.content.DetachChildren();

        for (var level = 1; level <= GameSettings.Instance.GetLevelsCount(); level++)
        {
            PageGunsCollectionUI lastPageFromLevel = null;
            for (var grade = 1; grade <= GameSettings.Instance.GetTileMaxGrade(level); grade++)
            {
                var gradeInfo = GameSettings.Instance.GetTileGradeInfo(level, grade);
                // Grades without an open collection sprite get no element and take no slot.
                if (gradeInfo.SpriteCollectionOpen == null)
                {
                    continue;
                }

                // A new page starts for each level and whenever the current page already holds
                // nine elements; for example, 11 collectible grades fill one page with 9 and a
                // second page with 2.
                if (lastPageFromLevel == null ||
                    lastPageFromLevel.transform.childCount >= 9)
                {
                    lastPageFromLevel = Instantiate(_pagePrefab, _scrollRect.content);
                    lastPageFromLevel.Init(level);
                    lastPageFromLevel.name = $"Page_{_scrollRect.content.childCount}_Level_{level}";
                }

                // The third argument is true for grades at or below the player's top grade for
                // this level.
                var topGrade = GameApp.Instance.UserData.GetLevelTopGrade(level);
                Instantiate(_elementPrefab, lastPageFromLevel.transform).Init(level, grade, grade <= topGrade);
            }

            // Pads the level's last page to nine with empty elements, so in the example above the
            // second page gets 7.
            while (lastPageFromLevel.transform.childCount < 9)
            {
                Instantiate(_elementPrefab, lastPageFromLevel.transform).InitEmpty();
            }
        }
    }

    #region Public ButtonCallbacks

    public void ScrollLeftPressed()
    {
        var page = GetIndexedPage(GetCurrentPageIndex() - 1);
        var scroll = Mathf.Clamp01(GetScrollValue(page));
        ScrollTo(scroll, _scrollTime);
    }

    public void ScrollRightPressed()
    {
        var page = GetIndexedPage(GetCurrentPageIndex() + 1);
        var scroll = Mathf.Clamp01(GetScrollValue(page));
        ScrollTo(scroll, _scrollTime);
    }

    #endregion

    #region Private Methods

    private float GetCurrentPageIndex()
    {
        // Scrolled distance, taken from the absolute x offset of the layout's anchored position.
        var pos = Mathf.Abs(_horizontalLayout.GetComponent<RectTransform>().anchoredPosition.x);

        float index = 0;
        // Walks the pages from left to right, subtracting full page widths, and adds the remainder
        // divided by the width of the page it lands in; with pages 400 wide and an offset of 1000
        // the index is 1 + 1 + 200/400 = 2.5.
        for (var i = 0; i < _scrollRect.content.transform.childCount; i++)
        {
            var rect = _scrollRect.content.transform.GetChild(i).GetComponent<RectTransform>();
            if (pos - rect.rect.width > 0)
            {
                pos -= rect.rect.width;
                index += 1;
            }
            else
            {
                index += pos / rect.rect.width;
                break;
            }
        }

        return index;
    }

    private PageGunsCollectionUI GetIndexedPage(float floatIndex)
    {
        var count = _scrollRect.content.transform.childCount;
        // Rounds to the nearest page and clamps the result into 0..count-1, so the left and right
        // buttons stop at the first and last pages.
        var index = Mathf.RoundToInt(floatIndex);
        if (index < 0)
        {
            index = 0;
        }

        if (index >= count)
        {
            index = count - 1;
        }

        return _scrollRect.content.GetChild(index).gameObject.GetComponent<PageGunsCollectionUI>();
    }

    private float GetScrollValue(PageGunsCollectionUI page)
    {
        var rect = _horizontalLayout.GetComponent<RectTransform>();
        var pageRect = page.GetComponent<RectTransform>();
        // Divides the page's x position by the scrollable range, which is layout width minus one
        // page width; with pages 400 wide in a 1200-wide layout, a page at x 800 gives 800/800 =
        // 1.
        return pageRect.anchoredPosition.x / (rect.rect.width - pageRect.rect.width);
    }

    private Tweener ScrollTo(float scrollTo, float duration)
    {
        CancelScrollTo();

        // Clearing the drag-end flag keeps Update from starting a second snap on top of this
        // tween.
        _stopAfterGrag = false;
        _scrollTweener = DOTween.To(() => _scrollRect.horizontalNormalizedPosition,
            (v) => _scrollRect.horizontalNormalizedPosition = v, scrollTo, duration);
        // Dropping the reference on completion lets CancelScrollTo skip a tween that has already
        // finished.
        _scrollTweener.onComplete = () => _scrollTweener = null;
        return _scrollTweener;
    }

    private void CancelScrollTo()
    {
        if (_scrollTweener != null)
        {
            _scrollTweener.Kill();
            _scrollTweener = null;
        }
    }

    #endregion




    #region Callbacks

    private void OnScroll(Vector2 arg0)
    {
    }

    #endregion


    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        Debug.Log("Begin Drag");
        // A new drag takes over from any running tween.
        CancelScrollTo();
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        Debug.Log("End Drag");
        // Only marks the drag as ended; Update performs the snap once speed and pointer state
        // allow.
        _stopAfterGrag = true;
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("OnPointerDown");
        // Touching the view stops a running tween and holds off the post-drag snap until
        // OnPointerUp.
        CancelScrollTo();
        _pointerDown = true;
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        Debug.Log("OnPointerUp");
        _pointerDown = false;
    }
}
