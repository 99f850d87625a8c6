/*
 * Turns touch or mouse input into game actions. A press on empty space or on an object tagged
 * _touchTag starts a gesture and may select a tile under it. A drag longer than
 * _minScreenDistanceCM then triggers one turn in its dominant direction. Input is ignored in
 * tutorial mode.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchInputController : MonoBehaviour
{
    /// <summary>
    /// Mouse touch id
    /// </summary>
    public const int MouseTouchId = -1;

    [SerializeField]
    private float _minScreenDistanceCM = 0.5f;
    [SerializeField]
    private string _touchTag = "Game";

    private Touch _mouseTouch;

    private Vector2 _startTouch;
    /// <summary>
    /// Set from Game.Turn's result, so a rejected turn lets the same drag try again; it is cleared
    /// when the touch ends.
    /// </summary>
    private bool _madeTurn;
    private bool _touchBegan;

    private void Start()
    {
    }

    private void Update()
    {
        var touch = InputWrapper.GetTouch();
        if (!touch.HasValue)
        {
            return;
        }

        if (!Game.Instance.TutorialMode)
        {
            HandleTouch(touch.Value);
        }
        else
        {
            // Resets the gesture flags in tutorial mode so a drag begun there cannot finish as a
            // turn later.
            _madeTurn = false;
            _touchBegan = false;
        }
    }

    private void HandleTouch(Touch touch)
    {
        switch (touch.phase)
        {
            case TouchPhase.Began:
                var pointerData = new PointerEventData(EventSystem.current);
                pointerData.position = touch.position;

                var raycastResults = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointerData, raycastResults);
                
                // Only the topmost raycast hit decides, so a press on other UI does not start a
                // gesture.
                if (raycastResults.Count == 0 || raycastResults.First().gameObject.tag == _touchTag)
                {
                    _touchBegan = true;
                    _startTouch = touch.position;
                }

                foreach (var result in raycastResults)
                {
                    var tile = result.gameObject.GetComponent<Tile>();
                    // The first hit carrying a Tile is selected, and a later drag on this same
                    // touch can still make a turn.
                    if (tile != null && _touchBegan)
                    {
                        Game.Instance.SelectTile(tile);
                        return;
                    }
                }
                break;

            case TouchPhase.Moved:
                if (_touchBegan)
                {
                    var delta = touch.position - _startTouch;
                    // Pixels divided by dots per inch give inches, and times 2.54 gives
                    // centimetres; 100 px at 200 dpi is 1.27 cm.
                    var dist = (delta.magnitude / Screen.dpi) * 2.54f;

                    if (dist > _minScreenDistanceCM && !_madeTurn)
                    {
                        TurnType turnType;
                        // The larger axis wins, and a tie goes vertical, so a delta of (30,30)
                        // gives Up.
                        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                        {
                            turnType = delta.x > 0 ? TurnType.Right : TurnType.Left;
                        }
                        else
                        {
                            turnType = delta.y > 0 ? TurnType.Up : TurnType.Down;
                        }
                        _madeTurn = Game.Instance.Turn(turnType);
                    }
                }
                break;

            case TouchPhase.Ended:
                _madeTurn = false;
                _touchBegan = false;
                break;
        }
    }
}
