/*
 * Keeps the signed-in user in User and runs every account flow through APIModel: email, Apple and
 * Google sign-in, profile edits with optional OTP confirmation, password change, deletion and
 * logout. Each successful sign-in replaces User, loads the picture into a sprite or falls back to
 * defaultPlayer, and stores login type, email and name in PlayerPrefs. ResetUser wipes both the
 * user and those keys. An edit needing an OTP waits in cachedUser until UpdateProfileSendOTP
 * confirms it. A chosen picture passes through ImageCropper and reaches the caller as a square
 * sprite.
 */
using NativeCameraNamespace;
using System;
using System.Collections;
using WOK.Controllers;
using WOK.Data;
using WOK.UI;
using UnityEngine;

namespace WOK.Models
{
    public class PlayerModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;
        public AppleLoginDispatcher AppleLoginDispatcher;
        public GoogleLoginDispatcher GoogleLoginDispatcher;
        /// <summary>
        /// Replaced on every sign-in and swapped for an empty UserData by ResetUser, so the getters
        /// below read whichever user is current.
        /// </summary>
        public UserData User;
        public PushNotificationModel PushNotificationModel;
        public Action OnUserDataUpdated;
        public Action<Sprite> OnChooseProfileImage;

        public string Name
        {
            get { return this.User.Name; }
        }
        public string Email
        {
            get { return this.User.Email; }
        }
        public string Password
        {
            get { return this.User.Password; }
        }
        public string PhoneNumber
        {
            get { return this.User.PhoneNumber; }
        }
        public string Id
        {
            get { return this.User.Id; }
        }
        /// <summary>
        /// Exposed as the int the user data holds, not as a bool.
        /// </summary>
        public int NotificationState
        {
            get { return this.User.IsNotificationEnabled; }
        }
        /// <summary>
        /// Holds a pending profile edit from the moment UpdateProfile reports an OTP until
        /// UpdateProfileSendOTP succeeds. The OTP methods read it without a null check, so they
        /// must follow such an UpdateProfile call.
        /// </summary>
        UserData cachedUser;
        public Sprite defaultPlayer;

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            // Gives the getters and setters an object before any login; Init never fails.
            User = new UserData();
            OnInitCompleted?.Invoke(this);
        }


        public void LoginUser(Action<bool> OnSuccess, Action<string> OnFailed)
        {
            // Uses the email and password stored earlier through SetUserEmail and SetUserPassword,
            // plus the push token and this device's identifier.
            APIModel.LoginUserRequest requestData = new APIModel.LoginUserRequest()
            {
                Email = User.Email,
                Password = User.Password,
                FirebaseToken = PushNotificationModel.FirebaseToken,
                DeviceId = SystemInfo.deviceUniqueIdentifier,
                Platform = Constant.Platform,
                Role = "INDIVIDUAL"
            };
            APIModel.LoginUser(requestData, delegate (APIModel.LoginUserResponse response) {
                User = response.ResponseData.User;

                // The password is copied back from the request because ChangePassword later sends
                // User.Password as the current password.
                User.Password = requestData.Password;

                if (!string.IsNullOrEmpty(User.ProfilePicture))
                {
                    // The picture loads in a coroutine, so OnSuccess below may run before
                    // ProfileImage is set.
                    StartCoroutine(ExtenssionMethods.GetRemoteTexture(User.ProfilePicture, image =>
                    {
                        Sprite newSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
                        User.ProfileImage = newSprite;
                    }));
                }
                else
                {
                    User.ProfileImage = defaultPlayer;
                }

                // 0 marks an email login; GoogleLogin writes 1 and AppleLogin writes 2. Logout,
                // deletion and the social sign-in methods test these values.
                PlayerPrefs.SetInt(Constant.LoginType, 0);
                PlayerPrefs.SetString(Constant.Email, User.Email);
                PlayerPrefs.SetString(Constant.Name, User.Name);
                bool hasPhoneNumber = !string.IsNullOrEmpty(User.PhoneNumber);
                // True tells the caller a phone number is already on file.
                OnSuccess?.Invoke(hasPhoneNumber);
            },
            delegate (string error) {
                // A failed login clears the in-memory user and the stored keys, including the
                // email and password entered so far.
                ResetUser();
                OnFailed?.Invoke(error);
            }
            );
        }

        public void UpdateProfile(UserData cachedUser, Action<bool> OnSuccess, Action<string> OnFailed)
        {

            // Falls back to the current picture so an unchanged photo is uploaded again. If both
            // are null, UploadProfilePic fails with CHECK_PROFILE_PIC and no update is sent.
            if(cachedUser.ProfileImage == null)
            {
                cachedUser.ProfileImage = User.ProfileImage;
            }

            // The update is sent only after the upload succeeds, and the returned URL becomes
            // ProfileUrl.
            UploadProfilePic(cachedUser.ProfileImage, delegate (string profilePicUrl) {
                APIModel.UpdateProfileRequest requestData = new APIModel.UpdateProfileRequest
                {
                    Email = cachedUser.Email,
                    FullName = cachedUser.Name,
                    ProfileUrl = profilePicUrl,
                    PhoneNumber = cachedUser.PhoneNumber,
                    Password = cachedUser.Password
                };

                APIModel.UpdateProfile(requestData, delegate (APIModel.UpdateProfileResponse response) {
                    Debug.Log("Response: " + response.Message);
                    // With an OTP sent, the edit is parked with its uploaded URL and
                    // OnSuccess(true) asks for the code. Otherwise the server has applied it, and
                    // OnSuccess(false) runs after the profile reloads.
                    if (response.ResponseData.Profile.OTPSent)
                    {
                        this.cachedUser = cachedUser;
                        cachedUser.ProfilePicture = profilePicUrl;
                        OnSuccess?.Invoke(response.ResponseData.Profile.OTPSent);
                    }
                    else
                    {
                        // The server has accepted the edit, so its password becomes the one
                        // ChangePassword will send as current.
                        User.Password = cachedUser.Password;
                        this.cachedUser = null;
                        GetProfile(() => {
                            OnSuccess?.Invoke(response.ResponseData.Profile.OTPSent);
                        }, (error) => {
                            OnFailed?.Invoke(error);
                        });
                    }
                },
                delegate (string error) {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                }
                );
                }, OnFailed);
            
        }

        public void UpdateProfileSendOTP(Action OnSuccess, Action<string> OnFailed)
        {
            // The OTP comes from SetOTP and the rest from the pending edit; no password is sent
            // here.
            APIModel.UpdateProfileSendOTPRequest requestData = new APIModel.UpdateProfileSendOTPRequest
            {
                Email = cachedUser.Email,
                FullName = cachedUser.Name,
                ProfileUrl = cachedUser.ProfilePicture,
                OTP = User.OTP,
                PhoneNumber= cachedUser.PhoneNumber
            };

            APIModel.UpdateProfileSendOTP(requestData, delegate (APIModel.UpdateProfileSendOTPResponse response) {
                Debug.Log("Response: " + response.Message);
                // Once confirmed, the edit's password becomes current and the pending edit is
                // dropped. The profile then reloads before OnSuccess.
                User.Password = cachedUser.Password;
                this.cachedUser = null;
                GetProfile(OnSuccess, OnFailed);
            },
            delegate (string error) {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            }
            );
        }

        public void UpdateProfileResendOTP(Action<string> OnSuccess, Action<string> OnFailed)
        {
            Debug.Log(User.Email + " RESEND BUTTON");
            APIModel.UpdateProfileResendOTPRequest requestData = new APIModel.UpdateProfileResendOTPRequest
            {
                Email = cachedUser.Email
            };

            APIModel.UpdateProfileResendOTP(requestData, delegate (APIModel.UpdateProfileResendOTPResponse response) {
                Debug.Log("Response: " + response.Message);
                OnSuccess?.Invoke(response.Message);
            },
            delegate (string error) {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            }
            );
        }

        public void GetProfile(Action OnSuccess, Action<string> OnFailed)
        {

            APIModel.GetProfile(delegate (APIModel.GetProfileResponse response) {
                UserData userData = response.ResponseData.User;
                // Fields are copied into the existing User rather than replacing it, so Password,
                // OTP and other unlisted fields survive a refresh.
                User.Email = userData.Email;
                User.Name = userData.Name;
                User.PhoneNumber = userData.PhoneNumber;
                User.ProfilePicture = userData.ProfilePicture;
                User.IsNotificationEnabled = userData.IsNotificationEnabled;

                if (!string.IsNullOrEmpty(User.ProfilePicture))
                {
                    StartCoroutine(ExtenssionMethods.GetRemoteTexture(User.ProfilePicture, image =>
                    {
                        Sprite newSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
                        User.ProfileImage = newSprite;
                    }));
                }
                else
                {
                    User.ProfileImage = defaultPlayer;
                }

                // Only the email is rewritten in PlayerPrefs; the stored name stays as it was at
                // login.
                PlayerPrefs.SetString(Constant.Email, User.Email);

                // Listeners learn of the refresh before the caller's OnSuccess runs.
                OnUserDataUpdated?.Invoke();
                OnSuccess?.Invoke();
            },
            delegate (string error) {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            }
            );
        }


        public void ChangePassword(UserData cachedUser, Action OnSuccess, Action<string> OnFailed)
        {
            // The current password is the one stored at login or by a profile update. The new one
            // comes from the cachedUser parameter, not the field of the same name.
            APIModel.ChangePasswordRequest requestData = new APIModel.ChangePasswordRequest()
            {
                CurrentPassword = User.Password,
                NewPassword = cachedUser.Password
            };
            APIModel.ChangePassword(requestData, delegate (APIModel.ChangePasswordResponse response) {
                // Adopted locally only after the server accepts it, then the profile is reloaded.
                User.Password = cachedUser.Password;
                GetProfile(OnSuccess, OnFailed);
            },
            delegate (string error) {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            }
            );
        }

        public void DeleteAccountSendOTP(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.DeleteAccountSendOTPRequest requestData = new APIModel.DeleteAccountSendOTPRequest(
            );
            // The request has no fields; the server decides where the code goes.
            APIModel.DeleteAccountSendOTP(requestData, delegate (APIModel.DeleteAccountSendOTPResponse response) {
                Debug.Log("Response: " + response.Message);
                OnSuccess?.Invoke();
            },
            delegate (string error) {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            }
            );
        }
        public void DeleteAccount(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.DeleteAccountRequest requestData = new APIModel.DeleteAccountRequest()
            {
                OTP = User.OTP
            };
            APIModel.DeleteAccount(requestData, delegate (APIModel.DeleteAccountResponse response) {
                
                Debug.Log("Response: " + response.Message);

                // The Google session is ended only when the stored login type is 1, which only
                // GoogleLogin writes.
                if (PlayerPrefs.HasKey(Constant.LoginType) && PlayerPrefs.GetInt(Constant.LoginType) == 1)
                {
                    GoogleLoginDispatcher.Logout();
                }

                // Local data is cleared only after the server confirms the deletion; a failure
                // leaves the user signed in.
                ResetUser();
                OnSuccess?.Invoke();
            },
            delegate (string error) {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            }
            );
        }
        public void ResendOTP(Action<string> OnSuccess, Action<string> OnFailed)
        {
            APIModel.ResendOTPRequest requestData = new APIModel.ResendOTPRequest()
            {
                Email = User.Email
            };
            APIModel.ResendOTP(requestData, delegate (APIModel.ResendOTPResponse response) {
                Debug.Log("Response: " + response.Message);
                OnSuccess?.Invoke(response.Message);
            },
            delegate (string error) {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            }
            );

        }
        public void LogoutUser(Action<string> OnSuccess, Action<string> OnFailed)
        {
            APIModel.LogoutUserRequest requestData = new APIModel.LogoutUserRequest()
            {
                
            };
            APIModel.LogoutUser(requestData, delegate (APIModel.LogoutUserResponse response) {
                Debug.Log("Response: " + response.Message);
                if (PlayerPrefs.HasKey(Constant.LoginType) && PlayerPrefs.GetInt(Constant.LoginType) == 1)
                {
                    GoogleLoginDispatcher.Logout();
                }

                // Clears the user and stored keys only after the server accepts the logout.
                ResetUser();
                OnSuccess?.Invoke(response.Message);
            },
            delegate (string error) {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            }
            );
        }

        public void UploadProfilePic(Sprite profilePic, Action<string> OnSuccess, Action<string> OnFailed)
        {
            if (profilePic != null)
            {
                // Encodes the sprite's texture as JPG; a null sprite sends nothing and fails with
                // the fixed CHECK_PROFILE_PIC message.
                APIModel.UploadProfilePic(profilePic.texture.EncodeToJPG(), delegate (APIModel.UploadProfilePicResponse response) {
                    Debug.Log("Response: " + response.Message);
                    OnSuccess?.Invoke(response.ResponseData.Upload.Url);
                },
                delegate (string error) {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                }
                );
            }
            else
            {
                OnFailed?.Invoke(Constant.CHECK_PROFILE_PIC);
            }
        }

        public void GetUserData(Action<UserData> OnSuccess)
        {
            OnSuccess?.Invoke(User);
        }

        public void SetUserEmail(string email)
        {
            User.Email = email;
            OnUserDataUpdated?.Invoke();
        }
        public void SetUserPassword(string password)
        {
            User.Password = password;
            OnUserDataUpdated?.Invoke();
        }
        public void SetOTP(string otp)
        {
            User.OTP = otp;
            OnUserDataUpdated?.Invoke();
        }

        public void ChooseProfileImage(bool isPictureTakeFromCamera = false, Action<Sprite> OnChooseProfileImage = null)
        {
            // The callback is kept in a field because the cropper's completion in CropAvatar
            // reports through it.
            this.OnChooseProfileImage = OnChooseProfileImage;

            // In the editor the debugAvatar resource goes straight to the cropper, with no file
            // panel.
            if (Application.isEditor)
            {
                CropAvatar(Resources.Load("debugAvatar") as Texture2D);
                return;
            }

            SFB.ExtensionFilter[] imageOnlyExtensions = new SFB.ExtensionFilter[] { new SFB.ExtensionFilter("Image Files", "png", "jpg", "jpeg") };
            string[] completeFiles = SFB.StandaloneFileBrowser.OpenFilePanel("Title", "", imageOnlyExtensions, false);
            // The panel allows a single selection; cancelling yields an empty array, and then the
            // callback is never called.
            if (completeFiles.Length > 0)
            {
                // The local path becomes a file URI so the WWW loader in OutputRoutine can read
                // it.
                StartCoroutine(this.OutputRoutine(new System.Uri(completeFiles[0]).AbsoluteUri));
            }
        }
        private void TakePictureFromCamera()
        {
            // Uses the front camera with a maximum size of 1024; a null path from a cancelled
            // capture is ignored.
            NativeCamera.TakePicture((path) =>
            {
                if (path != null)
                    OnProfilePictureSelected(path);
            },
            1024,
            true,
            NativeCamera.PreferredCamera.Front);
        }
        private void TakePictureFromGallery()
        {
            NativeGallery.GetImageFromGallery((path) =>
            {
                if (path != null)
                    OnProfilePictureSelected(path);
            });
        }

        private IEnumerator OutputRoutine(string url)
        {
            using var loader = new WWW(url);
            // Waits for the load to finish before handing the texture to the cropper.
            yield return loader;
            CropAvatar(loader.texture);
        }

        private void CropAvatar(Texture2D image)
        {
            Debug.Log(string.Format("Cropping Image size of: {0}:{1}", image.width, image.height));
            ImageCropper.Instance.Show(
                image,
                delegate (bool result, Texture originalImage, Texture2D croppedImage)
                {
                    Debug.Log("RESULTS = " + result);
                    // A false result means the crop was cancelled, so the caller gets no sprite.
                    if (result)
                    {
                        // The sprite covers the whole cropped texture with its pivot at the
                        // bottom-left corner.
                        Sprite newSprite = Sprite.Create(croppedImage, new Rect(0, 0, croppedImage.width, croppedImage.height), Vector2.zero);
                        OnChooseProfileImage?.Invoke(newSprite);
                    }
                },
                new ImageCropper.Settings()
                {
                    ovalSelection = false,
                    autoZoomEnabled = false,
                    imageBackground = Color.clear,
                    selectionMinAspectRatio = 1,
                    selectionMaxAspectRatio = 1,
                    markTextureNonReadable = false,
                },
                null);
        }

        private void OnProfilePictureSelected(string imagePath)
        {
            // Loads the file again at a maximum size of 1024 before cropping.
            Texture2D profilePic = NativeCamera.LoadImageAtPath(imagePath, 1024, false, false, false);
            CropAvatar(profilePic);
        }

        private void ResetUser()
        {
            User = null;
            // An empty UserData rather than null keeps the getters and setters usable after
            // logout.
            User = new UserData();

            PlayerPrefs.DeleteKey(Constant.LoginType);
            PlayerPrefs.DeleteKey(Constant.Email);
            PlayerPrefs.DeleteKey(Constant.Password);
            PlayerPrefs.DeleteKey(Constant.SOCIALID);
            PlayerPrefs.DeleteKey(Constant.Name);
            // Removing the access token forces the next Apple or Google sign-in through the full
            // provider flow.
            PlayerPrefs.DeleteKey(Constant.AccessToken);
        }
        public void AppleLogin(Action<bool> OnSuccess, Action<string> OnFailed)
        {
            // After an Apple login with a stored token, the session resumes through GetProfile
            // alone. Type 2 without a token fails; any other type starts a full sign-in.
            if (PlayerPrefs.HasKey(Constant.LoginType) && PlayerPrefs.GetInt(Constant.LoginType) == 2) 
            {
                if (PlayerPrefs.HasKey(Constant.AccessToken))
                {
                    GetProfile(() => {
                        PlayerPrefs.SetInt(Constant.LoginType, 2);
                        bool hasPhoneNumber = !string.IsNullOrEmpty(User.PhoneNumber);
                        OnSuccess.Invoke(hasPhoneNumber);
                    }, OnFailed);
                }
                else
                {
                    OnFailed?.Invoke("Access Token not available");
                }
            }
            else
            {
                // The dispatcher yields a code that the server exchanges for the user. LoadingView
                // is shown when the code arrives, and this method never hides it.
                AppleLoginDispatcher.AppleLoginOnDesktop(code =>
                {
                    LoadingView.Instance.Show();

                    APIModel.SocialAuthExchangeRequest requestData = new APIModel.SocialAuthExchangeRequest()
                    {
                        Code = code
                    };
                    APIModel.SocialAuthExchange(requestData, delegate (APIModel.SocialAuthExchangeResponse response) {
                        // Unlike email login, no password is copied into the new user.
                        User = response.ResponseData.User;

                        if (!string.IsNullOrEmpty(User.ProfilePicture))
                        {
                            StartCoroutine(
                                ExtenssionMethods.GetRemoteTexture(User.ProfilePicture, image =>
                                    {
                                    Sprite newSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
                                    User.ProfileImage = newSprite;
                                    })
                                );
                        }
                        else
                        {
                            User.ProfileImage = defaultPlayer;
                        }

                        PlayerPrefs.SetInt(Constant.LoginType, 2);
                        PlayerPrefs.SetString(Constant.Email, User.Email);
                        PlayerPrefs.SetString(Constant.Name, User.Name);
                        bool hasPhoneNumber = !string.IsNullOrEmpty(User.PhoneNumber);
                        OnSuccess?.Invoke(hasPhoneNumber);
                    },

                    delegate (string error) {
                        OnFailed?.Invoke(error);
                    }
                    );
                },
                (error) => {
                    OnFailed?.Invoke(error);
                });
            }
        }

        public void GoogleLogin(Action<bool> OnSuccess, Action<string> OnFailed)
        {
            // Mirrors AppleLogin with login type 1: resume from a stored token, or run the full
            // Google flow.
            if (PlayerPrefs.HasKey(Constant.LoginType) && PlayerPrefs.GetInt(Constant.LoginType) == 1)
            {
                if (PlayerPrefs.HasKey(Constant.AccessToken))
                {
                    GetProfile(() => {
                        PlayerPrefs.SetInt(Constant.LoginType, 1);
                        bool hasPhoneNumber = !string.IsNullOrEmpty(User.PhoneNumber);
                        OnSuccess.Invoke(hasPhoneNumber);
                    }, OnFailed);
                }
                else
                {
                    OnFailed?.Invoke("Access Token not available");
                }
            }
            else
            {
                // The Google code is exchanged the same way; success stores login type 1, which
                // LogoutUser and DeleteAccount check.
                GoogleLoginDispatcher.GoogleLoginOnDesktop(code =>
                {
                    LoadingView.Instance.Show();

                    APIModel.SocialAuthExchangeRequest requestData = new APIModel.SocialAuthExchangeRequest()
                    {
                        Code = code
                    };
                    APIModel.SocialAuthExchange(requestData, delegate (APIModel.SocialAuthExchangeResponse response) {
                        User = response.ResponseData.User;

                        if (!string.IsNullOrEmpty(User.ProfilePicture))
                        {
                            StartCoroutine(
                                ExtenssionMethods.GetRemoteTexture(User.ProfilePicture, image =>
                                    {
                                        Sprite newSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
                                        User.ProfileImage = newSprite;
                                    })
                                );
                        }
                        else
                        {
                            User.ProfileImage = defaultPlayer;
                        }

                        PlayerPrefs.SetInt(Constant.LoginType, 1);
                        PlayerPrefs.SetString(Constant.Email, User.Email);
                        PlayerPrefs.SetString(Constant.Name, User.Name);
                        bool hasPhoneNumber = !string.IsNullOrEmpty(User.PhoneNumber);
                        OnSuccess?.Invoke(hasPhoneNumber);
                    },

                    delegate (string error) {
                        OnFailed?.Invoke(error);
                    }
                    );
                },
                (error) => {
                    OnFailed?.Invoke(error);
                });
            }
        }
    }
}
