// Stands in for Unity's ScrollRect: OnScroll moves the content by scrollDelta times scrollSensitivity, kept inside the viewport unless Unrestricted, and raises onValueChanged;
// a linked horizontal scrollbar gets its size and value from the content and viewport each frame, and its changed value scrolls the content.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] RectTransform m_Content, m_Viewport;
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        /// <summary>
        /// Unlike Unity, where inertia keeps content gliding after a drag, this stub stores the
        /// flag but never reads it.
        /// </summary>
        [SerializeField] bool m_Inertia = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_ScrollSensitivity = 1;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public Scrollbar horizontalScrollbar { get => m_HorizontalScrollbar; set => m_HorizontalScrollbar = value; }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public Vector2 normalizedPosition
        {
            get
            {
                Corners(out var c0, out var c2, out var v0, out var v2);
                return new Vector2(Normalized(c0.x, c2.x, v0.x, v2.x, m_Content.pivot.x), Normalized(c0.y, c2.y, v0.y, v2.y, m_Content.pivot.y));
            }
        }

        protected override void OnEnable()
        {
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
        }

        void LateUpdate()
        {
            if (m_HorizontalScrollbar == null || m_Content == null) return;
            Corners(out var c0, out var c2, out var v0, out var v2);
            m_HorizontalScrollbar.size = Mathf.Clamp01((v2.x - v0.x) / Mathf.Max(c2.x - c0.x, v2.x - v0.x));
            m_HorizontalScrollbar.value = normalizedPosition.x;
        }

        /// <summary>Scrolls the content so that value of its hidden width lies left of the viewport.</summary>
        void SetHorizontalNormalizedPosition(float value)
        {
            Corners(out var c0, out var c2, out var v0, out var v2);
            float cMin = c0.x, cMax = c2.x;
            Grow(ref cMin, ref cMax, v0.x, v2.x, m_Content.pivot.x);
            float d = v0.x - value * ((cMax - cMin) - (v2.x - v0.x)) - cMin;
            if (Mathf.Abs(d) < 0.01f) return;
            Shift(d, 0);
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        /// <summary>
        /// Both axes always scroll here; Unity's ScrollRect also checks its horizontal and vertical
        /// flags, which this stub lacks.
        /// </summary>
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            Vector2 d = data.scrollDelta;
            d.y = -d.y;
            Vector2 before = m_Content.offsetMin;
            Shift(d.x * m_ScrollSensitivity, d.y * m_ScrollSensitivity);
            // Elastic and Clamped both snap the content back inside the viewport at once here;
            // Unity clamps at once only for Clamped and lets Elastic content spring back over
            // later frames.
            if (m_MovementType != MovementType.Unrestricted)
            {
                Corners(out var c0, out var c2, out var v0, out var v2);
                Shift(Offset(c0.x, c2.x, v0.x, v2.x, m_Content.pivot.x), Offset(c0.y, c2.y, v0.y, v2.y, m_Content.pivot.y));
            }
            if (m_Content.offsetMin != before) m_OnValueChanged.Invoke(normalizedPosition);
        }

        void Shift(float x, float y)
        {
            var d = new Vector2(x, y);
            m_Content.offsetMin += d;
            m_Content.offsetMax += d;
        }

        void Corners(out Vector3 c0, out Vector3 c2, out Vector3 v0, out Vector3 v2)
        {
            var c = new Vector3[4];
            m_Content.GetWorldCorners(c);
            c0 = c[0]; c2 = c[2];
            (m_Viewport != null ? m_Viewport : (RectTransform)transform).GetWorldCorners(c);
            v0 = c[0]; v2 = c[2];
        }

        // Content smaller than the view counts as view-sized, grown around its pivot.
        static void Grow(ref float cMin, ref float cMax, float vMin, float vMax, float pivot)
        {
            float grow = (vMax - vMin) - (cMax - cMin);
            if (grow > 0) { cMin -= grow * pivot; cMax += grow * (1 - pivot); }
        }

        static float Offset(float cMin, float cMax, float vMin, float vMax, float pivot)
        {
            Grow(ref cMin, ref cMax, vMin, vMax, pivot);
            if (vMin - cMin < -0.001f) return vMin - cMin;
            if (vMax - cMax > 0.001f) return vMax - cMax;
            return 0;
        }

        static float Normalized(float cMin, float cMax, float vMin, float vMax, float pivot)
        {
            Grow(ref cMin, ref cMax, vMin, vMax, pivot);
            float range = (cMax - cMin) - (vMax - vMin);
            return range <= 0.001f ? (vMin > cMin ? 1 : 0) : (vMin - cMin) / range;
        }
    }
}
