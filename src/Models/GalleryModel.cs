using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    /// <summary>
    /// The picture gallery a ping's image can be picked from: categories (the occasions), their
    /// sub-categories and images, or an organisation label's own pictures. The picker's callback
    /// is kept from Open... until PickGalleryImage answers it.
    /// </summary>
    public class GalleryModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;

        /// <summary>Raised when a picker opens the gallery, for the view that shows it.</summary>
        public Action OnGalleryOpened;

        Action<Texture2D> OnImagePicked;
        List<SubCategory> SubCategories;
        List<Images> Images;
        List<Images> SubCategoryImages;
        List<BusinessGalleryData> BusinessImages;

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        public void OpenGallery(Action<Texture2D> OnPicked)
        {
            OnImagePicked = OnPicked;
            BusinessImages = null;
            OnGalleryOpened?.Invoke();
        }

        public void OpenOrganizationGallery(string id, Action<Texture2D> OnPicked)
        {
            OnImagePicked = OnPicked;
            APIModel.GetBusinessGallery(id, response =>
            {
                BusinessImages = response.ResponseData.Images;
                OnGalleryOpened?.Invoke();
            }, error => Debug.LogError(error));
        }

        /// <summary>
        /// Loads a category's sub-categories and images; the id is an occasion's.
        /// </summary>
        public void SelectCategory(string id, Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetGalleryCategory(id, response =>
            {
                SubCategories = response.ResponseData.SubCategories;
                Images = response.ResponseData.Images;
                SubCategoryImages = null;
                OnSuccess?.Invoke();
            }, OnFailed);
        }

        public void SelectSubCategory(string id, Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetGallerySubCategory(id, response =>
            {
                SubCategoryImages = response.ResponseData.Images;
                OnSuccess?.Invoke();
            }, OnFailed);
        }

        /// <summary>
        /// The selected category's sub-categories and images; OnFailed when none is selected.
        /// </summary>
        public void PopulateImages(Action<List<SubCategory>, List<Images>> OnSuccess, Action OnFailed)
        {
            if (Images == null)
            {
                OnFailed?.Invoke();
                return;
            }
            OnSuccess?.Invoke(SubCategories, Images);
        }

        /// <summary>
        /// The organisation's pictures; OnFailed when no organisation gallery is open.
        /// </summary>
        public void PopulateImages(Action<List<BusinessGalleryData>> OnSuccess, Action OnFailed)
        {
            if (BusinessImages == null)
            {
                OnFailed?.Invoke();
                return;
            }
            OnSuccess?.Invoke(BusinessImages);
        }

        /// <summary>
        /// The category's sub-categories with the selected sub-category's images.
        /// </summary>
        public void PopulateSubCategoryImages(Action<List<SubCategory>, List<Images>> OnSuccess, Action OnFailed)
        {
            if (SubCategoryImages == null)
            {
                OnFailed?.Invoke();
                return;
            }
            OnSuccess?.Invoke(SubCategories, SubCategoryImages);
        }

        /// <summary>
        /// Answers the picker that opened the gallery, once.
        /// </summary>
        public void PickGalleryImage(Texture2D image)
        {
            var picked = OnImagePicked;
            OnImagePicked = null;
            picked?.Invoke(image);
        }
    }
}
