/*
 * Shows one BusinessData from the list, with the distance rounded to one decimal, and raises its
 * Id and LabelId when its button is tapped.
 */
using System;
using TMPro;
using UnityEngine;
using WOK.Data;

namespace WOK.UI
{
    /// <summary>
    /// A nearby business; its button, wired to BusinessButtonTapped, raises its id and label id.
    /// </summary>
    public class UIBusinessDetailsCell : UIListCell
    {
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text addressText;
        [SerializeField] TMP_Text distanceText;

        public event Action<string, string> OnBusinessButtonTapped;

        BusinessData business;

        public override void Populate(object item)
        {
            business = (BusinessData)item;
            nameText.text = business.Name;
            addressText.text = business.Address;
            // The "0.0" format rounds to one decimal, so 2.36 shows as 2.4 km; the decimal
            // separator follows the current culture.
            distanceText.text = business.Distance.ToString("0.0") + " km";
        }

        public void BusinessButtonTapped()
        {
            // Raises the ids of the last populated business, so a reused cell reports its current
            // item.
            OnBusinessButtonTapped?.Invoke(business.Id, business.LabelId);
        }
    }
}
