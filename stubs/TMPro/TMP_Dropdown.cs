// Stand-in for TextMesh Pro's TMP_Dropdown: the options and the chosen index as plain state; the
// caption shows the chosen option's text. There is no pop-up list: the host picks an entry by
// setting value, which fires onValueChanged when it changes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }

            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image, Color color) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] TMP_Text m_CaptionText;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;

        public TMP_Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public List<OptionData> options
        {
            get => m_Options;
            set { m_Options = value; RefreshShownValue(); }
        }

        /// <summary>Kept within the options; no change while there are none.</summary>
        public int value { get => m_Value; set => SetValue(value); }

        void SetValue(int input)
        {
            if (m_Options.Count == 0) return;
            input = Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (input == m_Value) return;
            m_Value = input;
            RefreshShownValue();
            onValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText == null) return;
            m_CaptionText.text = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text : "";
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }
}
