// Stand-in for Unity's Transform and RectTransform (hierarchy, world/local space, rect layout relation), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        internal Vector3 _lp;
        internal Quaternion _lr = Quaternion.identity;
        internal Vector3 _ls = Vector3.one;

        internal Transform() { }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public virtual Vector3 localPosition { get => _lp; set => _lp = value; }
        public Vector3 localScale { get => _ls; set => _ls = value; }
        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent is null ? _lr : _parent.rotation * _lr;
            set => _lr = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;
        internal Vector3 lossyScale => _parent is null ? _ls : Vector3.Scale(_parent.lossyScale, _ls);

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + _lr * Vector3.Scale(_ls, p);
            return _parent is null ? v : _parent.TransformPoint(v);
        }
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(_lr) * ((_parent is null ? p : _parent.InverseTransformPoint(p)) - localPosition);
            return new Vector3(Div(v.x, _ls.x), Div(v.y, _ls.y), Div(v.z, _ls.z));
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;

        public void Translate(Vector3 translation) => position += rotation * translation;
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, _parent)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            Vector2 oldSize = this is RectTransform rt ? rt.rect.size : default;
            bool was = _go.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            if (worldPositionStays)
            {
                rotation = wr;
                Vector3 ps = parent is null ? Vector3.one : parent.lossyScale;
                _ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
                position = wp;
            }
            if (this is RectTransform r) Host.DimensionsChanged(r, oldSize);
            if (was != _go.activeInHierarchy) Host.Activate(_go, !was);
        }

        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t._children.Find(c => c._go._name == part);
                if (t is null) return null;
            }
            return t;
        }
        public IEnumerator GetEnumerator() { for (int i = 0; i < _children.Count; i++) yield return _children[i]; }
        public void SetSiblingIndex(int index)
        {
            // A transform with no parent keeps its place in this stub. In Unity, the index orders
            // it among the scene's root objects.
            if (_parent is null) return;
            _parent._children.Remove(this);
            _parent._children.Insert(Math.Clamp(index, 0, _parent._children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        internal virtual void CopyTo(Transform t) { t._lp = _lp; t._lr = _lr; t._ls = _ls; }

        internal static Transform Add(GameObject go, Type type)
        {
            Transform old = go._transform;
            if (old is object && (type == typeof(Transform) || old is RectTransform)) return old;
            Transform t = type == typeof(RectTransform) ? new RectTransform() : new Transform();
            t._go = go;
            go._transform = t;
            if (old is null) { go.components.Insert(0, t); return t; }
            go.components[go.components.IndexOf(old)] = t;
            t._parent = old._parent;
            if (t._parent is object) t._parent._children[t._parent._children.IndexOf(old)] = t;
            t._children = old._children;
            foreach (var c in t._children) c._parent = t;
            t._lr = old._lr; t._ls = old._ls;
            t.localPosition = old._lp;
            old.destroyed = true;
            return t;
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f);
        Vector2 _anchored, _sizeDelta = new Vector2(100, 100);

        internal RectTransform() { }

        Rect ParentRect => _parent is RectTransform p ? p.rect : default;
        public Rect rect
        {
            get
            {
                Rect p = ParentRect;
                Vector2 s = Vector2.Scale(_anchorMax - _anchorMin, p.size) + _sizeDelta;
                return new Rect(-_pivot.x * s.x, -_pivot.y * s.y, s.x, s.y);
            }
        }
        Vector2 Anchor => _anchorMin + Vector2.Scale(_anchorMax - _anchorMin, _pivot);

        public Vector2 anchorMin { get => _anchorMin; set { var o = rect.size; _anchorMin = value; Host.DimensionsChanged(this, o); } }
        public Vector2 anchorMax { get => _anchorMax; set { var o = rect.size; _anchorMax = value; Host.DimensionsChanged(this, o); } }
        public Vector2 sizeDelta { get => _sizeDelta; set { var o = rect.size; _sizeDelta = value; Host.DimensionsChanged(this, o); } }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }

        public Vector2 offsetMin
        {
            get => _anchored - Vector2.Scale(_sizeDelta, _pivot);
            set
            {
                var o = rect.size;
                Vector2 d = value - offsetMin;
                _sizeDelta -= d;
                _anchored += Vector2.Scale(d, Vector2.one - _pivot);
                Host.DimensionsChanged(this, o);
            }
        }
        public Vector2 offsetMax
        {
            get => _anchored + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
            set
            {
                var o = rect.size;
                Vector2 d = value - offsetMax;
                _sizeDelta += d;
                _anchored += Vector2.Scale(d, _pivot);
                Host.DimensionsChanged(this, o);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                Rect p = ParentRect;
                Vector2 a = Anchor;
                return new Vector3(p.x + a.x * p.width + _anchored.x, p.y + a.y * p.height + _anchored.y, _lp.z);
            }
            set
            {
                Rect p = ParentRect;
                Vector2 a = Anchor;
                _anchored = new Vector2(value.x - p.x - a.x * p.width, value.y - p.y - a.y * p.height);
                _lp.z = value.z;
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0));
        }

        internal override void CopyTo(Transform t)
        {
            base.CopyTo(t);
            var r = (RectTransform)t;
            r._anchorMin = _anchorMin; r._anchorMax = _anchorMax; r._pivot = _pivot; r._anchored = _anchored; r._sizeDelta = _sizeDelta;
        }

        /// <summary>A layout group's placement along axis (0 x, 1 y): anchored to the parent's left or top edge, pos from it, size long.</summary>
        internal void SetInsetAndSize(int axis, float pos, float size)
        {
            var o = rect.size;
            if (axis == 0) { _anchorMin.x = _anchorMax.x = 0; _sizeDelta.x = size; _anchored.x = pos + size * _pivot.x; }
            else { _anchorMin.y = _anchorMax.y = 1; _sizeDelta.y = size; _anchored.y = -pos - size * (1 - _pivot.y); }
            Host.DimensionsChanged(this, o);
        }

        /// <summary>A ContentSizeFitter's resize along axis, keeping the anchors and the pivot's place.</summary>
        internal void SetSizeAlongAxis(int axis, float size)
        {
            var o = rect.size;
            Vector2 parent = ParentRect.size;
            if (axis == 0) _sizeDelta.x = size - parent.x * (_anchorMax.x - _anchorMin.x);
            else _sizeDelta.y = size - parent.y * (_anchorMax.y - _anchorMin.y);
            Host.DimensionsChanged(this, o);
        }

        internal Vector2 SizeFor(Vector2 parentSize) => Vector2.Scale(_anchorMax - _anchorMin, parentSize) + _sizeDelta;
    }
}
