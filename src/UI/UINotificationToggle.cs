/*
 * Wraps a UI Toggle so that code can set the switch without feedback. Init sets the state silently
 * and rewires the listener, so only later changes by the user reach OnToggleChanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.UI
{
    /// <summary>
    /// The push notifications switch: OnToggleChanged reports the user's changes, not Init's.
    /// </summary>
    public class UINotificationToggle : MonoBehaviour
    {
        [SerializeField] Toggle toggle;

        public event Action<bool> OnToggleChanged;

        public bool IsOn
        {
            get { return toggle.isOn; }
        }

        public void Init(bool isOn)
        {
            // Removing the listener before adding it keeps exactly one registration however often
            // Init runs, so each change is reported once.
            toggle.onValueChanged.RemoveListener(ToggleChanged);
            toggle.SetIsOnWithoutNotify(isOn);
            toggle.onValueChanged.AddListener(ToggleChanged);
        }

        void ToggleChanged(bool isOn)
        {
            OnToggleChanged?.Invoke(isOn);
        }
    }
}
