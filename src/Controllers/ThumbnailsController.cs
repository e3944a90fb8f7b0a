/*
 * Shares thumbnail loading through a static Instance set in Start, forwarding URL requests to
 * ThumbnailsCacheModel, which delivers a Texture2D through the callback.
 */
using System;
using UnityEngine;
using WOK.Models;

namespace WOK.Controllers
{
    public class ThumbnailsController : MonoBehaviour
    {
        public static ThumbnailsController Instance;

        public ThumbnailsModel ThumbnailsCacheModel;

        public void Start()
        {
            Instance = this;
        }

        public void GetThumbnailImage(string url, Action<Texture2D> OnSuccess)
        {
            ThumbnailsCacheModel.GetThumbnailImage(url, OnSuccess);
        }

        void OnGameStarted()
        {
            ThumbnailsCacheModel.ClearCache();
        }
    }
}
