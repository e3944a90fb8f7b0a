/*
 * Sets the static Instance to the last menu to wake and hides the menu at once in Awake. Show and
 * Hide run the full appear or disappear lifecycle around the visibility change, so overrides see
 * the usual order. Init stores a single tap handler. Each button maps to one MenuType, closes the
 * menu, and then calls that handler.
 */
using System;
using UIToolkit.UI;
using WOK.Data.Menu;

namespace WOK.UI
{
    /// <summary>
    /// The side menu over the menu screens. The view that last appeared receives the taps; a tap
    /// closes the menu, then routes the entry.
    /// </summary>
    public class SliderView : UIView
    {
        public static SliderView Instance;

        /// <summary>
        /// Only one handler is held: a later Init replaces an earlier one, and before any Init a
        /// tap only closes the menu.
        /// </summary>
        Action<MenuType> onMenuTapped;

        public override void Awake()
        {
            base.Awake();
            Instance = this;
            // Hiding here runs the disappear lifecycle once, even though the view was never shown.
            Hide();
        }

        public void Init(Action<MenuType> onMenuTapped)
        {
            this.onMenuTapped = onMenuTapped;
        }

        public void Show()
        {
            ViewWillAppear();
            SetVisible(true);
            ViewAppeared();
        }

        public void Hide()
        {
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }

        void MenuTapped(MenuType menuType)
        {
            // Hide runs first, so the menu's disappear calls have finished before the handler
            // runs.
            Hide();
            onMenuTapped?.Invoke(menuType);
        }

        public void HomeButtonTapped()
        {
            MenuTapped(MenuType.WOK);
        }

        public void MyProfileButtonTapped()
        {
            MenuTapped(MenuType.MYPROFILE);
        }

        public void SendGiftButtonTapped()
        {
            MenuTapped(MenuType.SENDGIFT);
        }

        public void MyPingsButtonTapped()
        {
            MenuTapped(MenuType.MYPINGS);
        }

        public void FindPingButtonTapped()
        {
            MenuTapped(MenuType.FINDPING);
        }

        public void SettingsButtonTapped()
        {
            MenuTapped(MenuType.SETTINGS);
        }

        public void EventReminderButtonTapped()
        {
            MenuTapped(MenuType.EVENTREMINDER);
        }

        public void ARExperienceButtonTapped()
        {
            MenuTapped(MenuType.AREXPERIANCE);
        }

        public void NotificationButtonTapped()
        {
            MenuTapped(MenuType.NOTIFICATION);
        }

        public void ManageNotificationButtonTapped()
        {
            MenuTapped(MenuType.MANAGE_NOTIFICATION);
        }

        public void ScanButtonTapped()
        {
            MenuTapped(MenuType.SCAN);
        }
    }
}
