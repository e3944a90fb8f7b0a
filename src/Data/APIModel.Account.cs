/*
 * Declares the request and response shapes of the account endpoints, with one method per endpoint
 * pairing an HTTP verb and path. Each method passes the request and callbacks to the shared Send,
 * Get or Upload. Calls that answer SignedInData wrap their success callback with KeepToken, so the
 * token is stored before the caller runs. All other calls pass the callbacks through unchanged,
 * and a failure always reaches the caller as a string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WOK;
using WOK.Data;

/// <summary>
/// Account calls: sign-up and recovery, sign-in, profile and settings. The calls that sign in
/// keep the answered token in PlayerPrefs under Constant.AccessToken.
/// </summary>
public partial class APIModel
{
    /// <summary>
    /// The user and token answered by login, social exchange and sign-up verification.
    /// </summary>
    public class SignedInData
    {
        public UserData User;
        public string AccessToken;
    }

    /// <summary>
    /// The sign-in credentials, together with the push token, device id, platform and role sent
    /// along with them.
    /// </summary>
    public class LoginUserRequest { public string Email, Password, FirebaseToken, DeviceId, Platform, Role; }
    public class LoginUserResponse : Response<SignedInData> { }
    public class SocialAuthExchangeRequest { public string Code; }
    public class SocialAuthExchangeResponse : Response<SignedInData> { }
    public class SignUpUserRequest { public string FullName, Email, PhoneNumber, Password, ProfileUrl; }
    /// <summary>
    /// Calls answered with Response&lt;object&gt; read no typed data from the answer.
    /// </summary>
    public class SignUpUserResponse : Response<object> { }
    public class VarifySignUpOTPRequest { public string Email, OTP; }
    public class VarifySignUpOTPResponse : Response<SignedInData> { }
    public class ResendOTPRequest { public string Email; }
    public class ResendOTPResponse : Response<object> { }
    public class ForgotPasswordRequest { public string Email; }
    public class ForgotPasswordResponse : Response<object> { }
    public class VarifyForgotPasswordOTPRequest { public string Email, OTP; }
    public class VarifyForgotPasswordOTPResponse : Response<object> { }
    public class ResetPasswordRequest { public string Email, Password; }
    public class ResetPasswordResponse : Response<object> { }
    public class LogoutUserRequest { }
    public class LogoutUserResponse : Response<object> { }
    public class GetProfileResponse : Response<GetProfileResponse.Data> { public class Data { public UserData User; } }
    public class UpdateProfileRequest { public string Email, FullName, ProfileUrl, PhoneNumber, Password; }
    /// <summary>
    /// The profile part of the answer carries only the OTPSent flag.
    /// </summary>
    public class UpdateProfileResponse : Response<UpdateProfileResponse.Data>
    {
        public class Data { public ProfileData Profile; }
        public class ProfileData { public bool OTPSent; }
    }
    /// <summary>
    /// The fields of UpdateProfileRequest without Password, plus the one-time code.
    /// </summary>
    public class UpdateProfileSendOTPRequest { public string Email, FullName, ProfileUrl, OTP, PhoneNumber; }
    public class UpdateProfileSendOTPResponse : Response<object> { }
    public class UpdateProfileResendOTPRequest { public string Email; }
    public class UpdateProfileResendOTPResponse : Response<object> { }
    public class ChangePasswordRequest { public string CurrentPassword, NewPassword; }
    public class ChangePasswordResponse : Response<object> { }
    public class DeleteAccountSendOTPRequest { }
    public class DeleteAccountSendOTPResponse : Response<object> { }
    public class DeleteAccountRequest { public string OTP; }
    public class DeleteAccountResponse : Response<object> { }
    public class UploadProfilePicResponse : Response<UploadProfilePicResponse.Data>
    {
        public class Data { public UploadData Upload; }
        public class UploadData { public string Url; }
    }
    /// <summary>
    /// The legal page links and the VersionGate list.
    /// </summary>
    public class GetSettingsResponse : Response<GetSettingsResponse.Data>
    {
        public class Data
        {
            public string TermsURL;
            public string PrivacyPolicyURL;
            public List<WOK.Data.VersionGate> VersionGate;
        }
    }

    /// <summary>
    /// The constraint lets one wrapper serve every response whose data is SignedInData.
    /// </summary>
    static Action<T> KeepToken<T>(Action<T> OnSuccess) where T : Response<SignedInData>
    {
        return response =>
        {
            // The token is stored before OnSuccess runs, so code in the callback that reads
            // Constant.AccessToken sees the new token. Any earlier token is overwritten, and it is
            // stored even when OnSuccess is null.
            PlayerPrefs.SetString(Constant.AccessToken, response.ResponseData.AccessToken);
            OnSuccess?.Invoke(response);
        };
    }

    public void LoginUser(LoginUserRequest request, Action<LoginUserResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "auth/login", request, KeepToken(OnSuccess), OnFailed);
    }

    public void SocialAuthExchange(SocialAuthExchangeRequest request, Action<SocialAuthExchangeResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "auth/social-exchange", request, KeepToken(OnSuccess), OnFailed);
    }

    public void SignUpUser(SignUpUserRequest request, Action<SignUpUserResponse> OnSuccess, Action<string> OnFailed)
    {
        // Sign-up stores no token. VarifySignUpOTP is the step that answers SignedInData and keeps
        // it.
        Send("POST", "auth/signup", request, OnSuccess, OnFailed);
    }

    public void VarifySignUpOTP(VarifySignUpOTPRequest request, Action<VarifySignUpOTPResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "auth/verify-signup", request, KeepToken(OnSuccess), OnFailed);
    }

    public void ResendOTP(ResendOTPRequest request, Action<ResendOTPResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "auth/resend-otp", request, OnSuccess, OnFailed);
    }

    public void ForgotPassword(ForgotPasswordRequest request, Action<ForgotPasswordResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "auth/forgot-password", request, OnSuccess, OnFailed);
    }

    public void VarifyForgotPasswordOTP(VarifyForgotPasswordOTPRequest request, Action<VarifyForgotPasswordOTPResponse> OnSuccess, Action<string> OnFailed)
    {
        // Neither this call nor ResetPassword stores a token.
        Send("POST", "auth/verify-forgot-password", request, OnSuccess, OnFailed);
    }

    public void ResetPassword(ResetPasswordRequest request, Action<ResetPasswordResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "auth/reset-password", request, OnSuccess, OnFailed);
    }

    public void LogoutUser(LogoutUserRequest request, Action<LogoutUserResponse> OnSuccess, Action<string> OnFailed)
    {
        // This call leaves the value stored under Constant.AccessToken unchanged.
        Send("POST", "auth/logout", request, OnSuccess, OnFailed);
    }

    public void GetProfile(Action<GetProfileResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("user/profile", OnSuccess, OnFailed);
    }

    public void UpdateProfile(UpdateProfileRequest request, Action<UpdateProfileResponse> OnSuccess, Action<string> OnFailed)
    {
        // A PUT on the same path that GetProfile reads.
        Send("PUT", "user/profile", request, OnSuccess, OnFailed);
    }

    public void UpdateProfileSendOTP(UpdateProfileSendOTPRequest request, Action<UpdateProfileSendOTPResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "user/profile/verify", request, OnSuccess, OnFailed);
    }

    public void UpdateProfileResendOTP(UpdateProfileResendOTPRequest request, Action<UpdateProfileResendOTPResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "user/profile/resend-otp", request, OnSuccess, OnFailed);
    }

    public void ChangePassword(ChangePasswordRequest request, Action<ChangePasswordResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "user/change-password", request, OnSuccess, OnFailed);
    }

    public void DeleteAccountSendOTP(DeleteAccountSendOTPRequest request, Action<DeleteAccountSendOTPResponse> OnSuccess, Action<string> OnFailed)
    {
        // The first of two steps: it asks for a code that DeleteAccount then sends as OTP.
        Send("POST", "user/delete/send-otp", request, OnSuccess, OnFailed);
    }

    public void DeleteAccount(DeleteAccountRequest request, Action<DeleteAccountResponse> OnSuccess, Action<string> OnFailed)
    {
        Send("POST", "user/delete", request, OnSuccess, OnFailed);
    }

    /// <summary>Sends a JPG as the multipart field "file"; answers the picture's URL.</summary>
    public void UploadProfilePic(byte[] jpg, Action<UploadProfilePicResponse> OnSuccess, Action<string> OnFailed)
    {
        // The bytes go in as the multipart field "file", named profile.jpg with type image/jpeg.
        WWWForm form = new WWWForm();
        form.AddBinaryData("file", jpg, "profile.jpg", "image/jpeg");
        // The form goes through Upload rather than Send.
        Upload("upload/profile-picture", form, OnSuccess, OnFailed);
    }

    public void GetSettings(Action<GetSettingsResponse> OnSuccess, Action<string> OnFailed)
    {
        Get("settings", OnSuccess, OnFailed);
    }
}
