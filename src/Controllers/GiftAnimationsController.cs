/*
 * Lets scene objects play and control gift animations by forwarding each request to the assigned
 * GiftAnimationsModel.
 */
using System;
using UnityEngine;
using WOK.Models;

namespace WOK.Controllers
{
    public class GiftAnimationsController : MonoBehaviour
    {
        public GiftAnimationsModel GiftAnimationsModel;

        /// <summary>
        /// The outcome arrives later through OnCompleted's bool rather than a return value; the
        /// name goes to the model unchanged.
        /// </summary>
        public void ShowAnimation(string animatioName, bool isSoundActive, Action<bool> OnCompleted)
        {
            GiftAnimationsModel.ShowAnimation(animatioName, isSoundActive, OnCompleted);
        }

        public void DestroyAnimation()
        {
            GiftAnimationsModel.DestroyAnimation();
        }

        public void SkipGiftAnimation()
        {
            GiftAnimationsModel.SkipGiftAnimation();
        }

        public void StopGiftAnimation()
        {
            GiftAnimationsModel.StopGiftAnimation();
        }

        public void UpdateSoundState(bool isActive)
        {
            GiftAnimationsModel.UpdateSoundState(isActive);
        }
    }
}
