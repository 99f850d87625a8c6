// Stand-in for Unity's UnityEngine.EventSystems (Unity can't run here): EventSystem.current and RaycastAll over the UI
// graphics, PointerEventData, RaycastResult and the pointer/drag handler interfaces. There is no input module: nothing
// sends pointer or drag events to the handlers; the game reads Input and calls RaycastAll itself.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }

    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();

        // The first enabled EventSystem of the scene (Unity's rule), or null.
        public static EventSystem current
        {
            get
            {
                _systems.RemoveAll(s => s == null);
                return _systems.Count > 0 ? _systems[0] : null;
            }
        }

        private void OnEnable()
        {
            _systems.Add(this);
        }

        private void OnDisable()
        {
            _systems.Remove(this);
        }

        // Every Graphic that is active in the hierarchy, enabled and a raycast target, whose RectTransform's world rect
        // holds the point; topmost first: the one drawn last (later in a depth-first walk of the hierarchy) comes first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var point = eventData.position;
            var corners = new Vector3[4];
            var hits = new List<Graphic>();
            // The scene's roots in creation order, each walked depth first (a parent is drawn before its children).
            foreach (var obj in Object.Live.ToArray())
            {
                if (obj is GameObject go && go && go.transform.parent == null && go.activeInHierarchy)
                    Collect(go.transform, point, corners, hits);
            }
            for (var i = hits.Count - 1; i >= 0; i--)
                raycastResults.Add(new RaycastResult { gameObject = hits[i].gameObject });
        }

        private static void Collect(Transform node, Vector2 point, Vector3[] corners, List<Graphic> hits)
        {
            if (!node.gameObject.activeSelf)
                return;
            foreach (var graphic in node.GetComponents<Graphic>())
            {
                if (!graphic.enabled || !graphic.raycastTarget)
                    continue;
                graphic.rectTransform.GetWorldCorners(corners);
                float minX = corners[0].x, maxX = corners[0].x, minY = corners[0].y, maxY = corners[0].y;
                for (var c = 1; c < 4; c++)
                {
                    minX = Mathf.Min(minX, corners[c].x); maxX = Mathf.Max(maxX, corners[c].x);
                    minY = Mathf.Min(minY, corners[c].y); maxY = Mathf.Max(maxY, corners[c].y);
                }
                if (point.x >= minX && point.x <= maxX && point.y >= minY && point.y <= maxY)
                    hits.Add(graphic);
            }
            for (var i = 0; i < node.childCount; i++)
                Collect(node.GetChild(i), point, corners, hits);
        }
    }
}
