/*
 * Holds the state behind an organization's wall of bricks and forwards its requests to APIModel
 * and two dispatchers. The Get methods fetch nearby businesses and occasion types into private
 * lists. The matching Populate methods then hand those lists to listeners, so a Populate call
 * before a successful fetch yields an empty or stale list. Wall pages go through
 * OrganizationBrickDispatcher, whose BusinessId also picks the business and seeds the details
 * dispatcher. A brick chosen by SetSelectedBrick, and cleared by CompleteSelectBrick, is the
 * target of reactions and reports.
 */
using System;
using System.Collections.Generic;
using WOK.Controllers;
using WOK.Data;
using UnityEngine;

namespace WOK.Models
{
    /// <summary>
    /// Init does no work: it reports completion at once and never calls OnInitFailed.
    /// </summary>
    public class OrganizationBricksModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;
        public OrganizationBrickDispatcher OrganizationBrickDispatcher;
        public OrganizationBrickDetailsDispatcher OrganizationBrickDetailsDispatcher;

        public Action<List<BusinessData>> OnPopulateBusinessData;
        /// <summary>
        /// Arguments in order: the bricks, a type and search value passed through from the
        /// dispatcher, whether the page replaces the shown list, the total ping count, and a final
        /// flag this class always sets to false.
        /// </summary>
        public Action<List<BrickData>, int, string, bool,int, bool> OnLoadedWallBricks;
        public Action<List<BrickData>, bool> OnLoadedBrickDetails;
        public string Filter
        {
            get { return filter; }
        }
        /// <summary>
        /// Starts as "all", so a nearby request sent before any SetFilter call still carries a
        /// filter.
        /// </summary>
        private string filter = "all";
        /// <summary>
        /// Replaced wholesale by each successful nearby fetch and empty until the first one.
        /// </summary>
        List<BusinessData> Businesses = new List<BusinessData>();
        List<Data.Occasion> Occasions = new List<Data.Occasion>();

        /// <summary>
        /// Null until SetSelectedBrick runs, and null again after CompleteSelectBrick.
        /// </summary>
        private BrickData selectedBrick;

