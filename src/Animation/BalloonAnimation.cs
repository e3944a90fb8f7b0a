/*
 * Plays a timed gift reveal: a box drops, bounces and opens, a balloon cluster appears and its
 * balloons spin endlessly, then a text object moves in, all seen by a camera that renders into the
 * supplied RenderTexture. InitAnimation records the starting transforms and active flag, and
 * DisplayAnimation puts them back before it builds a new DOTween sequence, so every StartAnimation
 * replays from the same pose. One sequence of intervals, tweens and callbacks drives the run, and
 * its last callback calls CompleteAnimation. InitAnimation must run before StartAnimation, because
 * the restore step reads the values it saves.
 */
namespace WOK.Animation {
    using DG.Tweening;
    using UnityEngine;

    using System.Collections.Generic;

    public class BalloonAnimation : GiftAnimations {
        #region  Object Variables
        public GameObject giftBox;
        public Animator boxAnimator;
        /// <summary>
        /// Local Y the box lands on. The bounce in DisplayAnimation rises 0.5 above it and then
        /// settles back.
        /// </summary>
        public float yPlatfom;
        public Camera camera;
        public GameObject cameraObject;
        public GameObject balloonObject;
        public List<GameObject> balloonsObject;
        public ParticleSystem balloonParticles;
        public GameObject balloonTxtObject;
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;
        #endregion
        #region Animation Variables
        public Ease easyTypeAnim = Ease.Linear;
        /// <summary>
        /// Timeline of the current run. It is killed before a new one is built, so a replay does
        /// not leave an older timeline running.
        /// </summary>
        private Sequence giftboxSequence;
        private Vector3 giftBoxStartPos;
        private Vector3 giftStartPos;
        private Vector3 giftStartScale, cameraStartPos, txtStartPos, txtStartScale;
        private bool giftStartActive;
        /// <summary>
        /// The endless balloon spin loops of the current run; StopAllAnimation kills them and
        /// empties the list.
        /// </summary>
        public List<Tween> balloonObjectTween = new List<Tween>();
        #endregion

        #region ------API Functions

        /// <summary>
        /// This function is responsible to initialize the animation.
        /// </summary>
        /// <param name="renderTexture"></param>
        /// <param name="isSoundActive"></param>
        /// <param name="OnInitialized"></param>
        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, System.Action OnInitialized) {
            // Snapshot restored by DisplayAnimation on every run. Without it the Vector3 fields
            // stay zero, and a restore would put the balloon at scale zero.
            giftBoxStartPos = giftBox.transform.localPosition;
            giftStartPos = balloonObject.transform.localPosition;
            giftStartScale = balloonObject.transform.localScale;
            giftStartActive = balloonObject.activeSelf;
            cameraStartPos = cameraObject.transform.localPosition;
            txtStartPos = balloonTxtObject.transform.localPosition;
            txtStartScale = balloonTxtObject.transform.localScale;
            camera.targetTexture = renderTexture;
            // Each call doubles the background's X scale again, so a second InitAnimation on the
            // same object makes it four times its original width.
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
            // Passing false marks a natural finish. SkipAnimation passes true instead.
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
        /// Teardown shared by Skip, Stop and each replay. It kills the timeline and every stored
        /// spin loop, then clears the list so the next run starts with no entries.
        /// </summary>
        private void StopAllAnimation() {
            giftboxSequence?.Kill();
            animationAudioSource.Stop();
            boxAnimator.SetTrigger("resetBox");

            balloonParticles.Stop();
            balloonParticles.Clear();
            balloonObjectTween.ForEach(x => x.Kill());
            balloonObjectTween.Clear();
        }
        #endregion

        #region Animation Functions
        /// <summary>
        /// This function is responsible to display the animation.
        /// </summary>
        private void DisplayAnimation() {
            StopAllAnimation();
            // Killed tweens leave objects wherever they stopped, so the saved pose is reapplied
            // here before the timeline is rebuilt.
            giftBox.transform.localPosition = giftBoxStartPos;
            balloonObject.transform.localPosition = giftStartPos;
            balloonObject.transform.localScale = giftStartScale;
            balloonObject.SetActive(giftStartActive);
            cameraObject.transform.localPosition = cameraStartPos;
            balloonTxtObject.transform.localPosition = txtStartPos;
            balloonTxtObject.transform.localScale = txtStartScale;
            boxAnimator.SetTrigger("resetBox");
            giftboxSequence?.Kill();
            giftboxSequence = DOTween.Sequence();
            // Timeline in seconds from start: the sound plays at 0.2. The box drops until 1.2,
            // bounces up until 1.4 and comes back down at 1.6, when the open trigger fires.
            giftboxSequence.AppendInterval(0.2f).AppendCallback(() => {
                animationAudioSource.PlayOneShot(animationAudioClip);
            });
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 1f).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom + 0.5f, 0.2f).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 0.2f).SetEase(easyTypeAnim));
            giftboxSequence.AppendCallback(() => {
                boxAnimator.SetTrigger("boxOpen");
            });
            // After the 3.5 s wait the balloon and particles appear at 5.1 s. The camera then
            // moves to world Z 0 from 5.6 to 6.6 s.
            giftboxSequence.AppendInterval(3.5f);
            giftboxSequence.AppendCallback(() => {
                balloonObject.SetActive(true);
                balloonParticles.Play();
            });
            giftboxSequence.AppendInterval(0.5f);
            giftboxSequence.Append(cameraObject.transform.DOMoveZ(0, 1f));

            giftboxSequence.AppendInterval(4);
            giftboxSequence.AppendCallback(() => {
                // At 10.6 s each balloon gets its period from the int overload Random.Range(3, 6),
                // which excludes its maximum, so a turn takes 3, 4 or 5 s. It also gets a random
                // start yaw of 0 to 89 degrees. Incremental looping adds another -360 degrees each
                // cycle, which gives an endless spin.
                for (int i = 0; i < balloonsObject.Count; i++) {
                    float rotationDuration = Random.Range(3, 6);
                    balloonsObject[i].transform.localEulerAngles = new Vector3(0, Random.Range(0, 90), 0);
                    Tween tween = balloonsObject[i].transform.DORotate(new Vector3(0, -360, 0), rotationDuration, RotateMode.FastBeyond360)
                    .SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
                    balloonObjectTween.Add(tween);
                }
                // These two tweens are not appended to the sequence, so they play during the
                // following 2 s interval instead of delaying it.
                balloonObject.transform.DOScale(Vector3.one * 0.55f, 1f);
                balloonObject.transform.DOLocalMoveY(-1.75f, 1f);

            });
            giftboxSequence.AppendInterval(2);
            // From 12.6 to 14.6 s the text moves to world Z 4.2, and its scale reaches 0.5 within
            // the first 0.2 s. The run completes 2 s later, at 16.6 s.
            giftboxSequence.Append(balloonTxtObject.transform.DOMoveZ(4.2f, 2));
            giftboxSequence.Join(balloonTxtObject.transform.DOScale(Vector3.one * 0.5f, 0.2f));
            giftboxSequence.AppendInterval(2f);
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
            // Muting rather than stopping lets the timeline's PlayOneShot still run, just without
            // sound.
            animationAudioSource.mute = !isActive;
        }
    }
}
