// Stands in for Unity's Selectable, Button and Scrollbar: interactable state; a left press selects, a left click on a Button raises onClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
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

    public class Scrollbar : Selectable { }
}
