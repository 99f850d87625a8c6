/*
 * Turns touch or left-mouse input into one Touch per frame and into Gesture events. At runtime
 * load it registers Tick with the dispatcher; each tick reads GetTouch and passes the result to
 * ProcessGesture, which tracks a press from Began to Ended in static fields and raises Gesture on
 * release, as a Swipe if any Moved phase came between.
 */
using System;
using UnityEngine;

public static class InputWrapper
{
    public const int MouseTouchId = -1;
    /// <summary>
    /// Kept between frames so each mouse frame can compute its delta from the previous position.
    /// </summary>
    private static Touch _mouseTouch;
    private static bool _touchBegan;
    private static DateTime _touchBeganTime;
    private static bool _movedFlag;
    private static Vector2 _startTouch;
    private static int _frame;

    public static event Action<Gesture> Gesture;

    public static Touch? GetTouch()
    {
        Touch? touched = null;
        // Real touches take priority, and only the first finger is used.
        if (Input.touchSupported && Input.touchCount > 0)
        {
            touched = Input.GetTouch(0);
        }
        else if (Input.mousePresent)
        {
            // Updates mouse state once per frame, so repeated calls in one frame return the same
            // touch instead of a zero delta.
            if (_frame != Time.frameCount)
            {
                _frame = Time.frameCount;
                if (Input.GetMouseButtonDown(0))
                {
                    _mouseTouch.fingerId = MouseTouchId;
                    _mouseTouch.phase = TouchPhase.Began;
                    _mouseTouch.deltaPosition = new Vector2(0f, 0f);
                    _mouseTouch.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    _mouseTouch.fingerId = MouseTouchId;
                    _mouseTouch.phase = TouchPhase.Ended;
                    var newPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                    _mouseTouch.deltaPosition = newPosition - _mouseTouch.position;
                    _mouseTouch.position = newPosition;
                }
                else if (Input.GetMouseButton(0))
                {
                    _mouseTouch.fingerId = MouseTouchId;
                    _mouseTouch.phase = TouchPhase.Moved;
                    var newPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                    _mouseTouch.deltaPosition = newPosition - _mouseTouch.position;
                    _mouseTouch.position = newPosition;
                    // A held but unmoved button becomes Stationary, which ProcessGesture ignores,
                    // so it doesn't turn a tap into a swipe.
                    if (_mouseTouch.deltaPosition == Vector2.zero)
                    {
                        _mouseTouch.phase = TouchPhase.Stationary;
                    }
                }
                else
                {
                    // A default Touch has fingerId 0, not MouseTouchId, so the check below returns
                    // null when no button is held.
                    _mouseTouch = default(Touch);
                }
            }

            if (_mouseTouch.fingerId == MouseTouchId)
            {
                touched = _mouseTouch;
            }
        }

        return touched;
    }

    public static void CancelGesture()
    {
        // The current press will then raise no gesture when it ends, and later Moved phases are
        // ignored until a new Began.
        _touchBegan = false;
        _movedFlag = false;
    }

    [RuntimeInitializeOnLoadMethod]
    private static void OnRuntimeLoad()
    {
        Dispatcher.Instance.StartTick(Tick);
    }

    private static void Tick()
    {
        var t = GetTouch();
        if (t == null) return;
        ProcessGesture(t.Value);
    }
    
    private static void ProcessGesture(Touch touch)
    {
        switch (touch.phase)
        {
            case TouchPhase.Began:
                _touchBegan = true;
                _touchBeganTime = DateTime.Now;
                _movedFlag = false;
                _startTouch = touch.position;
                break;
            case TouchPhase.Moved:
                if (_touchBegan) _movedFlag = true;
                break;
            case TouchPhase.Ended:
            {
                if (_touchBegan)
                {
                    // Example: pressed at (100,100), moved, released at (400,120) gives a Swipe
                    // with delta (300,20) and the held duration.
                    var gesture = new Gesture(
                        _movedFlag ? GestureType.Swipe : GestureType.Simple, DateTime.Now - _touchBeganTime,
                        touch.position - _startTouch);
                    _touchBegan = false;
                    _touchBeganTime = DateTime.MinValue;
                    OnGesture(gesture);
                }

                break;
            }
        }
    }

    private static void OnGesture(Gesture gesture)
    {
        Gesture?.Invoke(gesture);
    }
}
