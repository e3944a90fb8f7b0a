using System;
using System.Collections.Generic;
using UnityEngine;

namespace WOK.Models
{
    /// <summary>
    /// Plays one gift animation at a time: the prefab whose tag is the animation's name is
    /// instantiated, rendered into renderTexture (the texture the animation view shows) and
    /// started; its completion is passed on.
    /// </summary>
    public class GiftAnimationsModel : MonoBehaviour, IModel
    {
        public List<GameObject> AnimationPrefabs = new List<GameObject>();
        public RenderTexture renderTexture;

        GameObject animationObject;
        IGiftAnimationModel currentAnimation;

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        public void ShowAnimation(string animationName, bool isSoundActive, Action<bool> OnCompleted)
        {
            DestroyAnimation();

            GameObject prefab = AnimationPrefabs.Find(x => x.CompareTag(animationName));
            if (prefab == null)
            {
                // Nothing to play ("no_animation" is the kind with none): the caller goes on as
                // after a skip.
                if (animationName != "no_animation")
                {
                    Debug.LogError("No gift animation " + animationName);
                }
                OnCompleted?.Invoke(true);
                return;
            }

            animationObject = Instantiate(prefab, transform);
            currentAnimation = animationObject.GetComponent<IGiftAnimationModel>();
            currentAnimation.OnCompleted = OnCompleted;
            currentAnimation.InitAnimation(renderTexture, isSoundActive, () => currentAnimation.StartAnimation(null));
        }

        public void DestroyAnimation()
        {
            if (animationObject == null)
            {
                return;
            }
            currentAnimation.StopAnimation();
            Destroy(animationObject);
            animationObject = null;
            currentAnimation = null;
        }

        public void SkipGiftAnimation()
        {
            currentAnimation?.SkipAnimation();
        }

        public void StopGiftAnimation()
        {
            currentAnimation?.StopAnimation();
        }

        public void UpdateSoundState(bool isActive)
        {
            currentAnimation?.UpdateSoundState(isActive);
        }
    }
}
