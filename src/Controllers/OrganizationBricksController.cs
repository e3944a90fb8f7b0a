/*
 * Acts as the scene-side entry to organization brick features, forwarding wall loading, occasions,
 * filtering, nearby businesses, QR verification, brick selection, reactions and reports to the
 * assigned OrganizationBricksModel. Several calls take only callbacks and no ids, so they act on
 * state the model keeps, and the Init and Set methods shape what those later calls work on.
 * Results come back through callbacks, not return values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class OrganizationBricksController : MonoBehaviour
    {
        public OrganizationBricksModel OrganizationBricksModel;

        /// <summary>
        /// Read-only view of the model's current filter, read on each access; change it through
        /// SetFilter.
        /// </summary>
        public string Filter => OrganizationBricksModel.Filter;

        public void PopulateWallBricks(Action OnSuccess)
        {
            OrganizationBricksModel.PopulateWallBricks(OnSuccess);
        }

        public void PopulateOccasions(Action<List<Occasion>> OnSuccess)
        {
            OrganizationBricksModel.PopulateOccasions(OnSuccess);
        }

        /// <summary>
        /// Only a success callback is passed, so the caller has no failure path here.
        /// </summary>
        public void SetFilter(string filter,Action OnSuccess)
        {
            OrganizationBricksModel.SetFilter(filter, OnSuccess);
        }

        public void GetNearByBusinessDetails(Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.GetNearByBusinessDetails(OnSuccess, OnFailed);
        }

        public void PopulateNearByBusiness()
        {
            OrganizationBricksModel.PopulateNearByBusiness();
        }

        public void VerifyQRCode(string qrCode, Action<QRLabelData> OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.VerifyQRCode(qrCode, OnSuccess, OnFailed);
        }

        public void InitSelectOrganization(string organizationId, string search, Action OnSuccess)
        {
            OrganizationBricksModel.InitSelectOrganization(organizationId, search, OnSuccess);
        }

        public void GetOccasionsType(string labelId, Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.GetOccasionsType(labelId, OnSuccess, OnFailed);
        }

        public void GetBusinessDetails(Action<BusinessData> OnSuccess)
        {
            OrganizationBricksModel.GetBusinessDetails(OnSuccess);
        }

        /// <summary>
        /// pageReset goes to the model unchanged; GetBrickDetailsV2 takes the same flag.
        /// </summary>
        public void GetWallBricks(bool pageReset,Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.GetWallBricks(pageReset,OnSuccess, OnFailed);
        }

        /// <summary>
        /// Takes both an id and a code, unlike SetSelectedBrick, which takes only an id and returns
        /// the BrickData through its callback.
        /// </summary>
        public void InitSelectBrick(string id, string code, Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.InitSelectBrick(id,code, OnSuccess, OnFailed);
        }

        /// <summary>
        /// The callback receives a list of BrickData plus a bool; their meaning is set by the
        /// model.
        /// </summary>
        public void PopulatePingDetails(Action<List<BrickData>, bool> OnSuccess)
        {
            OrganizationBricksModel.PopulatePingDetails(OnSuccess);
        }

        public void GetBrickDetailsV2(bool pageReset, Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.GetBrickDetailsV2(pageReset, OnSuccess, OnFailed);
        }

        public void SetSelectedBrick(string id, Action<BrickData> OnSuccess)
        {
            OrganizationBricksModel.SetSelectedBrick(id, OnSuccess);
        }

        public void CompleteSelectBrick()
        {
            OrganizationBricksModel.CompleteSelectBrick();
        }

        /// <summary>
        /// No brick id is given, so the brick reacted to is whatever the model holds; the int is
        /// passed as is.
        /// </summary>
        public void SendBrickReaction(int reaction, Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.SendBrickReaction(reaction, OnSuccess, OnFailed);
        }

        public void GetSelectedBrickData(Action<BrickData> OnSuccess,Action<string> OnFailed)
        {
            OrganizationBricksModel.GetSelectedBrickData(OnSuccess, OnFailed);
        }

        public void ReportBrick(Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.ReportBrick(OnSuccess, OnFailed);
        }
    }
}
