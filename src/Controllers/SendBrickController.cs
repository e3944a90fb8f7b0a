/*
 * Exposes brick sending to scene objects through a static Instance set in Start, forwarding to the
 * assigned SendBrickModel. The Set methods and ChoosePingImage hand recipient, delivery, occasion,
 * animation, schedule, message and image details to the model, and SendBrick takes only callbacks,
 * so it works from what the model then holds. BricksModel and PurchaseModel are read only through
 * the two properties.
 */
using System;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class SendBrickController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start, so it is null before this component's Start runs, and with several
        /// instances it points at the last one whose Start ran.
        /// </summary>
        public static SendBrickController Instance;
        public SendBrickModel SendBrickModel;
        public BricksModel BricksModel;
        public PurchaseModel PurchaseModel;

        public bool IsOwnedPingAvailable => BricksModel.IsOwnedPingAvailable;

        public SubscriptionStatusData GetSubscriptionStatusData => PurchaseModel.GetSubscriptionStatusData;

        public void Start()
        {
            Instance = this;
        }

        public void CheckModerateContent(Action callback, Action<string> errorCallback)
        {
            SendBrickModel.CheckModerateContent(callback, errorCallback);
        }

        /// <summary>
        /// Unlike CheckModerateContent, success here carries a SendPingInfo.
        /// </summary>
        public void SendBrick(Action<SendPingInfo> callback, Action<string> errorCallback)
        {
            SendBrickModel.SendBrick(callback, errorCallback);
        }

        /// <summary>
        /// Both arguments are optional; a null OnSuccess and the default id go to the model
        /// unchanged.
        /// </summary>
        public void InitSendPing(Action OnSuccess = null, string id = "")
        {
            SendBrickModel.InitSendPing(OnSuccess, id);
        }

        public bool IsFreePing()
        {
            return SendBrickModel.IsFreePing();
        }

        public void SetFirstName(string firstName)
        {
            SendBrickModel.SetFirstName(firstName);
        }

        public void SetLastName(string lastName)
        {
            SendBrickModel.SetLastName(lastName);
        }

        public void SetPhoneNumber(string phoneNumber)
        {
            SendBrickModel.SetPhoneNumber(phoneNumber);
        }

        public void SetEmailAddress(string email)
        {
            SendBrickModel.SetEmailAddress(email);
        }

        public void SetDeliveryBy(string delivery)
        {
            SendBrickModel.SetDeliveryBy(delivery);
        }

        public void SetOccasion(string occasion)
        {
            SendBrickModel.SetOccasion(occasion);
        }

        public void SetAnimation(string animation)
        {
            SendBrickModel.SetAnimation(animation);
        }

        public string GetAnimation()
        {
            return SendBrickModel.GetAnimation();
        }

        /// <summary>
        /// Takes a long dateTime plus a separate timezone string, the same shape as
        /// ReminderController's SetRemiderTimer.
        /// </summary>
        public void SetSchedule(long dateTime, string timezone)
        {
            SendBrickModel.SetSchedule(dateTime, timezone);
        }

        public void SetPersonalMessage(string message)
        {
            SendBrickModel.SetPersonalMessage(message);
        }

        public void SetReceiverId(string id)
        {
            SendBrickModel.SetReceiverId(id);
        }

        public void ChoosePingImage(string type, Action<Sprite> OnChoosePingImage)
        {
            SendBrickModel.ChoosePingImage(type, OnChoosePingImage);
        }

        public void EndSendPing()
        {
            SendBrickModel.EndSendPing();
        }
    }
}
