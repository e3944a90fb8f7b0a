/*
 * Loads the wall's bricks page by page and appends each page to one shared list. The fetch methods
 * choose a search request when a filter with a nonzero type and a non-empty search string is set,
 * and a plain newest-first listing otherwise. Setting or removing a filter calls Reset first, so
 * the next fetch starts again from an empty list. Every successful fetch takes over the server's
 * pagination and moves to the next page. Search fetches also carry the LastBrickCodes returned by
 * the previous search page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    public class BrickDispatcher : MonoBehaviour
    {
        List<BrickData> WallBricksData = new List<BrickData>();
        Pagination Pagination = new Pagination();
        Filter Filter = new Filter();
        /// <summary>
        /// Codes from the last search response, sent with the next search request; plain listings
        /// neither send nor update them.
        /// </summary>
        List<string> LastBrickCodes = new List<string>();

        public void SetFilter(int type, string search, Action OnSuccess)
        {
            // Clearing happens before the new filter is stored, so bricks from the old filter
            // never mix with the new results.
            Reset();
            Filter.Type = type;
            Filter.Search = search;
            if (OnSuccess != null)
                OnSuccess();
        }

        public void RemoveFilter(Action OnSuccess)
        {
            Reset();
            Filter.Type = 0;
            Filter.Search = string.Empty;

            if (OnSuccess != null)
                OnSuccess();
        }

        public void GetWallPings(APIModel APIModel, Action<List<BrickData>, int, string, int> OnSuccess, Action<string> OnFailed)
        {
            // Page runs one past the last page received, so a Page greater than TotalPages means
            // every page has been loaded.
            if (Pagination.Page <= Pagination.TotalPages)
            {
                // A filter applies only when both parts are set; a type with an empty search, or a
                // search with type 0, falls through to the plain listing.
                if (Filter != null && Filter.Type != 0 && !string.IsNullOrEmpty(Filter.Search))
                {
                    APIModel.GetFindPingsRequest request = new APIModel.GetFindPingsRequest
                    {
                        Type = Filter.Type,
                        Search = Filter.Search,
                        Page = Pagination.Page,
                        Limit = Pagination.Limit,
                        LastBrickCodes = LastBrickCodes
                    };
                    APIModel.GetWallPings(request, (response) =>
                    {
                        WallBricksData.AddRange(response.ResponseData.Bricks);
                        // The server's pagination replaces the local one, and Page is then
                        // advanced so the next call requests the following page.
                        Pagination = response.Pagination;
                        Pagination.Page++;
                        LastBrickCodes = response.ResponseData.LastBrickCodes;
                        OnSuccess?.Invoke(WallBricksData, Filter.Type, Filter.Search, Pagination.Total);
                    }, (error) =>
                    {
                        OnFailed?.Invoke(error);
                    });
                }
                else
                {
                    APIModel.GetWallPingsRequest request = new APIModel.GetWallPingsRequest
                    {
                        Page = Pagination.Page,
                        Limit = Pagination.Limit,
                        SortBy = "created_at",
                        SortOrder = "desc"
                    };
                    APIModel.GetWallPings(request, (response) =>
                    {
                        WallBricksData.AddRange(response.ResponseData.Bricks);
                        Pagination = response.Pagination;
                        Pagination.Page++;
                        OnSuccess?.Invoke(WallBricksData, 0, string.Empty, Pagination.Total);
                    }, (error) =>
                    {
                        OnFailed?.Invoke(error);
                    });
                }
            }
            else
            {
                OnFailed?.Invoke("Page is completed");
            }
        }

        public void GetFilterWallPings(APIModel APIModel, Action<List<BrickData>, int, string, int> OnSuccess, Action<string> OnFailed)
        {
            if (Pagination.Page <= Pagination.TotalPages)
            {
                if (Filter != null && Filter.Type != 0 && !string.IsNullOrEmpty(Filter.Search))
                {
                    APIModel.GetFindPingsRequest request = new APIModel.GetFindPingsRequest
                    {
                        Type = Filter.Type,
                        Search = Filter.Search,
                        Page = Pagination.Page,
                        Limit = Pagination.Limit,
                        LastBrickCodes = LastBrickCodes
                    };
                    APIModel.GetWallPings(request, (response) =>
                    {
                        // The first brick of the page is marked for animation and moved later in
                        // the page. Because Insert adds it again before RemoveAt(0) drops the
                        // original, it ends one place lower than the insert index.
                        var responseBricks = response.ResponseData.Bricks;
                        if (responseBricks.Count > 30)
                        {
                            responseBricks[0].BrickAnimation = true;
                            // The integer Range excludes 28, so the insert index is 23 to 27 and
                            // the brick ends at 22 to 26. For example, with 40 bricks and a roll
                            // of 25, it ends at index 24.
                            responseBricks.Insert(UnityEngine.Random.Range(23, 28), responseBricks[0]);
                            responseBricks.RemoveAt(0);
                        }
                        else if (responseBricks.Count > 0)
                        {
                            responseBricks[0].BrickAnimation = true;
                            // With 1 to 30 bricks, the first brick is moved to the end of the
                            // page; an empty page is left unchanged.
                            responseBricks.Insert(responseBricks.Count, responseBricks[0]);
                            responseBricks.RemoveAt(0);
                        }
                        WallBricksData.AddRange(responseBricks);
                        Pagination = response.Pagination;
                        Pagination.Page++;
                        LastBrickCodes = response.ResponseData.LastBrickCodes;
                        OnSuccess?.Invoke(WallBricksData, Filter.Type, Filter.Search, Pagination.Total);
                    }, (error) =>
                    {
                        OnFailed?.Invoke(error);
                    });
                }
                else
                {
                    APIModel.GetWallPingsRequest request = new APIModel.GetWallPingsRequest
                    {
                        Page = Pagination.Page,
                        Limit = Pagination.Limit,
                        SortBy = "created_at",
                        SortOrder = "desc"
                    };
                    APIModel.GetWallPings(request, (response) =>
                    {
                        WallBricksData.AddRange(response.ResponseData.Bricks);
                        Pagination = response.Pagination;
                        Pagination.Page++;
                        OnSuccess?.Invoke(WallBricksData, 0, string.Empty, Pagination.Total);
                    }, (error) =>
                    {
                        OnFailed?.Invoke(error);
                    });
                }
            }
            else
            {
                OnFailed?.Invoke("Page is completed");
            }
        }

        public void RefreshWallPings(Action<List<BrickData>, int, string, int> OnSuccess)
        {
            // Only the highlight flags and the filter are cleared; loaded bricks and pagination
            // stay, so later fetches continue from the current page with plain listings.
            WallBricksData.ForEach(x => x.IsHighlighted = false);
            Filter.Type = 0;
            Filter.Search = string.Empty;
            if (OnSuccess != null)
                OnSuccess(WallBricksData, Filter.Type, Filter.Search, Pagination.Total);
        }

        /// <summary>
        /// Reports the current filter type, where 0 means no filter is applied.
        /// </summary>
        public void CheckAnyFilterApply(Action<int> OnSuccess)
        {
            if (OnSuccess != null)
                OnSuccess(Filter.Type);
        }

        public void PopulateWallBricks(Action<List<BrickData>, int, string, int> OnSuccess)
        {
            // Reports type 0 and an empty search even when a filter is set, unlike the fetch
            // methods.
            if (OnSuccess != null)
                OnSuccess(WallBricksData, 0, string.Empty, Pagination.Total);
        }

        public void Reset()
        {
            WallBricksData.Clear();
            Pagination.Reset();
            LastBrickCodes.Clear();
        }
    }
}
