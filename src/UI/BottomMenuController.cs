/*
 * Relays bottom menu button taps as static events, one per button; a tap with no subscribers does
 * nothing.
 */
using System;
using UnityEngine;

namespace WOK.UI
{
    public class BottomMenuController : MonoBehaviour
    {
        /// <summary>
        /// Static events keep their handlers beyond any one instance, so subscribers must remove
        /// themselves when they go away.
        /// </summary>
        public static event Action OnMyProfileButtonTapped;
        public static event Action OnSendGiftButtonTapped;
        public static event Action OnMyBricksButtonTapped;
        public static event Action OnFindBrickButtonTapped;
        public static event Action OnSettingsButtonTapped;

        public void MyProfileButtonTapped()
        {
            OnMyProfileButtonTapped?.Invoke();
        }

        public void SendGiftButtonTapped()
        {
            OnSendGiftButtonTapped?.Invoke();
        }

        public void MyBricksButtonTapped()
        {
            OnMyBricksButtonTapped?.Invoke();
        }

        public void FindBrickButtonTapped()
        {
            OnFindBrickButtonTapped?.Invoke();
        }

        public void SettingsButtonTapped()
        {
            OnSettingsButtonTapped?.Invoke();
        }
    }
}
