// Stand-in for Unity's UnityEngine.UI layout (Unity can't run here): RectOffset, CanvasScaler, HorizontalLayoutGroup.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField] private int m_Left;
        [SerializeField] private int m_Right;
        [SerializeField] private int m_Top;
        [SerializeField] private int m_Bottom;

        public RectOffset() { }

        public int left { get { return m_Left; } set { m_Left = value; } }
        public int right { get { return m_Right; } set { m_Right = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
    }

    public class CanvasScaler : MonoBehaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800, 600);

        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
    }

    // Lays its active children out in a row, left to right from padding.left, spacing apart, each keeping its own size
    // (sizeDelta), top-aligned below padding.top, and sizes its own RectTransform's width to the row (padding included). It does so each frame
    // (LateUpdate) and whenever a ScrollRect reads or moves it as its content.
    public class HorizontalLayoutGroup : MonoBehaviour
    {
        [SerializeField] private RectOffset m_Padding = new RectOffset();
        [SerializeField] private float m_Spacing;

        public RectOffset padding { get { return m_Padding ?? (m_Padding = new RectOffset()); } set { m_Padding = value; } }

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        private void LateUpdate()
        {
            Rebuild();
        }

        internal void Rebuild()
        {
            var rt = (RectTransform)transform;
            var children = new List<RectTransform>();
            var width = (float)(padding.left + padding.right);
            for (var i = 0; i < rt.childCount; i++)
            {
                var child = rt.GetChild(i) as RectTransform;
                if (child == null || !child.gameObject.activeSelf)
                    continue;
                width += (children.Count > 0 ? m_Spacing : 0) + child.sizeDelta.x;
                children.Add(child);
            }
            var size = new Vector2(width, rt.sizeDelta.y);
            rt.sizeDelta = size;
            // Each child's left edge at x from this rect's left edge, its top edge padding.top below this rect's top
            // (anchoredPosition being relative to this rect's pivot, each child's own pivot taken into account).
            var x = padding.left - rt.pivot.x * size.x;
            var top = (1 - rt.pivot.y) * size.y - padding.top;
            foreach (var child in children)
            {
                var childSize = child.sizeDelta;
                child.anchoredPosition = new Vector2(x + child.pivot.x * childSize.x, top - (1 - child.pivot.y) * childSize.y);
                x += childSize.x + m_Spacing;
            }
        }

        internal static void RebuildOn(RectTransform rt)
        {
            if (rt == null)
                return;
            var layout = rt.GetComponent<HorizontalLayoutGroup>();
            if (layout != null)
                layout.Rebuild();
        }
    }
}
