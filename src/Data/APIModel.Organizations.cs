/*
 * Declares the shapes for nearby businesses, QR label checks, a label's occasions and gallery, and
 * sending one ping to many receivers. Nearby search goes out as a query through Query, and label
 * ids are escaped into the path. Label occasions reuse GetOccasionsTypeResponse from the brick
 * calls. The send-ping types sit outside the class so they can be named without the APIModel
 * prefix.
 */
using System;
using System.Collections.Generic;
using WOK.Data;

/// <summary>
/// Organisation calls: nearby businesses, QR labels, their occasions and galleries, and sending one
/// ping to a list of receivers.
/// </summary>
public partial class APIModel
{
    public class GetNearByBusinessDetailsRequest
    {
        /// <summary>
        /// Sent in the query string together with Filter.
        /// </summary>
        public double Latitude;
        public double Longitude;
        public string Filter;
    }

    public class GetNearByBusinessDetailsResponse : Response<GetNearByBusinessDetailsResponse.Data>
    {
        public class Data
        {
            public List<BusinessData> Businesses;
        }
    }

    public class VerifyQRCodeRequest
    {
        public string QRCodeValue;
    }

    public class VerifyQRCodeResponse : Response<VerifyQRCodeResponse.Data>
    {
        public class Data
        {
            public bool IsValid;
            /// <summary>
            /// The label details that come with the validity flag.
            /// </summary>
            public QRLabelData QRLabelData;
        }
    }

    public class GetBusinessGalleryResponse : Response<GetBusinessGalleryResponse.Data>
    {
        public class Data
        {
            public List<BusinessGalleryData> Images;
        }
    }

    public void GetNearByBusinessDetails(GetNearByBusinessDetailsRequest request, Action<GetNearByBusinessDetailsResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("organizations/nearby" + Query(request), OnSuccess, OnFailed);
    }

    public void VerifyQRCode(VerifyQRCodeRequest request, Action<VerifyQRCodeResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "organizations/qr/verify", request, OnSuccess, OnFailed);
    }

    public void GetBusinessOccasionsType(string labelId, Action<GetOccasionsTypeResponse> OnSuccess, Action<string> OnFailed)
    {
        // Answers in the same shape as GetOccasions.
        Get("organizations/labels/" + Uri.EscapeDataString(labelId ?? "") + "/occasions", OnSuccess, OnFailed);
    }

    public void GetBusinessGallery(string labelId, Action<GetBusinessGalleryResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("organizations/labels/" + Uri.EscapeDataString(labelId ?? "") + "/gallery", OnSuccess, OnFailed);
    }

    public void SendOrganizationPing(SendOrganizationPingRequest request, Action<SendOrganizationPingResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "organizations/send", request, OnSuccess, OnFailed);
    }
}

// Outside APIModel: SendOrganizationBrickModel names these without the APIModel prefix.
public class SendOrganizationPingRequest
{
    /// <summary>
    /// The label the ping is sent from.
    /// </summary>
    public string LableId;
    /// <summary>The receivers as a JSON list of ReceiverData.</summary>
    public string Recipients;
    public string Message;
    public string CategoryId;
    public string AnimationId;
    /// <summary>
    /// A single image, with no thumbnail field as SendPingRequest has.
    /// </summary>
    public byte[] FullImage;
}

public class SendOrganizationPingResponse : APIModel.Response<SendOrganizationPingResponse.Data>
{
    public class Data
    {
        /// <summary>
        /// The answer lists Brick entries.
        /// </summary>
        public List<Brick> Bricks;
    }
}
