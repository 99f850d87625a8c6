// Stand-in for Unity's UnityEngine.UI.ScrollRect (Unity can't run here): horizontalNormalizedPosition moves the content
// across the width it exceeds the viewport by, from left edges aligned (0) to right edges aligned (1), and reads it back;
// onValueChanged fires in LateUpdate when the content has moved. Nothing drags it here, so velocity stays
// what it is set to (zero).
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        private ScrollRectEvent m_OnValueChanged;
        private Vector2 _prevPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }

        public Vector2 velocity { get; set; }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); }
            set { m_OnValueChanged = value; }
        }

        // As in Unity, measured on the world rects: 0 when the content's left edge is at the viewport's, 1 when its right
        // edge is; setting it moves content.anchoredPosition.x. With the content's and the viewport's pivots on their left
        // edges (x 0) and the content a child of the viewport, anchoredPosition.x = -value * (content width - viewport width).
        public float horizontalNormalizedPosition
        {
            get
            {
                if (m_Content == null)
                    return 0;
                Edges(out var viewLeft, out var contentLeft, out var excess);
                return excess <= 0 ? 0 : (viewLeft - contentLeft) / excess;
            }
            set
            {
                if (m_Content == null)
                    return;
                Edges(out var viewLeft, out var contentLeft, out var excess);
                var delta = viewLeft - value * excess - contentLeft;
                var scale = m_Content.parent != null ? m_Content.parent.lossyScale.x : 1;
                if (scale == 0)
                    return;
                var position = m_Content.anchoredPosition;
                m_Content.anchoredPosition = new Vector2(position.x + delta / scale, position.y);
            }
        }

        // World left edges of the viewport (this object's rect when there is none) and of the laid-out content, and the
        // width by which the content is wider than the viewport.
        private void Edges(out float viewLeft, out float contentLeft, out float excess)
        {
            HorizontalLayoutGroup.RebuildOn(m_Content);
            var view = m_Viewport != null ? m_Viewport : (RectTransform)transform;
            var corners = new Vector3[4];
            view.GetWorldCorners(corners);
            viewLeft = corners[0].x;
            var viewWidth = corners[2].x - corners[0].x;
            m_Content.GetWorldCorners(corners);
            contentLeft = corners[0].x;
            excess = corners[2].x - corners[0].x - viewWidth;
        }

        private void LateUpdate()
        {
            if (m_Content == null)
                return;
            var position = m_Content.anchoredPosition;
            if (position != _prevPosition)
            {
                _prevPosition = position;
                onValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, 0));
            }
        }
    }
}
