using System;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    /// <summary>
    /// The sign-up and password-recovery draft (name, phone, email, password, picture, code) and
    /// its calls. VarifySignUpOTP signs the new account in (the token is kept) and answers the
    /// draft's email and password, for the caller to hand to PlayerController's login.
    /// </summary>
    public class GameRegistrationModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;
        /// <summary>Picks and crops pictures for both models.</summary>
        public PlayerModel PlayerModel;

        UserData User = new UserData();

        public string Email
        {
            get { return User.Email; }
        }
        public string Password
        {
            get { return User.Password; }
        }

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            RegistrationInit();
            OnInitCompleted?.Invoke(this);
        }

        public void RegistrationInit()
        {
            User = new UserData();
        }

        /// <summary>Uploads the picture when one was set, then registers; the server emails a code.</summary>
        public void SignUpUser(Action OnSuccess, Action<string> OnFailed)
        {
            if (User.ProfileImage == null)
            {
                Register(null, OnSuccess, OnFailed);
                return;
            }
            APIModel.UploadProfilePic(User.ProfileImage.texture.EncodeToJPG(), response =>
            {
                Register(response.ResponseData.Upload.Url, OnSuccess, OnFailed);
            }, OnFailed);
        }

        void Register(string profileUrl, Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.SignUpUserRequest requestData = new APIModel.SignUpUserRequest
            {
                FullName = User.Name,
                Email = User.Email,
                PhoneNumber = User.PhoneNumber,
                Password = User.Password,
                ProfileUrl = profileUrl
            };
            APIModel.SignUpUser(requestData, response =>
            {
                User.ProfilePicture = profileUrl;
                OnSuccess?.Invoke();
            }, OnFailed);
        }

        /// <summary>On success: the email and the password of the account just verified.</summary>
        public void VarifySignUpOTP(Action<string, string> OnSuccess, Action<string> OnFailed)
        {
            APIModel.VarifySignUpOTPRequest requestData = new APIModel.VarifySignUpOTPRequest { Email = User.Email, OTP = User.OTP };
            APIModel.VarifySignUpOTP(requestData, response => OnSuccess?.Invoke(User.Email, User.Password), OnFailed);
        }

        /// <summary>Sends a new code for the step waiting for one (sign-up or recovery).</summary>
        public void ResendOTP(Action<string> OnSuccess, Action<string> OnFailed)
        {
            APIModel.ResendOTP(new APIModel.ResendOTPRequest { Email = User.Email }, response => OnSuccess?.Invoke(response.Message), OnFailed);
        }

        public void ForgotPassword(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.ForgotPassword(new APIModel.ForgotPasswordRequest { Email = User.Email }, response => OnSuccess?.Invoke(), OnFailed);
        }

        public void VarifyForgotPasswordOTP(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.VarifyForgotPasswordOTPRequest requestData = new APIModel.VarifyForgotPasswordOTPRequest { Email = User.Email, OTP = User.OTP };
            APIModel.VarifyForgotPasswordOTP(requestData, response => OnSuccess?.Invoke(), OnFailed);
        }

        /// <summary>Sets the draft's password once the recovery code was verified.</summary>
        public void ResetPassword(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.ResetPasswordRequest requestData = new APIModel.ResetPasswordRequest { Email = User.Email, Password = User.Password };
            APIModel.ResetPassword(requestData, response => OnSuccess?.Invoke(), OnFailed);
        }

        public void SetUserName(string name)
        {
            User.Name = name;
        }

        public void SetPhoneNumber(string phoneNumber)
        {
            User.PhoneNumber = phoneNumber;
        }

        public void SetUserEmail(string email)
        {
            User.Email = email;
        }

        public void SetUserPassword(string password)
        {
            User.Password = password;
        }

        public void SetProfilePic(Sprite profilePic)
        {
            User.ProfileImage = profilePic;
        }

        public void SetOTP(string otp)
        {
            User.OTP = otp;
        }

        /// <summary>The picture chosen becomes the draft's.</summary>
        public void ChooseProfileImage(bool isPictureTakeFromCamera, Action<Sprite> OnChooseProfileImage)
        {
            PlayerModel.ChooseProfileImage(isPictureTakeFromCamera, picture =>
            {
                SetProfilePic(picture);
                OnChooseProfileImage?.Invoke(picture);
            });
        }
    }
}
