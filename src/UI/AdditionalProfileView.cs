/*
 * Lets the player complete a profile: name and email are shown read-only, a phone number with a
 * country dialing code and a profile picture can be edited, and Save sends the result. Edits
 * collect in cachedUser, a copy built in the OnUserDataUpdated callback from PlayerController data
 * and set back to null by Reset. The phone and picture handlers therefore rely on that callback
 * having run since the view appeared. Each change calls OnCachedDataUpdated to re-evaluate the
 * Save button, and the rules for an empty number depend on the login type stored in PlayerPrefs.
 * After a successful profile update the bricks data is refreshed and the view moves to the main or
 * purchase view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using UIToolkit.UI;
using WOK.Data;
using System;
using UnityEngine.Networking;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;

namespace WOK.UI
{
    public class AdditionalProfileView : UIToolkit.UI.UIView
    {
        [Header("Classes")]
        public WOK.Controllers.BricksController BricksController;
        public WOK.Controllers.PlayerController PlayerController;
        public WOK.Models.PlayerModel PlayerModel;
        public WOK.Controllers.ScreenHeightController screenHeightController; 
        [Header("UI")]

        [SerializeField] private UIInputField fullNameInputField;
        [SerializeField] private UIInputField emailInputField;
        [SerializeField] private UIInputField phoneNumberInputField;
        [SerializeField] private TMP_Dropdown countryCodesDropdown;
        [SerializeField] private Image userProfilePic;
        [SerializeField] private Button saveButton;
        [SerializeField] private TMP_Text errorIndicatorText;
        [SerializeField] private Sprite defaultProfilePic;
        [SerializeField] private Image profilePicEditPic;

        [Header("Segues")]
        [SerializeField] private UISegue segueToMainView;
        [SerializeField] private UISegue segueToPurchaseView;

        /// <summary>
        /// Dropdown index matching the stored phone number, or the index current when there is
        /// none. It is -1 until user data arrives and again after the view disappears, and
        /// SetCountryCode compares against it to notice a changed country.
        /// </summary>
        private int countryDefaultValue = -1;
        private UserData cachedUser;

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            phoneNumberInputField.OnSetInputFieldText += SetPhoneNumber;
            PlayerModel.OnUserDataUpdated += OnUserDataUpdated;
            // Codes load through a callback; on failure only a log line is written and the
            // dropdown keeps whatever options it has.
            CountryCodeExtenstion.PopulateCountryCodes(countryCodes =>
            {
                PopulateCountryCodes(countryCodes);
            }, error =>
            {
                Debug.Log("Country Codes not Loaded");
            });
            // SetCountryCode and OnUserDataUpdated run right away, and the dropdown listener is
            // attached after them, so only later selections go through it.
            SetCountryCode();
            OnUserDataUpdated();
            countryCodesDropdown.onValueChanged.AddListener(delegate {
                SetCountryCode();
            });
            screenHeightController.Init();
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            phoneNumberInputField.OnSetInputFieldText -= SetPhoneNumber;
            PlayerModel.OnUserDataUpdated -= OnUserDataUpdated;
            // Listeners and options are removed here, so each appear adds the listener and fills
            // the dropdown again.
            countryCodesDropdown.onValueChanged.RemoveAllListeners();
            countryCodesDropdown.ClearOptions();
            countryDefaultValue = -1;
            Reset();
            screenHeightController.UnSubscribe();
        }

        /// <summary>
        /// Option i is entry i of the list, labelled as the name followed by the dialing code in
        /// parentheses.
        /// </summary>
        void PopulateCountryCodes(List<CountryCode> countryCodes){
            List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
            foreach(CountryCode countryCode in countryCodes){
                options.Add(new TMP_Dropdown.OptionData(countryCode.Name + " (" + countryCode.DialingCode + ")"));
            }
            countryCodesDropdown.options = options;
            // The new options show the full label in the caption; it goes back to the bare code.
            SetCountryCode();
        }

        /// <summary>
        /// Stores the dialing-code caption joined to the typed digits, or no number when there are
        /// none. An empty number is an error only when the login type is 0.
        /// </summary>
        private void SetPhoneNumber(string text)
        {
            LogErrorMessage(Constant.BLANK);
            if (string.IsNullOrWhiteSpace(text))
            {
                if(PlayerPrefs.GetInt(Constant.LoginType) == 0){
                    LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PHONENUMBER);
                    phoneNumberInputField.SetState(UIInputField.State.Error);
                }
            }
            else
            {
                // Text failing IsValidPhoneNumber returns to Normal, not Error; the Error state
                // for a bad format comes from IsUserDataValidated at save time.
                if (Utilities.IsValidPhoneNumber(text))
                {
                    phoneNumberInputField.SetState(UIInputField.State.Validated);
                }
                else
                {
                    phoneNumberInputField.SetState(UIInputField.State.Normal);
                }
            }
            // For example, caption "+1" with text "5551234" stores "+15551234"; only null or empty
            // text stores an empty number.
            cachedUser.PhoneNumber = string.IsNullOrEmpty(text) ? string.Empty : countryCodesDropdown.captionText.text + text;
            OnCachedDataUpdated();
        }

        void SetCountryCode(){
            // Replaces the caption with the bare code for the selected index, overwriting the full
            // label the dropdown would show.
            countryCodesDropdown.captionText.text = CountryCodeExtenstion.GetCountryCode(countryCodesDropdown.value);  
            // A validated number is rebuilt with the newly selected code, so cachedUser follows
            // country changes.
            if(phoneNumberInputField.IsValidated){
                cachedUser.PhoneNumber = countryCodesDropdown.captionText.text + phoneNumberInputField.GetText();
                OnCachedDataUpdated();
            }    
            // Also re-evaluates Save when the country differs from the one recorded with the user
            // data.
            if(countryDefaultValue != countryCodesDropdown.value){
                OnCachedDataUpdated();
            }        
        }

        void OnUserDataUpdated(){
            // Name and email are always shown disabled. A stored phone number is split into code
            // and local part and also shown disabled, while a missing number leaves the field open
            // for input.
            PlayerController.GetUserData(userData => {
                fullNameInputField.Init(userData.Name, UIInputField.State.Disabled);
                emailInputField.Init(userData.Email, UIInputField.State.Disabled);
                if(!string.IsNullOrEmpty(userData.PhoneNumber)){
                    string[] splitNumber = CountryCodeExtenstion.SplitPhoneNumber(userData.PhoneNumber);
                    phoneNumberInputField.Init(splitNumber[1], UIInputField.State.Disabled);                    
                    // The dropdown index is found from the split code and recorded as the default
                    // before SetCountryCode puts the bare code in the caption.
                    countryCodesDropdown.value = CountryCodeExtenstion.GetCountryIndex(splitNumber[0]);
                    countryDefaultValue = countryCodesDropdown.value;
                    SetCountryCode();
                }else{
                    countryDefaultValue = countryCodesDropdown.value;
                    phoneNumberInputField.Init(userData.PhoneNumber, UIInputField.State.Normal);
                }
                userProfilePic.sprite = userData.ProfileImage;
                // A new cachedUser copies name, email, phone and password, storing a null phone or
                // password as empty; the profile image is not copied and is set only when a
                // picture is chosen.
                cachedUser = new UserData();
                cachedUser.Name = userData.Name;
                cachedUser.Email = userData.Email;
                cachedUser.PhoneNumber = !string.IsNullOrEmpty(userData.PhoneNumber)? userData.PhoneNumber : string.Empty;
                cachedUser.Password = userData.Password ?? string.Empty;
                OnCachedDataUpdated();
            });
        }

        void OnCachedDataUpdated()
        {
            // Save needs a validated phone number; for a login type other than 0 an empty one will do.
            bool isAvailable = phoneNumberInputField.IsEmptied ? PlayerPrefs.GetInt(Constant.LoginType) != 0 : phoneNumberInputField.IsValidated;
            saveButton.interactable = isAvailable;     
        }

        /// <summary>
        /// Runs the field's value-changed handling first, then applies the login-type rule. Type 0
        /// needs a validated number; other types accept an empty one but reject non-empty text that
        /// is not validated. A failure shows the format message and marks the field Error.
        /// </summary>
        bool IsUserDataValidated(){
            int loginType = UnityEngine.PlayerPrefs.GetInt(Constant.LoginType);
            phoneNumberInputField.OnValueChanged();
            if(loginType == 0){
                if(!phoneNumberInputField.IsValidated){
                    LogErrorMessage(Constant.CHECK_INVALID_PHONENUMBER_FORMAT);
                    phoneNumberInputField.SetState(UIInputField.State.Error);
                    return false;                    
                }
            }else{
                if(!string.IsNullOrEmpty(phoneNumberInputField.GetText()) && !phoneNumberInputField.IsValidated)
                {
                    LogErrorMessage(Constant.CHECK_INVALID_PHONENUMBER_FORMAT);
                    phoneNumberInputField.SetState(UIInputField.State.Error);
                    return false;                  
                }
            }
            return true;
        }

        /// <summary>
        /// The loading overlay is hidden on every outcome. Once the profile update succeeds, both
        /// success and failure of the bricks refresh lead to the same navigation: the main view
        /// when the PurchaseView preference exists and equals 1, otherwise the purchase view. A
        /// failed profile update stays on this view and shows the error prefixed with an asterisk.
        /// </summary>
        public void SaveButtonTappaed(){
            if(IsUserDataValidated()){
                LoadingView.Instance.Show();
                PlayerController.UpdateProfile(cachedUser, isOTPSent => {
                    BricksController.UpdateBricksData(() => {
                        LoadingView.Instance.Hide();
                        if(UnityEngine.PlayerPrefs.HasKey(Constant.PurchaseView) && UnityEngine.PlayerPrefs.GetInt(Constant.PurchaseView) == 1){
                            segueToMainView.Perform();
                        }else{
                            segueToPurchaseView.Perform();
                        }
                    }, error => {
                        Debug.Log(error);
                        LoadingView.Instance.Hide();
                        if(UnityEngine.PlayerPrefs.HasKey(Constant.PurchaseView) && UnityEngine.PlayerPrefs.GetInt(Constant.PurchaseView) == 1){
                            segueToMainView.Perform();
                        }else{
                            segueToPurchaseView.Perform();
                        }
                    });
                }, error => {
                     LoadingView.Instance.Hide();
                    LogErrorMessage("*"+error);
                });
            }
        }

        /// <summary>
        /// Camera passes true and Library passes false to ChooseProfileImage; Cancel matches
        /// neither branch and changes nothing. A chosen picture goes into cachedUser and the
        /// displayed image, then Save is re-evaluated.
        /// </summary>
        public void ProfileButtonTapped(){
            ModalView.Instance.ShowAlert("Upload Player Picture", "Do you want to upload a new picture from your Library or take one with your Camera?",
            new string[] { "Camera","Library", "Cancel"},(string buttonName) =>
            {
                if (buttonName.Equals("Camera")){
                    PlayerController.ChooseProfileImage(true, profilePic => {
                        cachedUser.ProfileImage = profilePic;
                        userProfilePic.sprite = profilePic;
                        OnCachedDataUpdated();
                    });
                }
                else if (buttonName.Equals("Library"))
                {
                    PlayerController.ChooseProfileImage(false, profilePic => {
                        cachedUser.ProfileImage = profilePic;
                        userProfilePic.sprite = profilePic;
                        OnCachedDataUpdated();
                    });
                }
            },null);
        }

        private void LogErrorMessage(string message)
        {
            errorIndicatorText.text = message;
        }

        /// <summary>
        /// Restores the default picture and sets cachedUser to null; it is rebuilt only by the next
        /// OnUserDataUpdated callback.
        /// </summary>
        void Reset() {
            fullNameInputField.Reset();
            emailInputField.Reset();
            phoneNumberInputField.Reset();
            errorIndicatorText.text = string.Empty;
            userProfilePic.sprite = defaultProfilePic;
            cachedUser = null;
        }
    }
}
