/*
 * Holds one ping draft at a time and sends it to the server. InitSendPing creates the draft from
 * the brick data BricksModel returns. The Set methods fill its fields and raise
 * OnSendPingDataUpdated. CheckModerateContent and SendBrick turn the draft into API requests, and
 * EndSendPing discards it. Images come either from GalleryModel or from a file that passes through
 * ImageCropper; both routes store the sprite on the draft and report it through OnChoosePingImage.
 * Every method that touches the draft needs InitSendPing to have run first, because SendPing is
 * null before it and again after EndSendPing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;
using static APIModel;

namespace WOK.Models
{

    public class SendBrickModel : MonoBehaviour, IModel
    {
        /// <summary>
        /// Raised at the end of InitSendPing, after the caller's own OnSuccess callback has run.
        /// </summary>
        public System.Action OnInitialized { get; set; }
        /// <summary>
        /// Raised by every Set method right after it writes a field of the draft; GetAnimation does
        /// not raise it.
        /// </summary>
        public System.Action OnSendPingDataUpdated { get; set; }
        /// <summary>
        /// Receives the server message and the returned ping info as soon as the send succeeds,
        /// without waiting for the bricks refresh that SendBrick starts.
        /// </summary>
        public Action<string, SendPingInfo> OnSendPingDataSuccessfully { get; set; }

        public System.Action OnCompleted { get; set; }

        /// <summary>
        /// Holds the callback of the latest ChoosePingImage call, and a later call replaces it,
        /// even with null. Both the gallery route and the crop route report through it.
        /// </summary>
        public System.Action<Sprite> OnChoosePingImage;

        public APIModel APIModel;
        public BricksModel BricksModel;
        public GalleryModel GalleryModel;

        /// <summary>
        /// The draft being edited. It is null until InitSendPing and again after EndSendPing, so
        /// setters, sends and image selection all require an active draft.
        /// </summary>
        SendBrick SendPing;
        /// <summary>
        /// Brick data the draft was created from. It is kept after EndSendPing and is read by
        /// IsFreePing.
        /// </summary>
        Brick SendBrickData;

        /// <summary>
        /// Needs no setup of its own, so it reports success at once and never calls OnInitFailed.
        /// </summary>
        public void Init(System.Action<IModel> OnInitCompleted, System.Action<IModel, string> OnInitFailed)
        {
            if (OnInitCompleted != null)
            {
                OnInitCompleted(this);
            }
        }

        public void CheckModerateContent(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            // Only the draft's message is sent for moderation, not the names or the image.
            var request = new CheckModerateContentRequest()
            {
                Message = SendPing.Message
            };

            APIModel.CheckModerateContent(request, (CheckModerateContentResponse response) =>
            {
                // A response that arrives but disallows the message goes to OnFailed with the
                // server's message. This is the same callback that receives transport errors.
                if (response.ResponseData.IsAllowed)
                {
                    OnSuccess?.Invoke();
                }
                else
                {
                    OnFailed?.Invoke(response.Message);
                }
            }, (string error) => {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }
        public void SendBrick(Action<SendPingInfo> OnSuccess, System.Action<string> OnFailed)
        {
            // Copies the draft field by field. With no image chosen, PingImage is null and both
            // image fields stay null. Otherwise the same texture is encoded twice: at JPEG quality
            // 100 for the full image and at 35 for the thumbnail.
            var request = new SendPingRequest()
            {
                Id = SendPing.Id,
                FirstName = SendPing.FirstName,
                LastName = SendPing.LastName,
                Email = SendPing.Email,
                DeliveryMethod = SendPing.DeliveryMethod,
                PhoneNo = SendPing.PhoneNo,
                Message = SendPing.Message,
                ScheduleDate = SendPing.ScheduleDate,
                TimeZone = SendPing.TimeZone,
                CategoryId = SendPing.CategoryId,
                AnimationId = SendPing.AnimationId,
                FullImage = SendPing.PingImage?.texture.EncodeToJPG(100),
                ThumbnailImage = SendPing.PingImage?.texture.EncodeToJPG(35),
                ReceiverId = SendPing.ReceiverId,
            };

            Debug.Log("Send Ping Request : " + JsonUtility.ToJson(request));

            APIModel.SendPing(request, (SendPingResponse response) =>
            {
                Debug.Log("Response: " + response.Message);
                // The caller's OnSuccess runs only once BricksModel has finished refreshing its
                // data, so the caller sees the updated bricks.
                BricksModel.UpdateBricksData(() =>
                {
                    OnSuccess?.Invoke(response.ResponseData.sendPingInfo);
                });
                // Raised right after the refresh is requested rather than after it finishes, so it
                // may fire before OnSuccess.
                OnSendPingDataSuccessfully?.Invoke(response.Message, response.ResponseData.sendPingInfo);

            }, (string error) => {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }
        public void InitSendPing(System.Action OnSuccess, string id = "")
        {
            // A draft is created only when none exists. Repeated calls therefore keep earlier
            // edits and ignore a new id until EndSendPing clears the draft.
            if (SendPing == null)
            {
                // The id selects which brick data BricksModel returns, and the draft takes the Id
                // of that data rather than the argument itself.
                SendBrickData = BricksModel.GetSendBrickData(id);
                SendPing = new SendBrick(SendBrickData.Id);
            }

            if (OnSuccess != null)
            {
                OnSuccess();
            }

            OnInitialized?.Invoke();
        }
        public bool IsFreePing()
        {
            // True only when brick data was loaded and its type equals FREE exactly; the
            // comparison is case-sensitive.
            if(SendBrickData!=null && !string.IsNullOrEmpty(SendBrickData.BrickType) && SendBrickData.BrickType == "FREE")
            {
                return true;
            }

            return false;
        }
        public void SetFirstName(string firstName)
        {
            SendPing.FirstName = firstName;
            OnSendPingDataUpdated?.Invoke();
        }
        public void SetLastName(string lastName)
        {
            SendPing.LastName = lastName;
            OnSendPingDataUpdated?.Invoke();
        }
        public void SetPhoneNumber(string phoneNumber)
        {
            SendPing.PhoneNo = phoneNumber;
            OnSendPingDataUpdated?.Invoke();
        }
        public void SetEmailAddress(string email)
        {
            SendPing.Email = email;
            OnSendPingDataUpdated?.Invoke();
        }
        public void SetDeliveryBy(string delivery)
        {
            SendPing.DeliveryMethod = delivery;
            OnSendPingDataUpdated?.Invoke();
        }
        public void SetOccasion(string occasion)
        {
            // Stores the id that BricksModel maps the occasion name to, not the name itself.
            SendPing.CategoryId = BricksModel.GetOccasionsId(occasion);
            OnSendPingDataUpdated?.Invoke();
        }
        public void SetAnimation(string animation)
        {
            SendPing.AnimationId = BricksModel.GetAnimationId(animation);
            OnSendPingDataUpdated?.Invoke();
        }
        /// <summary>
        /// Maps the stored animation id back to a name through BricksModel, the reverse of
        /// SetAnimation.
        /// </summary>
        public string GetAnimation()
        {
            return BricksModel.GetAnimationName(SendPing.AnimationId);
        }
        public void SetSchedule(long dateTime, string timezone)
        {
            // The schedule is kept as the caller's raw long value, and the time zone as the name
            // BricksModel resolves from the given value.
            SendPing.ScheduleDate = dateTime;
            SendPing.TimeZone = BricksModel.GetTimeZoneName(timezone);
            OnSendPingDataUpdated?.Invoke();
        }
        public void SetPersonalMessage(string message)
        {
            SendPing.Message = message;
            OnSendPingDataUpdated?.Invoke();
        }
        public void SetReceiverId(string id)
        {
            SendPing.ReceiverId = id;
            OnSendPingDataUpdated?.Invoke();
        }
        public void EndSendPing()
        {
            // Drops the draft but leaves SendBrickData, so a later InitSendPing builds a new draft
            // from freshly fetched brick data.
            SendPing = null;
            OnCompleted?.Invoke();
        }

        //Pick Image
        public void ChoosePingImage(string type, System.Action<Sprite> OnChoosePingImage = null)
        {
            // Stored before branching so that the gallery result or a later crop result, which may
            // arrive asynchronously, is reported to this caller.
            this.OnChoosePingImage = OnChoosePingImage;

            // Gallery images skip the cropper and are used at their full size.
            if (type == "Gallery")
            {
                TakePictureFromGallery();
                return;
            }

            // In the editor, the texture resource debugAvatar goes straight to the cropper instead
            // of the file browser being opened.
            if (Application.isEditor)
            {
                CropAvatar(Resources.Load<Texture2D>("debugAvatar"));
                return;
            }


            var extensions = new[] {
        new SFB.ExtensionFilter("Image Files", "png", "jpg", "jpeg" ),
};

            // Opens a single-selection file panel filtered to png, jpg and jpeg. Cancelling
            // returns no paths, so nothing further happens.
            var paths = SFB.StandaloneFileBrowser.OpenFilePanel("Title", "", extensions, false);
            if (paths.Length > 0)
            {
                // The local path is turned into an absolute file URI so that WWW can load it.
                StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
            }
        }
        /// <summary>
        /// A null path means no picture was produced, so nothing is loaded.
        /// </summary>
        private void TakePictureFromCamera()
        {
            NativeCamera.TakePicture((path) =>
            {
                if (path != null)
                {
                    OnPingPictureSelected(path);
                }
            }, 1024, true, NativeCamera.PreferredCamera.Front);
        }
        private void TakePictureFromPhotos()
        {
            NativeGallery.GetImageFromGallery((path) =>
            {
                if (path != null)
                {
                    OnPingPictureSelected(path);
                }
            });
        }

        void TakePictureFromGallery()
        {
            GalleryModel.OpenGallery((image) =>
            {
                // The rect covers the whole image, and the Vector2.zero pivot puts the sprite's
                // origin at its bottom-left corner.
                Sprite _sprite = Sprite.Create(image, new Rect(0.0f, 0.0f, image.width, image.height), Vector2.zero);
                SendPing.PingImage = _sprite;
                OnChoosePingImage?.Invoke(_sprite);
            });
        }
        IEnumerator OutputRoutine(string url)
        {
            // Waits for the load to finish, then crops; the loader is disposed when the coroutine
            // ends.
            using var loader = new WWW(url);
            yield return loader;
            CropAvatar(loader.texture);
        }

        private void CropAvatar(Texture2D image)
        {
            Debug.Log(string.Format("Cropping Image size of: {0}:{1}", image.width, image.height));
            // Only a confirmed crop touches the draft; a cancelled crop keeps the current image
            // and does not call OnChoosePingImage. Setting both the minimum and maximum aspect
            // ratio to 2 locks the selection to one ratio. Keeping markTextureNonReadable false
            // leaves the cropped texture readable, which the EncodeToJPG calls in SendBrick need.
            ImageCropper.Instance.Show(image,
           (bool result, UnityEngine.Texture originalImage, Texture2D croppedImage) =>
           {
               Debug.Log("RESULTS = " + result.ToString());

               if (result)
               {
                   Sprite _sprite = Sprite.Create(croppedImage, new Rect(0.0f, 0.0f, croppedImage.width, croppedImage.height), Vector2.zero);
                   SendPing.PingImage = _sprite;
                   OnChoosePingImage?.Invoke(_sprite);
               }
           },
           new ImageCropper.Settings()
           {
               ovalSelection = false,
               autoZoomEnabled = false,
               imageBackground = Color.clear,
               selectionMinAspectRatio = 2,
               selectionMaxAspectRatio = 2,
               markTextureNonReadable = false,
           },
            null
            );
        }
        private void OnPingPictureSelected(string imagePath)
        {
            // Scales the image to a maximum size of 1024, keeping it readable and without mipmaps,
            // before handing it to the cropper.
            Texture2D loadedImage = NativeCamera.LoadImageAtPath(imagePath, 1024, false, false);

            CropAvatar(loadedImage);
        }
    }
}
