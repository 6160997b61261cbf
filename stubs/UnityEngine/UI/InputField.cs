// Stands in for Unity's InputField: text (validated for number content, shown in textComponent) raises onValueChanged on a change; onEndEdit is raised by whoever ends the edit.
using System;
using System.Text;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        /// <summary>
        /// Unity's list also has Autocorrected, Password, Custom and more, so IntegerNumber and
        /// DecimalNumber are 1 and 2 here but 2 and 3 in Unity.
        /// </summary>
        public enum ContentType { Standard, IntegerNumber, DecimalNumber }
        public enum CharacterValidation { None, Integer, Decimal }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] Text m_TextComponent;
        [SerializeField] ContentType m_ContentType;
        [SerializeField] CharacterValidation m_CharacterValidation;
        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public CharacterValidation characterValidation { get => m_CharacterValidation; set => m_CharacterValidation = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                m_CharacterValidation = value == ContentType.IntegerNumber ? CharacterValidation.Integer
                    : value == ContentType.DecimalNumber ? CharacterValidation.Decimal : CharacterValidation.None;
            }
        }

        public string text
        {
            get => m_Text;
            set
            {
                string v = Validate(value ?? "");
                // Unity compares before validating, so setting "12a" over "12" raises
                // onValueChanged there but not here.
                if (v == m_Text) return;
                m_Text = v;
                UpdateLabel();
                m_OnValueChanged.Invoke(v);
            }
        }

        // Keeps digits, a leading minus and, for decimals, one separator.
        string Validate(string s)
        {
            if (m_CharacterValidation == CharacterValidation.None) return s;
            var sb = new StringBuilder();
            bool separator = false;
            foreach (char c in s)
            {
                if (c >= '0' && c <= '9' || c == '-' && sb.Length == 0) sb.Append(c);
                else if ((c == '.' || c == ',') && m_CharacterValidation == CharacterValidation.Decimal && !separator) { sb.Append(c); separator = true; }
            }
            return sb.ToString();
        }

        void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
        }
    }
}
