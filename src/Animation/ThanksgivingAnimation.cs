/*
 * Plays a Thanksgiving gift reveal into a supplied RenderTexture. Leaf and pine cone particles
 * start at once, the box drops, bounces and opens, then the text appears, rises and scales while
 * the camera moves in, and completion is reported. InitAnimation records the box, text and camera
 * states and must run before StartAnimation, whose DisplayAnimation restores them. SkipAnimation
 * and StopAnimation share StopAllAnimation, which kills the sequence, stops audio and both
 * particle systems, and resets the box animator.
 */
using DG.Tweening;
using UnityEngine;

namespace WOK.Animation
{
    public class ThanksgivingAnimation : GiftAnimations
    {
        public Camera camera;
        public GameObject giftBox;
        public GameObject cameraObject;
        public Animator boxAnimator;
        /// <summary>
        /// Local Y where the box lands; the bounce goes 0.5 above it.
        /// </summary>
        public float yPlatfom;
        public GameObject thanksGivingTxtObject;
        public ParticleSystem fallingLeavesParticle;
        public ParticleSystem pineConeParticle;
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;

        /// <summary>
        /// The running timeline, killed before a new one is built or on stop.
        /// </summary>
        private Sequence giftboxSequence;
        private Vector3 giftBoxStartPos;
        private Vector3 txtStartPos, txtStartScale, cameraStartPos;
        private bool txtStartActive;
        public Ease easyTypeAnim = Ease.Linear;

        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, System.Action OnInitialized)
        {
            giftBoxStartPos = giftBox.transform.localPosition;
            txtStartPos = thanksGivingTxtObject.transform.localPosition;
            txtStartScale = thanksGivingTxtObject.transform.localScale;
            txtStartActive = thanksGivingTxtObject.activeSelf;
            cameraStartPos = cameraObject.transform.localPosition;
            // Output goes to the caller's texture instead of the screen.
            camera.targetTexture = renderTexture;
            Transform t = transform.Find("Background_Mesh");
            // Each call doubles the mesh width again, so two calls give four times the original.
            t.localScale = new Vector3(t.localScale.x * 2, t.localScale.y, t.localScale.z);
            // Applies mute before any clip plays.
            UpdateSoundState(isSoundActive);
            OnInitialized?.Invoke();
        }

        public override void StartAnimation(System.Action OnStarted)
        {
            DisplayAnimation();
            OnStarted?.Invoke();
        }

        public override void CompleteAnimation()
        {
            OnCompleted?.Invoke(false);
        }

        public override void SkipAnimation()
        {
            StopAllAnimation();
            OnCompleted?.Invoke(true);
        }

        public override void StopAnimation()
        {
            StopAllAnimation();
        }

        void StopAllAnimation()
        {
            if (giftboxSequence != null)
                giftboxSequence.Kill();

            animationAudioSource.Stop();

            boxAnimator.SetTrigger("resetBox");
            fallingLeavesParticle.Stop(true);
            pineConeParticle.Stop(true);
            fallingLeavesParticle.Clear(true);
            // Clearing both systems removes already emitted leaves and cones so the scene is empty
            // after a stop.
            pineConeParticle.Clear(true);
        }

        void DisplayAnimation()
        {
            // Particles start immediately, during the 1 s wait that comes before the sound.
            DefaultParticles();
            giftBox.transform.localPosition = giftBoxStartPos;
            thanksGivingTxtObject.transform.localPosition = txtStartPos;
            thanksGivingTxtObject.transform.localScale = txtStartScale;
            thanksGivingTxtObject.SetActive(txtStartActive);
            cameraObject.transform.localPosition = cameraStartPos;
            boxAnimator.SetTrigger("resetBox");
            if (giftboxSequence != null)
                giftboxSequence.Kill();

            giftboxSequence = DOTween.Sequence();
            // Timeline: 1 s wait, sound, drop 1–2 s, bounce 2–2.4 s and box opens at 2.4 s. The
            // text appears at 5.9 s and animates until 7.9 s, and completion comes at 10.9 s.
            giftboxSequence
                .AppendInterval(1f)
                .AppendCallback(() =>
                {
                    animationAudioSource.PlayOneShot(animationAudioClip);
                })
                .Append(giftBox.transform.DOLocalMoveY(yPlatfom, 1).SetEase(easyTypeAnim))
                .Append(giftBox.transform.DOLocalMoveY(yPlatfom + 0.5f, 0.2f).SetEase(easyTypeAnim))
                .Append(giftBox.transform.DOLocalMoveY(yPlatfom, 0.2f).SetEase(easyTypeAnim))
                .AppendCallback(() =>
                {
                    boxAnimator.SetTrigger("boxOpen");
                })
                .AppendInterval(3.5f)
                .AppendCallback(() =>
                {
                    thanksGivingTxtObject.SetActive(true);
                })
                .Append(thanksGivingTxtObject.transform.DOLocalMoveY(1, 2))
                .Join(thanksGivingTxtObject.transform.DOScale(Vector3.one * 0.6f, 2))
                .Join(cameraObject.transform.DOMoveZ(0f, 2))
                .AppendInterval(3f)
                .AppendCallback(() =>
                {
                    // Reports a normal end (false) 3 s after the text settles; the particles keep
                    // emitting until stopped.
                    CompleteAnimation();
                });
        }

        void DefaultParticles()
        {
            fallingLeavesParticle.Play(true);
            pineConeParticle.Play(true);
        }

        public override void UpdateSoundState(bool isActive)
        {
            // Mute leaves playback running, so unmuting restores any clip already in progress.
            animationAudioSource.mute = !isActive;
        }
    }
}
