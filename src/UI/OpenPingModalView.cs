using System;
using System.Collections.Generic;
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.UI
{
    /// <summary>
    /// Alert for pinning an opened ping: buttons cloned from a prototype as in ModalView, plus a
    /// public/private choice (privateToggle on: private) that goes back with the tapped label.
    /// </summary>
    public class OpenPingModalView : UIView
    {
        public static OpenPingModalView Instance;

        public TMP_Text title;
        public TMP_Text message;
        public Toggle privateToggle;
        public Button buttonPrototype;

        List<Button> buttons = new List<Button>();
        Action<string, bool> callback;

        public override void Awake()
        {
            base.Awake();
            buttonPrototype.gameObject.SetActive(false);
            Instance = this;
            if (camera != null)
            {
                camera.depth += 2;
            }
            Hide();
        }

        /// <summary>Opens public each time.</summary>
        public void ShowAlert(string title, string message, string[] buttonNames, Action<string, bool> callback)
        {
            this.callback = callback;
            foreach (Button button in buttons)
            {
                Destroy(button.gameObject);
            }
            buttons.Clear();
            this.title.text = title;
            this.message.text = message;
            privateToggle.isOn = false;
            foreach (string buttonName in buttonNames)
            {
                // The prototype's click is wired to ButtonTapped with itself, so each clone
                // reports itself.
                Button button = Instantiate(buttonPrototype, buttonPrototype.transform.parent, false);
                button.GetComponentInChildren<TMP_Text>(true).text = buttonName;
                button.gameObject.SetActive(true);
                buttons.Add(button);
            }
            ViewWillAppear();
            SetVisible(true);
            ViewAppeared();
        }

        public void ButtonTapped(Button button)
        {
            string buttonName = button.GetComponentInChildren<TMP_Text>(true).text;
            bool isPrivate = privateToggle.isOn;
            Action<string, bool> answer = callback;
            Hide();
            answer?.Invoke(buttonName, isPrivate);
        }

        public void Hide()
        {
            callback = null;
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }
    }
}
