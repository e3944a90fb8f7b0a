/*
 * Fronts the sign-up and password-recovery flow by forwarding to the assigned
 * GameRegistrationModel. The Set methods pass form values into the model, and the calls that
 * report through callbacks take no form values as arguments, so what they use has to come from
 * state the model holds. Email and Password read back from the same model on each access.
 */
using System;
using UnityEngine;
using WOK.Models;

namespace WOK.Controllers
{
    public class GameRegistrationController : MonoBehaviour
    {
        public GameRegistrationModel GameRegistrationModel;

        public string Email => GameRegistrationModel.Email;

        public string Password => GameRegistrationModel.Password;

        public void RegistrationInit()
        {
            GameRegistrationModel.RegistrationInit();
        }

        /// <summary>
        /// Receives only callbacks, so any user data it sends must already be in
        /// GameRegistrationModel, such as what SetUserName, SetPhoneNumber, SetUserEmail,
        /// SetUserPassword and SetProfilePic handed to it.
        /// </summary>
        public void SignUpUser(Action OnSuccess, Action<string> OnFailed)
        {
            GameRegistrationModel.SignUpUser(OnSuccess, OnFailed);
        }

        /// <summary>
        /// No code is passed here; SetOTP is the method that hands one to the model, and success
        /// delivers two strings.
        /// </summary>
        public void VarifySignUpOTP(Action<string, string> OnSuccess, Action<string> OnFailed)
        {
            GameRegistrationModel.VarifySignUpOTP(OnSuccess, OnFailed);
        }

        public void ResendOTP(Action<string> OnSuccess, Action<string> OnFailed)
        {
            GameRegistrationModel.ResendOTP(OnSuccess, OnFailed);
        }

        public void ForgotPassword(Action OnSuccess, Action<string> OnFailed)
        {
            GameRegistrationModel.ForgotPassword(OnSuccess, OnFailed);
        }

        public void VarifyForgotPasswordOTP(Action OnSuccess, Action<string> OnFailed)
        {
            GameRegistrationModel.VarifyForgotPasswordOTP(OnSuccess, OnFailed);
        }

        public void ResetPassword(Action OnSuccess, Action<string> OnFailed)
        {
            GameRegistrationModel.ResetPassword(OnSuccess, OnFailed);
        }

        public void SetUserName(string name)
        {
            GameRegistrationModel.SetUserName(name);
        }

        public void SetPhoneNumber(string phoneNumber)
        {
            GameRegistrationModel.SetPhoneNumber(phoneNumber);
        }

        public void SetUserEmail(string email)
        {
            GameRegistrationModel.SetUserEmail(email);
        }

        public void SetUserPassword(string password)
        {
            GameRegistrationModel.SetUserPassword(password);
        }

        public void SetProfilePic(Sprite profilePic)
        {
            GameRegistrationModel.SetProfilePic(profilePic);
        }

        public void SetOTP(string otp)
        {
            GameRegistrationModel.SetOTP(otp);
        }

        /// <summary>
        /// The flag is passed through to choose between camera capture and another source; the
        /// chosen Sprite comes back through OnChooseProfileImage rather than a return value.
        /// </summary>
        public void ChooseProfileImage(bool isPictureTakeFromCamera, Action<Sprite> OnChooseProfileImage)
        {
            GameRegistrationModel.ChooseProfileImage(isPictureTakeFromCamera, OnChooseProfileImage);
        }
    }
}
