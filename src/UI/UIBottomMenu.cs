using System;
using UnityEngine;
using WOK.Data.Menu;

namespace WOK.UI
{
    /// <summary>
    /// The tab bar at the foot of the menu screens: each button raises OnBottomMenuTapped with its
    /// entry, and the showing view routes it.
    /// </summary>
    public class UIBottomMenu : MonoBehaviour
    {
        public event Action<MenuType> OnBottomMenuTapped;

        /// <summary>Shows the menu; the view subscribes to OnBottomMenuTapped after it.</summary>
        public void Init()
        {
            gameObject.SetActive(true);
        }

        // The bar's buttons relay through BottomMenuController's events.
        void OnEnable()
        {
            BottomMenuController.OnMyProfileButtonTapped += MyProfileButtonTapped;
            BottomMenuController.OnSendGiftButtonTapped += SendGiftButtonTapped;
            BottomMenuController.OnMyBricksButtonTapped += MyPingsButtonTapped;
            BottomMenuController.OnFindBrickButtonTapped += FindPingButtonTapped;
            BottomMenuController.OnSettingsButtonTapped += SettingsButtonTapped;
        }

        void OnDisable()
        {
            BottomMenuController.OnMyProfileButtonTapped -= MyProfileButtonTapped;
            BottomMenuController.OnSendGiftButtonTapped -= SendGiftButtonTapped;
            BottomMenuController.OnMyBricksButtonTapped -= MyPingsButtonTapped;
            BottomMenuController.OnFindBrickButtonTapped -= FindPingButtonTapped;
            BottomMenuController.OnSettingsButtonTapped -= SettingsButtonTapped;
        }

        public void HomeButtonTapped()
        {
            OnBottomMenuTapped?.Invoke(MenuType.WOK);
        }

        public void MyProfileButtonTapped()
        {
            OnBottomMenuTapped?.Invoke(MenuType.MYPROFILE);
        }

        public void SendGiftButtonTapped()
        {
            OnBottomMenuTapped?.Invoke(MenuType.SENDGIFT);
        }

        public void MyPingsButtonTapped()
        {
            OnBottomMenuTapped?.Invoke(MenuType.MYPINGS);
        }

        public void FindPingButtonTapped()
        {
            OnBottomMenuTapped?.Invoke(MenuType.FINDPING);
        }

        public void SettingsButtonTapped()
        {
            OnBottomMenuTapped?.Invoke(MenuType.SETTINGS);
        }
    }
}
