/*
 * Plays a timed gift reveal: a box drops and opens, and a gift object appears, grows and starts
 * spinning. Five surrounding objects then fly to set spots around it while a coroutine orbits
 * them, and finally text pops in and pulses. Two DOTween sequences run back to back: the main one
 * ends by building AroundObjectSequence, and that second sequence carries the CompleteAnimation
 * callback. InitAnimation saves the starting pose, including per-object lists for the surrounding
 * objects, and DisplayAnimation restores it so each StartAnimation replays from the same state.
 * StopAllAnimation ends both sequences, the coroutine and the loops, and SkipAnimation and each
 * replay rely on it.
 */
namespace WOK.Animation {
    using DG.Tweening;
    using UnityEngine;

    using System.Collections.Generic;
    using System.Collections;

    public class BirthdayAnimation : GiftAnimations {
        #region  Object Variables
        public Camera camera;
        public GameObject giftBox;
        public GameObject giftObject;
        /// <summary>
        /// Must hold at least five objects, because AroundObjectSequence and RotateAround index 0
        /// to 4 directly.
        /// </summary>
        public List<GameObject> giftAroundObject;
        public GameObject cameraObject;
        public GameObject birthdayTxtObject;
        public SpriteRenderer birthdayGlowSprite;
        public ParticleSystem particleObject;
        public Animator boxAnimator;
        public float yPlatfom;
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;
        #endregion

        #region Animation Variables
        public Ease easyTypeAnim = Ease.Linear;
        private Sequence giftboxSequence;
        /// <summary>
        /// Second timeline, created at the end of the main one. It holds the completion callback.
        /// </summary>
        private Sequence giftboxAroundSequence;
        private Vector3 giftBoxStartPos;
        private Vector3 giftStartPos;
        private Vector3 giftStartScale, cameraStartPos, txtStartScale;
        private Quaternion giftStartRotation;
        private bool giftStartActive, txtStartActive;
        /// <summary>
        /// Indexed in parallel with giftAroundObject and filled in InitAnimation.
        /// </summary>
        private List<Vector3> aroundStartPos;
        private List<bool> aroundStartActive;
        /// <summary>
        /// Endless spin of giftObject, started after it finishes growing.
        /// </summary>
        Tween cakeTween;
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
            giftBoxStartPos = giftBox.transform.localPosition;
            giftStartPos = giftObject.transform.localPosition;
            giftStartScale = giftObject.transform.localScale;
            giftStartRotation = giftObject.transform.localRotation;
            giftStartActive = giftObject.activeSelf;
            cameraStartPos = cameraObject.transform.localPosition;
            txtStartScale = birthdayTxtObject.transform.localScale;
            txtStartActive = birthdayTxtObject.activeSelf;
            // ConvertAll keeps list order, so the restore loop in DisplayAnimation can read these
            // lists by the same index. giftAroundObject must not change length between
            // InitAnimation and DisplayAnimation.
            aroundStartPos = giftAroundObject.ConvertAll(x => x.transform.localPosition);
            aroundStartActive = giftAroundObject.ConvertAll(x => x.activeSelf);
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
        /// Teardown for Skip, Stop and each replay. StopAllCoroutines is the call in this class
        /// that ends RotateAround's endless loop.
        /// </summary>
        private void StopAllAnimation() {
            giftboxSequence?.Kill();
            giftboxAroundSequence?.Kill();
            boxAnimator.SetTrigger("resetBox");
            particleObject.Stop();
            particleObject.Clear();
            StopAllCoroutines();
            animationAudioSource.Stop();
            cakeTween.Kill();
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
            giftBox.transform.localPosition = giftBoxStartPos;
            giftObject.transform.localPosition = giftStartPos;
            giftObject.transform.localScale = giftStartScale;
            // cakeTween leaves the gift at whatever angle it had when killed, so the saved
            // rotation is reapplied.
            giftObject.transform.localRotation = giftStartRotation;
            giftObject.SetActive(giftStartActive);
            cameraObject.transform.localPosition = cameraStartPos;
            birthdayTxtObject.transform.localScale = txtStartScale;
            birthdayTxtObject.SetActive(txtStartActive);
            // Both the move tweens and the orbit coroutine shift these objects, so each one gets
            // its saved position and active flag back.
            for (int i = 0; i < giftAroundObject.Count; i++) {
                giftAroundObject[i].transform.localPosition = aroundStartPos[i];
                giftAroundObject[i].SetActive(aroundStartActive[i]);
            }
            boxAnimator.SetTrigger("resetBox");
            if (giftboxSequence != null) {
                giftboxSequence.Kill();
                giftboxAroundSequence.Kill();
            }
            giftboxSequence = DOTween.Sequence();
            // Timeline in seconds: the sound plays at 0.2. The box drops and bounces until 1.6,
            // then opens, and the gift and particles appear at 5.1.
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
                giftObject.SetActive(true);
                particleObject.Play();
            });
            // From 7.1 to 8.1 s, Join runs three tweens together: the gift grows to scale 1,
            // lowers to local Y -0.25, and the camera moves to world Z 0.
            giftboxSequence.AppendInterval(2f);
            giftboxSequence.Append(giftObject.transform.DOScale(Vector3.one, 1f));
            giftboxSequence.Join(giftObject.transform.DOLocalMoveY(-0.25f, 1f));
            giftboxSequence.Join(cameraObject.transform.DOMoveZ(0, 1f));
            giftboxSequence.AppendCallback(() => {
                // One full turn every 5 s. Restart looping repeats it forever.
                cakeTween = giftObject.transform.DORotate(new Vector3(0, 360, 0), 5, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
                giftAroundObject.ForEach(x => {
                    x.SetActive(true);
                });
            });
            // Fires at 8.1 s together with the callback above. The main sequence ends here and
            // hands over to AroundObjectSequence and the orbit coroutine.
            giftboxSequence.AppendCallback(() => {
                birthdayTxtObject.SetActive(true);
                StartCoroutine(RotateAround());
                AroundObjectSequence();
            });
        }

