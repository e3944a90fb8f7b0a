/*
 * Edits the signed-in user's profile: name, email, phone number with country code, password and
 * picture. ViewWillAppear hooks each input field's text event to a setter, loads country codes and
 * loads the current user. OnUserDataUpdated fills the fields and rebuilds cachedUser, the working
 * copy every setter writes into. After each change, OnCachedDataUpdated enables Save only when
 * some field holds a new valid value, a new country or a new picture. Save then validates the
 * fields before sending cachedUser. The stored login type sets the rules: type 0 shows and
 * requires password and phone, while other types hide the password and the name and email edit
 * buttons.
 */
using UIToolkit.UI;
using UnityEngine;
using System.Collections.Generic;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;
using UnityEngine.UI;
using TMPro;


namespace WOK.UI
{
    public class MyProfileView : BaseView
    {
        #region state
        WOK.Data.Menu.MenuType StateName

        {
            get
            {
                return WOK.Data.Menu.MenuType.MYPROFILE;
            }
        }
        #endregion

        #region controllers
        [Header("Classes")]
        public PlayerController PlayerController;
        public PlayerModel PlayerModel;
        public PasswordVisibilityToggle PasswordVisibilityToggle;
        public ScreenHeightController screenHeightController;
        #endregion

        #region local-variables
        /// <summary>
        /// Created in OnUserDataUpdated's callback and set to null by Reset when the view
        /// disappears.
        /// </summary>
        private UserData cachedUser;
        /// <summary>
        /// Dropdown index of the user's stored country, compared against the current selection;
        /// while it is -1 any real index counts as a changed country.
        /// </summary>
        int countryDefaultValue = -1;
        /// <summary>
        /// True while the change-password popup or the password-updated popup is visible.
        /// </summary>
        private bool IsAnyPopupOpen
        {
            get
            {
                return segueToChangePasswordPopupView.targetView.IsVisible || segueToPasswordUpdatedPopupView.targetView.IsVisible;
            }
        }
        #endregion

        #region UI
        [Header("UI")]
        [SerializeField] UIInputField fullNameInputField;
        [SerializeField] UIInputField emailInputField;
        [SerializeField] UIInputField passwordInputField;
        [SerializeField] UIInputField phoneNumberInputField;
        /// <summary>
        /// Options show "Name (code)" labels, but SetCountryCode overwrites the caption with the
        /// bare dialing code.
        /// </summary>
        [SerializeField] TMP_Dropdown countryCodesDropdown;
        [SerializeField] Image userProfilePic;
        [SerializeField] Button saveButton;
        [SerializeField] TMP_Text errorIndicatorText;
        [SerializeField] Sprite defaultProfilePic;
        [SerializeField] Image profilePicEditPic;
        [SerializeField] Button profilePicButton;
        [SerializeField] Button fullNameEditButton;
        [SerializeField] Button emailEditButton;
        [SerializeField] Button phoneNumberEditButton;
        [SerializeField] GameObject passwordTooltip;

        #endregion

        #region segue
        [Header("Segues")]
        [SerializeField] UISegue segueToDeleteAccountView;
        [SerializeField] UISegue segueToChangePasswordPopupView;
        [SerializeField] UISegue segueToUpdateProfileOtpView;
        [SerializeField] UISegue segueToPasswordUpdatedPopupView;
        [SerializeField] UISegue segueToLoginView;
        #endregion

        #region msc
        #endregion

        #region view-methods
        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            PasswordVisibilityToggle.RefreshPasswordState();
            fullNameInputField.OnSetInputFieldText += SetFullName;
            emailInputField.OnSetInputFieldText += SetEmailAddress;
            phoneNumberInputField.OnSetInputFieldText += SetPhoneNumber;
            passwordInputField.OnSetInputFieldText += SetNewPassword;
            phoneNumberInputField.OnUpdateState += UpdatePhoneNumberState;
            PlayerModel.OnUserDataUpdated += OnUserDataUpdated;

