// Placeholder for BricksModel until it joins; delete then.
using System;
using UnityEngine;

namespace WOK.Models
{
    public class BricksModel : MonoBehaviour
    {
        public void UpdateBricksData(Action OnSuccess, Action<string> OnFailed) => OnSuccess?.Invoke();
        public string GetTimeZoneName(string timezone) => timezone;
    }
}
