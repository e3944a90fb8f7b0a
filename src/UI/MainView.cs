/*
 * Drives the main wall screen. When it appears it turns the wall on and subscribes to slider
 * paging and filter-cancel events. Once fully shown it checks whether a brick is waiting to be
 * opened or whether a deep link points at one. Bricks loaded by BricksModel reach the grid and
 * slider through PopulatePings, which stays subscribed from Awake to OnDestroy. The paging and
 * filter handlers are attached in ViewWillAppear and detached in ViewDisappeared, so they fire
 * only while the view is up. An opened brick is shown, after an optional animation, in the shared
 * MainViewPingDetailsView, with wall input switched off until it is cancelled, fails or a grid
 * cell animation completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIToolkit.UI;
using WOK.Data;
using WOK.Controllers;
using WOK.Models;
using WOK.Data.Menu;

namespace WOK.UI
{
    /// <summary>
    /// Every public and serialized reference must be assigned in the scene: the handlers
    /// dereference them without null checks, except for viewInARButton and WallRendererController.
    /// </summary>
    public class MainView : BaseView
    {
        [Header("Classes")]
        public BricksController BricksController;
        public BricksModel BricksModel;
        public UIBrickSlider UIBrickSlider;
        public DeeplinkController DeeplinkController;
        public WallRendererController WallRendererController;

        [Header("UI")]
        [SerializeField] private UIGrid gridView;
        [SerializeField] private UnityEngine.UI.Extensions.Scroller scrollRect;
        [SerializeField] private RectTransform content;
        [SerializeField] private UIFilterPanel filterPanel;
        [SerializeField] private GameObject viewInARButton;
        /// <summary>
        /// mainWallObject and backGroundObject are always switched in opposite directions: the wall
        /// is active while this view is shown, and the background while it is hidden.
        /// </summary>
        public GameObject mainWallObject;
        public GameObject backGroundObject;
        /// <summary>
        /// Disabled while an opened brick is on screen so taps do not reach the wall; re-enabled on
        /// Cancel, on a details error, when a cell animation completes and when the view
        /// disappears.
        /// </summary>
        public GraphicRaycaster wallRaycaster;
        
        [Header("Segues")]
        [SerializeField] private UISegue segueToPingDetailsView;
        [SerializeField] private UISegue segueToMyPingDetailsView;

        /// <summary>
        /// Written into currentMenu each time the view is about to appear.
        /// </summary>
        private MenuType StateName { get { return MenuType.WOK; } }

        private List<UIWallPingCell> pingCellList = new List<UIWallPingCell>();

        /// <summary>
        /// Each subscription here is paired with a removal in ViewDisappeared, so each handler is
        /// attached once per visible period.
        /// </summary>
        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            wallRaycaster.enabled = true;
            mainWallObject.SetActive(true);
            backGroundObject.SetActive(false);
            UIBrickSlider.OnPageCompleted += OnPageCompleted;
            filterPanel.OnFilterCancelTapped += OnRemoveFilter;
            // Null-conditional, so a scene without a wall renderer still works; the Release call
            // in ViewDisappeared mirrors it.
            WallRendererController?.Init();
            currentMenu = StateName;
        }
        
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            mainWallObject.SetActive(false);
            backGroundObject.SetActive(true);
            UIBrickSlider.OnPageCompleted -= OnPageCompleted;
            filterPanel.OnFilterCancelTapped -= OnRemoveFilter;
            wallRaycaster.enabled = true;
            // Hides any open-brick animation that may still be on screen when the view leaves.
            AnimationView.Instance.Hide(0);
            if (viewInARButton != null) {  viewInARButton.SetActive(true); } 
            WallRendererController?.Release();
            // Runs after the view is torn down; a wall reload it starts still reaches the grid
            // through PopulatePings, which stays subscribed until OnDestroy.
            Reset();
        }
        
        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // Opening a pending brick is deferred until the view has fully appeared.
            CheckOpenBrick();
        }

        public override void Awake()
        {
            base.Awake();
            // Subscribed here rather than in ViewWillAppear, so wall data loaded while the view is
            // hidden still updates the grid; OnDestroy removes the subscription.
            BricksModel.OnLoadedWallBricks += PopulatePings;
            // The slider gets its scroller and content before any page event can reach
            // OnPageCompleted.
            UIBrickSlider.Init(scrollRect, content);
        }

        /// <summary>
        /// Has two paths. With an open brick id already stored, it shows that brick. Otherwise it
        /// consults the deep link, and on the open routes stores the linked brick as the open
        /// brick, reloads the wall and calls itself again. That second call finds a non-empty id
        /// and takes the first path, which ends the recursion.
        /// </summary>
        private void CheckOpenBrick()
        {
            Debug.Log(BricksController.GetOpenBrickId());
            if (!string.IsNullOrEmpty(BricksController.GetOpenBrickId()))
            {
                // Wall taps are blocked and the AR button is hidden for as long as the opened
                // brick is being presented.
                wallRaycaster.enabled = false;
                if (viewInARButton != null) { viewInARButton.SetActive(false); }
                string animation = BricksController.GetOpenBrickAnimation();
                Debug.Log(animation);
                // "no_animation" loads the details straight away, any other non-empty name is
                // played first, and a null or empty name opens nothing.
                if (animation == "no_animation")
                {
                    LoadingView.Instance.Show();
                    BricksController.GetSelectedBrickDetails(BricksController.GetOpenBrickId(), delegate (BrickData brick) {
                        LoadingView.Instance.Hide();
                        AnimationView.Instance.Hide(1);
                        // Only Cancel re-enables wall input here; any other button, such as Next,
                        // leaves it off, and OnPingAnimationCompleted is where it is turned back
                        // on.
                        MainViewPingDetailsView.Instance.DisplayItem(brick, delegate (string buttonName) {
                            if (buttonName == "Cancel") { wallRaycaster.enabled = true; }
                        });
                    }, delegate (string error) {
                        LoadingView.Instance.Hide();
                        // The wall takes input again, as after Cancel, and the error shows.
                        AnimationView.Instance.Hide(1);
                        wallRaycaster.enabled = true;
                        if (viewInARButton != null) { viewInARButton.SetActive(true); }
                        ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" });
                    });
                }
                else if (!string.IsNullOrEmpty(animation))
                {
                    // The details request starts only from the animation's completion callback, so
                    // the loading indicator appears after the animation has played.
                    AnimationView.Instance.ShowAnimation(animation, delegate {
                        LoadingView.Instance.Show();
                        BricksController.GetSelectedBrickDetails(BricksController.GetOpenBrickId(), delegate (BrickData brick) {
                            LoadingView.Instance.Hide();
                            AnimationView.Instance.Hide(1);
                            MainViewPingDetailsView.Instance.DisplayItem(brick, delegate (string buttonName) {
                                if (buttonName == "Cancel") { wallRaycaster.enabled = true; }
                            });
                        }, delegate (string error) {
                            LoadingView.Instance.Hide();
                            AnimationView.Instance.Hide(1);
                            wallRaycaster.enabled = true;
                            if (viewInARButton != null) { viewInARButton.SetActive(true); }
                            ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" });
                        });
                    });
                }
            }
            else
            {
                DeeplinkController.CheckDeepLink(delegate (BrickData brick) {
                    // NONE or PICKED status goes through the ping-alert check and otherwise opens
                    // the brick; COMPLETED filters the wall by the brick's code; any other status
                    // does nothing.
                    if (brick.Status == (int)BrickData.BrickStatus.NONE || brick.Status == (int)BrickData.BrickStatus.PICKED)
                    {
                        BricksController.GetPingAlert(delegate (bool isPingAlertOn, string pingCode) {
                            if (isPingAlertOn)
                            {
                                // The button callback clears the pingcode parameter, refreshes
                                // brick data and moves to the my-ping details view.
                                ModalView.Instance.ShowAlert("You've got a Ping", "Good news!\nYour Ping has arrived in your Wallet.", new string[] {"Tap to view!"}, delegate (string buttonName) {
                                    DeeplinkController.RemoveDeeplinkParameters("pingcode");
                                    Constant.MY_PING_INDEX = 2;
                                    LoadingView.Instance.Show();
                                    // The segue runs whether the refresh succeeds or fails; only
                                    // the log differs.
                                    BricksController.UpdateBricksData(delegate {
                                        LoadingView.Instance.Hide();
                                        segueToMyPingDetailsView.Perform();
                                    }, delegate (string error) {
                                        Debug.Log(error);
                                        LoadingView.Instance.Hide();
                                        segueToMyPingDetailsView.Perform();
                                    });
                                }, null, true, delegate (bool isPopupOn) {
                                    // The toggle value is inverted before it is stored, so ticking
                                    // the don't-show box passes false to PingAlert.
                                    BricksModel.PingAlert(!isPopupOn);
                                });
                            }
                            else
                            {
                                // The chain stores the open brick, clears any filter, reloads the
                                // wall from the start, then drops the pingcode parameter and
                                // re-enters CheckOpenBrick to show the brick. If the wall load
                                // fails, only the parameter is removed and no brick is shown.
                                BricksController.InitOpenBrick(brick.Id, delegate {
                                    BricksController.RemoveFilter(delegate {
                                        BricksController.GetWallBricks(true, delegate {
                                            DeeplinkController.RemoveDeeplinkParameters("pingcode");
                                            CheckOpenBrick();
                                        }, delegate (string error) {
                                            DeeplinkController.RemoveDeeplinkParameters("pingcode");
                                        });
                                    });
                                });
                            }
                        }, delegate (string error) {
                            // When the ping-alert lookup fails, the brick is opened the same way
                            // as when no alert is on.
                            BricksController.InitOpenBrick(brick.Id, delegate {
                                BricksController.RemoveFilter(delegate {
                                    BricksController.GetWallBricks(true, delegate {
                                        DeeplinkController.RemoveDeeplinkParameters("pingcode");
                                        CheckOpenBrick();
                                    }, delegate (string wallError) {
                                        DeeplinkController.RemoveDeeplinkParameters("pingcode");
                                    });
                                });
                            });
                        });
                    }
                    else if (brick.Status == (int)BrickData.BrickStatus.COMPLETED)
                    {
                        LoadingView.Instance.Show();
                        // Filters the wall by occasion using the brick's code instead of opening
                        // the brick. The pingcode parameter is removed after either outcome of the
                        // load.
                        BricksModel.SetFilter((int)BricksModel.FilterType.OCCASION, brick.Code, delegate {
                            BricksModel.GetWallBricks(true, delegate {
                                LoadingView.Instance.Hide();
                                DeeplinkController.RemoveDeeplinkParameters("pingcode");
                            }, delegate (string error) {
                                LoadingView.Instance.Hide();
                                DeeplinkController.RemoveDeeplinkParameters("pingcode");
                            });
                        });
                    }
                }, delegate (string error) {
                    BricksController.GetPingAlert(delegate (bool isPingAlertOn, string pingCode) {
                        // Alert off with a code fetches that ping and opens it like a deep-linked
                        // one, without touching deeplink parameters; alert on with a code shows
                        // the arrival popup; no code does nothing.
                        if (!isPingAlertOn && !string.IsNullOrEmpty(pingCode))
                        {
                            DeeplinkController.GetPingData(pingCode, delegate (BrickData brick) {
                                BricksController.InitOpenBrick(brick.Id, delegate {
                                    BricksController.RemoveFilter(delegate {
                                        BricksController.GetWallBricks(true, delegate {
                                            CheckOpenBrick();
                                        }, delegate (string wallError) { });
                                    });
                                });
                            }, delegate (string pingDataError) {
                                Debug.Log(pingDataError);
                            });
                        }
                        else if (isPingAlertOn && !string.IsNullOrEmpty(pingCode))
                        {
                            ModalView.Instance.ShowAlert("You've got a Ping", "Good news!\nYour Ping has arrived in your Wallet.", new string[] { "Tap to view!" }, delegate (string buttonName) {
                                Constant.MY_PING_INDEX = 2;
                                LoadingView.Instance.Show();
                                BricksController.UpdateBricksData(delegate {
                                    LoadingView.Instance.Hide();
                                    segueToMyPingDetailsView.Perform();
                                }, delegate (string updateError) {
                                    Debug.Log(updateError);
                                    LoadingView.Instance.Hide();
                                    segueToMyPingDetailsView.Perform();
                                });
                            }, null, true, delegate (bool isPopupOn) {
                                BricksModel.PingAlert(!isPopupOn);
                            });
                        }
                    }, delegate (string alertError) {
                        Debug.Log(alertError);
                    });
                });
            }
        }

        /// <summary>
        /// Handler for BricksModel.OnLoadedWallBricks. A type above 0 marks the grid as filtered.
        /// The slider receives this batch's size, so 20 pings with totalPings 57 and pageReset true
        /// give UpdateSlider(20, 57, true).
        /// </summary>
        private void PopulatePings(List<BrickData> pings, int type, string search , bool pageReset, int totalPings, bool isForceHideFilterPanel = false)
        {
            filterPanel.SetFilter(type, search, isForceHideFilterPanel);
            // The click and animation handlers are passed to the grid again on every load.
            gridView.OnCellClicked(OnPingTapped);
            gridView.OnCellAnimationCompleted(OnPingAnimationCompleted);
            gridView.SetFilter(type > 0);
            gridView.UpdateContents(pings);
            UIBrickSlider.UpdateSlider(pings.Count, totalPings, pageReset);
        }

        /// <summary>
        /// Raised by the slider when a page is done; it loads more bricks with false, where the
        /// filter and reset paths pass true. The loader hides on both outcomes.
        /// </summary>
        private void OnPageCompleted()
        {
            LoadingView.Instance.Show();
            BricksController.GetWallBricks(false, delegate {
                LoadingView.Instance.Hide();
            }, delegate (string error) {
                LoadingView.Instance.Hide();
            });
        }
        
        private void OnPingTapped(int index, string id, string code)
        {
            LoadingView.Instance.Show();
            // The selection is tagged with the source "wall"; the details segue runs only on
            // success, and on failure the loader just hides.
            BricksController.InitSelectBrick(id, code, "wall", delegate {
                LoadingView.Instance.Hide();
                segueToPingDetailsView.Perform();
            }, delegate(string error) {
                LoadingView.Instance.Hide();
            });
        }
        
        /// <summary>
        /// Runs when a grid cell's animation ends. It restores wall input and the AR button, then
        /// refreshes bricks with false, ignoring the result.
        /// </summary>
        private void OnPingAnimationCompleted(int index, string id)
        {
            wallRaycaster.enabled = true;
            if (viewInARButton != null) { viewInARButton.SetActive(true); }
            BricksController.RefreshBricks(false, delegate {});
        }
        
        /// <summary>
        /// Called when the filter panel's cancel is tapped; it clears the filter and reloads the
        /// wall from the start.
        /// </summary>
        private void OnRemoveFilter()
        {
            LoadingView.Instance.Show();
            BricksController.RemoveFilter(delegate {
                BricksController.GetWallBricks(true, delegate {
                    LoadingView.Instance.Hide();
                }, delegate (string error) {
                    LoadingView.Instance.Hide();
                });
            });
        }
        
        /// <summary>
        /// Clears the open brick. Only when no filter applies (type 0) does it clear filters and,
        /// if PlayerPrefs holds a login type, reload the wall. With a filter active, the wall stays
        /// filtered.
        /// </summary>
        private void Reset()
        {
            BricksController.ResetOpenBrick(delegate {
                BricksController.CheckAnyFilterApply(delegate (int type) {
                    if (type == 0)
                    {
                        BricksController.RemoveFilter(delegate {
                            if (PlayerPrefs.HasKey(Constant.LoginType))
                            {
                                BricksController.GetWallBricks(true, delegate {
                                    LoadingView.Instance.Hide();
                                }, delegate (string error) {
                                    LoadingView.Instance.Hide();
                                });
                            }
                        });
                    }
                });
            });
        }

        private void OnDestroy()
        {
            // Pairs with the subscription in Awake so the model does not keep calling a destroyed
            // view.
            BricksModel.OnLoadedWallBricks -= PopulatePings;
        }
    }
}
