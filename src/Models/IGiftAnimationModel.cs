using System;
using UnityEngine;

namespace WOK.Models
{
    /// <summary>
    /// A gift animation scene as GiftAnimationsModel drives it: init with the texture it renders
    /// into, start, then completion (true when skipped) through OnCompleted.
    /// </summary>
    public interface IGiftAnimationModel
    {
        Action<bool> OnCompleted { get; set; }
        void InitAnimation(RenderTexture renderTexture, bool isSoundActive, Action OnInitialized);
        void StartAnimation(Action OnStarted);
        void CompleteAnimation();
        void SkipAnimation();
        void StopAnimation();
        void UpdateSoundState(bool isActive);
    }
}
