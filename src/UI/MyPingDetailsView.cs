/*
 * Shows the user's pings in three lists (owned, gifted and received), and a dropdown chooses which
 * list's scroll view is visible. On appearing, the view subscribes PopulatePings to the model's
 * loaded-bricks event and wires the dropdown. It then builds the dropdown labels from the stats
 * call and asks the controller to load bricks. The model event fills the lists and hooks each
 * cell's events to the send, open and view handlers. Viewing a ping branches on whether it has a
 * label id, choosing between the personal and organization controllers and segues. Disappearing
 * removes the event subscription and the dropdown listeners, so appear and disappear calls must
 * pair up.
 */
using UIToolkit.UI;
using UnityEngine;
using System;
using System.Collections.Generic;
using WOK.Controllers;
using WOK.Models;
using WOK.Data;
using System.Linq;
using UnityEngine.UI;
using TMPro;

namespace WOK.UI
{
    public class MyPingDetailsView : BaseView
    {
        #region state
        /// <summary>
        /// Menu state written to currentMenu at the end of ViewWillAppear; MyPingsView returns the
        /// same value.
        /// </summary>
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
        public SendBrickController SendBrickController;
        public OrganizationBricksController OrganizationBricksController;
        #endregion

        #region local-variables
        #endregion

        #region UI
        //own UI
        [Header("UI")]
        [SerializeField] UIList ownedPingList;
        [SerializeField] TMP_Text ownedPingText;

        //gifted UI
        [SerializeField] UIList giftedPingList;
        [SerializeField] TMP_Text giftedPingText;

        //recieved UI
        [SerializeField] UIList receivedPingList;
        [SerializeField] TMP_Text receivedPingText;

        /// <summary>
        /// The option index is used directly as an index into pingsScrollViews, so option order (0
        /// owned, 1 gifted, 2 received, as built in PopulatePingsOptions) must match the scroll
        /// view order.
        /// </summary>
        [SerializeField] TMP_Dropdown pingsDropdown;
        /// <summary>
        /// One scroll view per dropdown option; SetPingsPanel leaves only the one at the selected
        /// index active.
        /// </summary>
        [SerializeField] List<ScrollRect> pingsScrollViews;
        #endregion

        #region segue
        [Header("Segues")]
        [SerializeField] UISegue segueToPingDetailsView;
        [SerializeField] UISegue segueToOrganizationPingDetailsView;
        #endregion

        #region msc
        #endregion

        #region view-methods
        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            // Subscribed before PopulateBricks is called, so a result raised during that call
            // still reaches PopulatePings.
            BricksModel.OnLoadedBricks += PopulatePings;
            // The listener ignores its argument and reads pingsDropdown.value, which holds the
            // same index.
            pingsDropdown.onValueChanged.AddListener((int a) =>
            {
                SetPingsPanel(pingsDropdown.value);
            });

            // Builds the three option labels and selects the panel stored in
            // Constant.MY_PING_INDEX.
            PopulatePingsOptions();
            BricksController.PopulateBricks();
            currentMenu = StateName;

        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            BricksModel.OnLoadedBricks -= PopulatePings;
            // Clears the runtime listeners so the next ViewWillAppear does not stack a second
            // handler onto the dropdown.
            pingsDropdown.onValueChanged.RemoveAllListeners();
        }

        #endregion

        #region populate-methods


        //populate own UI
        public void PopulatePings(Dictionary<string, List<Brick>> pings)
        {

            // Expects the keys "owned", "gifted" and "received"; a missing key throws
            // KeyNotFoundException. Each placeholder text is active only when its list is empty.
            ownedPingText.gameObject.SetActive(pings["owned"].Count <= 0);
            // Populate takes an ArrayList, so the list is copied into one; after this the cells
            // exist and can be wired below.
            ownedPingList.Populate(new System.Collections.ArrayList(pings["owned"]));
            for (int index = 0; index < ownedPingList.Cells.Count; index++)
            {
                // Owned cells only offer sending, routed to OnSendPing with the ping id.
                ownedPingList.Cells[index].GetComponent<UIPingCell>().OnSendPing += OnSendPing;
            }


            giftedPingText.gameObject.SetActive(pings["gifted"].Count <= 0);
            giftedPingList.Populate(new System.Collections.ArrayList(pings["gifted"]));
            for (int index = 0; index < giftedPingList.Cells.Count; index++)
            {
                // Gifted cells only offer viewing, which goes through the gifted selection path.
                giftedPingList.Cells[index].GetComponent<UIPingCell>().OnViewPing += OnViewPingGifted;
            }


            receivedPingText.gameObject.SetActive(pings["received"].Count <= 0);
            receivedPingList.Populate(new System.Collections.ArrayList(pings["received"]));
            for (int index = 0; index < receivedPingList.Cells.Count; index++)
            {
                // Received cells offer both opening the ping and viewing its details.
                UIPingCell pingCell = receivedPingList.Cells[index].GetComponent<UIPingCell>();
                pingCell.OnOpenPing += OnOpenPing;
                pingCell.OnViewPing += OnViewPingReceived;
            }
        }

