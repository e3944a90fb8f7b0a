/*
 * Declares the shapes for the wall, search, ping details, reactions, stats, sending pings,
 * contacts and gallery, with one method per endpoint. GET calls build their query string from the
 * request object through Query. POST, PUT and DELETE calls hand the request to Send. Ids placed in
 * a path are escaped with Uri.EscapeDataString, and a null id becomes empty. The moderation check
 * types sit outside the class so they can be named without the APIModel prefix.
 */
using System;
using System.Collections.Generic;
using WOK.Data;

/// <summary>
/// Wall, ping, contact and gallery calls.
/// </summary>
public partial class APIModel
{
    /// <summary>
    /// Paging and sort options for the wall, all sent in the query string.
    /// </summary>
    public class GetWallPingsRequest
    {
        public int Page;
        public int Limit;
        public string SortBy;
        public string SortOrder;
    }

    public class GetFindPingsRequest
    {
        public int Type;
        public string Search;
        public int Page;
        public int Limit;
        /// <summary>The codes already returned for this search; they are not returned again.</summary>
        public List<string> LastBrickCodes;
    }

    /// <summary>
    /// Shared by the wall, search and details-v2 calls. The LastBrickCodes from one answer go back
    /// in the next GetFindPingsRequest.
    /// </summary>
    public class GetWallPingsResponse : Response<GetWallPingsResponse.Data>
    {
        public class Data
        {
            public List<BrickData> Bricks;
            public List<string> LastBrickCodes;
        }
    }

    public class GetBrickDetailsRequest
    {
        public string Id;
    }

    public class GetBrickDetailsResponse : Response<GetBrickDetailsResponse.Data>
    {
        public class Data
        {
            public BrickData Brick;
        }
    }

    /// <summary>
    /// Looks a ping up by code, with paging. It answers a page of bricks in the wall shape, not a
    /// single brick.
    /// </summary>
    public class GetBrickDetailsV2Request
    {
        public string Code;
        public string ComeFrom;
        public int Page;
        public int Limit;
    }

    public class SendBrickReactionRequest
    {
        public string Id;
        public int Reaction;
    }

    /// <summary>
    /// A reaction answers the brick itself, in the same shape as GetBrickDetails.
    /// </summary>
    public class SendBrickReactionResponse : GetBrickDetailsResponse { }

    public class ReportBrickRequest
    {
        public string Id;
    }

    public class ReportBrickResponse : Response<object> { }

    public class UpdateBrickVisibilityRequest
    {
        public string Id;
        public bool IsPrivate;
    }

    public class OpenBrickRequest
    {
        public string Id;
        public bool IsPrivate;
    }

    public class GetBricksStatsResponse : Response<GetBricksStatsResponse.Data>
    {
        public class Data
        {
            public BrickStats Stats;
            public bool IsUnlimited;
        }
    }

    /// <summary>
    /// Three lists of Brick, not BrickData: the user's own pings, gifted ones and received ones.
    /// </summary>
    public class GetMyBricksResponse : Response<GetMyBricksResponse.Data>
    {
        public class Data
        {
            public List<Brick> Owned;
            public List<Brick> Gifted;
            public List<Brick> Received;
        }
    }

    public class PingAlertRequest
    {
        public bool IsPingAlertOn;
    }

    public class PingAlertResponse : Response<PingAlertResponse.Data>
    {
        public class Data
        {
            public bool IsPingAlertOn;
            /// <summary>The newest received ping not looked at yet, if any.</summary>
            public string PingCode;
        }
    }

    public class GetOccasionsTypeResponse : Response<GetOccasionsTypeResponse.Data>
    {
        public class Data
        {
            public List<Occasion> Occasions;
        }
    }

    public class GetAnimationsResponse : Response<GetAnimationsResponse.Data>
    {
        public class Data
        {
            public List<Animations> Animations;
        }
    }

    /// <summary>
    /// FullImage and ThumbnailImage are raw bytes carried inside the request object with the other
    /// fields.
    /// </summary>
    public class SendPingRequest
    {
        public string Id;
        public string FirstName;
        public string LastName;
        public string Email;
        public string DeliveryMethod;
        public string PhoneNo;
        public string Message;
        public long ScheduleDate;
        public string TimeZone;
        public string CategoryId;
        public string AnimationId;
        public byte[] FullImage;
        public byte[] ThumbnailImage;
        public string ReceiverId;
    }

    public class SendPingResponse : Response<SendPingResponse.Data>
    {
        public class Data
        {
            /// <summary>
            /// The field name starts lower case, unlike the others.
            /// </summary>
            public SendPingInfo sendPingInfo;
        }
    }

    public class GetContactsRequest
    {
        public string Search;
    }

    public class GetContactsResponse : Response<GetContactsResponse.Data>
    {
        public class Data
        {
            public List<ContactData> Contacts;
        }
    }

    public class GetGalleryResponse : Response<GetGalleryResponse.Data>
    {
        public class Data
        {
            public List<SubCategory> SubCategories;
            public List<Images> Images;
        }
    }

