using System;
using UnityEngine;

namespace WOK.Controllers
{
    // Placeholder until the thumbnails cache joins the build: loads nothing.
    public class ThumbnailsController : MonoBehaviour
    {
        public static ThumbnailsController Instance;

        public void Start()
        {
            Instance = this;
        }

        public void GetThumbnailImage(string url, Action<Texture2D> OnSuccess)
        {
        }
    }
}