        /// <summary>
        /// Stats arrive through a callback and the dropdown is rebuilt only on success; on error
        /// the previous options stay and only a log line is written.
        /// </summary>
        public void PopulatePingsOptions()
        {
            BricksController.GetBricksStats((BrickStats stats, bool isUnlimited) =>
            {
                List<TMP_Dropdown.OptionData> dropdownOptions = new List<TMP_Dropdown.OptionData>();
                // With an unlimited plan the owned count is dropped, e.g. "My Pings - Unlimited
                // Pings" instead of "My Pings - 5 Pings".
                if (isUnlimited)
                    dropdownOptions.Add(new TMP_Dropdown.OptionData($"My Pings - Unlimited Pings"));
                else
                    dropdownOptions.Add(new TMP_Dropdown.OptionData($"My Pings - {stats.OwnedPings} Pings"));

                dropdownOptions.Add(new TMP_Dropdown.OptionData($"Gifted - {stats.GiftedPings} Pings"));
                dropdownOptions.Add(new TMP_Dropdown.OptionData($"Pings I Received - {stats.ReceivedPings} Pings"));

                // The order added here (owned, gifted, received) is the order SetPingsPanel maps
                // onto the scroll views.
                pingsDropdown.options = dropdownOptions;
                // Restores the list chosen on MyPingsView, expected to be 0, 1 or 2.
                pingsDropdown.value = Constant.MY_PING_INDEX;
                // Called directly because assigning value raises onValueChanged only when the
                // index actually changes; if it was already 1 and stays 1, no listener would run.
                SetPingsPanel(pingsDropdown.value);
            }
            , (string error) =>
            {
                Debug.Log(error);
            });
        }
        #endregion

        #region events-callback

        /// <summary>
        /// Hides every scroll view, then shows the one at index; an index outside the list throws
        /// ArgumentOutOfRangeException after all have been hidden.
        /// </summary>
        private void SetPingsPanel(int index)
        {
            pingsScrollViews.ForEach(x =>
            {
                x.gameObject.SetActive(false);
            });
            pingsScrollViews[index].gameObject.SetActive(true);
        }

        #endregion

        #region button-callback

        /// <summary>
        /// Prepares sending for the ping id and segues only when the controller calls back; the
        /// callback is the first argument and the id the second.
        /// </summary>
        public void OnSendPing(string id)
        {
            SendBrickController.InitSendPing(() =>
            {
                segueToSendPingView.Perform();
            }, id);
        }

        /// <summary>
        /// Chains three calls: open the ping, clear the wall filter, then reload wall bricks with
        /// true. Only after the reload succeeds does it move to the main view; the reload's error
        /// handler is empty, so on failure the view stays here.
        /// </summary>
        public void OnOpenPing(string id)
        {
            BricksController.InitOpenBrick(id, () =>
            {
                BricksController.RemoveFilter(() =>
                {
                    BricksController.GetWallBricks(true, () =>
                    {
                        segueToMainView.Perform();
                    }, error =>
                    {
                    });
                });
            });
        }

        /// <summary>
        /// A null or empty labelId means a personal ping, selected through BricksController under
        /// the "gifted" list name. Otherwise the ping belongs to an organization, which is selected
        /// first so the brick is chosen within it.
        /// </summary>
        public void OnViewPingGifted(string id, string code, string labelId, string organizationId)
        {
            if (string.IsNullOrEmpty(labelId))
            {
                BricksController.InitSelectBrick(id, code, "gifted", () =>
                {
                    segueToPingDetailsView.Perform();

                }, (string error) =>
                {
                    ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" });
                });
            }
            else
            {
                // The brick is selected only in this callback, after the organization has been
                // set; string.Empty is passed as the second argument.
                OrganizationBricksController.InitSelectOrganization(organizationId, string.Empty, () =>
                {
                    OrganizationBricksController.InitSelectBrick(id, code, () =>
                    {
                        segueToOrganizationPingDetailsView.Perform();
                    }, (string error) =>
                    {
                        ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" });
                    });

                });
            }
        }

        /// <summary>
        /// Same branching as OnViewPingGifted but under the "received" list name; a selection error
        /// shows an alert and the view stays.
        /// </summary>
        public void OnViewPingReceived(string id, string code, string labelId, string organizationId)
        {
            if (string.IsNullOrEmpty(labelId))
            {
                BricksController.InitSelectBrick(id, code, "received", () =>
                {
                    segueToPingDetailsView.Perform();

                }, (string error) =>
                {
                    ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" });
                });
            }
            else
            {
                OrganizationBricksController.InitSelectOrganization(organizationId, string.Empty, () =>
                {
                    OrganizationBricksController.InitSelectBrick(id, code, () =>
                    {
                        segueToOrganizationPingDetailsView.Perform();
                    }, (string error) =>
                    {
                        ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" });
                    });

                });
            }
        }

        /// <summary>
        /// Returns to the summary view that holds the three counts.
        /// </summary>
        public void BackButtonTapped()
        {
            segueToMyPingsView.Perform();
        }
        #endregion

        #region msc-methods
        #endregion


    }
}
