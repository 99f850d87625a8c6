// Stand-in for Unity's Transform and RectTransform (Unity can't run here): a 2D hierarchy of translation and scale, world units = screen pixels.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        Vector3 _localPosition;
        Vector3 _localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent) return;
            for (var p = parent; p != null; p = p._parent)
                if (p == this) { Debug.LogError("Cannot make a transform a child of itself"); return; }
            var pos = position;
            var scale = lossyScale;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                var ps = parent != null ? parent.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Lifecycle.Refresh(_gameObject);
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void SetSiblingIndex(int index)
        {
            // A root transform is left in place in this stub; Unity reorders root objects in the
            // scene.
            if (_parent == null) return;
            var list = _parent._children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void DetachChildren()
        {
            foreach (var child in _children.ToArray()) child.SetParent(null);
        }

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }

        public Vector3 lossyScale
        {
            get
            {
                var s = _localScale;
                if (_parent == null) return s;
                var p = _parent.lossyScale;
                return new Vector3(s.x * p.x, s.y * p.y, s.z * p.z);
            }
        }

        public Vector3 position
        {
            get => TransformPoint(Vector3.zero);
            set
            {
                if (_parent == null) { _localPosition = value; return; }
                var d = value - _parent.position;
                var s = _parent.lossyScale;
                _localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        // Local point -> world point (translation and scale only; rotation is not modelled).
        public Vector3 TransformPoint(Vector3 p)
        {
            for (var t = this; t != null; t = t._parent)
                p = new Vector3(p.x * t._localScale.x, p.y * t._localScale.y, p.z * t._localScale.z) + t._localPosition;
            return p;
        }

        internal void CopyFrom(Transform src)
        {
            _localPosition = src._localPosition;
            _localScale = src._localScale;
        }
    }

    // Anchors are the parent's centre: anchoredPosition is localPosition's x, y; rect is centred on the pivot.
    public sealed class RectTransform : Transform
    {
        Vector2 _sizeDelta = new Vector2(100, 100);
        Vector2 _pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-_pivot.x * _sizeDelta.x, -_pivot.y * _sizeDelta.y, _sizeDelta.x, _sizeDelta.y);

        // bottom-left, top-left, top-right, bottom-right in world space.
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }

        internal void CopyFrom(RectTransform src)
        {
            base.CopyFrom(src);
            _sizeDelta = src._sizeDelta;
            _pivot = src._pivot;
        }
    }
}
