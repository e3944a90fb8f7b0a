using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Controllers;
using WOK.Data;

namespace WOK.Models
{
    /// <summary>
    /// The wall (through BrickDispatcher), the details pages (through BrickDetailsDispatcher), the
    /// selected and the opening brick, the user's own pings and stats, the ping alert, and the
    /// occasions and animations loaded at Init.
    /// </summary>
    public class BricksModel : MonoBehaviour, IModel
    {
        /// <summary>What a wall search looks in; OCCASION with a ping code finds that ping first,
        /// then the rest of its occasion.</summary>
        public enum FilterType { NONE, NAME, CODE, OCCASION, ORGANIZATION }

        public APIModel APIModel;
        public BrickDispatcher BrickDispatcher;
        public BrickDetailsDispatcher BrickDetailsDispatcher;

        /// <summary>Bricks, filter type, search, page reset, total, force-hide the filter panel.</summary>
        public Action<List<BrickData>, int, string, bool, int, bool> OnLoadedWallBricks;
        /// <summary>The user's pings under "owned", "gifted" and "received".</summary>
        public Action<Dictionary<string, List<Brick>>> OnLoadedBricks;
        public Action<List<BrickData>, bool> OnLoadedBrickDetails;

        List<Occasion> Occasions = new List<Occasion>();
        List<Animations> Animations = new List<Animations>();
        Dictionary<string, List<Brick>> Bricks = new Dictionary<string, List<Brick>>
        {
            { "owned", new List<Brick>() }, { "gifted", new List<Brick>() }, { "received", new List<Brick>() }
        };
        bool isUnlimited;
        BrickData selectedBrick;
        string openBrickId;
        string openBrickAnimation;

        public bool IsOwnedPingAvailable { get { return isUnlimited || Bricks["owned"].Count > 0; } }

        /// <summary>
        /// Loads the occasions and the animations, which need no sign-in.
        /// </summary>
        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            APIModel.GetOccasions(response =>
            {
                Occasions = response.ResponseData.Occasions;
                foreach (var occasion in Occasions)
                {
                    ThumbnailsController.Instance?.GetThumbnailImage(occasion.Icon, occasion.SetIconImage);
                    ThumbnailsController.Instance?.GetThumbnailImage(occasion.Image, occasion.SetDefaultImage);
                }
                APIModel.GetAnimations(animations =>
                {
                    Animations = animations.ResponseData.Animations;
                    OnInitCompleted?.Invoke(this);
                }, error => OnInitFailed?.Invoke(this, error));
            }, error => OnInitFailed?.Invoke(this, error));
        }

        /// <summary>
        /// At start a signed-in user's pings and wall are loaded.
        /// </summary>
        void OnGameStarted()
        {
            if (PlayerPrefs.HasKey(Constant.AccessToken))
            {
                LoadAllBricksData(null, error => Debug.Log(error));
            }
        }

        /// <summary>
        /// The signed-in user's data: their pings and the first wall page.
        /// </summary>
        public void LoadAllBricksData(Action OnSuccess, Action<string> OnFailed)
        {
            UpdateBricksData(() => GetWallBricks(true, OnSuccess, OnFailed), OnFailed);
        }

        #region wall
        /// <summary>
        /// pageReset starts again from the first page; otherwise the next page is added.
        /// </summary>
        public void GetWallBricks(bool pageReset, Action OnSuccess, Action<string> OnFailed)
        {
            if (pageReset)
            {
                BrickDispatcher.Reset();
            }
            BrickDispatcher.GetWallPings(APIModel, (data, type, search, total) =>
            {
                OnLoadedWallBricks?.Invoke(data, type, search, pageReset, total, false);
                OnSuccess?.Invoke();
            }, OnFailed);
        }

