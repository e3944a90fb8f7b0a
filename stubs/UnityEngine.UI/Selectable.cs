// Stand-in for Unity UI's controls (Selectable, Button, Toggle, Scrollbar): their state and
// events, fired as Unity fires them. There is no EventSystem: the host taps a button with Press()
// and sets a toggle or scrollbar through its value.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>Interactable itself and under no CanvasGroup that is not.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && !group.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>The host's way to click: invokes onClick when the button is active and
        /// interactable, as a tap through the EventSystem would.</summary>
        public void Press()
        {
            if (!isActiveAndEnabled || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a new value fires onValueChanged.</summary>
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

        /// <summary>0 to 1; setting a new value fires onValueChanged.</summary>
        public float value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(float input) => Set(input, false);

        void Set(float input, bool sendCallback)
        {
            input = Mathf.Clamp01(input);
            if (m_Value == input) return;
            m_Value = input;
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }
    }
}