        private void AroundObjectSequence() {
            giftboxAroundSequence = DOTween.Sequence();
            // Targets come from the gift's local position at build time, after it has moved to Y
            // -0.25, so they stay fixed. They alternate front and back in Z (-1.25, +1.2, -1, +1,
            // -1) while rising from 0.25 to 1.7. For example, a gift at (0, -0.25, 0) gives posOne
            // (0, 0, -1.25).
            Vector3 posOne = new Vector3(giftObject.transform.localPosition.x, giftObject.transform.localPosition.y + 0.25f, giftObject.transform.localPosition.z - 1.25f);
            // Each move takes 0.5 s and they run one after another, so all five are placed 2.5 s
            // into this sequence.
            giftboxAroundSequence.Append(giftAroundObject[0].transform.DOLocalMove(posOne, 0.5f));
            Vector3 posTwo = new Vector3(giftObject.transform.localPosition.x, giftObject.transform.localPosition.y + 0.75f, giftObject.transform.localPosition.z + 1.2f);
            giftboxAroundSequence.Append(giftAroundObject[1].transform.DOLocalMove(posTwo, 0.5f));
            Vector3 posThree = new Vector3(giftObject.transform.localPosition.x, giftObject.transform.localPosition.y + 1.25f, giftObject.transform.localPosition.z - 1f);
            giftboxAroundSequence.Append(giftAroundObject[2].transform.DOLocalMove(posThree, 0.5f));
            Vector3 posFour = new Vector3(giftObject.transform.localPosition.x, giftObject.transform.localPosition.y + 1.5f, giftObject.transform.localPosition.z + 1f);
            giftboxAroundSequence.Append(giftAroundObject[3].transform.DOLocalMove(posFour, 0.5f));
            Vector3 posFive = new Vector3(giftObject.transform.localPosition.x, giftObject.transform.localPosition.y + 1.7f, giftObject.transform.localPosition.z - 1f);
            giftboxAroundSequence.Append(giftAroundObject[4].transform.DOLocalMove(posFive, 0.5f));

            // The text pops in from 3.5 to 4.25 s and the pulse loops start. Completion fires at
            // 9.25 s, which is about 17.35 s after StartAnimation.
            giftboxAroundSequence.AppendInterval(1);
            giftboxAroundSequence.Append(birthdayTxtObject.transform.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBack));
            giftboxAroundSequence.AppendCallback(() => {
                // The text scale swings between 1 and 1.5, taking 1.5 s each way. The glow fade
                // waits 1.5 s, then swings alpha toward 0.5 and back.
                scaleTween = birthdayTxtObject.transform.DOScale(1.5f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                fadeTween = birthdayGlowSprite.DOFade(0.5f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetDelay(1.5f);
            });
            giftboxAroundSequence.AppendInterval(5f);
            giftboxAroundSequence.AppendCallback(() => {
                CompleteAnimation();
            });
        }
        private IEnumerator RotateAround() {
            while (true) {
                // Each frame turns objects 0 and 1 about -up and objects 2 to 4 about +up by 100 *
                // deltaTime degrees, around the point given by the gift's localPosition. That
                // makes 100 degrees per second, about 1.67 per frame at 60 fps. It runs while the
                // move tweens are also placing these objects.
                giftAroundObject[0].transform.RotateAround(giftObject.transform.localPosition, -Vector3.up, 100 * Time.deltaTime);
                giftAroundObject[1].transform.RotateAround(giftObject.transform.localPosition, -Vector3.up, 100 * Time.deltaTime);

                giftAroundObject[2].transform.RotateAround(giftObject.transform.localPosition, Vector3.up, 100 * Time.deltaTime);
                giftAroundObject[3].transform.RotateAround(giftObject.transform.localPosition, Vector3.up, 100 * Time.deltaTime);
                giftAroundObject[4].transform.RotateAround(giftObject.transform.localPosition, Vector3.up, 100 * Time.deltaTime);
                yield return null;
            }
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
