/*
 * Plays a scripted gift-reveal sequence into a supplied render texture: a box drops and bounces
 * onto a platform, opens, and releases a paw that grows, spins, then hops across a row of
 * paw-print sprites before a pulsing text and glow appear. InitAnimation must run first, because
 * it records the starting poses that every DisplayAnimation call restores before building its
 * DOTween sequence. The box sequence ends by starting the paw-print sequence. That sequence ends
 * with CompleteAnimation. StopAllAnimation is shared by replay, skip and stop, and kills every
 * stored sequence and looping tween.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace WOK.Animation
{
    public class PawPrintAnimation : GiftAnimations
    {
        public Camera camera;
        public GameObject pawObject;
        public GameObject giftBox;
        public Animator boxAnimator;
        public float yPlatfom;
        public GameObject particleObject;
        public ParticleSystem pawParticles;
        public GameObject cameraObject;
        public GameObject pawPrintTxtObject;
        public SpriteRenderer pawPrintGlowSprite;
        public Ease easyTypeAnim = Ease.Linear;
        public List<SpriteRenderer> pawSprite = new List<SpriteRenderer>();
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;

        /// <summary>
        /// Built on each DisplayAnimation call and killed before being rebuilt, so a replay never
        /// runs two box timelines at once.
        /// </summary>
        private Sequence giftboxSequence;
        /// <summary>
        /// Built only when the box sequence reaches its last callback, so it stays null until the
        /// first full run gets that far.
        /// </summary>
        private Sequence pawPrintSequence;
        private Vector3 giftBoxStartPos;
        private Vector3 giftStartPos;
        private Vector3 giftStartScale, cameraStartPos, txtStartScale;
        private Quaternion giftStartRotation;
        private bool giftStartActive;
        /// <summary>
        /// Both looping tweens are held here only so StopAllAnimation can kill them; they loop
        /// forever and are not part of any sequence.
        /// </summary>
        private Tween scaleTween;
        private Tween fadeTween;

        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, Action OnInitialized)
        {
            // These snapshots are the pose DisplayAnimation resets to; if InitAnimation has not
            // run, they hold default zero values.
            giftBoxStartPos = giftBox.transform.localPosition;
            giftStartPos = pawObject.transform.localPosition;
            giftStartScale = pawObject.transform.localScale;
            giftStartRotation = pawObject.transform.localRotation;
            giftStartActive = pawObject.activeSelf;
            cameraStartPos = cameraObject.transform.localPosition;
            txtStartScale = pawPrintTxtObject.transform.localScale;
            camera.targetTexture = renderTexture;
            // Find returns null when no child has this exact name, so the next line would then
            // throw; when found, its x scale is doubled relative to whatever it currently is.
            Transform background = transform.Find("Background_Mesh");
            background.localScale = new Vector3(background.localScale.x * 2, background.localScale.y, background.localScale.z);
            UpdateSoundState(isSoundActive);
            OnInitialized?.Invoke();
        }

        public override void StartAnimation(Action OnStarted)
        {
            DisplayAnimation();
            OnStarted?.Invoke();
        }

        /// <summary>
        /// Reports a natural finish with false; SkipAnimation reports true after stopping
        /// everything, so listeners can tell the two apart.
        /// </summary>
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

        /// <summary>
        /// Shared teardown: sequences, the clip, both endless tweens, the box animator and
        /// particles are all reset, so a run interrupted at any point leaves nothing still moving.
        /// </summary>
        private void StopAllAnimation()
        {
            if (giftboxSequence != null)
                giftboxSequence.Kill();
            if (pawPrintSequence != null)
                pawPrintSequence.Kill();
            animationAudioSource.Stop();
            scaleTween.Kill();
            fadeTween.Kill();
            boxAnimator.SetTrigger("resetBox");
            // Passing true also stops and clears child particle systems, and Clear removes
            // particles already alive so none linger into a replay.
            pawParticles.Stop(true);
            pawParticles.Clear(true);
        }

        /// <summary>
        /// Stops any earlier run, puts every object back to its recorded pose, then builds the box
        /// timeline. Traced in seconds: the clip plays at 0.2, the drop runs from 0.8 to 1.8, the
        /// bounce ends at 2.2 with the open trigger, the paw appears at 5.7, grows from 7.7 to 8.7,
        /// spins from 8.9 to 14.9, and the paw-print walk starts at 15.0.
        /// </summary>
        private void DisplayAnimation()
        {
            StopAllAnimation();
            giftBox.transform.localPosition = giftBoxStartPos;
            pawObject.transform.localPosition = giftStartPos;
            pawObject.transform.localScale = giftStartScale;
            pawObject.transform.localRotation = giftStartRotation;
            // Restoring the recorded active state keeps the paw hidden until the callback after
            // the box opens, if it started inactive.
            pawObject.SetActive(giftStartActive);
            cameraObject.transform.localPosition = cameraStartPos;
            pawPrintTxtObject.transform.localScale = txtStartScale;
            boxAnimator.SetTrigger("resetBox");

            if (giftboxSequence != null)
                giftboxSequence.Kill();

            giftboxSequence = DOTween.Sequence();

            giftboxSequence.AppendInterval(0.2f);
            giftboxSequence.AppendCallback(() =>
            {
                animationAudioSource.PlayOneShot(animationAudioClip);
            });
            giftboxSequence.AppendInterval(0.6f);
            // The box lands on yPlatfom in local space, then rises 0.5 above it and falls back,
            // for a 0.4 second bounce.
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 1f).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom + 0.5f, 0.2f).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 0.2f).SetEase(easyTypeAnim));
            giftboxSequence.AppendCallback(() =>
            {
                boxAnimator.SetTrigger("boxOpen");
            });
            giftboxSequence.AppendInterval(3.5f);
            giftboxSequence.AppendCallback(() =>
            {
                pawObject.SetActive(true);
                pawParticles.Play(true);
            });
            giftboxSequence.AppendInterval(2f);
            // These three tweens are joined and run together for one second; the camera move uses
            // world Z, while the paw moves in local space.
            giftboxSequence.Append(pawObject.transform.DOScale(Vector3.one * 3, 1f));
            giftboxSequence.Join(pawObject.transform.DOLocalMoveY(1f, 1f));
            giftboxSequence.Join(cameraObject.transform.DOMoveZ(0, 1f));
            giftboxSequence.AppendInterval(0.2f);
            // FastBeyond360 makes a full 360 degree turn instead of treating it as no change.
            // Three restart loops of 2 seconds give 6 seconds.
            giftboxSequence.Append(pawObject.transform.DORotate(new Vector3(0, 360f, 0), 2, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(3, LoopType.Restart));
            // Joined with the spin: six 1 second yoyo loops take the scale from 3 down to 2 and
            // back three times. The count is even, so it ends at 3, matching the 6 second spin.
            giftboxSequence.Join(pawObject.transform.DOScale(2, 1f).SetLoops(6, LoopType.Yoyo).SetEase(Ease.InOutSine));
            giftboxSequence.AppendInterval(0.1f);
            giftboxSequence.AppendCallback(() =>
            {
                PawPrintStartAnim();
            });
        }

        /// <summary>
        /// Walks the paw over eight sprites, pawSprite[0] to [7], so the list needs at least eight
        /// entries. At each print the paw lifts to local z 3.5, moves onto the sprite's full local
        /// position while tilting by -30, 30 or 0 degrees, and flashes that sprite to full opacity.
        /// The previous print is faded out as the paw lifts toward the next one.
        /// </summary>
        private void PawPrintStartAnim()
        {
            float stepTime = 0.2f;
            float fadeTime = 0.3f;

            if (pawPrintSequence != null)
                pawPrintSequence.Kill();

            pawPrintSequence = DOTween.Sequence();
            pawPrintSequence.AppendInterval(0.1f);
            // Target positions are read when the sequence is built, not when each step plays: here
            // the paw's current x and y, which are those left by the box sequence.
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(new Vector3(pawObject.transform.localPosition.x, pawObject.transform.localPosition.y, 3.5f), stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(pawSprite[0].transform.localPosition, stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.Join(pawObject.transform.DOLocalRotate(new Vector3(0, 0, -30), stepTime, RotateMode.Fast).SetEase(easyTypeAnim));
            pawPrintSequence.AppendInterval(0.01f);
            pawPrintSequence.Append(pawSprite[0].DOFade(1f, 0.01f).SetEase(easyTypeAnim));
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(new Vector3(pawSprite[1].transform.localPosition.x, pawSprite[1].transform.localPosition.y, 3.5f), stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.AppendCallback(() =>
            {
                // Each fade-out is started from a callback as a standalone tween, so killing
                // pawPrintSequence does not stop a fade already under way.
                pawSprite[0].DOFade(0f, fadeTime);
            });
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(pawSprite[1].transform.localPosition, stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.Join(pawObject.transform.DOLocalRotate(new Vector3(0, 0, 30), stepTime, RotateMode.Fast).SetEase(easyTypeAnim));
            pawPrintSequence.AppendInterval(0.01f);
            pawPrintSequence.Append(pawSprite[1].DOFade(1f, 0.01f).SetEase(easyTypeAnim));
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(new Vector3(pawSprite[2].transform.localPosition.x, pawSprite[2].transform.localPosition.y, 3.5f), stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.AppendCallback(() =>
            {
                pawSprite[1].DOFade(0f, fadeTime);
            });
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(pawSprite[2].transform.localPosition, stepTime).SetEase(easyTypeAnim));

            pawPrintSequence.Join(pawObject.transform.DOLocalRotate(new Vector3(0, 0, 0), stepTime, RotateMode.Fast).SetEase(easyTypeAnim));
            pawPrintSequence.AppendInterval(0.01f);
            pawPrintSequence.Append(pawSprite[2].DOFade(1f, 0.01f).SetEase(easyTypeAnim));
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(new Vector3(pawSprite[3].transform.localPosition.x, pawSprite[3].transform.localPosition.y, 3.5f), stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.AppendCallback(() =>
            {
                pawSprite[2].DOFade(0f, fadeTime);
            });
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(pawSprite[3].transform.localPosition, stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.Join(pawObject.transform.DOLocalRotate(new Vector3(0, 0, -30), stepTime, RotateMode.Fast).SetEase(easyTypeAnim));
            pawPrintSequence.AppendInterval(0.01f);
            pawPrintSequence.Append(pawSprite[3].DOFade(1f, 0.01f).SetEase(easyTypeAnim));
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(new Vector3(pawSprite[4].transform.localPosition.x, pawSprite[4].transform.localPosition.y, 3.5f), stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.AppendCallback(() =>
            {
                pawSprite[3].DOFade(0f, fadeTime);
            });
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(pawSprite[4].transform.localPosition, stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.Join(pawObject.transform.DOLocalRotate(new Vector3(0, 0, 30), stepTime, RotateMode.Fast).SetEase(easyTypeAnim));
            pawPrintSequence.AppendInterval(0.01f);
            pawPrintSequence.Append(pawSprite[4].DOFade(1f, 0.01f).SetEase(easyTypeAnim));
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(new Vector3(pawSprite[5].transform.localPosition.x, pawSprite[5].transform.localPosition.y, 3.5f), stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.AppendCallback(() =>
            {
                pawSprite[4].DOFade(0f, fadeTime);
            });
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(pawSprite[5].transform.localPosition, stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.Join(pawObject.transform.DOLocalRotate(new Vector3(0, 0, 0), stepTime, RotateMode.Fast).SetEase(easyTypeAnim));
            pawPrintSequence.AppendInterval(0.01f);
            pawPrintSequence.Append(pawSprite[5].DOFade(1f, 0.01f).SetEase(easyTypeAnim));
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(new Vector3(pawSprite[6].transform.localPosition.x, pawSprite[6].transform.localPosition.y, 3.5f), stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.AppendCallback(() =>
            {
                pawSprite[5].DOFade(0f, fadeTime);
            });
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(pawSprite[6].transform.localPosition, stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.Join(pawObject.transform.DOLocalRotate(new Vector3(0, 0, -30), stepTime, RotateMode.Fast).SetEase(easyTypeAnim));
            pawPrintSequence.AppendInterval(0.01f);
            pawPrintSequence.Append(pawSprite[6].DOFade(1f, 0.01f).SetEase(easyTypeAnim));
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(new Vector3(pawSprite[7].transform.localPosition.x, pawSprite[7].transform.localPosition.y, 3.5f), stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.AppendCallback(() =>
            {
                pawSprite[6].DOFade(0f, fadeTime);
            });
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(pawSprite[7].transform.localPosition, stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.Join(pawObject.transform.DOLocalRotate(new Vector3(0, 0, 30), stepTime, RotateMode.Fast).SetEase(easyTypeAnim));
            pawPrintSequence.AppendInterval(0.01f);
            pawPrintSequence.Append(pawSprite[7].DOFade(1f, 0.01f).SetEase(easyTypeAnim));
            // After the last print the paw returns to local (0, 1, 5) with no tilt, instead of
            // lifting toward a ninth sprite.
            pawPrintSequence.Append(pawObject.transform.DOLocalMove(new Vector3(0, 1, 5), stepTime).SetEase(easyTypeAnim));
            pawPrintSequence.Join(pawObject.transform.DOLocalRotate(new Vector3(0, 0, 0), stepTime, RotateMode.Fast).SetEase(easyTypeAnim));

            pawPrintSequence.AppendCallback(() =>
            {
                pawSprite[7].DOFade(0f, fadeTime);
            });
            pawPrintSequence.AppendInterval(1);
            // OutBack overshoots slightly before settling at 0.65 scale over 0.75 seconds.
            pawPrintSequence.Append(pawPrintTxtObject.transform.DOScale(Vector3.one * 0.65f, 0.75f).SetEase(Ease.OutBack));
            pawPrintSequence.AppendCallback(() =>
            {
                // Starting from 0.65, the text pulses between 0.65 and 1 in 1.5 second halves. The
                // glow waits 1.5 seconds, then fades between its current alpha and 0.5. Both loop
                // until StopAllAnimation kills them.
                scaleTween = pawPrintTxtObject.transform.DOScale(1, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                fadeTween = pawPrintGlowSprite.DOFade(0.5f, 1.5f).SetDelay(1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
            });
            // Completion is reported 2 seconds after the pulsing starts, while the loops keep
            // running.
            pawPrintSequence.AppendInterval(2);
            pawPrintSequence.AppendCallback(() =>
            {
                CompleteAnimation();
            });
        }

        public override void UpdateSoundState(bool isActive)
        {
            // Only mutes the source; PlayOneShot still plays, so turning sound back on mid-clip
            // makes the rest of the clip audible.
            animationAudioSource.mute = !isActive;
        }
    }
}
