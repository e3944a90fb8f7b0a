/*
 * Builds one organization ping plus a list of receivers, then sends it. InitSendPing starts a
 * fresh draft and empties the list. The name and email setters fill the draft, and
 * AddToReceiverList copies those values into Receivers, rejecting an email already present.
 * SetReceiverId serializes the whole list as JSON into the draft, and SendBrick posts it together
 * with the message, category, animation and full image. Images come from the organization gallery
 * for the draft's id, or from a cropped file, and are stored on the draft.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{

    public class SendOrganizationBrickModel : MonoBehaviour, IModel
    {
        /// <summary>
        /// True once at least one receiver has been added. It reflects the live list, not what
        /// SetReceiverId last serialized.
        /// </summary>
        public bool IsReceiversExists { get { return Receivers.Count > 0; } }
        /// <summary>
        /// Receivers gathered for the current draft. Emails are unique within it, because
        /// AddToReceiverList checks before adding.
        /// </summary>
        List<ReceiverData> Receivers = new List<ReceiverData>();

        /// <summary>
        /// Receives the live list after every successful add and after every remove call.
        /// </summary>
        public System.Action<List<ReceiverData>> OnUpdateReceiverList { get; set; }
        public System.Action OnInitialized { get; set; }
        public System.Action OnSendPingDataUpdated { get; set; }
        public Action<string, SendPingInfo> OnSendPingDataSuccessfully { get; set; }

        public System.Action OnCompleted { get; set; }

        public System.Action<Sprite> OnChoosePingImage;

        public APIModel APIModel;
        public OrganizationBricksModel OrganizationBricksModel;
        public BricksModel BricksModel;
        public GalleryModel GalleryModel;

        /// <summary>
        /// The draft being edited. It is null until InitSendPing and after EndSendPing, so all
        /// draft methods require InitSendPing first.
        /// </summary>
        SendBrick SendPing;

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
            // Only the draft's message is sent for moderation.
            var request = new CheckModerateContentRequest()
            {
                Message = SendPing.Message
            };

            APIModel.CheckModerateContent(request, (CheckModerateContentResponse response) =>
            {
                // A disallowed message goes to OnFailed with the server's message, the same
                // callback that receives transport errors.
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
        /// <summary>
        /// Recipients is whatever JSON SetReceiverId last stored, so SetReceiverId must run after
        /// the last change to the receiver list.
        /// </summary>
        public void SendBrick(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            // Copies only what an organization send uses: the draft's Id becomes LableId,
            // ReceiverId carries the JSON receiver list, and a single image is encoded at JPEG
            // quality 100. The names and email on the draft reach the server only through the
            // list.
            var request = new SendOrganizationPingRequest()
            {
                LableId = SendPing.Id,
                Recipients = SendPing.ReceiverId,
                Message = SendPing.Message,
                CategoryId = SendPing.CategoryId,
                AnimationId = SendPing.AnimationId,
                FullImage = SendPing.PingImage?.texture.EncodeToJPG(100),
            };

            Debug.Log("Send Ping Request : " + JsonUtility.ToJson(request));

            APIModel.SendOrganizationPing(request, (SendOrganizationPingResponse response) =>
            {
                // Success carries no data, and no brick refresh is started.
                OnSuccess?.Invoke();

            }, (string error) => {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }
        public void InitSendPing(string id, System.Action OnSuccess)
        {
            // Every call clears the list and replaces any existing draft, so edits from an earlier
            // session are lost.
            Receivers.Clear();
            SendPing = new SendBrick(id);

            if (OnSuccess != null)
            {
                OnSuccess();
            }

            OnInitialized?.Invoke();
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
        public void SetEmailAddress(string email)
        {
            SendPing.Email = email;
            OnSendPingDataUpdated?.Invoke();
        }
        public void SetOccasion(string occasion)
        {
            // Occasion ids come from OrganizationBricksModel, while animation ids come from
            // BricksModel.
            SendPing.CategoryId = OrganizationBricksModel.GetOccasionsId(occasion);
            OnSendPingDataUpdated?.Invoke();
        }
        public void SetAnimation(string animation)
        {
            SendPing.AnimationId = BricksModel.GetAnimationId(animation);
            OnSendPingDataUpdated?.Invoke();
        }
        public string GetAnimation()
        {
            return BricksModel.GetAnimationName(SendPing.AnimationId);
        }
        public void SetPersonalMessage(string message)
        {
            SendPing.Message = message;
            OnSendPingDataUpdated?.Invoke();
        }
        public void AddToReceiverList(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            // Duplicates are found by exact, case-sensitive email match. Adding the same email
            // twice fails with the fixed message and leaves the list unchanged, and neither
            // OnUpdateReceiverList nor OnSuccess runs.
            if (Receivers.Exists(x => x.EmailAddress == SendPing.Email))
            {
                if (OnFailed != null)
                {
                    OnFailed("You can not use same email address");
                }
            }
            else
            {
                // Copies the draft's current first name, last name and email into a new entry.
                // Nothing clears those draft fields, so they must be set again before the next
                // receiver is added.
                ReceiverData receiverData = new ReceiverData();
                receiverData.FirstName = SendPing.FirstName;
                receiverData.LastName = SendPing.LastName;
                receiverData.EmailAddress = SendPing.Email;
                Receivers.Add(receiverData);
                OnUpdateReceiverList?.Invoke(Receivers);

                if (OnSuccess != null)
                {
                    OnSuccess();
                }
            }
        }
        public void RemoveToReceiverList(ReceiverData receiverData)
        {
            // Matches by email only, so the object passed in need not be the stored instance. The
            // list event is raised even when nothing matched.
            var foundItem = Receivers.Find(x => x.EmailAddress == receiverData.EmailAddress);
            if (foundItem != null)
            {
                Receivers.Remove(foundItem);
            }
            OnUpdateReceiverList?.Invoke(Receivers);
        }
        public void SetReceiverId(System.Action OnSuccess)
        {
            // Serializes the whole list with Json.NET, for example two receivers become a JSON
            // array of two objects, and stores that text as the draft's ReceiverId.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(Receivers);
            SendPing.ReceiverId = json;
            if (OnSuccess != null)
            {
                OnSuccess();
            }
        }
        public void EndSendPing()
        {
            // Drops the draft; the receiver list stays until the next InitSendPing clears it.
            SendPing = null;
            OnCompleted?.Invoke();
        }

        //Pick Image
        public void ChoosePingImage(string type, System.Action<Sprite> OnChoosePingImage = null)
        {
            // Stored before branching so that the gallery result or a later crop result is
            // reported to this caller.
            this.OnChoosePingImage = OnChoosePingImage;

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

            var extensions = new[] { new SFB.ExtensionFilter("Image Files", "png", "jpg", "jpeg") };
            // Opens a single-selection file panel; cancelling returns no paths, so nothing
            // happens.
            var paths = SFB.StandaloneFileBrowser.OpenFilePanel("Title", "", extensions, false);
            if (paths.Length > 0)
            {
                // The local path becomes an absolute file URI so that WWW can load it.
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
            // Opens the gallery tied to the draft's id, so the draft must exist before this route
            // is used. Gallery images skip the cropper.
            GalleryModel.OpenOrganizationGallery(SendPing.Id, (image) =>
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
            // Only a confirmed crop changes the draft's image. Both aspect-ratio limits set to 2
            // lock the selection to one ratio, and the result stays readable so SendBrick can
            // encode it.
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
            // before cropping.
            Texture2D loadedImage = NativeCamera.LoadImageAtPath(imagePath, 1024, false, false);

            CropAvatar(loadedImage);
        }
    }
}
