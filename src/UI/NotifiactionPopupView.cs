/*
 * Shows a short-lived popup with the title and message of a push data message, reachable through
 * the static Instance. Awake registers the instance, subscribes to the push model and starts the
 * view hidden. ShowNotification fills the texts, shows the view and schedules CloseButtonTapped
 * after five seconds.
 */
using UnityEngine;
using UIToolkit.UI;
using TMPro;

namespace WOK.UI
{
    public class NotifiactionPopupView : UIView
    {
        /// <summary>
        /// Set in Awake; the most recently awakened popup is the one reached through it.
        /// </summary>
        public static NotifiactionPopupView Instance;

        public WOK.Models.PushNotificationModel PushNotificationModel;

        [SerializeField] TMP_Text titleText;
        [SerializeField] TMP_Text messageText;

        public override void Awake()
        {
            base.Awake();
            Instance = this;
            // A push data message that arrives while the app runs shows here.
            PushNotificationModel.OnDataMessageReceived += data => ShowNotification(data.TryGetValue("title", out var title) ? title : "", data.TryGetValue("message", out var message) ? message : "");

            // Raised by two depth units so this camera draws after cameras with lower depth,
            // placing the popup on top.
            camera.depth = camera.depth + 2f;
            // Runs the full disappear sequence so the popup starts hidden.
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }

        public void ShowNotification(string title , string message)
        {
            titleText.text = title;
            messageText.text = message;
            ViewWillAppear();
            SetVisible(true);
            ViewAppeared();
            // Tapping close cancels this timer through Hide; a newer notification restarts it.
            CancelInvoke(nameof(CloseButtonTapped));
            Invoke(nameof(CloseButtonTapped), 5f);
        }

        public void CloseButtonTapped()
        {
            Hide();
        }

        public void Hide()
        {
            // With no argument, CancelInvoke stops every pending Invoke on this component,
            // including the auto-close timer.
            CancelInvoke();

            ViewWillDissappear();

            SetVisible(false);
            ViewDisappeared();
        }

    }
}
