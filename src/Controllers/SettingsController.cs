/*
 * Passes settings requests to the assigned SettingsModel; on success the caller receives a
 * VersionGate.
 */
using System;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class SettingsController : MonoBehaviour
    {
        public SettingsModel SettingsModel;

        public void GetSettings(Action<VersionGate> OnSuccess, Action<string> OnFailed)
        {
            SettingsModel.GetSettings(OnSuccess, OnFailed);
        }
    }
}
