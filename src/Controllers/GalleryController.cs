/*
 * Gives scene objects access to gallery browsing by forwarding category selection, image
 * population and image picking to the assigned GalleryModel. Callbacks go through unchanged, so
 * results and errors arrive however the model reports them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class GalleryController : MonoBehaviour
    {
        public GalleryModel GalleryModel;

        public void SelectCategory(string id, Action OnSuccess, Action<string> OnFailed)
        {
            GalleryModel.SelectCategory(id, OnSuccess, OnFailed);
        }

        public void SelectSubCategory(string id, Action OnSuccess, Action<string> OnFailed)
        {
            GalleryModel.SelectSubCategory(id, OnSuccess, OnFailed);
        }

        public void PopulateImages(Action<List<SubCategory>, List<Images>> OnSuccess, Action OnFailed)
        {
            GalleryModel.PopulateImages(OnSuccess, OnFailed);
        }

        /// <summary>
        /// Overload chosen by the callback type: a delegate taking one list of BusinessGalleryData
        /// picks this one instead of the sub-category and images pair.
        /// </summary>
        public void PopulateImages(Action<List<BusinessGalleryData>> OnSuccess, Action OnFailed)
        {
            GalleryModel.PopulateImages(OnSuccess, OnFailed);
        }

        public void PopulateSubCategoryImages(Action<List<SubCategory>,List<Images>> OnSuccess, Action OnFailed)
        {
            GalleryModel.PopulateSubCategoryImages(OnSuccess, OnFailed);
        }

        public void PickGalleryImage(Texture2D image)
        {
            GalleryModel.PickGalleryImage(image);
        }
    }
}