        /// <summary>
        /// The next page of the search set by SetFilter, its first brick flagged to fly in; type is
        /// the filter type the wall shows.
        /// </summary>
        public void FindBrick(int type, Action OnSuccess)
        {
            BrickDispatcher.GetFilterWallPings(APIModel, (data, filterType, search, total) =>
            {
                OnLoadedWallBricks?.Invoke(data, type, search, true, total, false);
                OnSuccess?.Invoke();
            }, error => Debug.Log(error));
        }

        public void RefreshBricks(bool pageReset, Action OnSuccess)
        {
            BrickDispatcher.RefreshWallPings((data, type, search, total) =>
            {
                OnLoadedWallBricks?.Invoke(data, type, search, pageReset, total, false);
                OnSuccess?.Invoke();
            });
        }

        public void PopulateWallBricks(Action OnSuccess)
        {
            BrickDispatcher.PopulateWallBricks((data, type, search, total) =>
            {
                OnLoadedWallBricks?.Invoke(data, type, search, true, total, false);
                OnSuccess?.Invoke();
            });
        }

        public void SetFilter(int type, string search, Action OnSuccess)
        {
            BrickDispatcher.SetFilter(type, search, OnSuccess);
        }

        public void RemoveFilter(Action OnSuccess)
        {
            BrickDispatcher.RemoveFilter(OnSuccess);
        }

        public void CheckAnyFilterApply(Action<int> OnSuccess)
        {
            BrickDispatcher.CheckAnyFilterApply(OnSuccess);
        }
        #endregion

        #region details
        /// <summary>
        /// comeFrom names the list the brick was opened from: "wall", "gifted" or "received".
        /// </summary>
        public void InitSelectBrick(string id, string code, string comeFrom, Action OnSuccess, Action<string> OnFailed)
        {
            BrickDetailsDispatcher.Init(id, code, comeFrom);
            BrickDetailsDispatcher.GetFirstPingDetails(APIModel, () =>
            {
                GetBrickDetailsV2(true, null, null);
                OnSuccess?.Invoke();
            }, OnFailed);
        }

        public void CompleteSelectBrick()
        {
            BrickDetailsDispatcher.Reset();
            selectedBrick = null;
        }

        public void GetBrickDetails(string id, Action OnSuccess, Action<string> OnFailed)
        {
            GetSelectedBrickDetails(id, brick =>
            {
                selectedBrick = brick;
                OnLoadedBrickDetails?.Invoke(new List<BrickData> { brick }, true);
                OnSuccess?.Invoke();
            }, OnFailed);
        }

        public void GetBrickDetailsV2(bool pageReset, Action OnSuccess, Action<string> OnFailed)
        {
            BrickDetailsDispatcher.GetPingDetails(pageReset, APIModel, (data, reset) =>
            {
                OnLoadedBrickDetails?.Invoke(data, reset);
                OnSuccess?.Invoke();
            }, OnFailed);
        }

        public void PopulatePingDetails(Action<List<BrickData>, bool> OnSuccess)
        {
            BrickDetailsDispatcher.PopulatePingDetails(OnSuccess);
        }

        public void SetSelectedBrick(string id, Action<BrickData> OnSuccess)
        {
            selectedBrick = BrickDetailsDispatcher.GetSelectedBrickData(id);
            OnSuccess?.Invoke(selectedBrick);
        }

        public void GetSelectedBrickData(Action<BrickData> OnSuccess, Action<string> OnFailed)
        {
            if (selectedBrick == null)
            {
                OnFailed?.Invoke("No Data Found");
            }
            else
            {
                OnSuccess?.Invoke(selectedBrick);
            }
        }

        public void GetSelectedBrickDetails(string id, Action<BrickData> OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetBrickDetails(new APIModel.GetBrickDetailsRequest { Id = id }, response => OnSuccess?.Invoke(response.ResponseData.Brick), OnFailed);
        }

