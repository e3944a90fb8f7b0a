using System;
using TMPro;
using UnityEngine;
using WOK.Data;

namespace WOK.UI
{
    /// <summary>
    /// A ping in one of the user's lists (owned, gifted, received). Its buttons, wired to the tap
    /// methods, raise the ping's ids: send an owned one, view or open a received one.
    /// </summary>
    public class UIPingCell : UIListCell
    {
        [SerializeField] TMP_Text codeText;
        [SerializeField] TMP_Text occasionText;
        [SerializeField] TMP_Text senderNameText;
        [SerializeField] TMP_Text receiverNameText;
        /// <summary>Only a ping not on the wall yet can be opened.</summary>
        [SerializeField] GameObject openButton;

        public event Action<string> OnSendPing;
        public event Action<string> OnOpenPing;
        /// <summary>Id, code, label id and organisation id (both empty for a personal ping).</summary>
        public event Action<string, string, string, string> OnViewPing;

        Brick ping;

        public override void Populate(object item)
        {
            ping = (Brick)item;
            codeText.text = "#" + ping.Code;
            occasionText.text = ping.Occasion;
            senderNameText.text = ping.SenderName;
            receiverNameText.text = ping.ReceiverName;
            if (openButton != null)
            {
                openButton.SetActive(ping.Status != (int)BrickData.BrickStatus.COMPLETED);
            }
        }

        public void SendButtonTapped()
        {
            OnSendPing?.Invoke(ping.Id);
        }

        public void OpenButtonTapped()
        {
            OnOpenPing?.Invoke(ping.Id);
        }

        public void ViewButtonTapped()
        {
            OnViewPing?.Invoke(ping.Id, ping.Code, ping.LabelId, ping.OrganizationId);
        }
    }
}
