/*
 * Lists wall bricks in a horizontally scrolling grid and opens a brick's details when a cell is
 * tapped. Start subscribes PopulatePings to BricksModel.OnLoadedWallBricks and asks
 * BricksController for the first page. Reaching the end of the scrollbar requests the next page,
 * and each load refills the grid through the same event. A tap selects the brick, then swaps this
 * object for the details object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using WOK.Controllers;
using WOK.Models;

namespace WOK.UI
{
    using Data;

    public class ARView : MonoBehaviour
    {
        [Header("Classes")]
        public BricksController BricksController;
        public BricksModel BricksModel;
        public PlayerController PlayerController;

        [Header("UI")]
        [SerializeField] private UIGrid gridView;
        [SerializeField] private Scroller scrollRect;
        [SerializeField] private RectTransform content;
        [SerializeField] private GameObject ARPingDetailsObject;

        public void Awake()
        {
            PlayerController = FindFirstObjectByType<PlayerController>();
            BricksController = FindFirstObjectByType<BricksController>();
            BricksModel = FindFirstObjectByType<BricksModel>();
        }

        public void Start()
        {
            BricksModel.OnLoadedWallBricks += PopulatePings;
            BricksController.PopulateWallBricks(() =>
            {

            });

            scrollRect.Scrollbar.onValueChanged.AddListener(OnHorizontalScrollChanged);
        }

        /// <summary>
        /// Only pings and type are read. Any type above 0 turns the grid filter on, so 0 or a
        /// negative type shows the list unfiltered. The click handler is registered again on each
        /// load.
        /// </summary>
        private void PopulatePings(List<BrickData> pings, int type, string search, bool pageReset, int totalPings, bool isForceHideFilterPanel = false)
        {
            gridView.OnCellClicked(OnPingTapped);
            gridView.SetFilter(type > 0);
            gridView.UpdateContents(pings);
        }

        private void OnHorizontalScrollChanged(float value)
        {
            // Each change that leaves the scrollbar at 1 or beyond requests another page.
            if (value >= 1)
            {
                OnPageCompleted();
            }
        }

        private void OnPageCompleted()
        {
            BricksController.GetWallBricks(false, () =>
            {

            }, (string error) =>
            {

            });
        }

        private void OnPingTapped(int index, string id, string code)
        {
            // The views swap only on success; an error leaves this list showing.
            BricksController.InitSelectBrick(id, code, "wall", () =>
            {
                ARPingDetailsObject.SetActive(true);
                gameObject.SetActive(false);
            }, (string error) =>
            {

            });
        }

        public void OnDestroy()
        {
            BricksModel.OnLoadedWallBricks -= PopulatePings;
            scrollRect?.Scrollbar.onValueChanged.RemoveAllListeners();
        }
    }
}
