/*
 * Handles organization brick sending for scene objects, forwarding to the assigned
 * SendOrganizationBrickModel and exposing itself through a static Instance set in Start. Recipient
 * fields, occasion, animation, message and image go to the model through the Set methods and
 * ChoosePingImage, AddToReceiverList and RemoveToReceiverList change receiver state kept there,
 * and IsReceiversExists reads it back. CheckModerateContent and SendBrick take only callbacks and
 * act on the model's state.
 */
using System;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class SendOrganizationBrickController : MonoBehaviour
    {
        /// <summary>
        /// Null until Start runs on this component; with more than one in a scene the last Start
        /// wins.
        /// </summary>
        public static SendOrganizationBrickController Instance;
        public SendOrganizationBrickModel SendOrganizationBrickModel;

        public bool IsReceiversExists => SendOrganizationBrickModel.IsReceiversExists;

        public void Start()
        {
            Instance = this;
        }

        public void CheckModerateContent(Action OnSuccess, Action<string> OnFailed)
        {
            SendOrganizationBrickModel.CheckModerateContent(OnSuccess, OnFailed);
        }

        public void SendBrick(Action OnSuccess, Action<string> OnFailed)
        {
            SendOrganizationBrickModel.SendBrick(OnSuccess, OnFailed);
        }

        /// <summary>
        /// Parameter order is id then callback, the reverse of SendBrickController.InitSendPing,
        /// and id has no default here.
        /// </summary>
        public void InitSendPing(string id, Action OnSuccess)
        {
            SendOrganizationBrickModel.InitSendPing(id, OnSuccess);
        }

        public void SetFirstName(string firstName)
        {
            SendOrganizationBrickModel.SetFirstName(firstName);
        }

        public void SetLastName(string lastName)
        {
            SendOrganizationBrickModel.SetLastName(lastName);
        }

        public void SetEmailAddress(string email)
        {
            SendOrganizationBrickModel.SetEmailAddress(email);
        }

        public void SetOccasion(string occasion)
        {
            SendOrganizationBrickModel.SetOccasion(occasion);
        }

        public void SetAnimation(string animation)
        {
            SendOrganizationBrickModel.SetAnimation(animation);
        }

        public string GetAnimation()
        {
            return SendOrganizationBrickModel.GetAnimation();
        }

        public void SetPersonalMessage(string message)
        {
            SendOrganizationBrickModel.SetPersonalMessage(message);
        }

        public void ChoosePingImage(string type, Action<Sprite> OnChoosePingImage)
        {
            SendOrganizationBrickModel.ChoosePingImage(type, OnChoosePingImage);
        }

        /// <summary>
        /// Takes no receiver argument and can fail, whereas RemoveToReceiverList is given the
        /// ReceiverData directly and reports nothing back.
        /// </summary>
        public void AddToReceiverList(Action OnSuccess, Action<string> OnFailed)
        {
            SendOrganizationBrickModel.AddToReceiverList(OnSuccess, OnFailed);
        }

        public void RemoveToReceiverList(ReceiverData receiverData)
        {
            SendOrganizationBrickModel.RemoveToReceiverList(receiverData);
        }

        /// <summary>
        /// Takes no id despite its name; only a success callback is passed.
        /// </summary>
        public void SetReceiverId(Action OnSuccess)
        {
            SendOrganizationBrickModel.SetReceiverId(OnSuccess);
        }

        public void EndSendPing()
        {
            SendOrganizationBrickModel.EndSendPing();
        }
    }
}
