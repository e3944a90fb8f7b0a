using System;
using System.Web;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    /// <summary>
    /// The link the app was opened with (Application.absoluteURL, e.g. ".../ping?pingcode=123456"),
    /// read when the model starts. Its "pingcode" names a ping.
    /// </summary>
    public class DeeplinkModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;
        string deepLinkURL;

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            deepLinkURL = Application.absoluteURL;
            OnInitCompleted?.Invoke(this);
        }

        /// <summary>
        /// The ping of the link's code; fails when the link has none.
        /// </summary>
        public void CheckDeepLink(Action<BrickData> OnSuccess, Action<string> OnFailed)
        {
            string code = GetParameter("pingcode");
            if (string.IsNullOrEmpty(code))
            {
                OnFailed?.Invoke("No ping in the link");
                return;
            }
            GetPingData(code, OnSuccess, OnFailed);
        }

        public void GetPingData(string code, Action<BrickData> OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetPingByCode(code, response => OnSuccess?.Invoke(response.ResponseData.Brick), OnFailed);
        }

        /// <summary>
        /// Drops a parameter from the link so it is not handled again.
        /// </summary>
        public void RemoveDeeplinkParameters(string parameter)
        {
            if (!Uri.TryCreate(deepLinkURL, UriKind.Absolute, out Uri uri))
            {
                return;
            }
            var query = HttpUtility.ParseQueryString(uri.Query);
            query.Remove(parameter);
            deepLinkURL = uri.GetLeftPart(UriPartial.Path) + (query.Count > 0 ? "?" + query : "");
        }

        string GetParameter(string name)
        {
            return Uri.TryCreate(deepLinkURL, UriKind.Absolute, out Uri uri) ? HttpUtility.ParseQueryString(uri.Query)[name] : null;
        }
    }
}
