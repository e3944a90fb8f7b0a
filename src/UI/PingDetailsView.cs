/*
 * Subscribes to the bricks model while the view is on screen and asks the controller to populate
 * the details, which fill the grid. pageReset jumps back to the first cell. Next and previous
 * scroll one cell from the rounded grid position. Reaching the last loaded cell requests one more
 * page, and isLoading keeps that to one request at a time. Every cell action first selects its
 * brick on BricksController by id, because the controller's calls act on that selection. Leaving
 * the view ends the selection, and every failure hides the loading overlay and shows an error
 * alert.
 */
using System.Collections.Generic;
using UIToolkit.UI;
using UnityEngine;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
    /// <summary>
    /// The selected brick and the bricks after it, one cell each: reactions, report, visibility and
    /// view on wall go to BricksController; the next page loads at the last cell. Leaving ends the
    /// selection.
    /// </summary>
    public class PingDetailsView : BaseView
    {
        [Header("Classes")]
        public BricksController BricksController;
        public BricksModel BricksModel;

        [Header("UI")]
        [SerializeField] UIBrickDetailsGrid gridView;

        [Header("Segues")]
        /// <summary>Pointed at the view this one was entered from on every appear.</summary>
        [SerializeField] UISegue segueBack;

        int count;
        bool isLoading;

        public override void Awake()
        {
            base.Awake();
            // The handlers are set once on the grid's shared context, so every cell routes through
            // them.
            BrickDetailsContext context = gridView.Context;
            // 1 like, 2 love, 3 cheer, as the model sends them.
            context.OnLikeClicked = id => React(id, 1);
            context.OnLoveClicked = id => React(id, 2);
            context.OnCheerClicked = id => React(id, 3);
            context.OnReportClicked = Report;
            context.OnVisibilityToggleChanged = SetVisibility;
            // The wall found at the brick: its occasion, the brick flying in first.
            int occasion = (int)BricksModel.FilterType.OCCASION;
            context.OnViewOnWallClicked = id => BricksController.SetSelectedBrick(id, brick =>
                BricksController.SetFilter(occasion, brick.Code, () => BricksController.FindBrick(occasion, segueToMainView.Perform)));
        }

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            if (sourceView != null)
            {
                // A null sourceView keeps the target from an earlier appear.
                segueBack.targetView = sourceView;
            }
            // Subscribing first lets later pages from the model reach the grid, while
            // PopulatePingDetails gets DisplayBricks as a callback for the list it already holds.
            BricksModel.OnLoadedBrickDetails += DisplayBricks;
            BricksController.PopulatePingDetails(DisplayBricks);
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            BricksModel.OnLoadedBrickDetails -= DisplayBricks;
            // Unsubscribing and ending the selection mean the next appear starts again from
            // PopulatePingDetails.
            BricksController.CompleteSelectBrick();
        }

        void DisplayBricks(List<BrickData> bricks, bool pageReset)
        {
            // count is the loaded list length, which ShowCell clamps against and compares with to
            // detect the last cell.
            count = bricks.Count;
            gridView.UpdateContents(bricks);
            if (pageReset)
            {
                gridView.JumpTo(0);
            }
        }

        public void NextButtonTapped()
        {
            // Position is rounded first, so a grid resting at 2.6 counts as cell 3 and Next
            // scrolls to cell 4.
            ShowCell(Mathf.RoundToInt(gridView.Position) + 1);
        }

        public void PreviousButtonTapped()
        {
            ShowCell(Mathf.RoundToInt(gridView.Position) - 1);
        }

        void ShowCell(int index)
        {
            // With count 5, index 7 becomes 4 and -1 becomes 0. With an empty list, Max keeps the
            // upper bound at 0 rather than -1.
            index = Mathf.Clamp(index, 0, Mathf.Max(count - 1, 0));
            gridView.ScrollTo(index, 0.3f);
            // With count 0, index is 0 and count - 1 is -1, so no page is requested. Both
            // callbacks clear isLoading, so after a failure the page can be tried again by
            // scrolling back to the last cell.
            if (index == count - 1 && !isLoading)
            {
                isLoading = true;
                BricksController.GetBrickDetailsV2(false, () => isLoading = false, error => isLoading = false);
            }
        }

        public void BackButtonTapped()
        {
            segueBack.Perform();
        }

        void React(string id, int reaction)
        {
            BricksController.SetSelectedBrick(id, brick =>
            {
                LoadingView.Instance.Show();
                // The overlay shown here is hidden by the success callback or by Failed.
                BricksController.SendBrickReaction(reaction, LoadingView.Instance.Hide, Failed);
            });
        }

        void Report(string id)
        {
            BricksController.SetSelectedBrick(id, brick =>
            {
                LoadingView.Instance.Show();
                BricksController.ReportBrick(() =>
                {
                    LoadingView.Instance.Hide();
                    ModalView.Instance.ShowAlert("Report", "Thank you, this Ping has been reported.", new string[] { "OK" });
                }, Failed);
            });
        }

        /// <summary>Showing a cell sets its toggle too, so only a change of state is sent.</summary>
        void SetVisibility(string id, bool isPrivate)
        {
            BricksController.SetSelectedBrick(id, brick =>
            {
                // A null brick means the id could not be selected, so nothing is sent.
                if (brick == null || brick.IsPrivate == isPrivate)
                {
                    return;
                }
                LoadingView.Instance.Show();
                // On success only the overlay is hidden, and the returned message is dropped.
                BricksController.UpdateBrickVisibilityStatus(isPrivate, message => LoadingView.Instance.Hide(), Failed);
            });
        }

        void Failed(string error)
        {
            // Every action shares this handler, so a failure always clears the overlay before the
            // alert appears.
            LoadingView.Instance.Hide();
            ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" });
        }
    }
}
