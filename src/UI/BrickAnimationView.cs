/*
 * Send-gift step that plays the chosen gift animation and then asks whether to send the ping. On
 * appear it registers for the send model's completion and for menu changes, starts AnimationView,
 * and marks SENDGIFT as the current menu. On disappear it undoes both registrations and hides the
 * animation. YES sends through SendBrickController; NO returns to the send ping view.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using WOK.Controllers;

namespace WOK.UI
{
    using UIToolkit.UI;
    using Data;

    public class BrickAnimationView : BaseView
    {
        [Header("Classes")]
        public SendBrickController SendBrickController;
        public Models.SendBrickModel SendBrickModel;
        public GameObject animationTxtObject;

        [Header("Segues")]
        [SerializeField] UISegue segueToGiftSendConfirmationPopupView;

        bool IsAnyPopupOpen
        {
            get
            {
                return segueToGiftSendConfirmationPopupView.targetView.IsVisible; 
            }
        }

        Data.Menu.MenuType StateName
        {
            get
            {
                return Data.Menu.MenuType.SENDGIFT; 
            }
        }

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);

            SendBrickModel.OnCompleted += OnSendBrickCompleted;

            // The base. prefix is needed because this class's OnMenuChanged method hides the
            // inherited field of the same name.
            base.OnMenuChanged += OnMenuChanged;

            AnimationView.Instance.ShowAnimation(SendBrickController.GetAnimation(), () =>
            {
                ModalView.Instance.ShowAlert("Send Ping", "Would you like to send this Ping?", new string[] { "YES", "NO" }, (buttonName) => {
                    if (buttonName == "YES")
                    {
                        SendButtonTapped();
                    }
                    else if (buttonName == "NO")
                    {
                        segueToSendPingView.Perform();
                    }
                });
            });  

            // Set after the animation starts, so the base class ignores further Send Gift taps
            // while this view shows.
            currentMenu = StateName;
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();

            SendBrickModel.OnCompleted -= OnSendBrickCompleted;

            base.OnMenuChanged -= OnMenuChanged;

            AnimationView.Instance.Hide();
        }

        void OnSendBrickCompleted()
        {
            // Runs the whole disappear sequence, which also removes this handler and hides the
            // animation.
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }

        void OnMenuChanged(Data.Menu.MenuType currentMenu)
        {
            // Any menu navigation away from this view ends the send flow on the controller.
            SendBrickController.EndSendPing(); 
        }

        public void SendButtonTapped()
        {
            LoadingView.Instance.Show();
            SendBrickController.SendBrick((SendPingInfo pingInfo) =>
            {
                LoadingView.Instance.Hide();

                // The confirmation popup opens only on success; an error shows instead.
                segueToGiftSendConfirmationPopupView.Perform();
            },
            (string error) =>
            {
                LoadingView.Instance.Hide();
                ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" });
            });
        }

        public void BackButtonTapped()
        {
            segueToSendPingView.Perform();
        }
    }
}