    public void GetWallPings(GetWallPingsRequest request, Action<GetWallPingsResponse> OnSuccess, Action<string> OnFailed)
    {
        // All four wall fields become query parameters.
        Get("bricks/wall" + Query(request), OnSuccess, OnFailed);
    }

    /// <summary>
    /// An overload of the same name that the request type selects: a GetFindPingsRequest goes to
    /// the search path but answers in the wall shape.
    /// </summary>
    public void GetWallPings(GetFindPingsRequest request, Action<GetWallPingsResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("bricks/search" + Query(request), OnSuccess, OnFailed);
    }

    public void GetBrickDetails(GetBrickDetailsRequest request, Action<GetBrickDetailsResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("bricks/details" + Query(request), OnSuccess, OnFailed);
    }

    /// <summary>
    /// Answers GetWallPingsResponse, unlike GetBrickDetails.
    /// </summary>
    public void GetBrickDetailsV2(GetBrickDetailsV2Request request, Action<GetWallPingsResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("bricks/details-v2" + Query(request), OnSuccess, OnFailed);
    }

    public void GetPingByCode(string code, Action<GetBrickDetailsResponse> OnSuccess, Action<string> OnFailed)
    {
        // The code goes in the path. "a b/c" becomes "a%20b%2Fc", and null leaves the path ending
        // in "bricks/code/".
        Get("bricks/code/" + Uri.EscapeDataString(code ?? ""), OnSuccess, OnFailed);
    }

    public void SendBrickReaction(SendBrickReactionRequest request, Action<SendBrickReactionResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "bricks/reaction", request, OnSuccess, OnFailed);
    }

    public void ReportBrick(ReportBrickRequest request, Action<ReportBrickResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "bricks/report", request, OnSuccess, OnFailed);
    }

    public void UpdateBrickVisibility(UpdateBrickVisibilityRequest request, Action<GetBrickDetailsResponse> OnSuccess, Action<string> OnFailed)
    {
        // Answers the updated brick in the details shape.
        Send("POST", "bricks/visibility", request, OnSuccess, OnFailed);
    }

    public void OpenBrick(OpenBrickRequest request, Action<GetBrickDetailsResponse> OnSuccess, Action<string> OnFailed)
    {
        // Same body fields and answer shape as UpdateBrickVisibility, on its own path.
        Send("POST", "bricks/open", request, OnSuccess, OnFailed);
    }

    public void GetBricksStats(Action<GetBricksStatsResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("bricks/stats", OnSuccess, OnFailed);
    }

    public void GetMyBricks(Action<GetMyBricksResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("bricks/mine", OnSuccess, OnFailed);
    }

    public void GetPingAlert(Action<PingAlertResponse> OnSuccess, Action<string> OnFailed)
    {
        // GET reads the alert setting, and SetPingAlert POSTs to the same path.
        Get("bricks/ping-alert", OnSuccess, OnFailed);
    }

    public void SetPingAlert(PingAlertRequest request, Action<PingAlertResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "bricks/ping-alert", request, OnSuccess, OnFailed);
    }

    public void GetOccasions(Action<GetOccasionsTypeResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("occasions", OnSuccess, OnFailed);
    }

    public void GetAnimations(Action<GetAnimationsResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("animations", OnSuccess, OnFailed);
    }

    public void CheckModerateContent(CheckModerateContentRequest request, Action<CheckModerateContentResponse> OnSuccess, Action<string> OnFailed)
    {
        // The request and response types are declared outside APIModel.
        Send("POST", "moderation/check", request, OnSuccess, OnFailed);
    }

    public void SendPing(SendPingRequest request, Action<SendPingResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "bricks/send", request, OnSuccess, OnFailed);
    }

    public void GetContacts(GetContactsRequest request, Action<GetContactsResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("contacts" + Query(request), OnSuccess, OnFailed);
    }

    public void DeleteContact(string id, Action<Response<object>> OnSuccess, Action<string> OnFailed)
    {
        // DELETE with no body; the id is the only input.
        Send("DELETE", "contacts/" + Uri.EscapeDataString(id ?? ""), null, OnSuccess, OnFailed);
    }

    public void GetGalleryCategory(string id, Action<GetGalleryResponse> OnSuccess, Action<string> OnFailed)
    {
        // Category and sub-category answers share one shape.
        Get("gallery/categories/" + Uri.EscapeDataString(id ?? ""), OnSuccess, OnFailed);
    }

    public void GetGallerySubCategory(string id, Action<GetGalleryResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("gallery/sub-categories/" + Uri.EscapeDataString(id ?? ""), OnSuccess, OnFailed);
    }
}

// Outside APIModel: the sending models name these without the APIModel prefix.
public class CheckModerateContentRequest
{
    /// <summary>
    /// The text to be checked.
    /// </summary>
    public string Message;
}

/// <summary>
/// Response is nested in APIModel, hence the prefix.
/// </summary>
public class CheckModerateContentResponse : APIModel.Response<CheckModerateContentResponse.Data>
{
    public class Data
    {
        public bool IsAllowed;
    }
}
