/*
 * Exposes deep-link handling to other scene objects by passing each call, with its success and
 * failure callbacks, straight through to the assigned DeeplinkModel, which has to be set before
 * any method here runs.
 */
using System;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class DeeplinkController : MonoBehaviour
    {
        public DeeplinkModel DeeplinkModel;

        public void CheckDeepLink(System.Action<BrickData> OnSuccess, Action<string> OnFailed)
        {
            DeeplinkModel.CheckDeepLink(OnSuccess, OnFailed);
        }

        public void GetPingData(string code, System.Action<BrickData> OnSuccess, Action<string> OnFailed)
        {
            DeeplinkModel.GetPingData(code, OnSuccess, OnFailed);
        }

        public void RemoveDeeplinkParameters(string parameter)
        {
            DeeplinkModel.RemoveDeeplinkParameters(parameter);
        }
    }
}
