/*
 * Base gift animation that fulfils IGiftAnimationModel with pass-through behaviour. Init and start
 * invoke their callbacks at once. Complete and skip report through OnCompleted with false and
 * true. Stop and sound updates do nothing until a subclass overrides them.
 */
using UnityEngine;
using WOK.Models;

namespace WOK.Animation
{
    public class GiftAnimations : MonoBehaviour, IGiftAnimationModel
    {
        public System.Action<bool> OnCompleted { get; set; }

        public virtual void InitAnimation(RenderTexture renderTexture, bool isSoundActive, System.Action OnInitialized)
        {
            OnInitialized?.Invoke();
        }

        public virtual void StartAnimation(System.Action OnStarted)
        {
            OnStarted?.Invoke();
        }

        public virtual void CompleteAnimation()
        {
            OnCompleted?.Invoke(false);
        }

        public virtual void SkipAnimation()
        {
            OnCompleted?.Invoke(true);
        }

        public virtual void StopAnimation()
        {

        }

        public virtual void UpdateSoundState(bool isActive)
        {

        }
    }
}