            // Country codes load through callbacks; on failure only a log line is written and the
            // dropdown keeps its current options.
            CountryCodeExtenstion.PopulateCountryCodes((List<CountryCode> countryCodes) =>
            {
                PopulateCountryCodes(countryCodes);
            }, (string error) =>
            {
                Debug.Log("Country Codes not Loaded");
            });
            SetCountryCode();
            // Loads the stored user into the fields and builds cachedUser; it runs again whenever
            // the model raises OnUserDataUpdated.
            OnUserDataUpdated();
            // Each later selection rewrites the caption and rechecks the phone number and Save
            // state through SetCountryCode.
            countryCodesDropdown.onValueChanged.AddListener((int a) =>
            {
                SetCountryCode();
            });

            // PlayerPrefs.GetInt returns 0 for a missing key, so an unset login type behaves as
            // type 0, the only type that shows the password field and the name and email edit
            // buttons.
            int loginType = PlayerPrefs.GetInt(Constant.LoginType);
            passwordInputField.gameObject.SetActive(loginType == 0);
            emailEditButton.gameObject.SetActive(loginType == 0);
            fullNameEditButton.gameObject.SetActive(loginType == 0);
            fullNameEditButton.interactable = loginType == 0 ? true : false;
            emailEditButton.interactable = loginType == 0 ? true : false;

            passwordTooltip.SetActive(false);
            // Paired with UnSubscribe in ViewWillDissappear.
            screenHeightController.Init();

            currentMenu = StateName;
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            fullNameInputField.OnSetInputFieldText -= SetFullName;
            emailInputField.OnSetInputFieldText -= SetEmailAddress;
            phoneNumberInputField.OnSetInputFieldText -= SetPhoneNumber;
            passwordInputField.OnSetInputFieldText -= SetNewPassword;
            phoneNumberInputField.OnUpdateState -= UpdatePhoneNumberState;
            PlayerModel.OnUserDataUpdated -= OnUserDataUpdated;
            // Options are cleared and countryDefaultValue set back to -1, so the next appearance
            // repopulates codes and reloads the stored country index.
            countryCodesDropdown.onValueChanged.RemoveAllListeners(); countryCodesDropdown.ClearOptions();
            countryDefaultValue = -1;
            // Clears the fields, error text, picture and cachedUser.
            Reset();
            screenHeightController.UnSubscribe();
        }
        #endregion

        #region populate-methods

        private void PopulateCountryCodes(List<CountryCode> countryCodes)
        {
            List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
            foreach (CountryCode countryCode in countryCodes)
            {
                // Each label joins the country name and its dialing code in parentheses.
                options.Add(new TMP_Dropdown.OptionData(countryCode.Name + " (" + countryCode.DialingCode + ")"));
            }
            countryCodesDropdown.options = options;
            // The new options show the full label in the caption; it goes back to the bare code.
            SetCountryCode();
        }

        private void UpdatePhoneNumberState(UIInputField.State state)
        {
            // The dropdown follows the phone field: it is disabled along with the field and
            // enabled in every other state.
            countryCodesDropdown.interactable = (state == UIInputField.State.Disabled) ? false : true;
        }

        #endregion

        #region events-callback

