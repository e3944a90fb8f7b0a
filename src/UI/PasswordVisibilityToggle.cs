using TMPro;
using UnityEngine;

namespace WOK.UI
{
    /// <summary>
    /// The eye button beside a password field: shows or masks the typed password.
    /// </summary>
    public class PasswordVisibilityToggle : MonoBehaviour
    {
        [SerializeField] TMP_InputField passwordInputField;

        bool isShown;

        /// <summary>Masks the password again, as when the screen first opens.</summary>
        public void RefreshPasswordState()
        {
            isShown = false;
            Apply();
        }

        public void ToggleButtonTapped()
        {
            isShown = !isShown;
            Apply();
        }

        void Apply()
        {
            passwordInputField.contentType = isShown ? TMP_InputField.ContentType.Standard : TMP_InputField.ContentType.Password;
        }
    }
}
