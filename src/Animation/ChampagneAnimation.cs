/*
 * Plays a scripted champagne gift reveal, filmed by a camera that draws into a caller-supplied
 * RenderTexture. InitAnimation records the starting transforms and colours and sets the sound
 * state. StartAnimation then calls DisplayAnimation, which restores those values and builds one
 * long DOTween timeline: the box drops and opens, then the bottle and glasses appear. The bottle
 * then orbits, pours into two glasses and a celebration plays before completion is reported. A
 * second sequence plus a coroutine drive the orbit, and StopAllAnimation tears everything down for
 * skip and stop. InitAnimation must run first, since the reset values come from it.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

namespace WOK.Animation
{
    public class ChampagneAnimation : GiftAnimations
    {
        [Header(" GameObject ")]
        public Camera camera;
        public GameObject giftBox;
        public GameObject cameraObject;
        public Animator boxAnimator;
        /// <summary>
        /// Local Y the gift box drops to; the bounce rises 0.5 above it and returns.
        /// </summary>
        public float yPlatfom;
        public GameObject champagneTxtObject;
        public GameObject champagneObject;
        public GameObject tableObject;
        public GameObject bottleObject;
        public GameObject bottleCapObject;

        public GameObject fillerObject1;
        public GameObject fillerObject2;
        public Animator glassAnimator_1;
        public Animator glassAnimator_2;

        public ParticleSystem waterParticle;
        public ParticleSystem celebrationParticle;
        public SpriteRenderer celebrationBackImage;
        public SpriteRenderer celebrationFrontImage;

        [Header(" VFX ")]
        public Ease easyTypeAnim = Ease.Linear;

        [Header(" Sound ")]
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;

        /// <summary>
        /// Main timeline, killed and rebuilt on every DisplayAnimation call.
        /// </summary>
        private Sequence giftboxSequence;
        /// <summary>
        /// Orbit timeline, created midway through the main timeline by BottleRotateAnimation.
        /// </summary>
        private Sequence bottleSequence;

        Vector3 giftBoxStartPos;
        Vector3 champagneStartPos, champagneStartScale, bottleStartPos, bottleStartScale, capStartPos, tableStartScale;
        Vector3 fillerOneStartScale, fillerTwoStartScale, txtStartScale, cameraStartPos, backStartPos, frontStartPos;
        Quaternion bottleStartRotation;
        Color backStartColor, frontStartColor;
        /// <summary>
        /// Infinite yoyo loops started from callbacks near the end of the main timeline; they are
        /// not part of it, so StopAllAnimation kills them separately.
        /// </summary>
        Tween scaleTween;
        Tween danceBackTween;
        Tween danceFrontTween;

        #region Methods : - Public

        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, Action OnInitialized)
        {
            // Captures the rest states so DisplayAnimation can replay from the same start.
            giftBoxStartPos = giftBox.transform.localPosition;
            champagneStartPos = champagneObject.transform.localPosition;
            champagneStartScale = champagneObject.transform.localScale;
            bottleStartPos = bottleObject.transform.localPosition;
            bottleStartScale = bottleObject.transform.localScale;
            bottleStartRotation = bottleObject.transform.localRotation;
            capStartPos = bottleCapObject.transform.localPosition;
            tableStartScale = tableObject.transform.localScale;
            fillerOneStartScale = fillerObject1.transform.localScale;
            fillerTwoStartScale = fillerObject2.transform.localScale;
            txtStartScale = champagneTxtObject.transform.localScale;
            cameraStartPos = cameraObject.transform.localPosition;
            backStartPos = celebrationBackImage.transform.localPosition;
            frontStartPos = celebrationFrontImage.transform.localPosition;
            backStartColor = celebrationBackImage.color;
            frontStartColor = celebrationFrontImage.color;
            camera.targetTexture = renderTexture;

            // Widens the background mesh to twice its current X scale; Find looks only among
            // direct children by that name.
            Transform _backgroundTransform = transform.Find("Background_Mesh");
            _backgroundTransform.localScale = new Vector3(_backgroundTransform.localScale.x * 2, _backgroundTransform.localScale.y, _backgroundTransform.localScale.z);

            UpdateSoundState(isSoundActive);
            // Invoked last, so the caller sees the render target and mute state already applied.
            OnInitialized?.Invoke();
        }

        public override void StartAnimation(Action OnStarted)
        {
            DisplayAnimation();
            OnStarted?.Invoke();
        }

        public override void CompleteAnimation()
        {
            // false marks a run that reached the end, while SkipAnimation reports true.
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
        #endregion

        #region Methods : - Private 
        /// <summary>
        /// Killing the main sequence also drops its pending callbacks, so a stopped run never
        /// reaches CompleteAnimation; StopAllCoroutines ends the RotateAround orbit.
        /// </summary>
        void StopAllAnimation()
        {
            if (giftboxSequence != null)
                giftboxSequence.Kill();
            if (bottleSequence != null)
                bottleSequence.Kill();

            animationAudioSource.Stop();
            StopAllCoroutines();

            boxAnimator.SetTrigger("resetBox");
            // Stop halts emission including child systems, and Clear removes particles already
            // alive so nothing lingers on screen.
            waterParticle.Stop(true);
            waterParticle.Clear(true);
            celebrationParticle.Stop(true);
            celebrationParticle.Clear(true);

            scaleTween.Kill();
            danceBackTween.Kill();
            danceFrontTween.Kill();
        }

        void DisplayAnimation()
        {
            // Stops leftovers first so running tweens or the orbit coroutine cannot overwrite the
            // pose restored below.
            StopAllAnimation();
            giftBox.transform.localPosition = giftBoxStartPos;
            champagneObject.transform.localPosition = champagneStartPos;
            champagneObject.transform.localScale = champagneStartScale;
            bottleObject.transform.localPosition = bottleStartPos;
            bottleObject.transform.localScale = bottleStartScale;
            bottleObject.transform.localRotation = bottleStartRotation;
            bottleCapObject.transform.localPosition = capStartPos;
            tableObject.transform.localScale = tableStartScale;
            fillerObject1.transform.localScale = fillerOneStartScale;
            fillerObject2.transform.localScale = fillerTwoStartScale;
            champagneTxtObject.transform.localScale = txtStartScale;
            cameraObject.transform.localPosition = cameraStartPos;
            celebrationBackImage.transform.localPosition = backStartPos;
            celebrationFrontImage.transform.localPosition = frontStartPos;
            celebrationBackImage.color = backStartColor;
            celebrationFrontImage.color = frontStartColor;
            boxAnimator.SetTrigger("resetBox");

            if (giftboxSequence != null)
                giftboxSequence.Kill();

            giftboxSequence = DOTween.Sequence();
            // Timeline opens with a 1 s pause, then plays the clip once as the box starts to fall.
            giftboxSequence.AppendInterval(1f);
            giftboxSequence.AppendCallback(() =>
            {
                animationAudioSource.PlayOneShot(animationAudioClip);
            });
            // With yPlatfom = 0 the box moves to 0 over 1 s, up to 0.5 in 0.2 s, then back to 0 in
            // 0.2 s.
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 1f).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom + 0.5f, 0.2f).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 0.2f).SetEase(easyTypeAnim));
            giftboxSequence.AppendCallback(() =>
            {
                boxAnimator.SetTrigger("boxOpen");
            });
            // Leaves 3.5 s after the open trigger before the champagne and bottle scale in
            // together; Join makes the bottle tween run alongside the previous Append.
            giftboxSequence.AppendInterval(3.5f);
            giftboxSequence.Append(champagneObject.transform.DOScale(Vector3.one, 1f));
            giftboxSequence.Join(bottleObject.transform.DOScale(Vector3.one * 0.9f, 1f));
            giftboxSequence.AppendCallback(() =>
            {
                glassAnimator_1.SetTrigger("glass");
                glassAnimator_2.SetTrigger("glass");
            });

            giftboxSequence.AppendInterval(2f);
            // DOMoveZ moves the camera in world space, while the reset restores its local
            // position.
            giftboxSequence.Append(cameraObject.transform.DOMoveZ(0f, 1f));
            giftboxSequence.Join(champagneObject.transform.DOLocalMoveY(-3f, 1f));
            giftboxSequence.Join(bottleObject.transform.DOLocalMoveY(1f, 1f));
            // BottleRotateAnimation starts a separate timeline here, and the main timeline waits
            // in parallel.
            giftboxSequence.AppendCallback(() =>
            {
                giftboxSequence.Join(bottleObject.transform.DOLocalRotate(new Vector3(0, 0, 45f), 0.5f));
                BottleRotateAnimation();
            });

            // The 4 s wait matches the orbit timeline: 1 s approach plus 2.5 s orbit plus 0.5 s
            // return.
            giftboxSequence.AppendInterval(4f);
            giftboxSequence.Append(champagneObject.transform.DOLocalMoveY(-4.5f, 1f));
            giftboxSequence.Join(tableObject.transform.DOScale(0.075f, 1f));

            giftboxSequence.AppendInterval(1f);
            // The cap flies 20 units up before the bottle moves to the first glass at X 0.65 and
            // tips to 90 degrees.
            giftboxSequence.Append(bottleCapObject.transform.DOLocalMoveY(20f, 1f));
            giftboxSequence.Append(bottleObject.transform.DOLocalMoveX(0.65f, 1f));
            giftboxSequence.Join(bottleObject.transform.DOLocalRotate(new Vector3(0, 0, 90), 1f));
            giftboxSequence.AppendCallback(() =>
            {
                // The stream starts as the first filler scales to 0.01 over 0.5 s; that tween
                // stands alone, so StopAllAnimation does not kill it.
                waterParticle.Play(true);
                giftboxSequence.Join(bottleCapObject.transform.DOScale(Vector3.zero, 0.5f));
                fillerObject1.transform.DOScale(Vector3.one * 0.01f, 0.5f);
            });

            // The 0.5 s wait matches the filler tween, so pouring stops as the glass finishes
            // filling.
            giftboxSequence.AppendInterval(0.5f);
            giftboxSequence.AppendCallback(() =>
            {
                waterParticle.Stop(true);
            });
            giftboxSequence.AppendInterval(0.2f);
            // Tilts back to 45 degrees between glasses, then moves 0.9 further right to X 1.55 for
            // the second pour.
            giftboxSequence.Append(bottleObject.transform.DOLocalRotate(new Vector3(0, 0, 45), 0.5f));
            giftboxSequence.AppendInterval(0.2f);
            giftboxSequence.Append(bottleObject.transform.DOLocalMoveX(1.55f, 1f));
            giftboxSequence.Join(bottleObject.transform.DOLocalRotate(new Vector3(0, 0, 90), 1f));
            giftboxSequence.AppendCallback(() =>
            {
                waterParticle.Play(true);
                fillerObject2.transform.DOScale(Vector3.one * 0.01f, 0.5f);
            });

            giftboxSequence.AppendInterval(0.5f);
            giftboxSequence.AppendCallback(() =>
            {
                waterParticle.Stop(true);
            });
            giftboxSequence.AppendInterval(0.2f);
            giftboxSequence.Append(bottleObject.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f));
            // The Z in this target is read when the timeline is built, not when this step plays.
            giftboxSequence.Append(bottleObject.transform.DOLocalMove(new Vector3(1f, -0.6f, bottleObject.transform.localPosition.z), 0.5f));
            giftboxSequence.AppendInterval(0.5f);
            giftboxSequence.AppendCallback(() =>
            {
                // The text pops in with an OutBack overshoot while both images fade to full alpha.
                champagneTxtObject.transform.DOScale(Vector3.one * 0.85f, 0.75f).SetEase(Ease.OutBack);
                celebrationBackImage.DOFade(1, 0.5f);
                celebrationFrontImage.DOFade(1, 0.5f);
                celebrationParticle.Play(true);
            });

            giftboxSequence.AppendInterval(0.5f);
            giftboxSequence.AppendCallback(() =>
            {
                // -1 loops means endless, swinging between the current scale and 1.2 every 1.5 s.
                scaleTween = champagneTxtObject.transform.DOScale(1.2f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
            });

            giftboxSequence.AppendInterval(0.5f);
            giftboxSequence.AppendCallback(() =>
            {
                // Each image bobs between its current local Y and 0.2 every 0.25 s, still running
                // after completion until StopAllAnimation.
                danceBackTween = celebrationBackImage.transform.DOLocalMoveY(0.2f, 0.25f).SetLoops(-1, LoopType.Yoyo);
                danceFrontTween = celebrationFrontImage.transform.DOLocalMoveY(0.2f, 0.25f).SetLoops(-1, LoopType.Yoyo);
            });

            giftboxSequence.AppendInterval(2f);
            // After 2 s of celebration the particles stop emitting and the unskipped finish is
            // reported.
            giftboxSequence.AppendCallback(() =>
            {
                celebrationParticle.Stop(true);
                CompleteAnimation();
            });
        }

        /// <summary>
        /// Moves the bottle to 1.5 right of and 0.5 in front of the champagne object, keeping its
        /// height, orbits it for 2.5 s, then sends it toward X 1, Z 5.
        /// </summary>
        void BottleRotateAnimation()
        {
            bottleSequence = DOTween.Sequence();
            Vector3 newTargetPos = new Vector3(champagneObject.transform.localPosition.x + 1.5f, bottleObject.transform.localPosition.y, champagneObject.transform.localPosition.z + 0.5f);
            bottleSequence.Append(bottleObject.transform.DOLocalMove(newTargetPos, 1f));
            bottleSequence.AppendCallback(() =>
            {
                // The coroutine loops forever; only the 2.5 s interval bounds it, so at 150
                // degrees per second the bottle turns about 375 degrees.
                StartCoroutine(RotateAround());
            });
            bottleSequence.AppendInterval(2.5f);
            bottleSequence.AppendCallback(() =>
            {
                // Stops every coroutine on this component, which here ends the orbit.
                StopAllCoroutines();
                bottleSequence.Append(bottleObject.transform.DOLocalMove(new Vector3(1f, bottleObject.transform.localPosition.y, 5f), 0.5f));
                bottleSequence.Join(bottleObject.transform.DOLocalRotate(new Vector3(0, 0, 45f), 1f));
            });
        }

        IEnumerator RotateAround()
        {
            while (true)
            {
                // Transform.RotateAround treats the point as world space; here it is given the
                // champagne object's local position, with the axis pointing down.
                bottleObject.transform.RotateAround(champagneObject.transform.localPosition, -Vector3.up, 150f * Time.deltaTime);
                yield return null;
            }
        }
        #endregion

        #region Methods : - Other 
        public override void UpdateSoundState(bool isActive)
        {
            // Mutes rather than stops, so a clip already playing keeps time and is heard again
            // when unmuted.
            animationAudioSource.mute = !isActive;
        }
        #endregion
    }
}
