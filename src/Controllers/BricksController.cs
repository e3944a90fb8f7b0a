/*
 * Unity component that forwards each brick operation to the BricksModel in its field. It passes
 * arguments and callbacks through unchanged and returns the model's values for the string getters.
 * It keeps no state and adds no checks, so any order of calls the operations need is decided by
 * the model.
 */
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class BricksController : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned before any call; every method dereferences it without a null check.
        /// </summary>
        public BricksModel BricksModel;

        /// <summary>
        /// Results come only through the callbacks; this OnSuccess carries no data, only a signal.
        /// </summary>
        public void LoadAllBricksData(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            BricksModel.LoadAllBricksData(OnSuccess, OnFailed);
        }

        /// <summary>
        /// pageReset is passed through untouched; what it resets is up to the model.
        /// </summary>
        public void GetWallBricks(bool pageReset, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            BricksModel.GetWallBricks(pageReset, OnSuccess, OnFailed);
        }

        public void OpenBrick(string id, bool isPrivate, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            BricksModel.OpenBrick(id, isPrivate, OnSuccess, OnFailed);
        }

        /// <summary>
        /// OnSuccess receives a BrickStats together with a bool, both produced by the model.
        /// </summary>
        public void GetBricksStats(System.Action<BrickStats, bool> OnSuccess, System.Action<string> OnFailed)
        {
            BricksModel.GetBricksStats(OnSuccess, OnFailed);
        }

        public void GetBrickDetails(string id, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            BricksModel.GetBrickDetails(id, OnSuccess, OnFailed);
        }

        /// <summary>
        /// Takes only a success callback, which gets a list of BrickData and a bool; there is no
        /// failure path here.
        /// </summary>
        public void PopulatePingDetails(System.Action<List<BrickData>, bool> OnSuccess)
        {
            BricksModel.PopulatePingDetails(OnSuccess);
        }

        public void GetBrickDetailsV2(bool pageReset, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            BricksModel.GetBrickDetailsV2(pageReset, OnSuccess, OnFailed);
        }

        public void SetSelectedBrick(string id, System.Action<BrickData> OnSuccess)
        {
            BricksModel.SetSelectedBrick(id, OnSuccess);
        }

        public void GetSelectedBrickData(System.Action<BrickData> OnSuccess, System.Action<string> OnFailed)
        {
            BricksModel.GetSelectedBrickData(OnSuccess, OnFailed);
        }

        public void UpdateBrickVisibilityStatus(bool isPrivate, System.Action<string> OnSuccess, System.Action<string> OnFailed)
        {
            BricksModel.UpdateBrickVisibilityStatus(isPrivate, OnSuccess, OnFailed);
        }

        public void SendBrickReaction(int reaction, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            BricksModel.SendBrickReaction(reaction, OnSuccess, OnFailed);
        }

        public void ReportBrick(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            BricksModel.ReportBrick(OnSuccess, OnFailed);
        }

        /// <summary>
        /// Like the refresh, populate and filter calls that follow, this accepts no failure
        /// callback, so callers cannot observe errors through it.
        /// </summary>
        public void FindBrick(int type, System.Action OnSuccess)
        {
            BricksModel.FindBrick(type, OnSuccess);
        }

        public void RefreshBricks(bool pageReset, System.Action OnSuccess)
        {
            BricksModel.RefreshBricks(pageReset, OnSuccess);
        }

        public void PopulateWallBricks(System.Action OnSuccess)
        {
            BricksModel.PopulateWallBricks(OnSuccess);
        }

        /// <summary>
        /// The type and search text go straight to the model, which owns the filter state;
        /// RemoveFilter clears it through the same model.
        /// </summary>
        public void SetFilter(int type, string search, System.Action OnSuccess)
        {
            BricksModel.SetFilter(type, search, OnSuccess);
        }

        public void RemoveFilter(System.Action OnSuccess)
        {
            BricksModel.RemoveFilter(OnSuccess);
        }

        /// <summary>
        /// The filter state comes back as an int through the callback rather than as a return
        /// value.
        /// </summary>
        public void CheckAnyFilterApply(System.Action<int> OnSuccess)
        {
            BricksModel.CheckAnyFilterApply(OnSuccess);
        }

        /// <summary>
        /// The only forward with neither a callback nor a return value.
        /// </summary>
        public void PopulateBricks()
        {
            BricksModel.PopulateBricks();
        }

        public void PopulateOccasions(System.Action<List<Occasion>> OnSuccess)
        {
            BricksModel.PopulateOccasions(OnSuccess);
        }

        /// <summary>
        /// Delivers List&lt;Occasion&gt;, the same element type as PopulateOccasions.
        /// </summary>
        public void PopulateGalleryImages(System.Action<List<Occasion>> OnSuccess)
        {
            BricksModel.PopulateGalleryImages(OnSuccess);
        }

        public void PopulateAnimations(System.Action<List<Animations>> OnSuccess)
        {
            BricksModel.PopulateAnimations(OnSuccess);
        }

        /// <summary>
        /// comeFrom and code are passed through as given; no validation happens here.
        /// </summary>
        public void InitSelectBrick(string id, string code, string comeFrom, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            BricksModel.InitSelectBrick(id, code, comeFrom, OnSuccess, OnFailed);
        }

        public void CompleteSelectBrick()
        {
            BricksModel.CompleteSelectBrick();
        }

        /// <summary>
        /// Synchronous: returns the model's string directly, unlike the callback-based calls above.
        /// </summary>
        public string GetOccasionsId(string value)
        {
            return BricksModel.GetOccasionsId(value);
        }

        /// <summary>
        /// Forwards callback as the model's OnSucces.
        /// </summary>
        public void InitOpenBrick(string id, System.Action callback)
        {
            BricksModel.InitOpenBrick(id, callback);
        }

        public string GetOpenBrickId()
        {
            return BricksModel.GetOpenBrickId();
        }

        public string GetOpenBrickAnimation()
        {
            return BricksModel.GetOpenBrickAnimation();
        }

        /// <summary>
        /// Maps an animation name to a tag via the model and returns it directly.
        /// </summary>
        public string GetBrickAnimationTag(string animationName)
        {
            return BricksModel.GetBrickAnimationTag(animationName);
        }

        /// <summary>
        /// The callback here is named OnCompleted but is passed to the model just like the
        /// OnSuccess callbacks.
        /// </summary>
        public void ResetOpenBrick(System.Action OnCompleted)
        {
            BricksModel.ResetOpenBrick(OnCompleted);
        }

        public void CompleteOpenBrick(bool isPrivate, System.Action OnCompleted, System.Action<string> OnFailed)
        {
            BricksModel.CompleteOpenBrick(isPrivate, OnCompleted, OnFailed);
        }

        public void GetSelectedBrickDetails(string id, System.Action<BrickData> OnSuccess, System.Action<string> OnFailed)
        {
            BricksModel.GetSelectedBrickDetails(id, OnSuccess, OnFailed);
        }

        /// <summary>
        /// OnSuccess receives both a bool and a string from the model.
        /// </summary>
        public void GetPingAlert(System.Action<bool, string> OnSuccess, System.Action<string> OnFailed)
        {
            BricksModel.GetPingAlert(OnSuccess, OnFailed);
        }

        public void PingAlert(bool isToggleOn, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            BricksModel.PingAlert(isToggleOn, OnSuccess, OnFailed);
        }

        /// <summary>
        /// Success is signalled with no payload; failures arrive as a string message.
        /// </summary>
        public void UpdateBricksData(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            BricksModel.UpdateBricksData(OnSuccess, OnFailed);
        }
    }
}
