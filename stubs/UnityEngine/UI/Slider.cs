// Stands in for Unity's Slider: value clamped to minValue..maxValue, rounded when wholeNumbers, onValueChanged on a change.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// There is no handle, fill or dragging here, unlike Unity's Slider, so the value changes only
    /// when code sets it.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value); } } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value); } } }
        public bool wholeNumbers { get => m_WholeNumbers; set { if (m_WholeNumbers != value) { m_WholeNumbers = value; Set(m_Value); } } }
        public virtual float value { get => m_WholeNumbers ? (float)Math.Round(m_Value) : m_Value; set => Set(value); }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        void Set(float input)
        {
            float v = input < m_MinValue ? m_MinValue : input > m_MaxValue ? m_MaxValue : input;
            if (m_WholeNumbers) v = (float)Math.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }
}
