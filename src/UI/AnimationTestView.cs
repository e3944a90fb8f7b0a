/*
 * Plays a fixed "christmas" gift animation, slides a text object into place, and then shows a
 * prototype button. Tapping that button runs a fade, move and shrink sequence on the text. The
 * sequence field holds the latest DOTween sequence so that Hide can kill it before the controller
 * destroys the animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WOK.UI
{
    using DG.Tweening;
    using System;
    using Controllers;

    public class AnimationTestView : MonoBehaviour
    {
        public GiftAnimationsController GiftAnimationsController;
        public GameObject animationTxtObject;
        public RawImage giftRawImage;

        Sequence sequence;

        public Button buttonPrototype;
        public Button buttonSkip;

        public void Start()
        {
            ShowAnimation("christmas");
        }

        public void ShowAnimation(string animationName)
        {
            Clean();
            buttonSkip.gameObject.SetActive(true);
            // A zero-length tween places the text at Y 1500 at once, ready to slide down to 650
            // when the animation callback arrives.
            animationTxtObject.transform.DOLocalMoveY(1500f, 0f);

            GiftAnimationsController.ShowAnimation(animationName, true, (a) => {
                sequence = DOTween.Sequence();
                sequence.Append(animationTxtObject.transform.DOLocalMoveY(650f, 0.5f).SetEase(Ease.Linear)).OnComplete(() => {
                    buttonPrototype.gameObject.SetActive(true);
                });
            });
        }

        /// <summary>
        /// Timeline: a 2 s wait, a 0.5 s fade of the gift image, a 1 s wait, then a 1 s move to
        /// (200, -80) running alongside a 1 s scale to a quarter, about 4.5 s in all. The move and
        /// scale are started from a callback, so killing sequence after that point does not stop
        /// them. OnSuccess runs when the scale ends and may be null.
        /// </summary>
        public void BrickAnimation(Action OnSuccess)
        {
            buttonPrototype.gameObject.SetActive(false);

            sequence = DOTween.Sequence();
            sequence.AppendInterval(2f);
            sequence.Append(giftRawImage.DOFade(0f, 0.5f).SetEase(Ease.Linear));
            sequence.AppendInterval(1f);
            sequence.AppendCallback(() => {
                animationTxtObject.transform.DOLocalMove(new Vector3(200f, -80f), 1f).SetEase(Ease.Linear);
                animationTxtObject.transform.DOScale(Vector3.one * 0.25f, 1f).SetEase(Ease.Linear).OnComplete(() => {
                    animationTxtObject.SetActive(false);
                    OnSuccess?.Invoke();
                });
            });
        }

        public void Hide(Action OnAnimationFinished = null)
        {
            if (sequence != null)
            {
                sequence.Kill();
            }
            GiftAnimationsController.DestroyAnimation();
        }

        void Clean()
        {
            buttonPrototype.gameObject.SetActive(false);
        }

        // Buttons call
        public void ButtonTapped(Button button)
        {
            BrickAnimation(null);
        }

        public void SkipGiftAnimation()
        {
            GiftAnimationsController.SkipGiftAnimation();
            buttonSkip.gameObject.SetActive(false);
        }
    }
}
