/*
 * Settings screen with one push-notification toggle. The toggle is set from
 * PlayerController.NotificationState when the view is about to appear, and each change is sent
 * through NotificationController, then followed by a profile fetch. The change handler is attached
 * on appear and detached on will-disappear, so toggle events outside the view are not handled.
 */
using UnityEngine;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Data.Menu;

namespace WOK.UI
{
    public class ManagePushNotificationsView : BaseView
    {
        [Header("Classes")]
        public NotificationController NotificationController;
        public PlayerController PlayerController;
        
        [Header("UI")]
        [SerializeField] private UINotificationToggle notificationToggle;

        private MenuType StateName { get { return MenuType.MANAGE_NOTIFICATION; } }
        
        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            // Only state 1 shows the toggle on; 0 or any other value shows it off.
            notificationToggle.Init(PlayerController.NotificationState == 1 ? true : false);
            notificationToggle.OnToggleChanged += OnToggleChanged;
            currentMenu = StateName;
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            notificationToggle.OnToggleChanged -= OnToggleChanged;
        }
        
        private void OnToggleChanged(bool isActive)
        {
            LoadingView.Instance.Show();
            NotificationController.ManageNotification(isActive, delegate {
                // After a successful change the profile is fetched again; a failure there is only
                // logged, and the toggle keeps the new state.
                PlayerController.GetProfile(delegate {
                    LoadingView.Instance.Hide();
                }, delegate (string error) {
                    LoadingView.Instance.Hide();
                    Debug.Log("*" + error);
                });
            }, delegate (string error) {
                LoadingView.Instance.Hide();
                Debug.Log("*" + error);
                // The switch goes back to the state the server still has, and the error shows.
                notificationToggle.Init(!isActive);
                ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" });
            });
        }
        
        public void BackButtonTapped()
        {
            // Uses the segue to the settings view.
            segueToSettingsView.Perform();
        }
    }
}
