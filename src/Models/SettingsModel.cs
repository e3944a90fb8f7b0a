using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;
using static APIModel;

namespace WOK.Models
{

    public class SettingsModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;


        List<VersionGate> VersionGate = new List<VersionGate>();
        public void Init(System.Action<IModel> OnInitCompleted, System.Action<IModel, string> OnInitFailed)
        {
            if (OnInitCompleted != null)
            {
                OnInitCompleted(this);
            }
        }
        public void GetSettings(System.Action<VersionGate> OnSuccess, System.Action<string> OnFailed)
        {
            APIModel.GetSettings((GetSettingsResponse response) =>
            {
                Debug.Log("Response: " + response.Message);
                Constant.TermsAndConditionsURL = response.ResponseData.TermsURL;
                Constant.PrivacyPolicyURL = response.ResponseData.PrivacyPolicyURL;
                VersionGate = response.ResponseData.VersionGate;
                OnSuccess?.Invoke(NeedForcedUpdate());

            }, (string error) => {
                Debug.Log(error);
                OnFailed?.Invoke(error);
            });
        }
        public VersionGate NeedForcedUpdate()
        {
            string device = "";

#if UNITY_EDITOR || UNITY_STANDALONE
            device = "desktop";
#elif UNITY_ANDROID
            device = "android";
#elif UNITY_IOS
        device = "ios";
#endif

            if (!string.IsNullOrEmpty(device))
            {
                var forcedUpdateInfo = VersionGate.Find(v => v.DeviceType == device);

                if (forcedUpdateInfo != null)
                {
                    var currentVersion = new Version(Constant.CurrentVersion);
                    var requiredVersion = new Version(forcedUpdateInfo.Version);

                    if (currentVersion < requiredVersion)
                    {
                        return forcedUpdateInfo;
                    }
                }
            }

            return null;
        }
    }
}
