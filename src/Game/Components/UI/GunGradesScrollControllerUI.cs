/*
 * Drives a horizontal strip of gun grade elements. It rebuilds the strip on each game start, snaps
 * the scroll position to whole elements after drags and button presses, and scrolls to a grade
 * before opening its gun when a top grade message arrives. GetScrollValue converts an element
 * index to the ScrollRect's normalized horizontal value, and GetCurrentElementIndex converts back;
 * both rely on the per-element step measured in Awake. Every programmatic move goes through
 * ScrollTo, which keeps at most one DOTween tweener in _scrollTweener. Dragging kills that
 * tweener, and ending a drag sets _stopAfterGrag so Update snaps once the swipe slows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using DG.Tweening;

[RequireComponent(typeof(ScrollRect))]
public class GunGradesScrollControllerUI : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	[SerializeField] float _scrollTime = 0.3f;
	/// <summary>
	/// Horizontal velocity below which, after a drag ends, Update snaps to the nearest element.
	/// </summary>
	[SerializeField] float _cancelDragSpeed = 10f;
	[SerializeField] GunGradeElementUI		_elementPrefab;
	[SerializeField] HorizontalLayoutGroup	_horizontalLayout;
	[SerializeField] RectTransform			_viewportTransform;
	[SerializeField] RectTransform			_contentTransform;

	float _elementWidth;
	ScrollRect _scrollRect;
	Tweener _scrollTweener;
	/// <summary>
	/// Set when a drag ends and cleared by Update or by any ScrollTo call, so the snap happens once
	/// per drag.
	/// </summary>
	bool _stopAfterGrag;

	/// <summary>
	/// Elements currently overlapping the viewport, so the scroll sound plays only when an element
	/// enters view, not on every scroll event.
	/// </summary>
	private List<GunGradeElementUI> _visible = new List<GunGradeElementUI>();

	public bool ScrollToGrade(int grade, Action complete = null)
	{
		var element = GetGradeElement(grade);
		if (element == null)
		{
			Debug.LogErrorFormat("Grade {0} not found!", grade);
			return false;
		}

		var scrollValue = Mathf.Clamp01(GetScrollValue(element));
		ScrollTo(scrollValue, _scrollTime)
			.onComplete += () => {
				if (complete != null)
					complete();
			};
		return true;
	}

	public Coroutine OpenGrade(int level, int grade)
	{
		return StartCoroutine(OpenGradeCoroutine(level, grade));
	}

	public void ScrollLeftPressed()
	{
		// The index is rounded and clamped in GetIndexedElement, so pressing at either end leaves
		// the strip on the first or last element.
		var current = GetIndexedElement(GetCurrentElementIndex() - 1);

		var scrollValue = Mathf.Clamp01(GetScrollValue(current));
		ScrollTo(scrollValue, _scrollTime);
	}

	public void ScrollRightPressed()
	{
		var current = GetIndexedElement(GetCurrentElementIndex() + 1);

		var scrollValue = Mathf.Clamp01(GetScrollValue(current));
		ScrollTo(scrollValue, _scrollTime);
	}

	//--------------------------------------------------------------------
	void Awake()
	{
		_scrollRect = GetComponent<ScrollRect>();
		_scrollRect.onValueChanged.AddListener(OnScroll);

		var rect = _elementPrefab.GetComponent<RectTransform>();
		// Step between element starts, prefab width plus layout spacing, e.g. 180 + 20 = 200.
		_elementWidth = rect.rect.width + _horizontalLayout.spacing;

		MessagesSystem.AddListener<TopGradeMessage>(OnTopGrade);
		MessagesSystem.AddListener<GameStartMessage>(OnGameStart);
	}

	void OnDestroy()
    {
		_scrollRect.onValueChanged.RemoveListener(OnScroll);
		MessagesSystem.RemoveListener<TopGradeMessage>(OnTopGrade);
		MessagesSystem.RemoveListener<GameStartMessage>(OnGameStart);

	}
	// Update is called once per frame
	void Update()
	{
		// Snaps once after a drag, when the inertia has slowed below the threshold, to whichever
		// element the rounded index points at.
		if (Math.Abs(_scrollRect.velocity.x) < _cancelDragSpeed   && _stopAfterGrag)
		{
			_stopAfterGrag = false;
			var current = GetCurrentElement();
			var scrollValue = Mathf.Clamp01(GetScrollValue(current));
			ScrollTo(scrollValue, _scrollTime);
		}
	}

	GunGradeElementUI GetGradeElement(int grade)
	{
		return _scrollRect.content.GetComponentsInChildren<GunGradeElementUI>().FirstOrDefault(g => g.Grade == grade);
	}

	IEnumerator OpenGradeCoroutine(int level, int grade)
	{	
		var manager = GameSettings.Instance;
		var info = manager.GetTileGradeInfo(level, grade);

		var element = GetGradeElement(grade);
		if (element == null)
			yield break;

		var nextstep = false;
		// The callback sets nextstep when the tween completes, which also happens if a later
		// ScrollTo or a drag kills it with completion.
		if (ScrollToGrade(grade, () => nextstep = true))
		{
			while (!nextstep)
				yield return null;
		}	
		else
			yield break;

		yield return element.OpenGun(info.Type != TileGradeType.Gun);
	}

	void OnTopGrade(object sender, TopGradeMessage msg)
	{
		OpenGrade(msg.Level, msg.TopGrade);
	}

	void OnGameStart(object sender, GameStartMessage msg)
	{
		CancelScrollTo();
		_scrollRect.horizontalNormalizedPosition = 0;
		_visible.Clear();

		// Destroy only takes effect at the end of the frame, so DetachChildren below removes the
		// old elements from content right away and the rebuild and later lookups see only new
		// ones.
		foreach (Transform item in _scrollRect.content)
		{
			Destroy(item.gameObject);
		}
		_scrollRect.content.DetachChildren();

		var manager = GameSettings.Instance;
		var topGrade = msg.Game.Board.GetTopGrade();
		var level = msg.Game.TilesLevel;
		var maxGrade = manager.GetTileMaxGrade(level);

		// Starts at grade 3 and skips grades without a sprite; grades up to the board's current
		// top grade are created open.
		for (int grade = 3; grade <= maxGrade; ++grade)
		{
			var info = manager.GetTileGradeInfo(level, grade);
			if (info.Sprite == null)
				continue;

			var item = Instantiate(_elementPrefab, _scrollRect.content);
			item.Init(level, grade, grade <= topGrade);
		}

		CheckVisibleElements();
	}


	Tweener ScrollTo(float scrollTo, float duration)
	{
		CancelScrollTo();

		_stopAfterGrag = false;
		_scrollTweener = DOTween.To(() => _scrollRect.horizontalNormalizedPosition, v => _scrollRect.horizontalNormalizedPosition = v, scrollTo, duration);
		// Clearing the field on completion lets CancelScrollTo ignore a finished tween.
		_scrollTweener.onComplete = () => _scrollTweener = null;
		return _scrollTweener;
	}

	void CancelScrollTo()
	{
		if (_scrollTweener != null)
		{
			// Kill(true) completes the tween first, jumping to its target value and running its
			// completion callbacks.
			_scrollTweener.Kill(true);
			_scrollTweener = null;
		}
	}


	float GetCurrentElementIndex()
	{
		var elements = _scrollRect.content.GetComponentsInChildren<GunGradeElementUI>();
		var pos = _scrollRect.horizontalNormalizedPosition;
		// Inverse of GetScrollValue: with a step of 200, five elements, a 600-wide viewport and no
		// right padding the scrollable span is 400, so position 0.5 gives index 1.0.
		return (_elementWidth * elements.Length - _viewportTransform.rect.width + _horizontalLayout.padding.right) * pos / _elementWidth;
	}

	GunGradeElementUI GetCurrentElement()
	{
		return GetIndexedElement(GetCurrentElementIndex());
	}

	GunGradeElementUI GetIndexedElement(float floatIndex)
	{
		var elements = _scrollRect.content.GetComponentsInChildren<GunGradeElementUI>();
		var i = Mathf.RoundToInt(floatIndex);
		if (i < 0) i = 0;
		if (i >= elements.Length) i = elements.Length - 1;
		return elements[i];
	}

	float GetScrollValue(GunGradeElementUI element)
	{
		var elements = _scrollRect.content.GetComponentsInChildren<GunGradeElementUI>();
		var index = Array.IndexOf(elements, element);
		float w = _elementWidth * elements.Length - _viewportTransform.rect.width + _horizontalLayout.padding.right;
		// Element's left edge over the scrollable span; with the numbers above index 1 gives 0.5
		// and index 3 gives 1.5, which callers clamp to 1.
		return _elementWidth * index / w;
	}

	void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
		CancelScrollTo();
	}

	void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
		_stopAfterGrag = true;
	}

	void OnScroll(Vector2 scroll)
	{
		CheckVisibleElements();
	}

	void CheckVisibleElements()
	{
		var viewPortRect = _scrollRect.viewport.GetWorldRect();

		var elements = GetComponentsInChildren<GunGradeElementUI>();
		foreach (var element in elements)
		{
			var elementRect =  ((RectTransform)element.transform).GetWorldRect();

			if (viewPortRect.Overlaps(elementRect))
			{
				if (!_visible.Contains(element))
				{
					_visible.Add(element);
					OnBecomeVisible(element);
				}
			}
			else
			{
				// Dropping an element that left view lets it play the sound again when it comes
				// back.
				if (_visible.Contains(element))
				{
					_visible.Remove(element);
				}
			}
		}
	}

	void OnBecomeVisible(GunGradeElementUI element)
	{
		SoundController.Instance.Play(SoundId.GradesScroll);
	}
}
