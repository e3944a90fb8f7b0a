/*
 * Base for screens that share the bottom menu and the slider menu and turn menu taps into segues.
 * ViewWillAppear hooks OnMenuTapped to both menus, and ViewWillDissappear unhooks the bottom menu
 * and hides the slider. The static currentMenu is shared by all subclasses: OnMenuTapped ignores
 * taps on it, and subclasses set it when they appear. After a segue runs, OnMenuChanged notifies
 * listeners.
 */
using System;
using UnityEngine;

namespace WOK.UI
{
    using Data;
    using Controllers;
    using Models;
    using UIToolkit.UI;

    public class BaseView : UIView
    {
        [Header("Classes")]
        [SerializeField] UIBottomMenu uiBottomMenu;

        [Header("Segues")]
        [SerializeField] protected UISegue segueToMyProfileView;
        [SerializeField] protected UISegue segueToMainView;
        [SerializeField] protected UISegue segueToSettingsView;
        [SerializeField] protected UISegue segueToMyPingsView;
        [SerializeField] protected UISegue segueToSendPingView;
        [SerializeField] protected UISegue segueToEventReminderView;
        [SerializeField] protected UISegue segueToNotificationsView;
        [SerializeField] protected UISegue segueToFindBrickView;
        [SerializeField] protected UISegue segueToManageNotificationsView;
        [SerializeField] protected UISegue segueToPurchaseView;
        [SerializeField] protected UISegue segueToScanGatewayView;

        /// <summary>
        /// Static, so one value serves every screen; this class never writes it and only compares
        /// taps against it.
        /// </summary>
        protected static Menu.MenuType currentMenu;

        public Action<Menu.MenuType> OnMenuChanged;

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);

            if (uiBottomMenu != null)
            {
                // The bottom menu is set up again on every appearance; the removal in
                // ViewWillDissappear keeps one subscription per showing.
                uiBottomMenu?.Init();
                uiBottomMenu.OnBottomMenuTapped += OnMenuTapped;
            }

            if (SliderView.Instance != null)
            {
                SliderView.Instance.Init(OnMenuTapped);
            }
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();

            if (uiBottomMenu != null)
            {
                uiBottomMenu.OnBottomMenuTapped -= OnMenuTapped;
            }

            if (SliderView.Instance != null)
            {
                SliderView.Instance.Hide();
            }
        }

        /// <summary>
        /// Tapping the menu item of the current screen does nothing. Types not listed in the switch
        /// leave segue null and also do nothing.
        /// </summary>
        protected void OnMenuTapped(Menu.MenuType menuType)
        {
            if (menuType == currentMenu)
            {
                return;
            }

            UISegue segue = null;
            switch (menuType)
            {
                case Menu.MenuType.MYPROFILE:
                    segue = segueToMyProfileView;
                    break;
                // May return null after showing a purchase prompt, in which case no navigation
                // happens.
                case Menu.MenuType.SENDGIFT:
                    segue = GoToSendPingView(); 
                    break;
                case Menu.MenuType.MYPINGS:
                    segue = segueToMyPingsView;
                    break;
                case Menu.MenuType.FINDPING:
                    segue = segueToFindBrickView;
                    break;
                case Menu.MenuType.SETTINGS:
                    segue = segueToSettingsView; 
                    break;
                case Menu.MenuType.EVENTREMINDER:
                    segue = segueToEventReminderView;
                    break;
                // The AR entry starts AR directly and leaves segue null, so OnMenuChanged is not
                // raised for it.
                case Menu.MenuType.AREXPERIANCE:
                    ARButtonTapped();
                    break;
                case Menu.MenuType.WOK:
                    segue = segueToMainView;
                    break;
                case Menu.MenuType.NOTIFICATION:
                    segue = segueToNotificationsView;
                    break;
                case Menu.MenuType.MANAGE_NOTIFICATION:
                    segue = segueToManageNotificationsView;
                    break;
                case Menu.MenuType.SCAN:
                    segue =  segueToScanGatewayView;
                    break;
            }

            if(segue != null)
            {
                segue.Perform();
                // Passes currentMenu as it stands after Perform, not menuType.
                OnMenuChanged?.Invoke(currentMenu);
            }  
        }

        /// <summary>
        /// With owned pings available, it starts a send and returns the send segue. Otherwise it
        /// picks a message by subscription status: for example, "trial" gets the activate-plan
        /// text, and any unlisted status keeps the default. It then shows a YES/NO alert whose YES
        /// opens the purchase view, and returns null.
        /// </summary>
        UISegue GoToSendPingView()
        {
            if (SendBrickController.Instance.IsOwnedPingAvailable == true)
            {
                SendBrickController.Instance.InitSendPing();
                return segueToSendPingView;
            }

            var subscriptionStatusData = SendBrickController.Instance.GetSubscriptionStatusData;
            var title = "No Pings";
            var message = "You don't have any pings.";
            if (subscriptionStatusData.Status == "trial")
            {
                message = "You've on a trial and you've exhausted the pings provided as part of your trial. Would you like to activate plan now.";
            }
            else if (subscriptionStatusData.Status == "active")
            {
                message = "You don't have any pings. Would you like to top up the pings via a one-time purchase.";
            }
            else if (subscriptionStatusData.Status == "expired")
            {
                message = "You don't have any pings. Would you like to subscribe or buy pings one-off.";
            }
            else if (subscriptionStatusData.Status == "unsubscribed")
            {
                message = "You don't have any pings. Would you like to subscribe or buy pings one-off.";
            }

            ModalView.Instance.ShowAlert(title, message, new string[] { "YES", "NO" }, (buttonName) =>
            {
                if (buttonName == "YES")
                {
                    GoToPurchaseView();
                }
            });

            return null;
        }

        public void MenuButtonTapped()
        {
            SliderView.Instance.Show();
        }

        public void NotificationButtonTapped()
        {
            OnMenuTapped(Menu.MenuType.NOTIFICATION);
        }

        public void ARButtonTapped()
        {
            ManageARModel.Instance.EnableAR("AR");
        }

        public void GoToPurchaseView()
        {
            segueToPurchaseView.Perform();
        }
    }
}
