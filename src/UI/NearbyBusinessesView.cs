/*
 * Lists nearby businesses and opens the organization view for the one chosen. On appearing, it
 * subscribes to the model's business-data event, sets the filter to "all", fetches nearby business
 * details and asks the controller to populate them. The model event then fills the list. Tapping a
 * business selects that organization, loads its wall bricks and its occasion types, then moves to
 * the organization view. Disappearing removes the event subscription.
 */
using UIToolkit.UI;
using UnityEngine;
using System;
using System.Collections.Generic;
using WOK.Controllers;
using WOK.Models;
using WOK.Data;
using System.Linq;
using TMPro;

namespace WOK.UI
{
    public class NearbyBusinessesView : BaseView
    {
        #region state
        WOK.Data.Menu.MenuType StateName

        {
            get
            {
                // Written to currentMenu when the view appears.
                return WOK.Data.Menu.MenuType.SCAN;
            }
        }
        #endregion

        #region controllers
        [Header("Classes")]
        public OrganizationBricksController OrganizationBricksController;
        public OrganizationBricksModel OrganizationBricksModel;
        #endregion

        #region local-variables
        #endregion

        #region UI
        [Header("UI")]
        [SerializeField] UIList businessList;
        [SerializeField] TMP_Text businessText;
        #endregion

        #region segue
        [Header("Segues")]
        [SerializeField] UISegue segueToFilterPopupView;
        [SerializeField] UISegue segueToOrganizationMainView;
        #endregion

        #region msc
        #endregion

        #region view-methods
        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);

            // Subscribed before the fetch chain starts, so the populated data reaches
            // OnPopulateBusinessData.
            OrganizationBricksModel.OnPopulateBusinessData += OnPopulateBusinessData;

            // Each appearance sets the filter to "all", and the details fetch runs only after the
            // filter call returns.
            OrganizationBricksController.SetFilter("all", () =>
            {
                OrganizationBricksController.GetNearByBusinessDetails(() =>
                {
                    OrganizationBricksController.PopulateNearByBusiness();

                }, (string error) =>
                {
                    // A fetch error is only logged; the list keeps what it showed before.
                    Debug.Log(error);
                });

            });
            currentMenu = StateName;
        }


        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            OrganizationBricksModel.OnPopulateBusinessData -= OnPopulateBusinessData;
        }

        #endregion

        #region populate-methods

        public void OnPopulateBusinessData(List<BusinessData> businesses)
        {
            // The empty-state text is active only when no business came back.
            businessText.gameObject.SetActive(businesses.Count <= 0);
            businessList.Populate(new System.Collections.ArrayList(businesses));

            for (int index = 0; index < businessList.Cells.Count; index++)
            {
                // Each cell passes its organization id and label id to BusinessButtonTapped.
                businessList.Cells[index].GetComponent<UIBusinessDetailsCell>().OnBusinessButtonTapped += BusinessButtonTapped;
            }
        }

        #endregion

        #region events-callback

        #endregion

        #region button-callback

        /// <summary>
        /// The overlay shows once the organization is selected and hides on every outcome of the
        /// later calls. After an occasion-type error, an alert appears and the view still moves to
        /// the organization view; after a wall-bricks error it stays here.
        /// </summary>
        public void BusinessButtonTapped(string id, string labelId)
        {
            OrganizationBricksController.InitSelectOrganization(id, string.Empty, () =>
            {
                LoadingView.Instance.Show();
                OrganizationBricksController.GetWallBricks(true, () =>
                {
                    OrganizationBricksController.GetOccasionsType(labelId, () =>
                    {
                        LoadingView.Instance.Hide();
                        segueToOrganizationMainView.Perform();
                    }, (string error) =>
                    {
                        LoadingView.Instance.Hide();

                        ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" }, (string buttonName) =>
                        {
                            segueToOrganizationMainView.Perform();
                        });
                    });


                }, (string error) =>
                {
                    LoadingView.Instance.Hide();
                });
            });


        }

        public void FilterButtonTapped()
        {
            segueToFilterPopupView.Perform();
        }

        public void BackButtonTapped()
        {
            // Returns to the scan gateway view.
            segueToScanGatewayView.Perform();
        }
        #endregion

        #region msc-methods
        #endregion


    }
}
