/*
 * Keeps a page-by-page list of bricks for one code and origin, plus a single-brick lookup by id.
 * Init must run first: it stores the id, code and origin used by the two fetch methods and clears
 * earlier results. GetPingDetails appends one page per call and advances the page counter from the
 * server's pagination. The update, lookup and populate methods work on the list already loaded and
 * make no request.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    public class BrickDetailsDispatcher : MonoBehaviour
    {
        public List<BrickData> WallBricksData = new List<BrickData>();
        Pagination Pagination = new Pagination();
        string id;
        string code;
        string comeFrom;
        bool pageReset = false;

        public void Init(string id, string code, string comeFrom)
        {
            this.id = id;
            this.code = code;
            this.comeFrom = comeFrom;
            WallBricksData.Clear();
            // Limit is set after Reset so that the reset cannot overwrite the page size of 5.
            Pagination.Reset();
            Pagination.Limit = 5;
        }

        /// <summary>
        /// Adds the single brick for the id to the list. On error it logs and calls OnFailed.
        /// </summary>
        public void GetFirstPingDetails(APIModel APIModel, Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetBrickDetailsRequest request = new APIModel.GetBrickDetailsRequest
            {
                Id = id
            };
            APIModel.GetBrickDetails(request, (response) =>
            {
                // The brick is appended, not swapped in, so calling this twice adds the brick
                // twice.
                WallBricksData.Add(response.ResponseData.Brick);
                OnSuccess?.Invoke();
            }, (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        public void GetPingDetails(bool pageReset, APIModel APIModel, Action<List<BrickData>, bool> OnSuccess, Action<string> OnFailed)
        {
            // The flag is only stored and passed back to callers; it does not clear the list or
            // pagination here.
            this.pageReset = pageReset;
            if (Pagination.Page <= Pagination.TotalPages)
            {
                APIModel.GetBrickDetailsV2Request request = new APIModel.GetBrickDetailsV2Request
                {
                    Code = code,
                    ComeFrom = comeFrom,
                    Page = Pagination.Page,
                    Limit = Pagination.Limit
                };
                APIModel.GetBrickDetailsV2(request, (response) =>
                {
                    WallBricksData.AddRange(response.ResponseData.Bricks);
                    // The server's pagination replaces the local one, and Page is then advanced.
                    // For example, a response for page 1 of 3 leaves Page at 2, and after page 3
                    // it is 4, so the next call reports "Page is completed".
                    Pagination = response.Pagination;
                    Pagination.Page++;
                    OnSuccess?.Invoke(WallBricksData, pageReset);
                }, (error) =>
                {
                    OnFailed?.Invoke(error);
                });
            }
            else
            {
                OnFailed?.Invoke("Page is completed");
            }
        }

        public void PopulatePingDetails(Action<List<BrickData>, bool> OnSuccess)
        {
            if (OnSuccess != null)
                OnSuccess(WallBricksData, pageReset);
        }

        public void UpdatePingDetails(BrickData brickData, Action<List<BrickData>> OnSuccess)
        {
            // A brick not already in the list is not added, but the callback still runs with the
            // unchanged list.
            int index = WallBricksData.FindIndex(x => x.Id == brickData.Id);
            if (index != -1)
            {
                WallBricksData[index] = brickData;
            }

            if (OnSuccess != null)
                OnSuccess(WallBricksData);
        }

        /// <summary>
        /// Returns the first brick with a matching id, or null when none is loaded.
        /// </summary>
        public BrickData GetSelectedBrickData(string id)
        {
            if (WallBricksData.Exists(x => x.Id == id))
                return WallBricksData.Find(x => x.Id == id);

            return null;
        }

        public void Reset()
        {
            WallBricksData.Clear();
            Pagination.Reset();
        }
    }
}
