using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UIToolkit.UI;
using UnityEngine;

namespace WOK.UI
{
    /// <summary>
    /// Popup to pick a date, a time and a time zone. Confirm answers the caller with the picked
    /// time in the device's local time and the zone id; Cancel closes it unanswered.
    /// </summary>
    public class DateTimePickerPopupView : UIView
    {
        public static DateTimePickerPopupView Instance;

        const string Format = "yyyy-MM-dd HH:mm";

        [SerializeField] TMP_InputField dateInputField;
        [SerializeField] TMP_InputField timeInputField;
        [SerializeField] TMP_Dropdown timeZoneDropdown;
        [SerializeField] TMP_Text errorText;

        Action<DateTime, string> callback;
        List<string> zoneIds;

        public override void Awake()
        {
            base.Awake();
            Instance = this;
            Hide();
        }

        /// <summary>Opens on the next hour in the device's zone.</summary>
        public void ShowAlert(Action<DateTime, string> callback)
        {
            this.callback = callback;
            if (zoneIds == null)
            {
                zoneIds = TimeZoneInfo.GetSystemTimeZones().Select(zone => zone.Id).ToList();
                if (!zoneIds.Contains(TimeZoneInfo.Local.Id))
                {
                    zoneIds.Insert(0, TimeZoneInfo.Local.Id);
                }
                timeZoneDropdown.ClearOptions();
                timeZoneDropdown.AddOptions(zoneIds.Select(id => new TMP_Dropdown.OptionData(id)).ToList());
            }
            timeZoneDropdown.value = zoneIds.IndexOf(TimeZoneInfo.Local.Id);
            string[] next = DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH':00'", CultureInfo.InvariantCulture).Split(' ');
            dateInputField.text = next[0];
            timeInputField.text = next[1];
            errorText.text = string.Empty;
            ViewWillAppear();
            SetVisible(true);
            ViewAppeared();
        }

        public void ConfirmButtonTapped()
        {
            string zoneId = zoneIds[timeZoneDropdown.value];
            TimeZoneInfo zone = TimeZoneInfo.FindSystemTimeZoneById(zoneId);
            if (!DateTime.TryParseExact(dateInputField.text.Trim() + " " + timeInputField.text.Trim(), Format,
                CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime picked) || zone.IsInvalidTime(picked))
            {
                errorText.text = "Enter the date as YYYY-MM-DD and the time as HH:MM.";
                return;
            }
            Action<DateTime, string> answer = callback;
            Hide();
            // The time picked in the zone, as the device's local time the caller stamps.
            answer?.Invoke(TimeZoneInfo.ConvertTime(picked, zone, TimeZoneInfo.Local), zoneId);
        }

        public void CancelButtonTapped()
        {
            Hide();
        }

        void Hide()
        {
            callback = null;
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }
    }
}