        //fullname
        private void SetFullName(string text)
        {
            // Clears any earlier message first, so only the latest problem is shown.
            LogErrorMessage(Constant.BLANK);
            // Whitespace-only text is an Error. Text that fails IsValidUserName stays Normal with
            // no message, so it does not count toward enabling Save, and it is caught later by
            // IsUserDataValidated.
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_FULLNAME);
                fullNameInputField.SetState(UIInputField.State.Error);
            }
            else if (Utilities.IsValidUserName(text))
            {
                fullNameInputField.SetState(UIInputField.State.Validated);
            }
            else
            {
                fullNameInputField.SetState(UIInputField.State.Normal);
            }
            // The text is cached whatever its state; validity is checked again on save.
            cachedUser.Name = text;
            OnCachedDataUpdated();
        }

        //email
        private void SetEmailAddress(string text)
        {
            // Same pattern as SetFullName, using IsValidEmail.
            LogErrorMessage(Constant.BLANK);
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_EMAIL);
                emailInputField.SetState(UIInputField.State.Error);
            }
            else if (Utilities.IsValidEmail(text))
            {
                emailInputField.SetState(UIInputField.State.Validated);
            }
            else
            {
                emailInputField.SetState(UIInputField.State.Normal);
            }
            cachedUser.Email = text;
            OnCachedDataUpdated();
        }

        //phoneNumber
        private void SetPhoneNumber(string text)
        {
            LogErrorMessage(Constant.BLANK);
            if (string.IsNullOrWhiteSpace(text))
            {
                // A blank phone is an error only for login type 0; for other types it is allowed
                // and the field keeps its state.
                if (PlayerPrefs.GetInt(Constant.LoginType) == 0)
                {
                    LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PHONENUMBER);
                    phoneNumberInputField.SetState(UIInputField.State.Error);
                }
            }
            else if (Utilities.IsValidPhoneNumber(text))
            {
                phoneNumberInputField.SetState(UIInputField.State.Validated);
            }
            else
            {
                phoneNumberInputField.SetState(UIInputField.State.Normal);
            }

            // Stored as caption plus digits, e.g. caption "+44" and "7700" gives "+447700"; no
            // digits store no number.
            cachedUser.PhoneNumber = string.IsNullOrEmpty(text) ? string.Empty : countryCodesDropdown.captionText.text+text;
            OnCachedDataUpdated();
        }

        /// <summary>
        /// Shows only the code from GetCountryCode in the caption instead of the full option label;
        /// phone numbers are built by prefixing this caption to the digits, so it must hold the
        /// bare code.
        /// </summary>
        private void SetCountryCode()
        {
            countryCodesDropdown.captionText.text = CountryCodeExtenstion.GetCountryCode(countryCodesDropdown.value);
            // Only a validated number is rebuilt with the new prefix; an invalid one stays cached
            // as it was.
            if (phoneNumberInputField.IsValidated)
            {
                cachedUser.PhoneNumber = countryCodesDropdown.captionText.text + phoneNumberInputField.GetText();
                OnCachedDataUpdated();
            }
            // A country different from the stored one reruns the Save check, where that difference
            // alone enables Save.
            if (countryDefaultValue != countryCodesDropdown.value)
            {
                OnCachedDataUpdated();
            }
        }

        //change password
        private void SetNewPassword(string text)
        {
            LogErrorMessage(Constant.BLANK);
            // The tooltip appears on every edit and hides only once the text passes
            // IsValidPassword.
            passwordTooltip.SetActive(true);
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PASSWORD);
                passwordInputField.SetState(UIInputField.State.Error);
            }
            else if (Utilities.IsValidPassword(text))
            {
                passwordTooltip.SetActive(false);
                passwordInputField.SetState(UIInputField.State.Validated);
            }
            else
            {
                passwordInputField.SetState(UIInputField.State.Normal);
            }
            cachedUser.Password = text;
            OnCachedDataUpdated();
        }

        private void OnUserDataUpdated()
        {
            // All fields are filled in the callback and set to Disabled.
            PlayerController.GetUserData((UserData userData) =>
            {
                int loginType = PlayerPrefs.GetInt(Constant.LoginType);

                fullNameInputField.Init(userData.Name, UIInputField.State.Disabled);
                emailInputField.Init(userData.Email, UIInputField.State.Disabled);

                if (!string.IsNullOrEmpty(userData.PhoneNumber))
                {
                    // Index 0 is used as the country code and index 1 as the local digits; the
                    // dropdown moves to that code's index, which becomes the default that later
                    // selections are compared against.
                    string[] phnNumber = CountryCodeExtenstion.SplitPhoneNumber(userData.PhoneNumber);
                    phoneNumberInputField.Init(phnNumber[1], UIInputField.State.Disabled);
                    countryCodesDropdown.value = CountryCodeExtenstion.GetCountryIndex(phnNumber[0]);
                    countryDefaultValue = countryCodesDropdown.value;
                    SetCountryCode();
                }
                else
                {
                    // With no stored number, whatever index the dropdown holds becomes the
                    // default, so the country alone does not enable Save.
                    countryDefaultValue = countryCodesDropdown.value;
                    phoneNumberInputField.Init(userData.PhoneNumber, UIInputField.State.Disabled);
                }


                passwordInputField.Init(userData.Password, UIInputField.State.Disabled);
                userProfilePic.sprite = userData.ProfileImage;

                // A fresh copy without ProfileImage, so the picture counts as changed only after
                // ProfileButtonTapped sets one; a null phone or password becomes an empty string.
                cachedUser = new UserData();
                cachedUser.Name = userData.Name;
                cachedUser.Email = userData.Email;
                cachedUser.PhoneNumber = userData.PhoneNumber != null ? userData.PhoneNumber : string.Empty;
                cachedUser.Password = userData.Password != null ? userData.Password : string.Empty;
                // Recomputes the Save state for the freshly loaded data.
                OnCachedDataUpdated();

            });
        }

        /// <summary>
        /// Enables Save when at least one change is present: a non-empty validated name, email or
        /// phone; a country index different from countryDefaultValue; a new picture; or, for login
        /// type 0 only, a non-empty validated password. For example, with type 1 and only the
        /// country moved from index 3 to 5, isCountryCode is true and Save becomes enabled.
        /// </summary>
        private void OnCachedDataUpdated()
        {
            bool IsAnyDetailsEntered;
            if (PlayerPrefs.GetInt(Constant.LoginType) == 0)
            {
                bool isAnyPhoneNumber = !phoneNumberInputField.IsEmptied && phoneNumberInputField.IsValidated;
                bool isCountryCode = (countryDefaultValue == countryCodesDropdown.value) ? false : true;
                bool isAnyPassword = !passwordInputField.IsEmptied && passwordInputField.IsValidated;
                // && binds tighter than ||, so each IsEmptied and IsValidated pair is tested
                // together.
                IsAnyDetailsEntered = !fullNameInputField.IsEmptied && fullNameInputField.IsValidated || !emailInputField.IsEmptied && emailInputField.IsValidated || isAnyPhoneNumber || isCountryCode || isAnyPassword || cachedUser.ProfileImage != null;

                saveButton.interactable = IsAnyDetailsEntered;
                return;
            }

            // Covers every other login type; the password is left out because its field is hidden
            // there.
            if (PlayerPrefs.GetInt(Constant.LoginType) != 0)
            {
                bool isAnyPhoneNumber = !phoneNumberInputField.IsEmptied && phoneNumberInputField.IsValidated;
                bool isCountryCode = (countryDefaultValue == countryCodesDropdown.value) ? false : true;
                IsAnyDetailsEntered = !fullNameInputField.IsEmptied && fullNameInputField.IsValidated || !emailInputField.IsEmptied && emailInputField.IsValidated || isAnyPhoneNumber || isCountryCode || cachedUser.ProfileImage != null;

                saveButton.interactable = IsAnyDetailsEntered;
                return;
            }
        }

        /// <summary>
        /// Checks name, email, phone and then password, stopping at the first failure; that field
        /// is set to Error and its message shown. Returns true only if every check for the login
        /// type passes.
        /// </summary>
        private bool IsUserDataValidated()
        {
            int loginType = PlayerPrefs.GetInt(Constant.LoginType);
            // Each field's OnValueChanged runs before IsValidated is read below; the password only
            // for login type 0, the only type that shows it.
            fullNameInputField.OnValueChanged();
            emailInputField.OnValueChanged();
            phoneNumberInputField.OnValueChanged();
            if (loginType == 0)
                passwordInputField.OnValueChanged();

            if (!fullNameInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_FULLNAME);
                fullNameInputField.SetState(UIInputField.State.Error);
                return false;
            }
            if (!emailInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_INVALID_EMAIL_FORMAT);
                emailInputField.SetState(UIInputField.State.Error);
                return false;
            }
            if (loginType == 0)
            {
                if (!phoneNumberInputField.IsValidated)
                {
                    LogErrorMessage(Constant.CHECK_INVALID_PHONENUMBER_FORMAT);
                    phoneNumberInputField.SetState(UIInputField.State.Error);
                    return false;
                }
            }
            else
            {
                // For other login types a blank phone passes, and only non-empty invalid text
                // fails.
                if (!string.IsNullOrEmpty(phoneNumberInputField.GetText()) && !phoneNumberInputField.IsValidated)
                {
                    LogErrorMessage(Constant.CHECK_INVALID_PHONENUMBER_FORMAT);
                    phoneNumberInputField.SetState(UIInputField.State.Error);
                    return false;
                }
            }
            if (loginType == 0)
            {
                if (!passwordInputField.IsValidated)
                {
                    LogErrorMessage(Constant.CHECK_INVALID_PASSWORD_FORMAT);
                    passwordInputField.SetState(UIInputField.State.Error);
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region button-callback

        public void BackButtonTapped()
        {
            segueToMainView.Perform();
        }

        /// <summary>
        /// Sends cachedUser only after validation. If the controller reports an OTP was sent, the
        /// view moves to the OTP screen; otherwise an alert confirms the update and closes to the
        /// main view.
        /// </summary>
        public void SaveButtonTappaed()
        {
            if (IsUserDataValidated())
            {
                LoadingView.Instance.Show();
                PlayerController.UpdateProfile(cachedUser, (bool isOTPSent) =>
                {
                    LoadingView.Instance.Hide();
                    if (isOTPSent)
                    {
                        segueToUpdateProfileOtpView.Perform();
                    }
                    else
                    {
                        ModalView.Instance.ShowAlert("Profile Updated", "Your profile updated", new string[] { "Ok" }, (string buttonName) =>
                        {
                            BackButtonTapped();
                        });
                    }
                }, (string error) =>
                {
                    LoadingView.Instance.Hide();
                    // Server errors appear in the inline error text, prefixed with an asterisk.
                    LogErrorMessage("*" + error);
                });
            }
        }

        public void ProfileButtonTapped()
        {
            // The chosen sprite goes into both cachedUser and the on-screen image; its presence
            // alone is enough to enable Save.
            PlayerController.ChooseProfileImage(false,
                (Sprite profilePic) =>
                {
                    cachedUser.ProfileImage = profilePic;
                    userProfilePic.sprite = profilePic;
                    OnCachedDataUpdated();
                });

        }

        public void DeleteAccountButtonTapped()
        {
            segueToDeleteAccountView.Perform();
        }

        /// <summary>
        /// Only "YES" logs out. On success the overlay stays up under the result alert and hides
        /// when that alert is dismissed, just before going to the login view.
        /// </summary>
        public void LogoutButtonTapped()
        {
            ModalView.Instance.ShowAlert("Logout User", $"Are you sure you want to logout?", new string[] { "YES", "NO" },
                (string buttonName) =>
                {
                    if (buttonName == "YES")
                    {
                        LoadingView.Instance.Show();
                        PlayerController.LogoutUser((string message) =>
                        {
                            ModalView.Instance.ShowAlert("Logout User", message, new string[] { "Ok" }, (string a) =>
                            {
                                LoadingView.Instance.Hide();
                                segueToLoginView.Perform();
                            });
                        }, (string error) =>
                        {
                            LoadingView.Instance.Hide();
                            Debug.LogError("*" + error);
                            LogErrorMessage("*" + error);
                        });
                    }
                }
            );
        }
        #endregion

        #region msc-methods

        private void LogErrorMessage(string message)
        {
            errorIndicatorText.text = message;
        }

        /// <summary>
        /// After this, cachedUser stays null until OnUserDataUpdated's callback builds a new one.
        /// </summary>
        private void Reset()
        {
            fullNameInputField.Reset();
            emailInputField.Reset();
            phoneNumberInputField.Reset();
            passwordInputField.Reset();
            errorIndicatorText.text = string.Empty;
            userProfilePic.sprite = defaultProfilePic;

            cachedUser = null;
        }
        #endregion

    }
}
