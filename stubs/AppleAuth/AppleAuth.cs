// Stand-in for the Sign in with Apple plug-in's types; the native sign-in flow is not rebuilt
// and no manager is provided.
using System;
using System.Linq;
using AppleAuth.Enums;
using AppleAuth.Interfaces;

namespace AppleAuth
{
    public interface IAppleAuthManager
    {
        void Update();
        void LoginWithAppleId(AppleAuthLoginArgs loginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback);
        void SetCredentialsRevokedCallback(Action<string> credentialsRevokedCallback);
        void GetCredentialState(string userId, Action<CredentialState> successCallback, Action<IAppleError> errorCallback);
    }

    public struct AppleAuthLoginArgs
    {
        /// <summary>
        /// The options are dropped in this stub, unlike the plug-in's struct, which keeps them for
        /// the login call.
        /// </summary>
        public AppleAuthLoginArgs(LoginOptions options) { }
    }
}

namespace AppleAuth.Enums
{
    [Flags]
    public enum LoginOptions { IncludeFullName = 1, IncludeEmail = 2 }

    public enum CredentialState { Revoked, Authorized, NotFound }

    public enum PersonNameFormatterStyle { Long }

    /// <summary>
    /// This stub enum has no named values, unlike the plug-in's, so any cast code shows only as its
    /// number.
    /// </summary>
    public enum AuthorizationErrorCode { }
}

namespace AppleAuth.Interfaces
{
    public interface ICredential
    {
        string User { get; }
    }

    public interface IAppleIDCredential : ICredential
    {
        string Email { get; }
        IPersonName FullName { get; }
    }

    public interface IPersonName
    {
        string GivenName { get; }
        string FamilyName { get; }
    }

    public interface IAppleError
    {
        int Code { get; }
    }
}

namespace AppleAuth.Extensions
{
    public static class AppleErrorExtensions
    {
        public static AuthorizationErrorCode GetAuthorizationErrorCode(this IAppleError error) => (AuthorizationErrorCode)error.Code;
    }

    public static class PersonNameExtensions
    {
        /// <summary>Given and family name joined by a space, whatever the style.</summary>
        public static string ToLocalizedString(this IPersonName name, PersonNameFormatterStyle style, bool usePhoneticRepresentation) =>
            string.Join(" ", new[] { name.GivenName, name.FamilyName }.Where(s => !string.IsNullOrEmpty(s)));
    }
}
