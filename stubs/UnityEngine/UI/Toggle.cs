// Stands in for Unity's Toggle and ToggleGroup: isOn raises onValueChanged on a change, a left click flips it, a group keeps one on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        internal static readonly List<Toggle> s_Enabled = new List<Toggle>();
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get => m_Group;
            set { m_Group = value; if (m_IsOn && value != null && IsActive()) value.TurnOthersOff(this); }
        }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                bool grouped = m_Group != null && IsActive();
                if (!value && grouped && !m_Group.AnyOtherOn(this)) return;
                m_IsOn = value;
                if (value && grouped) m_Group.TurnOthersOff(this);
                onValueChanged.Invoke(value);
            }
        }

        protected override void OnEnable() => s_Enabled.Add(this);
        protected override void OnDisable() => s_Enabled.Remove(this);

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsClickable(eventData)) isOn = !isOn;
        }
    }

    /// <summary>
    /// This group has no allowSwitchOff, so it always refuses to turn its last lit toggle off, as
    /// Unity does only when allowSwitchOff is false.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
        List<Toggle> Toggles()
        {
            Toggle.s_Enabled.RemoveAll(t => t == null);
            return Toggle.s_Enabled.Where(t => t.group == this).ToList();
        }

        public IEnumerable<Toggle> ActiveToggles() => Toggles().Where(t => t.isOn).ToList();
        internal bool AnyOtherOn(Toggle toggle) => Toggles().Any(t => t != toggle && t.isOn);

        internal void TurnOthersOff(Toggle toggle)
        {
            foreach (var t in Toggles()) if (t != toggle) t.isOn = false;
        }

        protected override void Start()
        {
            var toggles = Toggles();
            if (toggles.Count > 0 && !toggles.Any(t => t.isOn)) toggles[0].isOn = true;
        }
    }
}
