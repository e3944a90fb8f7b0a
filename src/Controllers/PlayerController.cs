/*
 * Presents the player's account operations to scene objects by forwarding to the assigned
 * PlayerModel: email, Apple and Google login, profile fetch and update, OTP sending, password
 * change, account deletion and logout. The getters read the model on each access, so they follow
 * its latest state. SetUserEmail, SetUserPassword and SetOTP hand inputs to the model, since calls
 * like LoginUser take no credentials as arguments.
 */
using System;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class PlayerController : MonoBehaviour
    {
        public PlayerModel PlayerModel;

        public string Name => PlayerModel.Name;
        public string Email => PlayerModel.Email;
        public string Password => PlayerModel.Password;
        public string PhoneNumber => PlayerModel.PhoneNumber;
        public string Id => PlayerModel.Id;
        /// <summary>
        /// An int rather than a bool; its values are defined by the model.
        /// </summary>
        public int NotificationState => PlayerModel.NotificationState;

        public void LoginUser(Action<bool> OnSuccess, Action<string> OnFailed)
        {
            PlayerModel.LoginUser(OnSuccess, OnFailed);
        }

        /// <summary>
        /// Takes a UserData supplied by the caller, unlike GetProfile, which takes none and only
        /// signals completion.
        /// </summary>
        public void UpdateProfile(UserData cachedUser , Action<bool> OnSuccess, Action<string> OnFailed)
        {
            PlayerModel.UpdateProfile(cachedUser,OnSuccess, OnFailed);
        }

        /// <summary>
        /// Separate from ResendOTP below; the resend variant for profile updates passes a string to
        /// OnSuccess.
        /// </summary>
        public void UpdateProfileSendOTP(Action OnSuccess, Action<string> OnFailed)
        {
            PlayerModel.UpdateProfileSendOTP(OnSuccess, OnFailed);
        }

        public void UpdateProfileResendOTP(Action<string> OnSuccess, Action<string> OnFailed)
        {
            PlayerModel.UpdateProfileResendOTP(OnSuccess, OnFailed);
        }

        public void ChangePassword(UserData cachedUser, Action OnSuccess, Action<string> OnFailed)
        {
            PlayerModel.ChangePassword(cachedUser, OnSuccess, OnFailed);
        }

        public void DeleteAccountSendOTP(Action OnSuccess, Action<string> OnFailed)
        {
            PlayerModel.DeleteAccountSendOTP(OnSuccess, OnFailed);
        }

        /// <summary>
        /// No OTP is passed here; SetOTP is the method that hands one to the model.
        /// </summary>
        public void DeleteAccount(Action OnSuccess, Action<string> OnFailed)
        {
            PlayerModel.DeleteAccount(OnSuccess, OnFailed);
        }

        public void ResendOTP(Action<string> OnSuccess, Action<string> OnFailed)
        {
            PlayerModel.ResendOTP(OnSuccess, OnFailed);
        }

        public void GetProfile(Action OnSuccess, Action<string> OnFailed)
        {
            PlayerModel.GetProfile(OnSuccess, OnFailed);
        }

        public void LogoutUser(Action<string> OnSuccess, Action<string> OnFailed)
        {
            PlayerModel.LogoutUser(OnSuccess, OnFailed);
        }

        /// <summary>
        /// The UserData comes back through the callback only; there is no failure callback.
        /// </summary>
        public void GetUserData(Action<UserData> OnSuccess)
        {
            PlayerModel.GetUserData(OnSuccess);
        }

        public void SetUserEmail(string email)
        {
            PlayerModel.SetUserEmail(email);
        }

        public void SetUserPassword(string password)
        {
            PlayerModel.SetUserPassword(password);
        }

        public void ChooseProfileImage(bool isPictureTakeFromCamera, Action<Sprite> OnChooseProfileImage)
        {
            PlayerModel.ChooseProfileImage(isPictureTakeFromCamera, OnChooseProfileImage);
        }

        public void SetOTP(string otp)
        {
            PlayerModel.SetOTP(otp);
        }

        public void AppleLogin(Action<bool> OnSuccess, Action<string> OnFailed)
        {
            PlayerModel.AppleLogin(OnSuccess, OnFailed);
        }

        public void GoogleLogin(Action<bool> OnSuccess, Action<string> OnFailed)
        {
            PlayerModel.GoogleLogin(OnSuccess, OnFailed);
        }
    }
}