        /// <summary>
        /// 1 like, 2 love, 3 cheer; sending one again takes it back. The counts come back and the
        /// details are shown again.
        /// </summary>
        public void SendBrickReaction(int reaction, Action OnSuccess, Action<string> OnFailed)
        {
            if (selectedBrick == null)
            {
                OnFailed?.Invoke("No Data Found");
                return;
            }
            var request = new APIModel.SendBrickReactionRequest { Id = selectedBrick.Id, Reaction = reaction };
            APIModel.SendBrickReaction(request, response => Updated(response.ResponseData.Brick, OnSuccess), OnFailed);
        }

        public void UpdateBrickVisibilityStatus(bool isPrivate, Action<string> OnSuccess, Action<string> OnFailed)
        {
            if (selectedBrick == null)
            {
                OnFailed?.Invoke("No Data Found");
                return;
            }
            var request = new APIModel.UpdateBrickVisibilityRequest { Id = selectedBrick.Id, IsPrivate = isPrivate };
            APIModel.UpdateBrickVisibility(request, response => Updated(response.ResponseData.Brick, () => OnSuccess?.Invoke(response.Message)), OnFailed);
        }

        void Updated(BrickData brick, Action OnSuccess)
        {
            selectedBrick = brick;
            BrickDetailsDispatcher.UpdatePingDetails(brick, list => OnLoadedBrickDetails?.Invoke(list, false));
            OnSuccess?.Invoke();
        }

        public void ReportBrick(Action OnSuccess, Action<string> OnFailed)
        {
            if (selectedBrick == null)
            {
                OnFailed?.Invoke("No Data Found");
                return;
            }
            APIModel.ReportBrick(new APIModel.ReportBrickRequest { Id = selectedBrick.Id }, response => OnSuccess?.Invoke(), OnFailed);
        }
        #endregion

        #region open brick
        /// <summary>
        /// Picks a received ping to open onto the wall: MainView then plays its animation and shows it.
        /// </summary>
        public void InitOpenBrick(string id, Action OnSucces)
        {
            GetSelectedBrickDetails(id, brick =>
            {
                openBrickId = brick.Id;
                openBrickAnimation = string.IsNullOrEmpty(brick.Animation) ? "no_animation" : brick.Animation;
                OnSucces?.Invoke();
            }, error => Debug.LogError(error));
        }

        public string GetOpenBrickId()
        {
            return openBrickId;
        }

        public string GetOpenBrickAnimation()
        {
            return openBrickAnimation;
        }

        public void ResetOpenBrick(Action OnCompleted)
        {
            openBrickId = null;
            openBrickAnimation = null;
            OnCompleted?.Invoke();
        }

        public void OpenBrick(string id, bool isPrivate, Action OnSuccess, Action<string> OnFailed)
        {
            PinBrick(id, isPrivate, brick => OnSuccess?.Invoke(), OnFailed);
        }

        void PinBrick(string id, bool isPrivate, Action<BrickData> OnSuccess, Action<string> OnFailed)
        {
            APIModel.OpenBrick(new APIModel.OpenBrickRequest { Id = id, IsPrivate = isPrivate }, response =>
            {
                UpdateBricksData(null, null);
                OnSuccess?.Invoke(response.ResponseData.Brick);
            }, OnFailed);
        }

        /// <summary>
        /// Pins the opening brick and loads the wall around it with the brick flagged to fly in.
        /// </summary>
        public void CompleteOpenBrick(bool isPrivate, Action OnCompleted, Action<string> OnFailed)
        {
            PinBrick(openBrickId, isPrivate, brick =>
            {
                ResetOpenBrick(null);
                BrickDispatcher.SetFilter((int)FilterType.OCCASION, brick.Code, null);
                BrickDispatcher.GetFilterWallPings(APIModel, (data, type, search, total) =>
                {
                    OnLoadedWallBricks?.Invoke(data, type, search, true, total, true);
                    OnCompleted?.Invoke();
                }, OnFailed);
            }, OnFailed);
        }
        #endregion