        public Action OnInitialized { get; set; }
        public Action OnUpdated { get; set; }
        public Action OnCompleted { get; set; }
       
        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }
        /// <summary>
        /// Only stores the value, which the next GetNearByBusinessDetails sends; OnSuccess runs
        /// synchronously.
        /// </summary>
        public void SetFilter(string filter, Action OnSuccess)
        {
            this.filter = filter;
            OnSuccess?.Invoke();
        }
        public void GetNearByBusinessDetails(Action OnSuccess, Action<string> OnFailed)
        {
            // The coordinates are the same on every call; only the filter changes between
            // requests.
            APIModel.GetNearByBusinessDetailsRequest requestData = new APIModel.GetNearByBusinessDetailsRequest()
            {
                Latitude = 22.992123,
                Longitude = 72.49665475,
                Filter = this.filter
            };
            APIModel.GetNearByBusinessDetails(requestData, delegate (APIModel.GetNearByBusinessDetailsResponse response) {
                // The list is replaced, not merged, so a later empty response also empties what
                // GetBusinessDetails searches.
                Businesses = response.ResponseData.Businesses;
                OnSuccess?.Invoke();

            },
            delegate (string error) {
                OnFailed?.Invoke(error);
            }
            );
        }
        /// <summary>
        /// Sends whatever list the last fetch stored, or an empty list if none has succeeded.
        /// </summary>
        public void PopulateNearByBusiness()
        {
            OnPopulateBusinessData?.Invoke(Businesses);
        }

        public void VerifyQRCode(string qrCode, Action<QRLabelData> OnSuccess, Action<string> OnFailed)
        {
            APIModel.VerifyQRCodeRequest requestData = new APIModel.VerifyQRCodeRequest()
            {
                QRCodeValue = qrCode
            };
            APIModel.VerifyQRCode(requestData, delegate (APIModel.VerifyQRCodeResponse response) {
                // A reply that arrives but marks the code invalid still goes to OnFailed, with a
                // fixed message, so callers handle one failure path for both cases.
                if (response.ResponseData.IsValid)
                {
                    OnSuccess?.Invoke(response.ResponseData.QRLabelData);
                }
                else
                {
                    OnFailed?.Invoke("QR is not valid");
                }
            },
            delegate (string error) {
                OnFailed?.Invoke(error);
            }
            );
        }
        public void SendBrickReaction(int reaction, Action OnSuccess, Action<string> OnFailed)
        {
            // Reads selectedBrick.Id, so SetSelectedBrick must have stored a brick first; with no
            // selection this line throws before any request is sent.
            APIModel.SendBrickReactionRequest requestData = new APIModel.SendBrickReactionRequest()
            {
                Id = selectedBrick.Id,
                Reaction = reaction
            };
            APIModel.SendBrickReaction(requestData, delegate (APIModel.SendBrickReactionResponse response) {
                OnSuccess?.Invoke();
            },
            delegate (string error) {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            }
            );
        }
        public void InitSelectOrganization(string organizationId, string search, Action OnSuccess)
        {
            // The dispatcher keeps the organization and search; its BusinessId later drives
            // GetBusinessDetails, GetWallBricks and InitSelectBrick.
            OrganizationBrickDispatcher.Init(organizationId, search, OnSuccess);
        }
        public void GetOccasionsType(string labelId, Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetBusinessOccasionsType(labelId, delegate (APIModel.GetOccasionsTypeResponse response) {
                Occasions = response.ResponseData.Occasions;
                for(int i = 0; i < Occasions.Count; i++)
                {
                    // Each occasion passes its own setters as callbacks for its icon and default
                    // image.
                    ThumbnailsController.Instance.GetThumbnailImage(Occasions[i].Icon, Occasions[i].SetIconImage);
                    ThumbnailsController.Instance.GetThumbnailImage(Occasions[i].Image, Occasions[i].SetDefaultImage);
                }
                
                OnSuccess?.Invoke();
            },
            delegate (string error) {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            }
            );
        }

        public void PopulateOccasions(Action<List<Data.Occasion>> OnSuccess)
        {
            OnSuccess?.Invoke(Occasions);
        }

        /// <summary>
        /// Matches the exact Name, and the first match wins when names repeat. It returns null when
        /// nothing matches, for example before GetOccasionsType has filled the list.
        /// </summary>
        public string GetOccasionsId(string value)
        {
            Data.Occasion occasion = Occasions.Find(x => x.Name == value);
            Debug.Log(occasion?.Id);
            return occasion == null ? null : occasion.Id;
        }

        public void GetBusinessDetails(Action<BusinessData> OnSuccess)
        {
            // Searches the list from the last nearby fetch; when the dispatcher's business is not
            // in it, OnSuccess still runs, with null.
            BusinessData data = Businesses.Find(x => x.Id == OrganizationBrickDispatcher.BusinessId);
            OnSuccess?.Invoke(data);
        }
        public void GetWallBricks(bool pageReset, Action OnSuccess, Action<string> OnFailed)
        {
            // pageReset is not sent to the dispatcher; it is captured here and forwarded so
            // listeners know whether to replace or append.
            OrganizationBrickDispatcher.GetWallPings(APIModel,
                (data, type, search, totalPings) =>
                {
                    OnLoadedWallBricks?.Invoke(data, type, search, pageReset, totalPings,false);
                    OnSuccess?.Invoke();
                },OnFailed
                );
        }
        public void InitSelectBrick(string id, string code, Action OnSuccess, Action<string> OnFailed)
        {
            // The details dispatcher gets the current business id before the first fetch, so
            // InitSelectOrganization must have run.
            OrganizationBrickDetailsDispatcher.Init(id, OrganizationBrickDispatcher.BusinessId, code);
            GetFirstPingDetails(
                () => {
                    // Requests the first details page with reset true and no callbacks. OnSuccess
                    // and OnInitialized do not wait for it; its bricks arrive only through
                    // OnLoadedBrickDetails.
                    GetBrickDetailsV2(true,null,null);
                    OnSuccess?.Invoke();
                    OnInitialized?.Invoke();
                },
                error => OnFailed?.Invoke(error)
                );
            
        }

        public void PopulatePingDetails(Action<List<BrickData>, bool> OnSuccess)
        {
            OrganizationBrickDetailsDispatcher.PopulatePingDetails(OnSuccess);
        }

        public void GetFirstPingDetails(Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBrickDetailsDispatcher.GetFirstPingDetails(APIModel, ()=>OnSuccess?.Invoke(), OnFailed);
        }

        public void GetBrickDetailsV2(bool pageReset,Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBrickDetailsDispatcher.GetPingDetails(pageReset,APIModel, (data,reset) =>
            {
                // The caller's OnSuccess runs before the OnLoadedBrickDetails listeners get the
                // data.
                OnSuccess?.Invoke();
                OnLoadedBrickDetails?.Invoke(data, reset);
            }, OnFailed);
        }

        public void SetSelectedBrick(string id, Action<BrickData> OnSuccess)
        {
            // Whatever the dispatcher returns for this id, null included, becomes the selection
            // and is passed on.
            selectedBrick = OrganizationBrickDetailsDispatcher.GetSelectedBrickData(id);
            OnSuccess?.Invoke(selectedBrick);
        }

        public void CompleteSelectBrick()
        {
            // The dispatcher is reset before the selection is cleared and OnCompleted fires, so
            // listeners find empty state.
            OrganizationBrickDetailsDispatcher.Reset();
            selectedBrick = null;
            OnCompleted?.Invoke();
        }
        public void PopulateWallBricks(Action OnSuccess)
        {
            OrganizationBrickDispatcher.PopulateWallBricks((data, type, search,totalPings) =>
            {
                // Replays the wall the dispatcher already holds, always with reset true, so
                // listeners redraw the full list.
                OnLoadedWallBricks?.Invoke(data, type, search, true,totalPings,false);
                OnSuccess?.Invoke();
            });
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

        public void ReportBrick(Action OnSuccess, Action<string> OnFailed)
        {
            // The same precondition as SendBrickReaction applies: a brick must be selected.
            APIModel.ReportBrickRequest requestData = new APIModel.ReportBrickRequest()
            {
                Id = selectedBrick.Id
            };
            APIModel.ReportBrick(requestData, delegate (APIModel.ReportBrickResponse response) {
                OnSuccess?.Invoke();
            },
            delegate (string error) {
                OnFailed?.Invoke(error);
            }
            );
        }
    }
}
