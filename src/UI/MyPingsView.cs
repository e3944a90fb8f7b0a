/*
 * Shows summary counts of owned, gifted and received pings and lets the user open the detail view
 * on one of those lists. On appearing, it shows the loading overlay and refreshes brick data,
 * hiding the overlay on either outcome. Only after a successful refresh does it fetch stats and
 * fill the three texts. PingsButtonTapped stores the chosen index in Constant.MY_PING_INDEX, which
 * MyPingDetailsView reads to pick its panel.
 */
using UIToolkit.UI;
using UnityEngine;
using WOK.Controllers;
using WOK.Models;
using WOK.Data;
using TMPro;

namespace WOK.UI
{
    public class MyPingsView : BaseView
    {
        #region state
        WOK.Data.Menu.MenuType StateName

        {
            get
            {
                return WOK.Data.Menu.MenuType.MYPINGS;
            }
        }
        #endregion

        #region controllers
        [Header("Classes")]
        public BricksController BricksController;
        public BricksModel BricksModel;
        #endregion

        #region local-variables
        #endregion

        #region UI
        [Header("UI")]
        [SerializeField] TMP_Text ownPingsCountText;
        [SerializeField] TMP_Text giftedPingsCountText;
        [SerializeField] TMP_Text receivedPingsCountText;
        #endregion

        #region segue
        [Header("Segues")]
        [SerializeField] UISegue segueToMyPingDetailsView;
        #endregion

        #region msc
        #endregion

        #region view-methods
        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            LoadingView.Instance.Show();
            BricksController.UpdateBricksData(() =>
            {
                LoadingView.Instance.Hide();
                // Stats are fetched only after the refresh succeeds so the counts reflect the
                // updated data; a stats error leaves the texts as they were.
                BricksController.GetBricksStats((BrickStats stats, bool isUnlimited) =>
                {
                    // An unlimited plan replaces the owned count, e.g. "Unlimited Pings" rather
                    // than "12 Pings".
                    if (isUnlimited)
                        ownPingsCountText.text = $"Unlimited Pings";
                    else
                        ownPingsCountText.text = $"{stats.OwnedPings.ToString()} Pings";
                    giftedPingsCountText.text = $"{stats.GiftedPings.ToString()} Pings";
                    receivedPingsCountText.text = $"{stats.ReceivedPings.ToString()} Pings";
                }
                , (string error) =>
                {
                    Debug.Log(error);
                });
            }, error =>
            {
                LoadingView.Instance.Hide();
                Debug.Log(error);
            });


            // Set immediately, before the refresh callbacks run.
            currentMenu = StateName;
        }


        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
        }

        #endregion

        #region populate-methods

        #endregion

        #region events-callback

        #endregion

        #region button-callback

        public void BackButtonTapped()
        {
            segueToMainView.Perform();
        }

        public void PingsButtonTapped(int index)
        {
            // Stored statically before the segue so the detail view can read it on appearing; the
            // index follows that view's dropdown order (0 owned, 1 gifted, 2 received).
            Constant.MY_PING_INDEX = index;
            segueToMyPingDetailsView.Perform();
        }

        public void ManagePurchaseButtonTapped()
        {
            GoToPurchaseView();
        }
        #endregion

        #region msc-methods
        #endregion


    }
}
