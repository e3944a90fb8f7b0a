/*
 * Drives the form for sending a Ping. It collects the recipient's name, email and phone, plus a
 * message, occasion, animation, delivery method, schedule and picture, checks each field as it
 * changes, and passes each value on to SendBrickController. Listeners are wired when
 * SendBrickModel raises OnInitialized and removed when it raises OnCompleted, which also resets
 * and hides the view, so the form is live only between those two events. OnSendPingDataUpdated
 * decides from the shared field state, the picture and the confirmation toggle whether the preview
 * and send buttons are enabled. A send passes IsUserDataValidated, then a moderation check, then a
 * preview, a confirmation alert or a direct send.
 */
using System;
using UIToolkit.UI;
using System.Collections.Generic;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using WOK.Data.Menu;

namespace WOK.UI
{
    public class SendPingView : BaseView
    {
        #region Properties
        
        [Header("Classes")]
        public SendBrickController SendBrickController;
        /// <summary>
        /// Its OnInitialized and OnCompleted events mark the start and end of the form's life, and
        /// OnSendPingDataUpdated is handled while the view is visible.
        /// </summary>
        public SendBrickModel SendBrickModel;
        public BricksController BricksController;
        /// <summary>
        /// Supplies the sender's own id, name, email and phone number. These fill the form when
        /// sending to oneself and decide whether a phone number is required.
        /// </summary>
        public PlayerController PlayerController;
        public ContactsModel ContactsModel;
        public ContactsController ContactsController;

        [Header("UI")]
        [SerializeField] private ScrollRect scrollView;
        [SerializeField] private UIInputField firstNameInputField;
        [SerializeField] private UIInputField lastNameInputField;
        [SerializeField] private UIInputField phoneNumberInputField;
        [SerializeField] private UIInputField emailInputField;
        [SerializeField] private UIInputField personalMessageInputField;
        /// <summary>
        /// Shows the personal message length as "n/200". SetPersonalMessage and Reset update it.
        /// </summary>
        [SerializeField] private TMP_Text personalMessageCounter;
        /// <summary>
        /// Shows either a clock that ticks each second in send-now mode or the date and time picked
        /// for a scheduled send.
        /// </summary>
        [SerializeField] private TMP_Text scheduleDateTimeText;
        [SerializeField] private TMP_Dropdown deliveryByDropdown;
        [SerializeField] private TMP_Dropdown occasionDropdown;
        [SerializeField] private TMP_Dropdown animationDropdown;
        [SerializeField] private GameObject animationObject;
        [SerializeField] private TMP_Dropdown countryCodesDropdown;
        [SerializeField] private Toggle sendToMySelfToggle;
        /// <summary>
        /// Shown only while send-to-self is selected; SendToOtherToggleTapped hides it and shows
        /// giftToSomeOneActiveObject instead.
        /// </summary>
        [SerializeField] private GameObject sendToMySelfActiveObject;
        [SerializeField] private Toggle giftToSomeOneToggle;
        [SerializeField] private GameObject giftToSomeOneActiveObject;
        [SerializeField] private Toggle scheduleToggle;
        [SerializeField] private Toggle sendNowToggle;
        /// <summary>
        /// Must be ticked before the preview and send buttons enable. Its listener reruns
        /// OnSendPingDataUpdated on every change.
        /// </summary>
        [SerializeField] private Toggle SendPingConfirmationToggle;
        [SerializeField] private CanvasGroup scheduleCanvasGroup;
        [SerializeField] private CanvasGroup SendPingConfirmationCanvasGroup;
        [SerializeField] private Button previewButton;
        [SerializeField] private TMP_Text previewButtonText;
        [SerializeField] private Button sendButton;
        [SerializeField] private GameObject contactScrollView;
        [SerializeField] private RectTransform contactScrollViewRect;
        [SerializeField] private UIList contactsList;
        /// <summary>
        /// Whether this image's GameObject is active is the test for "a picture has been chosen",
        /// both for button enabling and for validation.
        /// </summary>
        [SerializeField] private Image pingImage;
        /// <summary>
        /// Single line of error text; the field setters blank it on entry, so only the latest
        /// message shows.
        /// </summary>
        [SerializeField] private TMP_Text errorIndicatorText;
        [SerializeField] private TMP_Text sendToMySelfText;
        [SerializeField] private TMP_Text giftToSomeOneText;
        /// <summary>
        /// Height of one contact row; PopulateContacts sizes the suggestion list to at most three
        /// of these.
        /// </summary>
        [SerializeField] private int contactViewHeight;

        [Header("Segues")]
        [SerializeField] private UISegue segueToBrickAnimationView;
        [SerializeField] private UISegue segueToGiftSendConfirmationPopupView;