        #region own pings
        /// <summary>
        /// Reloads the user's owned, gifted and received pings and raises OnLoadedBricks.
        /// </summary>
        public void UpdateBricksData(Action OnSuccess, Action<string> OnFailed = null)
        {
            APIModel.GetMyBricks(response =>
            {
                Bricks["owned"] = response.ResponseData.Owned;
                Bricks["gifted"] = response.ResponseData.Gifted;
                Bricks["received"] = response.ResponseData.Received;
                GetBricksStats((stats, unlimited) =>
                {
                    PopulateBricks();
                    OnSuccess?.Invoke();
                }, OnFailed);
            }, OnFailed);
        }

        public void PopulateBricks()
        {
            OnLoadedBricks?.Invoke(Bricks);
        }

        public void GetBricksStats(Action<BrickStats, bool> OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetBricksStats(response =>
            {
                isUnlimited = response.ResponseData.IsUnlimited;
                OnSuccess?.Invoke(response.ResponseData.Stats, isUnlimited);
            }, OnFailed);
        }

        /// <summary>
        /// The owned ping to send: the one with this id, else the first owned one; an empty brick
        /// (the server picks) when none is owned.
        /// </summary>
        public Brick GetSendBrickData(string id)
        {
            var owned = Bricks["owned"];
            return owned.Find(x => x.Id == id) ?? (owned.Count > 0 ? owned[0] : new Brick { Id = string.Empty });
        }
        #endregion

        #region ping alert
        /// <summary>
        /// Whether the "You've got a Ping" popup is on, and the code of a received ping not looked at yet.
        /// </summary>
        public void GetPingAlert(Action<bool, string> OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetPingAlert(response => OnSuccess?.Invoke(response.ResponseData.IsPingAlertOn, response.ResponseData.PingCode), OnFailed);
        }

        public void PingAlert(bool isToggleOn, Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.SetPingAlert(new APIModel.PingAlertRequest { IsPingAlertOn = isToggleOn }, response => OnSuccess?.Invoke(), OnFailed);
        }

        public void PingAlert(bool isToggleOn)
        {
            PingAlert(isToggleOn, null, error => Debug.Log(error));
        }
        #endregion

        #region occasions and animations
        public void PopulateOccasions(Action<List<Occasion>> OnSuccess)
        {
            OnSuccess?.Invoke(Occasions);
        }

        /// <summary>
        /// The gallery's categories are the occasions, shown with their default images.
        /// </summary>
        public void PopulateGalleryImages(Action<List<Occasion>> OnSuccess)
        {
            OnSuccess?.Invoke(Occasions);
        }

        public void PopulateAnimations(Action<List<Animations>> OnSuccess)
        {
            OnSuccess?.Invoke(Animations);
        }

        public string GetOccasionsId(string value)
        {
            return Occasions.Find(x => x.Name == value)?.Id;
        }

        public string GetAnimationId(string value)
        {
            return Animations.Find(x => x.Name == value)?.Id;
        }

        /// <summary>
        /// The tag of the animation with this id: the name the animation player plays it by.
        /// </summary>
        public string GetAnimationName(string id)
        {
            return Animations.Find(x => x.Id == id)?.Tag;
        }

        public string GetBrickAnimationTag(string animationName)
        {
            return Animations.Find(x => x.Name == animationName)?.Tag;
        }
        #endregion

        /// <summary>
        /// A time zone as sent to the server: the system id of the zone given by id, display or
        /// standard name; empty stays empty and an unknown name is kept as it is.
        /// </summary>
        public string GetTimeZoneName(string timezone)
        {
            if (string.IsNullOrEmpty(timezone))
            {
                return string.Empty;
            }
            foreach (var zone in TimeZoneInfo.GetSystemTimeZones())
            {
                if (zone.Id == timezone || zone.DisplayName == timezone || zone.StandardName == timezone)
                {
                    return zone.Id;
                }
            }
            return timezone;
        }
    }
}
