using System;
using TMPro;
using UnityEngine;

namespace WOK.UI
{
    /// <summary>
    /// A text field with a validation state. Edits raise OnSetInputFieldText, whose handlers
    /// validate the text and call SetState; Disabled makes the field read-only.
    /// </summary>
    public class UIInputField : MonoBehaviour
    {
        public enum State { Normal, Validated, Error, Disabled }

        [SerializeField] TMP_InputField inputField;

        public event Action<string> OnSetInputFieldText;
        public event Action OnCompleteInputFieldText;
        public event Action<State> OnUpdateState;

        State state;
        bool silent;

        public bool IsValidated
        {
            get { return state == State.Validated; }
        }
        public bool IsEmptied
        {
            get { return string.IsNullOrEmpty(inputField.text); }
        }
        public bool isFocused
        {
            get { return inputField.isFocused; }
        }

        void Awake()
        {
            Link();
        }

        /// <summary>Sets the text and state without raising OnSetInputFieldText.</summary>
        public void Init(string text, State state)
        {
            SetText(text, state, false);
        }

        /// <summary>leftSideCallToAction: raise OnSetInputFieldText for the new text, as an edit
        /// would. The given state is applied last, so it stands whatever the handlers set.</summary>
        public void SetText(string text, State state, bool leftSideCallToAction = true)
        {
            Link();
            silent = true;
            inputField.text = text;
            silent = false;
            if (leftSideCallToAction)
            {
                OnValueChanged();
            }
            SetState(state);
        }

        public void SetState(State state)
        {
            this.state = state;
            inputField.interactable = state != State.Disabled;
            OnUpdateState?.Invoke(state);
        }

        public string GetText()
        {
            return inputField.text;
        }

        public void Reset()
        {
            SetText(string.Empty, State.Normal, false);
        }

        /// <summary>Raises OnSetInputFieldText with the current text, so its handlers validate it
        /// again.</summary>
        public void OnValueChanged()
        {
            OnSetInputFieldText?.Invoke(inputField.text);
        }

        void Link()
        {
            if (inputField == null)
            {
                return;
            }
            inputField.onValueChanged.RemoveListener(TextChanged);
            inputField.onValueChanged.AddListener(TextChanged);
            inputField.onEndEdit.RemoveListener(EditEnded);
            inputField.onEndEdit.AddListener(EditEnded);
        }

        void TextChanged(string text)
        {
            if (!silent)
            {
                OnValueChanged();
            }
        }

        void EditEnded(string text)
        {
            OnCompleteInputFieldText?.Invoke();
        }
    }
}