        /// <summary>
        /// Menu type written to BaseView.currentMenu when the view appears.
        /// </summary>
        MenuType StateName => MenuType.SENDGIFT;

        #endregion

        #region View

        /// <summary>
        /// Subscribes to model updates and menu changes for as long as the view is visible;
        /// ViewDisappeared undoes both subscriptions.
        /// </summary>
        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);

            SendBrickModel.OnSendPingDataUpdated += OnSendPingDataUpdated;

            // While subscribed, any menu change ends the current send session through
            // OnMenuChanged.
            base.OnMenuChanged += OnMenuChanged;

            BaseView.currentMenu = StateName;
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            
            SendBrickModel.OnSendPingDataUpdated -= OnSendPingDataUpdated;

            base.OnMenuChanged -= OnMenuChanged;
        }

        /// <summary>
        /// Only hooks the model's lifecycle events. The field listeners and defaults are set up
        /// later in RegisterActions, once the model reports it is initialized; OnDestroy removes
        /// both hooks.
        /// </summary>
        void Start()
        {

            SendBrickModel.OnInitialized += RegisterActions;

            SendBrickModel.OnCompleted += DeregisterActions;
        }

        /// <summary>
        /// Wires every input listener, clears the fields, fills the dropdowns and puts the form
        /// into its default state (send now, gift to someone, confirmation unticked).
        /// </summary>
        void RegisterActions()
        {
            firstNameInputField.OnSetInputFieldText += SetFirstName;
            firstNameInputField.OnCompleteInputFieldText += EndFirstName;
            lastNameInputField.OnSetInputFieldText += SetLastName;
            phoneNumberInputField.OnSetInputFieldText += SetPhoneNumber;
            emailInputField.OnSetInputFieldText += SetEmailAddress;
            personalMessageInputField.OnSetInputFieldText += SetPersonalMessage;

            deliveryByDropdown.onValueChanged.AddListener(a => SetDeliveryBy());
            occasionDropdown.onValueChanged.AddListener(a => SetOccasion());
            animationDropdown.onValueChanged.AddListener(a => SetAnimation());
            countryCodesDropdown.onValueChanged.AddListener(a => SetCountryCode());

            SendPingConfirmationToggle.onValueChanged.AddListener(a => OnSendPingDataUpdated());

            // Each field starts empty in the Normal state, so IsEmptied and IsValidated start out
            // false until the user or a prefill sets them.
            firstNameInputField.Init("", UIInputField.State.Normal);
            lastNameInputField.Init("", UIInputField.State.Normal);
            phoneNumberInputField.Init("", UIInputField.State.Normal);
            emailInputField.Init("", UIInputField.State.Normal);
            personalMessageInputField.Init("", UIInputField.State.Normal);

            // These callbacks replace the dropdown options. SetOccasion and SetAnimation below
            // read options[value], so they depend on the options being present at that point.
            BricksController.PopulateOccasions((occasions) => PopulateOccasions(occasions));
            BricksController.PopulateAnimations((animations) => PopulateAnimations(animations));
            CountryCodeExtenstion.PopulateCountryCodes((countryCodes) => PopulateCountryCodes(countryCodes), (error) => Debug.Log("Country Codes not Loaded"));

            // Confirmation is unticked here, so the buttons stay disabled until the user ticks it.
            // SendNowToggleTapped then clears the schedule and starts the one-second clock.
            sendNowToggle.isOn = true;
            SendPingConfirmationToggle.isOn = false;
            SendNowToggleTapped();

            // Selecting "gift to someone" clears the recipient fields and loads the delivery
            // options that match the ping type.
            giftToSomeOneToggle.isOn = true;
            SendToOtherToggleTapped();

            // Pushes the default dropdown selections to the controller so it holds values even if
            // the user never touches these dropdowns.
            SetOccasion();
            SetAnimation();
            SetCountryCode();

            OnSendPingDataUpdated();

            contactScrollView.gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs when the model completes. It reverses RegisterActions, empties the dropdowns,
        /// resets the form and then runs the hide sequence. The final ViewDisappeared also removes
        /// the subscriptions made in ViewWillAppear.
        /// </summary>
        void DeregisterActions()
        {
            firstNameInputField.OnSetInputFieldText -= SetFirstName;
            firstNameInputField.OnCompleteInputFieldText -= EndFirstName;
            lastNameInputField.OnSetInputFieldText -= SetLastName;
            phoneNumberInputField.OnSetInputFieldText -= SetPhoneNumber;
            emailInputField.OnSetInputFieldText -= SetEmailAddress;
            personalMessageInputField.OnSetInputFieldText -= SetPersonalMessage;

            deliveryByDropdown.onValueChanged.RemoveAllListeners();
            occasionDropdown.onValueChanged.RemoveAllListeners();
            animationDropdown.onValueChanged.RemoveAllListeners();
            countryCodesDropdown.onValueChanged.RemoveAllListeners();

            SendPingConfirmationToggle.onValueChanged.RemoveAllListeners();

            deliveryByDropdown.ClearOptions();
            occasionDropdown.ClearOptions();
            animationDropdown.ClearOptions();
            countryCodesDropdown.ClearOptions();

            Reset();
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }

        /// <summary>
        /// Leaving this menu for any other ends the send session, so half-entered data is not kept
        /// in the controller.
        /// </summary>
        void OnMenuChanged(MenuType currentMenu)
        {
            SendBrickController.EndSendPing();
        }

        #endregion
        
        #region API

        /// <summary>
        /// Builds one option per occasion with its name, icon and a white tint, keeping the list
        /// order, so the dropdown index matches the list index.
        /// </summary>
        void PopulateOccasions(List<Occasion> occasions)
        {

            var options = new List<TMP_Dropdown.OptionData>();

            foreach (var occasion in occasions)
            {
                options.Add(new TMP_Dropdown.OptionData(occasion.Name, occasion.IconImage, Color.white));
            }

            occasionDropdown.options = options;
        }

        void PopulateAnimations(List<Animations> animations)
        {

            var options = new List<TMP_Dropdown.OptionData>();

            foreach (var animation in animations)
            {
                options.Add(new TMP_Dropdown.OptionData(animation.Name));
            }

            animationDropdown.options = options;
        }

        /// <summary>
        /// Option text is "Name (DialingCode)". After a pick, SetCountryCode replaces the caption
        /// with the value from CountryCodeExtenstion.GetCountryCode.
        /// </summary>
        void PopulateCountryCodes(List<CountryCode> countryCodes)
        {

            var options = new List<TMP_Dropdown.OptionData>();

            foreach (var countryCode in countryCodes)
            {
                options.Add(new TMP_Dropdown.OptionData(countryCode.Name + " (" + countryCode.DialingCode + ")"));
            }

            countryCodesDropdown.options = options;
        }

        /// <summary>
        /// Replaces the delivery options and selects the first one, so after a mode switch the
        /// selection is always "Delivery by Email".
        /// </summary>
        void PopulateDelivery(List<string> deliveryTypes)
        {

            var options = new List<TMP_Dropdown.OptionData>();

            foreach (var deliveryType in deliveryTypes)
            {
                options.Add(new TMP_Dropdown.OptionData(deliveryType));
            }

            deliveryByDropdown.options = options;
            deliveryByDropdown.value = 0;
        }

        #endregion
        
        #region UIActions

        /// <summary>
        /// Clears the error line, then marks the field Error when blank, Validated when
        /// Utilities.IsValidFirstName accepts it, and Normal otherwise. The raw text is always
        /// forwarded, even when it is invalid.
        /// </summary>
        void SetFirstName(string text)
        {
            LogErrorMessage(Constant.BLANK);

            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_FIRSTNAME);
                firstNameInputField.SetState(UIInputField.State.Error);
            }
            else if (Utilities.IsValidFirstName(text))
            {
                firstNameInputField.SetState(UIInputField.State.Validated);
            }
            else
            {
                firstNameInputField.SetState(UIInputField.State.Normal);
            }

            // Contact search runs only while the field has focus, so values placed in it while it
            // is not focused do not open the suggestion list.
            if (firstNameInputField.isFocused)
            {
                GetContacts(text);
            }

            SendBrickController.SetFirstName(text);

        }

        /// <summary>
        /// On success the suggestions list is filled and shown. On error the list is hidden, so a
        /// failed search leaves no stale suggestions.
        /// </summary>
        void GetContacts(string text)
        {
            ContactsController.GetContacts(text,
                                           (data) => PopulateContacts(data),
                                           (error) => contactScrollView.gameObject.SetActive(false));
        }

        void EndFirstName()
        {
        }

        /// <summary>
        /// Same Error/Validated/Normal rule as the first name, using Utilities.IsValidLastName; no
        /// contact search here.
        /// </summary>
        void SetLastName(string text)
        {
            LogErrorMessage(Constant.BLANK);

            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_LASTNAME);
                lastNameInputField.SetState(UIInputField.State.Error);
            }
            else if (Utilities.IsValidLastName(text))
            {
                lastNameInputField.SetState(UIInputField.State.Validated);
            }
            else
            {
                lastNameInputField.SetState(UIInputField.State.Normal);
            }

            SendBrickController.SetLastName(text);
        }

        /// <summary>
        /// The stored number is the country dropdown caption followed by the typed digits. With
        /// caption "+44" and input "7700900123", the controller receives "+447700900123".
        /// </summary>
        void SetPhoneNumber(string text)
        {
            LogErrorMessage(Constant.BLANK);

            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PHONENUMBER);
                phoneNumberInputField.SetState(UIInputField.State.Error);
            }
            else if (Utilities.IsValidPhoneNumber(text))
            {
                phoneNumberInputField.SetState(UIInputField.State.Validated);
            }
            else
            {
                phoneNumberInputField.SetState(UIInputField.State.Normal);
            }

            SendBrickController.SetPhoneNumber(countryCodesDropdown.captionText.text + text);
        }

        /// <summary>
        /// Same state rule as the other fields, using Utilities.IsValidEmail; the sender-email
        /// comparison happens later in IsUserDataValidated.
        /// </summary>
        void SetEmailAddress(string text)
        {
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

            SendBrickController.SetEmailAddress(text);
        }

        /// <summary>
        /// Any non-blank message counts as Validated; there is no further format check here.
        /// </summary>
        void SetPersonalMessage(string text)
        {
            LogErrorMessage(Constant.BLANK);

            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_SEND_MESSAGE);
                personalMessageInputField.SetState(UIInputField.State.Error);
            }
            else
            {
                personalMessageInputField.SetState(UIInputField.State.Validated);
            }

            // Shows the current length, such as "37/200" for 37 characters; the text is not cut at
            // 200 here.
            personalMessageCounter.text = string.Format("{0}/200", text.Length);

            SendBrickController.SetPersonalMessage(text);
        }

        /// <summary>
        /// Sends the selected index as text, so "Delivery by SMS" in the two-option list is sent as
        /// "1".
        /// </summary>
        void SetDeliveryBy()
        {
            SendBrickController.SetDeliveryBy(deliveryByDropdown.value.ToString());
        }

        void SetOccasion()
        {
            var occasion = occasionDropdown.options[occasionDropdown.value].text;

            SendBrickController.SetOccasion(occasion);
        }

        /// <summary>
        /// Looks up the animation tag for the chosen name. The "no_animation" tag relabels the
        /// preview button "Send Ping", because PreviewButtonTapped then asks for confirmation
        /// instead of playing an animation.
        /// </summary>
        void SetAnimation()
        {
            var selectedText = animationDropdown.options[animationDropdown.value].text;
            var tag = BricksController.GetBrickAnimationTag(selectedText);

            previewButtonText.text = tag == "no_animation" ? "Send Ping" : "View Animation";

            SendBrickController.SetAnimation(selectedText);
        }

        /// <summary>
        /// Replaces the caption with the value from CountryCodeExtenstion.GetCountryCode, which
        /// SetPhoneNumber later uses as a prefix. A phone number that is already validated is
        /// re-sent so the controller follows a country change made after typing.
        /// </summary>
        void SetCountryCode()
        {
            countryCodesDropdown.captionText.text = CountryCodeExtenstion.GetCountryCode(countryCodesDropdown.value);

            if (phoneNumberInputField.IsValidated)
            {
                SendBrickController.SetPhoneNumber(countryCodesDropdown.captionText.text + phoneNumberInputField.GetText());
            }
        }

        /// <summary>
        /// Both buttons enable only when first name, last name, email and message are non-empty, a
        /// picture is shown and the confirmation is ticked. If so, and either the recipient is
        /// someone else or the player has a phone number, the result becomes whether the phone
        /// field is non-empty. For example, sending to oneself with no player phone skips the phone
        /// check.
        /// </summary>
        void OnSendPingDataUpdated()
        {
            var isActive = !firstNameInputField.IsEmptied &&
                           !lastNameInputField.IsEmptied &&
                           !emailInputField.IsEmptied &&
                           !personalMessageInputField.IsEmptied &&
                           pingImage.gameObject.activeSelf &&
                           SendPingConfirmationToggle.isOn;

            if (isActive)
            {
                if (giftToSomeOneToggle.isOn || !string.IsNullOrEmpty(PlayerController.PhoneNumber))
                {
                    isActive = !phoneNumberInputField.IsEmptied;
                }
            }

            previewButton.interactable = isActive;
            sendButton.interactable = isActive;
        }

        /// <summary>
        /// Checks fields in a fixed order and stops at the first failure, marking only that field
        /// and showing only its message. Emptiness is caught by OnSendPingDataUpdated; this method
        /// checks the Validated state.
        /// </summary>
        bool IsUserDataValidated()
        {

            if (!firstNameInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_FIRSTNAME_MIN_MAX_LENGTH);
                firstNameInputField.SetState(UIInputField.State.Error);
                return false;
            }

            if (!lastNameInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_LASTNAME_MIN_MAX_LENGTH);
                lastNameInputField.SetState(UIInputField.State.Error);
                return false;
            }

            if (!emailInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_INVALID_EMAIL_FORMAT);
                emailInputField.SetState(UIInputField.State.Error);
                return false;
            }
            
            // When gifting, the recipient email may not equal the player's own email.
            if ((giftToSomeOneToggle.isOn) && emailInputField.GetText() == PlayerController.Email)
            {
                LogErrorMessage(Constant.CHECK_USEREMAIL_AS_SENDEREMAIL_FORMAT);
                emailInputField.SetState(UIInputField.State.Error);
                return false;
            }

            // The phone number is required under the same condition used in OnSendPingDataUpdated.
            if (giftToSomeOneToggle.isOn || !string.IsNullOrEmpty(PlayerController.PhoneNumber))
            {
                if (!phoneNumberInputField.IsValidated)
                {
                    LogErrorMessage("Phone number should be 10–15 digits.");
                    phoneNumberInputField.SetState(UIInputField.State.Error);
                    return false;
                }
            }

            if (!personalMessageInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_SEND_MESSAGE);
                personalMessageInputField.SetState(UIInputField.State.Error);
                return false;
            }

            // The picture check comes last and marks no field, since the picture is shown in an
            // image, not in an input field.
            if (!pingImage.gameObject.activeSelf)
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PING_IMAGE);
                return false;
            }

            return true;
        }

        /// <summary>
        /// After validation and moderation it records the receiver: the player's id when sending to
        /// self, otherwise empty. A "no_animation" tag then asks YES/NO and sends on YES; any other
        /// tag opens the animation view to preview it.
        /// </summary>
        public void PreviewButtonTapped()
        {
            if (IsUserDataValidated())
            {
                LoadingView.Instance.Show();

                SendBrickController.CheckModerateContent(callback: () =>
                {
                    LoadingView.Instance.Hide();
                    SendBrickController.SetReceiverId(sendToMySelfToggle.isOn ? PlayerController.Id : string.Empty);

                    var selectedText = animationDropdown.options[animationDropdown.value].text;
                    var tag = BricksController.GetBrickAnimationTag(selectedText);

                    if (tag == "no_animation")
                    {
                        ModalView.Instance.ShowAlert("Send Ping", "Would you like to send this Ping?", new string[] { "YES", "NO" }, (buttonName) =>
                        {
                            if (buttonName == "YES")
                            {
                                SendButtonTapped();
                            }
                        });
                        return;
                    }

                    segueToBrickAnimationView.Perform();

                }, errorCallback: (error) =>
                {
                    LoadingView.Instance.Hide();
                    ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" });
                    LogErrorMessage(Constant.CHECK_SEND_PING_DESCRIPTION);
                    personalMessageInputField.SetState(UIInputField.State.Error);
                });

            }
        }

        /// <summary>
        /// Validates, checks moderation, records the receiver and sends. The loading overlay stays
        /// up from the moderation check until the send returns. On success the session ends and the
        /// new brick is opened before returning to the main view.
        /// </summary>
        public void SendPingButtonTapped()
        {
            if (IsUserDataValidated())
            {
                LoadingView.Instance.Show();

                SendBrickController.CheckModerateContent(callback: () =>
                {
                    SendBrickController.SetReceiverId(sendToMySelfToggle.isOn ? PlayerController.Id : string.Empty);

                    SendBrickController.SendBrick(
                            callback: (pingInfo) =>
                            {
                                LoadingView.Instance.Hide();
                                SendBrickController.EndSendPing();
                                // Opens the brick created by this send, using the id returned in
                                // pingInfo.
                                BricksController.InitOpenBrick(pingInfo.Brick.Id,
                                    callback: () =>
                                    {
                                        segueToMainView.Perform();
                                    });
                            },
                            errorCallback: (error) =>
                            {
                                LoadingView.Instance.Hide();
                                ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" });
                            }
                        );

                }, errorCallback: (error) =>
                {
                    LoadingView.Instance.Hide();
                    ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" });
                    LogErrorMessage(Constant.CHECK_SEND_PING_DESCRIPTION);
                    personalMessageInputField.SetState(UIInputField.State.Error);
                });

            }
        }

        /// <summary>
        /// Offers the Photos and Gallery sources; both pass the chosen button name to the
        /// controller, and Cancel does nothing.
        /// </summary>
        public void ChoosePingImageButtonTapped()
        {
            ModalView.Instance.ShowAlert("Upload Ping Picture", "Upload from your library or choose from our fabulous Ping Designs.",
                                         new string[] { "Photos", "Gallery", "Cancel" },
                                         (buttonName) =>
                                         {
                                             if (buttonName == "Photos")
                                             {
                                                 SendBrickController.ChoosePingImage(buttonName,
                                                  (pingPic) =>
                                                  {
                                                      // Showing the image is what marks a picture as
                                                      // chosen, so the button state is then recomputed.
                                                      pingImage.sprite = pingPic;
                                                      pingImage.gameObject.SetActive(true);
                                                      OnSendPingDataUpdated();
                                                  });
                                             }
                                             else if (buttonName == "Gallery")
                                             {
                                                 SendBrickController.ChoosePingImage(buttonName,
                                                  (pingPic) =>
                                                  {
                                                      pingImage.sprite = pingPic;
                                                      pingImage.gameObject.SetActive(true);
                                                      OnSendPingDataUpdated();
                                                  });
                                             }
                                         });

        }

        /// <summary>
        /// Send-now clears any schedule (timestamp 0, empty timezone), locks the schedule controls
        /// and refreshes the shown time every second until ScheduleToggleTapped or Reset cancels
        /// it.
        /// </summary>
        public void SendNowToggleTapped()
        {
            if (sendNowToggle.isOn)
            {
                scheduleToggle.isOn = false;
                scheduleCanvasGroup.interactable = false;

                scheduleDateTimeText.text = DateTime.Now.ToString();
                SendBrickController.SetSchedule(0, string.Empty);

                InvokeRepeating(nameof(DisplayCurrentDateAndTime), 1.0f, 1.0f);
            }
        }

        /// <summary>
        /// Turns off send-now, unlocks the schedule controls and stops the ticking clock, leaving
        /// the current time shown until a date is picked.
        /// </summary>
        public void ScheduleToggleTapped()
        {
            if (scheduleToggle.isOn)
            {
                sendNowToggle.isOn = false;
                scheduleCanvasGroup.interactable = true;

                scheduleDateTimeText.text = DateTime.Now.ToString();

                CancelInvoke(nameof(DisplayCurrentDateAndTime));
            }
        }

        void DisplayCurrentDateAndTime()
        {
            scheduleDateTimeText.text = DateTime.Now.ToString();
        }

        /// <summary>
        /// Both methods untick the confirmation, which through the toggle listener disables the
        /// send buttons. They differ only in whether the confirmation area can be used, and show
        /// this by dimming it to 0.7 alpha or restoring full opacity.
        /// </summary>
        public void DisableSendPingConfirmationCanvasGroup()
        {
            SendPingConfirmationToggle.isOn = false;
            SendPingConfirmationCanvasGroup.interactable = false;
            SendPingConfirmationCanvasGroup.alpha = 0.7f;
        }

        public void EnableSendPingConfirmationCanvasGroup()
        {
            SendPingConfirmationToggle.isOn = false;
            SendPingConfirmationCanvasGroup.interactable = true;
            SendPingConfirmationCanvasGroup.alpha = 1.0f;
        }

        /// <summary>
        /// Shows the picked date and time and stores it as a timestamp from
        /// Utilities.ConvertIntoTimeStamp together with the chosen timezone.
        /// </summary>
        public void OpenDateAndTimePicker()
        {
            DateTimePickerPopupView.Instance.ShowAlert((datetime, timezone) =>
            {
                scheduleDateTimeText.text = datetime.ToString();
                SendBrickController.SetSchedule(Utilities.ConvertIntoTimeStamp(datetime), timezone);
            });
        }

        /// <summary>
        /// Prefills the form from the player's own data and marks those fields Validated. It hides
        /// the animation choice (reset to index 0), replaces preview with a direct send button and
        /// offers email delivery only.
        /// </summary>
        public void SendToMySelfToggleTapped()
        {
            if (sendToMySelfToggle.isOn)
            {
                giftToSomeOneToggle.isOn = false;
                giftToSomeOneActiveObject.SetActive(false);
                sendToMySelfActiveObject.SetActive(true);
                
                emailInputField.SetText(PlayerController.Email, UIInputField.State.Validated, leftSideCallToAction: true);

                animationDropdown.value = 0;
                animationObject.SetActive(false);

                var name = PlayerController.Name;
                if (!string.IsNullOrEmpty(name))
                {
                    // Only the first two space-separated tokens are used. For "Ana Maria Silva",
                    // first name is "Ana" and last name is "Maria". A single-word name leaves the
                    // last name as it was.
                    var tokens = name.Split(' ');
                    firstNameInputField.SetText(tokens[0], UIInputField.State.Validated, leftSideCallToAction: true);

                    if (tokens.Length > 1)
                    {
                        lastNameInputField.SetText(tokens[1], UIInputField.State.Validated, leftSideCallToAction: true);
                    }
                }

                var phoneNumber = PlayerController.PhoneNumber;
                if(!string.IsNullOrEmpty(phoneNumber))
                {
                    // Element 0 of the split is the country part, used to select the dropdown
                    // entry, and element 1 is the local number.
                    var contry_and_num = CountryCodeExtenstion.SplitPhoneNumber(phoneNumber);

                    phoneNumberInputField.SetText(contry_and_num[1], UIInputField.State.Validated, leftSideCallToAction: true);
                    countryCodesDropdown.value = CountryCodeExtenstion.GetCountryIndex(contry_and_num[0]);
                    phoneNumberInputField.gameObject.SetActive(true);
                }
                else
                {
                    // With no player phone, the phone field is emptied and hidden, and
                    // OnSendPingDataUpdated and IsUserDataValidated do not require it.
                    phoneNumberInputField.SetText(string.Empty, UIInputField.State.Validated, leftSideCallToAction: true);
                    phoneNumberInputField.gameObject.SetActive(false);
                }

                previewButton.gameObject.SetActive(false);
                sendButton.gameObject.SetActive(true);
                sendNowToggle.isOn = true;
                SendNowToggleTapped();
                contactScrollView.gameObject.SetActive(false);

                PopulateDelivery(new List<string>(new string[] { "Delivery by Email" }));
                UpdateToggleColors(true);
            }
        }

        /// <summary>
        /// Clears and un-validates the recipient fields, shows the animation choice and the phone
        /// field, restores the preview button and resets country and send-now state. Free pings get
        /// only email delivery; others may also choose SMS.
        /// </summary>
        public void SendToOtherToggleTapped()
        {
            if (giftToSomeOneToggle.isOn)
            {
                sendToMySelfToggle.isOn = false;
                sendToMySelfActiveObject.SetActive(false);
                giftToSomeOneActiveObject.SetActive(true);

                emailInputField.SetText(string.Empty, UIInputField.State.Normal, false);
                firstNameInputField.SetText(string.Empty, UIInputField.State.Normal, false);
                lastNameInputField.SetText(string.Empty, UIInputField.State.Normal, false);
                phoneNumberInputField.SetText(string.Empty, UIInputField.State.Normal, false);

                emailInputField.SetState(UIInputField.State.Normal);
                firstNameInputField.SetState(UIInputField.State.Normal);
                lastNameInputField.SetState(UIInputField.State.Normal);
                phoneNumberInputField.SetState(UIInputField.State.Normal);

                animationDropdown.value = 0;
                animationObject.SetActive(true);
                countryCodesDropdown.value = 0;
                phoneNumberInputField.gameObject.SetActive(true);

                UpdateToggleColors(false);
                previewButton.gameObject.SetActive(true);
                sendButton.gameObject.SetActive(false);
                sendNowToggle.isOn = true;
                SendNowToggleTapped();
                contactScrollView.gameObject.SetActive(false);

                PopulateDelivery(SendBrickController.IsFreePing() ? new List<string>(new string[] { "Delivery by Email" }) : new List<string>(new string[] { "Delivery by Email", "Delivery by SMS" }));

                LogErrorMessage(string.Empty);
            }
        }

        /// <summary>
        /// Highlights the selected mode's label in the selected color and bold, and the other label
        /// in the unselected color at normal weight.
        /// </summary>
        void UpdateToggleColors(bool isSelfSelected)
        {
            sendToMySelfText.color = isSelfSelected ? Constant.SelectedToggleTextColor : Constant.UnselectedToggleTextColor;
            giftToSomeOneText.color = isSelfSelected ? Constant.UnselectedToggleTextColor : Constant.SelectedToggleTextColor;

            sendToMySelfText.fontStyle = isSelfSelected ? FontStyles.Bold : FontStyles.Normal;
            giftToSomeOneText.fontStyle = isSelfSelected ? FontStyles.Normal : FontStyles.Bold;
        }

        /// <summary>
        /// Sends without validation or moderation and then shows the send confirmation popup. It is
        /// reached from the "no_animation" confirmation in PreviewButtonTapped.
        /// </summary>
        public void SendButtonTapped()
        {
            LoadingView.Instance.Show();

            SendBrickController.SendBrick(
                        callback: (pingInfo) =>
                        {
                            LoadingView.Instance.Hide();
                            segueToGiftSendConfirmationPopupView.Perform();
                        },
                        errorCallback: (error) =>
                        {
                            LoadingView.Instance.Hide();
                            ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" });
                        }
                    );

        }

        public void BackButtonTapped()
        {
            SendBrickController.EndSendPing();
            segueToMainView.Perform();
        }

        public void TermsAndConditionsButtonTapped()
        {
            Application.OpenURL(Constant.TermsAndConditionsURL);
        }

        #endregion

        #region Populate Contacts

        /// <summary>
        /// Shows the suggestion list only when there are contacts and sizes it to at most three
        /// rows. With a row height of 100, five contacts give 300 and two give 200. It then hooks
        /// the tap and delete events of each created cell.
        /// </summary>
        public void PopulateContacts(List<ContactData> contacts)
        {
            contactScrollView.gameObject.SetActive(contacts.Count > 0);

            if (contacts.Count > 0)
            {
                var newY = contacts.Count > 3 ? contactViewHeight * 3 : contactViewHeight * contacts.Count;
                contactScrollViewRect.sizeDelta = new Vector2(contactScrollViewRect.sizeDelta.x, newY);
            }

            contactsList.Populate(new System.Collections.ArrayList(contacts));

            for (int i = 0; i < contactsList.Cells.Count; i++)
            {
                var contactCell = contactsList.Cells[i].GetComponent<UIContactDetailsCell>();
                contactCell.OnContactButtonTapped += OnContactButtonTapped;
                contactCell.OnDeleteButtonTapped += OnContactDeleteButtonTapped;
            }
        }

        /// <summary>
        /// Fills the form from the chosen contact and marks those fields Validated. The last name
        /// is set only when it is longer than one character. The phone number is split as in
        /// SendToMySelfToggleTapped, and the suggestion list closes once the details arrive.
        /// </summary>
        public void OnContactButtonTapped(string id)
        {
            ContactsController.GetContactDetails(id,
                                                 (data) =>
                                                 {
                                                     emailInputField.SetText(data.Email, UIInputField.State.Validated);
                                                     firstNameInputField.SetText(data.FirstName, UIInputField.State.Validated);

                                                     if (data.LastName.Length > 1)
                                                     {
                                                         lastNameInputField.SetText(data.LastName, UIInputField.State.Validated);
                                                     }

                                                     var phoneNumber = data.PhoneNumber;
                                                     if (!string.IsNullOrEmpty(phoneNumber))
                                                     {
                                                         var contry_and_num = CountryCodeExtenstion.SplitPhoneNumber(phoneNumber);

                                                         phoneNumberInputField.SetText(contry_and_num[1], UIInputField.State.Validated);
                                                         countryCodesDropdown.value = CountryCodeExtenstion.GetCountryIndex(contry_and_num[0]);
                                                         phoneNumberInputField.gameObject.SetActive(true);
                                                     }
                                                     else
                                                     {
                                                         phoneNumberInputField.SetText(string.Empty, UIInputField.State.Validated);
                                                         phoneNumberInputField.gameObject.SetActive(false);
                                                     }

                                                     contactScrollView.gameObject.SetActive(false);
                                                 },
                                                 (error) =>
                                                 {
                                                     Debug.Log(error);
                                                 }
                                                );
        }

        /// <summary>
        /// Deletes the contact and closes the suggestion list on success; on failure the error is
        /// only logged and the list stays open.
        /// </summary>
        public void OnContactDeleteButtonTapped(string id)
        {
            LoadingView.Instance.Show();

            ContactsController.DeleteContact(id,
                                             () =>
                                             {
                                                 LoadingView.Instance.Hide();
                                                 contactScrollView.gameObject.SetActive(false);
                                             },
                                             (error) =>
                                             {
                                                 LoadingView.Instance.Hide();
                                                 Debug.Log(error);
                                             });
        }

        #endregion
        
        #region Private Functions

        void LogErrorMessage(string message)
        {
            errorIndicatorText.text = message;
        }

        /// <summary>
        /// Forces a layout pass first so the position applies to current content; (0, 1) is the
        /// top-left of the scroll content.
        /// </summary>
        void ResetScrollView()
        {
            Canvas.ForceUpdateCanvases();

            scrollView.normalizedPosition = new Vector2(0.0f, 1.0f);
        }

        /// <summary>
        /// Empties every field and dropdown selection, hides the picture, disables both buttons and
        /// resets the counter. CancelInvoke with no arguments stops all invokes on this component,
        /// including the send-now clock.
        /// </summary>
        void Reset()
        {
            ResetScrollView();

            firstNameInputField.Reset();
            lastNameInputField.Reset();
            phoneNumberInputField.Reset();
            emailInputField.Reset();
            personalMessageInputField.Reset();
            errorIndicatorText.text = string.Empty;
            deliveryByDropdown.value = 0;
            occasionDropdown.value = 0;
            animationDropdown.value = 0;
            countryCodesDropdown.value = 0;
            pingImage.gameObject.SetActive(false);
            previewButton.interactable = false;
            sendButton.interactable = false;

            personalMessageCounter.text = "0/200";

            CancelInvoke();
        }

        #endregion
        
        #region MonoBehaviour Functions

        /// <summary>
        /// Removes the lifecycle hooks added in Start, so the model does not call back into a
        /// destroyed view.
        /// </summary>
        void OnDestroy()
        {
            SendBrickModel.OnInitialized -= RegisterActions;
            SendBrickModel.OnCompleted -= DeregisterActions;
        }
        #endregion
    }
}
