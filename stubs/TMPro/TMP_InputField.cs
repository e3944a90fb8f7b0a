// Stand-in for TextMesh Pro's TMP_InputField: the text and focus as plain state, with its events
// fired as Unity fires them. There is no keyboard: the host types by setting text (fires
// onValueChanged when it changes), focuses with ActivateInputField and ends the edit with
// DeactivateInputField (fires onEndEdit, then onDeselect).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        bool m_Focused;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();

        public bool isFocused => m_Focused;

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(m_Text);
            }
        }

        public void ActivateInputField()
        {
            if (m_Focused || !isActiveAndEnabled || !IsInteractable()) return;
            m_Focused = true;
            onSelect.Invoke(m_Text);
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_Focused) return;
            m_Focused = false;
            onEndEdit.Invoke(m_Text);
            onDeselect.Invoke(m_Text);
        }

        void OnDisable() => DeactivateInputField();
    }
}
