// Placeholder for StandaloneWebviewModel until it joins; delete then.
using System;
using UnityEngine;

namespace WOK.Models
{
    public class StandaloneWebviewModel : MonoBehaviour
    {
        public void OpenWebView(string url, Action<string> OnSuccess = null) => Application.OpenURL(url);
    }
}
