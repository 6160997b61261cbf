// Stands in for Unity's Selectable, Button and Scrollbar: interactable state; a left press selects, a left click on a Button raises onClick;
// a Scrollbar places its handle from its value and size along its direction and raises onValueChanged when its value changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        /// <summary>
        /// The transition is only stored here; Unity tints, swaps sprites or animates the target
        /// graphic by it.
        /// </summary>
        [SerializeField] Transition m_Transition = Transition.ColorTint;
        [SerializeField] bool m_Interactable = true;

        public Transition transition { get => m_Transition; set => m_Transition = value; }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        protected bool IsClickable(PointerEventData eventData) =>
            eventData.button == PointerEventData.InputButton.Left && IsActive() && m_Interactable;

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsClickable(eventData) && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsClickable(eventData)) m_OnClick.Invoke();
        }
    }

    /// <summary>
    /// This Scrollbar has no drag or click handling, unlike Unity's, so only code that sets value
    /// moves it.
    /// </summary>
    public class Scrollbar : Selectable
    {
        /// <summary>
        /// Unity also offers RightToLeft and TopToBottom.
        /// </summary>
        public enum Direction { LeftToRight, BottomToTop }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] Direction m_Direction;
        [SerializeField] float m_Value, m_Size = 0.2f;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        public RectTransform handleRect { get => m_HandleRect; set { m_HandleRect = value; UpdateVisuals(); } }
        public Direction direction { get => m_Direction; set { m_Direction = value; UpdateVisuals(); } }
        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float size { get => m_Size; set { m_Size = Mathf.Clamp01(value); UpdateVisuals(); } }
        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                UpdateVisuals();
                m_OnValueChanged.Invoke(v);
            }
        }

        /// <summary>The handle spans size of the sliding area, starting at value of the room left.</summary>
        void UpdateVisuals()
        {
            if (m_HandleRect == null) return;
            float start = m_Value * (1 - m_Size);
            Vector2 min = Vector2.zero, max = Vector2.one;
            if (m_Direction == Direction.LeftToRight) { min.x = start; max.x = start + m_Size; }
            else { min.y = start; max.y = start + m_Size; }
            m_HandleRect.anchorMin = min;
            m_HandleRect.anchorMax = max;
        }
    }
}
