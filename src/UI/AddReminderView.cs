/*
 * Drives the screen for adding or editing a reminder. The title and note fields and a picked date
 * are passed to ReminderController one piece at a time, and the Set button sends the finished
 * reminder. ViewWillAppear subscribes to the input fields and to ReminderModel events, and
 * ViewWillDissappear removes the same handlers and clears the form, so every appear must be
 * matched by a disappear. When the model reports a change, the Set button is enabled once every
 * field holds something; the length rules are checked only when the button is tapped. A completed
 * save closes the view through the same disappear path.
 */
using WOK.Data;
using System;
using WOK.Data.Menu;
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.UI
{
    public class AddReminderView : BaseView
    {

        [Header("Classes")]
        public WOK.Controllers.ReminderController ReminderController;
        public WOK.Models.ReminderModel ReminderModel;

        [Header("UI")]
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private UIInputField titleInputField;
        [SerializeField] private UIInputField noteInputField;
        [SerializeField] private TMP_Text scheduleDateTimeText;
        [SerializeField] private TMP_Text errorIndicatorText;
        [SerializeField] private Button SetReminderButton;

        [Header("Segues")]
        [SerializeField] private UISegue segueToReminderAddedPopupView;

        /// <summary>
        /// True while the popup reached by segueToReminderAddedPopupView is visible.
        /// </summary>
        private bool IsAnyPopupOpen
        {
            get
            {
                return segueToReminderAddedPopupView.targetView.IsVisible;
            }
        }

        /// <summary>
        /// Menu identity of this view, which ViewWillAppear stores in currentMenu.
        /// </summary>
        MenuType StateName
        {
            get
            {
                return MenuType.REMINDER;
            }
        }

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            base.OnMenuChanged += OnMenuChanged;
            ReminderModel.OnSetReminderUpdated += OnSetReminderUpdated;
            ReminderModel.OnSetReminderCompleted += OnSetReminderCompleted;
            titleInputField.OnSetInputFieldText += SetRemiderTitle;
            noteInputField.OnSetInputFieldText += SetReminderNote;
            // Starts disabled; OnSetReminderUpdated turns it on once title, note and schedule are
            // all filled.
            SetReminderButton.interactable = false;
            currentMenu = StateName;
            // Blank fields and the add-mode heading are set first, so they stay unless the
            // controller returns a reminder marked as edited.
            titleInputField.Init("", UIInputField.State.Normal);
            noteInputField.Init("", UIInputField.State.Normal);
            titleText.text = "Add a New Reminder";
            ReminderController.GetReminder(reminder => {
                if(reminder.IsEdited){
                    titleInputField.SetText(reminder.Label, UIInputField.State.Validated, false);
                    noteInputField.Init(reminder.Note, UIInputField.State.Validated);  
                    // NotifyTime is cast to int before being converted to a DateTime for display;
                    // a non-empty schedule label is one of the conditions OnSetReminderUpdated
                    // checks.
                    scheduleDateTimeText.text = Utilities.ConvertIntoDateTime((int)reminder.NotifyTime).ToString();
                    titleText.text = "Edit Reminder";
                }
            });
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            // Each unsubscription mirrors one in ViewWillAppear; leaving one out would add a
            // second copy of that handler on the next appear.
            base.OnMenuChanged -= OnMenuChanged;
            ReminderModel.OnSetReminderUpdated -= OnSetReminderUpdated;
            ReminderModel.OnSetReminderCompleted -= OnSetReminderCompleted;
            titleInputField.OnSetInputFieldText -= SetRemiderTitle;
            noteInputField.OnSetInputFieldText -= SetReminderNote;            
            Reset();
        }

        /// <summary>
        /// Runs the same disappear sequence as a normal exit, so handlers are removed and the form
        /// is cleared before the view is hidden.
        /// </summary>
        void OnSetReminderCompleted(){
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        } 

        /// <summary>
        /// Leaving for another menu ends the reminder session in the controller.
        /// </summary>
        void OnMenuChanged(MenuType menuType)
        {
            ReminderController.EndSetReminder();
        }

        private void SetRemiderTitle(string text)
        {
            // The previous error is cleared first. An empty title only shows a message and leaves
            // the field state unchanged, and text that fails IsValidLable drops back to Normal
            // rather than Error.
            LogErrorMessage(Constant.BLANK);
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_LABEL);
            }
            else
            {
                if (Utilities.IsValidLable(text))
                {
                    titleInputField.SetState(UIInputField.State.Validated);
                }
                else
                {
                    titleInputField.SetState(UIInputField.State.Normal);
                }
            }
            // The text is passed to the controller in every case, including empty or invalid text.
            ReminderController.SetReminderLabel(text);
        }

        private void SetReminderNote(string text)
        {
            LogErrorMessage(Constant.BLANK);
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_NOTE);
            }
            else
            {
                if (Utilities.IsValidNote(text))
                {
                    noteInputField.SetState(UIInputField.State.Validated);
                }
                else
                {
                    noteInputField.SetState(UIInputField.State.Normal);
                }
            }
            ReminderController.SetReminderNote(text);
        }

        /// <summary>
        /// Checks the title before the note and stops at the first failure, so only one error
        /// message and one Error state show at a time.
        /// </summary>
        bool IsAddReminderDataIsValid(){
            if(!titleInputField.IsValidated){
                LogErrorMessage(Constant.CHECK_LABEL_MIN_MAX_LENGTH);
                titleInputField.SetState(UIInputField.State.Error);
                return false;
            }
            if(!noteInputField.IsValidated){
                LogErrorMessage(Constant.CHECK_NOTE_MIN_MAX_LENGTH);
                noteInputField.SetState(UIInputField.State.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The loading overlay is hidden on both outcomes. Success opens the reminder-added popup,
        /// and a failure shows the error text prefixed with an asterisk.
        /// </summary>
        public void SetReminderButtonTapped(){
            if(IsAddReminderDataIsValid()){
                LoadingView.Instance.Show();
                ReminderController.AddReminder(()=> {
                    LoadingView.Instance.Hide();
                    segueToReminderAddedPopupView.Perform();
                }, error => {
                    LoadingView.Instance.Hide();
                    LogErrorMessage("*"+error);    
                });
            }
        }

        /// <summary>
        /// Checks only that the fields are non-empty; the length rules are left to
        /// IsAddReminderDataIsValid at tap time.
        /// </summary>
        public void OnSetReminderUpdated(){
            bool isAvailable = !titleInputField.IsEmptied && !noteInputField.IsEmptied && !string.IsNullOrEmpty(scheduleDateTimeText.text);
            SetReminderButton.interactable = isAvailable;
        }

        /// <summary>
        /// The label shows the picked DateTime as text, while the controller receives a timestamp
        /// from Utilities.ConvertIntoTimeStamp together with the picker's time zone.
        /// </summary>
        public void OpenDateAndTimePicker(){ 
            DateTimePickerPopupView.Instance.ShowAlert((DateTime dateTime, string timezone) => {
                scheduleDateTimeText.text = dateTime.ToString();
                ReminderController.SetRemiderTimer(Utilities.ConvertIntoTimeStamp(dateTime), timezone);
            }); 
        }

        private void LogErrorMessage(string message)
        {
            errorIndicatorText.text = message;
        }

        public void BackButtonTapped()
        {
            segueToEventReminderView.Perform();
        }
        /// <summary>
        /// An empty schedule label here keeps the Set button disabled under OnSetReminderUpdated's
        /// rule until a new date is picked.
        /// </summary>
        void Reset(){
            titleInputField.Reset();
            noteInputField.Reset();
            scheduleDateTimeText.text = string.Empty;
            errorIndicatorText.text = string.Empty;
        }
    }
}
