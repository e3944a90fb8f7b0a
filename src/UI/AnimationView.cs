/*
 * Full-screen gift animation overlay, reached through the static Instance. ShowAnimation stores
 * the completion delegate, wires the sound toggle to the controller, starts the animation and
 * makes the view visible. When the controller reports the end, the delegate is invoked after a
 * pause. Hide fades the image out, tears the animation down, unhooks the toggle and clears the
 * delegate.
 */
using DG.Tweening;

namespace WOK.UI
{
    using UIToolkit.UI;
    using Controllers;
    using UnityEngine.UI;

    public class AnimationView : UIView
    {
        public delegate void CompleteAnimationDelegate();

        public static AnimationView Instance;
        public GiftAnimationsController GiftAnimationsController;
        public RawImage giftRawImage;
        public CompleteAnimationDelegate completeAnimationDelegate;
        public Button buttonSkip;
        public UIAnimationSoundToggle soundToggle;

        Sequence sequence;

        public override void Awake()
        {
            // Instance is whichever AnimationView woke last; the view then hides itself through
            // the full disappear sequence.
            Instance = this;
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }

        public void ShowAnimation(string animationName, CompleteAnimationDelegate completeAnimationDelegate)
        {
            this.completeAnimationDelegate = completeAnimationDelegate;
            Clean();
            soundToggle.Init(true);
            // Each call adds this handler again, and each Hide removes one copy.
            soundToggle.OnToggleChanged += OnToggleChanged;
            giftRawImage.DOFade(1f, 0.1f).SetEase(Ease.Linear);
            buttonSkip.gameObject.SetActive(true);
            soundToggle.gameObject.SetActive(true);
            GiftAnimationsController.ShowAnimation(animationName, soundToggle.IsOn, (isForcefullyCompleted) => {
                buttonSkip.gameObject.SetActive(false);
                soundToggle.gameObject.SetActive(false);

                // When the controller reports a forced end, the delegate runs at once; otherwise
                // it runs after 2 s.
                var delay = isForcefullyCompleted == true ? 0f : 2f;
                sequence = DOTween.Sequence();
                sequence.AppendInterval(delay).OnComplete(() => {
                    // This checks the captured parameter, not the field, so clearing the field in
                    // Hide does not cancel it; only killing sequence does.
                    if (completeAnimationDelegate != null)
                    {
                        completeAnimationDelegate?.Invoke();        
                    }
                });
            });


            ViewWillAppear();
            SetVisible(true);
            ViewAppeared();
        }

        public void Hide(float delay = 0f)
        {
            // Killing the pending sequence without completing it drops a delegate call from
            // ShowAnimation that has not fired yet.
            if (sequence != null)
            {
                sequence.Kill();
            }

            sequence = DOTween.Sequence();
            // With the default delay of 0 the fade is instant, and the teardown callback follows
            // at once.
            sequence.Append(giftRawImage.DOFade(0f, delay).SetEase(Ease.Linear));
            sequence.AppendCallback(() => {
                StopGiftAnimation();
                GiftAnimationsController.DestroyAnimation();

                soundToggle.OnToggleChanged  -= OnToggleChanged;

                ViewWillDissappear();
                SetVisible(false);
                ViewDisappeared();
                
                completeAnimationDelegate = null;
            });
        }

        void Clean()
        {

        }

        public void SkipGiftAnimation()
        {
            GiftAnimationsController.SkipGiftAnimation();
        }

        public void StopGiftAnimation()
        {
            GiftAnimationsController.StopGiftAnimation();   
        }

        void OnToggleChanged(bool isActive)
        {
           GiftAnimationsController.UpdateSoundState(isActive);
        } 
    }
}
