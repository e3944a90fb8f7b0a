/*
 * Plays a timed gift reveal: a box drops and opens, particles burst, the camera moves in, and a
 * text object pops up and then pulses with a glowing sprite, all rendered into the supplied
 * RenderTexture. InitAnimation saves the starting pose, and DisplayAnimation restores it before
 * building a new DOTween sequence, so each StartAnimation replays the same way. The sequence's
 * last callback calls CompleteAnimation. The two pulse loops are started by the sequence but run
 * on their own, so they are held in fields for StopAllAnimation to kill.
 */
namespace WOK.Animation {
    using DG.Tweening;
    using UnityEngine;


    public class BallsAnimation : GiftAnimations {
        #region  Object Variables
        public Camera camera;
        public GameObject giftBox;
        public GameObject cameraObject;
        public ParticleSystem particleObject;
        public Animator boxAnimator;
        /// <summary>
        /// Local Y the box lands on. The bounce rises 0.5 above it and then settles back.
        /// </summary>
        public float yPlatfom;
        public GameObject youAreBestTxtObject;
        public SpriteRenderer youAreBestGlowSprite;
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;
        #endregion
        #region Animation Variables
        public Ease easyTypeAnim = Ease.Linear;
        private Sequence giftboxSequence;
        private Vector3 giftBoxStartPos;
        private Vector3 txtStartScale, cameraStartPos;
        private bool txtStartActive;
        /// <summary>
        /// Endless yoyo loops that outlive the sequence. They are kept here so a teardown can reach
        /// them.
        /// </summary>
        private Tween scaleTween;
        private Tween fadeTween;

        #endregion

        #region ------API Functions

        /// <summary>
        /// This function is responsible to initialize the animation.
        /// </summary>
        /// <param name="renderTexture"></param>
        /// <param name="isSoundActive"></param>
        /// <param name="OnInitialized"></param>
        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, System.Action OnInitialized) {
            // Snapshot that DisplayAnimation reapplies, so InitAnimation must come before
            // StartAnimation.
            giftBoxStartPos = giftBox.transform.localPosition;
            txtStartScale = youAreBestTxtObject.transform.localScale;
            txtStartActive = youAreBestTxtObject.activeSelf;
            cameraStartPos = cameraObject.transform.localPosition;
            camera.targetTexture = renderTexture;
            // Each call doubles the background's X scale again. Calling it twice gives four times
            // the original width.
            Transform backgrounds = transform.Find("Background_Mesh");
            backgrounds.localScale = new Vector3(backgrounds.localScale.x * 2f, backgrounds.localScale.y, backgrounds.localScale.z);
            UpdateSoundState(isSoundActive);
            OnInitialized?.Invoke();
        }

        /// <summary>
        /// This function is responsible to start the animation.
        /// </summary>
        /// <param name="OnStarted"></param>
        public override void StartAnimation(System.Action OnStarted) {
            DisplayAnimation();
            OnStarted?.Invoke();
        }

        /// <summary>
        /// This function is responsible to complete the animation.
        /// </summary>
        public override void CompleteAnimation() {
            // Passing false marks a natural finish. SkipAnimation passes true.
            OnCompleted?.Invoke(false);
        }

        /// <summary>
        /// This function is responsible to skip the animation.
        /// </summary>
        public override void SkipAnimation() {
            StopAllAnimation();
            OnCompleted?.Invoke(true);
        }

        /// <summary>
        /// This function is responsible to stop the animation.
        /// </summary>
        public override void StopAnimation() {
            StopAllAnimation();
        }

        /// <summary>
        /// Teardown for Skip, Stop and each replay. Killing both pulse loops stops an earlier run
        /// from still changing the text scale or glow alpha after a restart.
        /// </summary>
        private void StopAllAnimation() {
            giftboxSequence?.Kill();
            animationAudioSource.Stop();
            boxAnimator.SetTrigger("resetBox");
            particleObject.Stop();
            particleObject.Clear();
            scaleTween.Kill();
            fadeTween.Kill();
        }
        #endregion

        #region Animation Functions
        /// <summary>
        /// This function is responsible to display the animation.
        /// </summary>
        private void DisplayAnimation() {
            StopAllAnimation();
            // Killed tweens leave objects mid-motion, so the saved pose is reapplied before
            // rebuilding.
            giftBox.transform.localPosition = giftBoxStartPos;
            youAreBestTxtObject.transform.localScale = txtStartScale;
            youAreBestTxtObject.SetActive(txtStartActive);
            cameraObject.transform.localPosition = cameraStartPos;
            boxAnimator.SetTrigger("resetBox");
            giftboxSequence?.Kill();
            giftboxSequence = DOTween.Sequence();
            // Timeline in seconds: the sound plays at 0.2. The box drops until 1.2, bounces until
            // 1.6 and then opens. Text and particles appear at 5.1, and the camera moves to world
            // Z 0 from 6.1 to 7.1.
            giftboxSequence.AppendInterval(0.2f).AppendCallback(() => {
                animationAudioSource.PlayOneShot(animationAudioClip);
            });
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 1f).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom + 0.5f, 0.2f).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 0.2f).SetEase(easyTypeAnim));
            giftboxSequence.AppendCallback(() => {
                boxAnimator.SetTrigger("boxOpen");
            });
            giftboxSequence.AppendInterval(3.5f);
            giftboxSequence.AppendCallback(() => {
                youAreBestTxtObject.SetActive(true);
                particleObject.Play();
            });
            giftboxSequence.AppendInterval(1f);
            giftboxSequence.Append(cameraObject.transform.DOMoveZ(0, 1f));

            giftboxSequence.AppendInterval(2);
            // At 9.1 s the text grows to scale 1 over 0.75 s. OutBack overshoots slightly before
            // settling, and the pop ends at 9.85 s.
            giftboxSequence.Append(youAreBestTxtObject.transform.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBack));
            giftboxSequence.AppendCallback(() => {
                // The text scale swings between 1 and 1.5, taking 1.5 s each way. The glow fade
                // waits 1.5 s, then swings alpha between its current value and 0.5.
                scaleTween = youAreBestTxtObject.transform.DOScale(1.5f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                fadeTween = youAreBestGlowSprite.DOFade(0.5f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetDelay(1.5f);
            });

            // The pulse keeps looping after completion; it only ends through Skip, Stop or a
            // restart.
            giftboxSequence.AppendInterval(5f);
            // Fires at about 14.85 s after StartAnimation.
            giftboxSequence.AppendCallback(() => {
                CompleteAnimation();
            });




        }
        #endregion

        /// <summary>
        /// This function is update the animation audio.
        /// </summary>
        /// <param name="isActive"></param>
        public override void UpdateSoundState(bool isActive) {
            // Mutes instead of stopping, so the timeline's PlayOneShot still runs, just without
            // sound.
            animationAudioSource.mute = !isActive;
        }
    }
}
