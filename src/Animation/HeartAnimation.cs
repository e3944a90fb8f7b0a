/*
 * Plays a heart gift reveal rendered by a camera into a caller-supplied texture. InitAnimation
 * records the start pose of the box, the large heart, the camera and each small heart.
 * DisplayAnimation restores that pose and then builds one DOTween sequence that drops and opens
 * the box, reveals and enlarges the heart, spins and gathers the small hearts, and ends by calling
 * CompleteAnimation. StopAllAnimation is the teardown shared by stop, skip and restart.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WOK.Animation
{
    public class HeartAnimation : GiftAnimations
    {
        public Camera camera;
        public GameObject heartObject;
        public GameObject singleHeartObject;
        public List<GameObject> heartsObject;
        public GameObject giftBox;
        public Animator boxAnimator;
        
        [Space]
        public float yPlatfom;
        public GameObject particleObject;
        public ParticleSystem heartParticles;
        public GameObject cameraObject;

        [Space]
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;

        Sequence giftboxSequence;

        Vector3 giftBoxStartPos;
        Vector3 giftStartPos;
        Vector3 giftStartScale, cameraStartPos;
        Quaternion giftStartRotation;
        bool giftStartActive;
        List<Vector3> heartsStartPos;
        List<Quaternion> heartsStartRotation;

        public Ease easyTypeAnim = Ease.Linear;

        Tween heartRotateTween;
        Tween heartScaleTween;

        /// <summary>
        /// Gets one spin tween per small heart when the spin starts; StopAllAnimation kills each
        /// and empties the list, so a restart begins with none.
        /// </summary>
        public List<Tween> heartsObjectTween = new List<Tween>();

        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, Action OnInitialized)
        {
            giftBoxStartPos = giftBox.transform.localPosition;
            giftStartPos = heartObject.transform.localPosition;
            giftStartScale = heartObject.transform.localScale;
            giftStartRotation = heartObject.transform.localRotation;
            giftStartActive = heartObject.activeSelf;
            cameraStartPos = cameraObject.transform.localPosition;
            // Both lists follow heartsObject's order and count, and DisplayAnimation indexes them
            // in step with it.
            heartsStartPos = heartsObject.ConvertAll(x => x.transform.localPosition);
            heartsStartRotation = heartsObject.ConvertAll(x => x.transform.localRotation);

            camera.targetTexture = renderTexture;

            // Doubles the Background_Mesh x scale relative to its current value, so repeated calls
            // keep doubling it.
            Transform backgroundTransform = transform.Find("Background_Mesh");
            backgroundTransform.localScale = new Vector3(backgroundTransform.localScale.x * 2f, backgroundTransform.localScale.y, backgroundTransform.localScale.z);

            UpdateSoundState(isSoundActive);

            if (OnInitialized != null)
                OnInitialized();
        }

        public override void StartAnimation(Action OnStarted)
        {
            DisplayAnimation();

            if (OnStarted != null)
                OnStarted();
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
            
            heartParticles.Stop(true);
            heartParticles.Clear(true);

            heartRotateTween.Kill();
            heartScaleTween.Kill();

            for (int i = 0; i < heartsObjectTween.Count; i++)
            {
                heartsObjectTween[i].Kill();
            }
            heartsObjectTween.Clear();
        }

        /// <summary>
        /// Rotations of the small hearts are restored as well as positions, because their spin
        /// tweens leave them turned.
        /// </summary>
        void DisplayAnimation()
        {
            StopAllAnimation();
            giftBox.transform.localPosition = giftBoxStartPos;
            heartObject.transform.localPosition = giftStartPos;
            heartObject.transform.localScale = giftStartScale;
            heartObject.transform.localRotation = giftStartRotation;
            heartObject.SetActive(giftStartActive);
            cameraObject.transform.localPosition = cameraStartPos;
            for (int i = 0; i < heartsObject.Count; i++)
            {
                heartsObject[i].transform.localPosition = heartsStartPos[i];
                heartsObject[i].transform.localRotation = heartsStartRotation[i];
            }
            boxAnimator.SetTrigger("resetBox");

            if (giftboxSequence != null)
                giftboxSequence.Kill();

            // Timeline in seconds: sound at 0.2, box opens at 1.6, heart and particles appear at
            // 5.1, the heart shrinks and rises from 7.1 to 8.1, small hearts spin from 8.1 and
            // gather from 13.1, the heart spins from 14.1, grows from 15.6, and completion fires
            // at 17.6.
            giftboxSequence = DOTween.Sequence();
            giftboxSequence.AppendInterval(.2f);
            giftboxSequence.AppendCallback(() =>
            {
                animationAudioSource.PlayOneShot(animationAudioClip);
            });
            // Drop, hop 0.5 up, land.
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
                heartObject.SetActive(true);
                heartParticles.Play(true);
            });
            giftboxSequence.AppendInterval(2f);
            giftboxSequence.Append(heartObject.transform.DOScale(Vector3.one * .67f, 1f));
            giftboxSequence.Join(heartObject.transform.DOLocalMoveY(1, 1f));
            // Both joins start together with the scale, so over the same 1 s the heart rises to
            // local y 1 and the camera's world z reaches 0.
            giftboxSequence.Join(cameraObject.transform.DOMoveZ(0, 1f));
            giftboxSequence.AppendCallback(() =>
            {
                foreach (var heart in heartsObject)
                {
                    // Incremental loops add another 360 degrees each time instead of snapping
                    // back. Six 3 s loops spin each heart for 18 s, which outlasts the completion
                    // at 17.6 s until StopAllAnimation kills them.
                    Tween _tween = heart.transform.DORotate(new Vector3(0, 360, 0), 3, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(6, LoopType.Incremental);
                    heartsObjectTween.Add(_tween);
                }
            });

            giftboxSequence.AppendInterval(5);
            giftboxSequence.AppendCallback(() =>
            {
                foreach (var _heart in heartsObject)
                {
                    // Draws each small heart to its parent's local origin over 2 s while it keeps
                    // spinning.
                    _heart.transform.DOLocalMove(Vector3.zero, 2)
                        .SetEase(Ease.InOutQuad);
                }
            });
            giftboxSequence.AppendInterval(1);
            giftboxSequence.AppendCallback(() =>
            {
                heartRotateTween = heartObject.transform.DORotate(new Vector3(0, 360, 0), 5, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
            });
            giftboxSequence.AppendInterval(1.5f);

            giftboxSequence.Append(heartObject.transform.DOScale(Vector3.one * 5, 1f).SetEase(Ease.Linear));
            giftboxSequence.AppendCallback(() =>
            {
                // Pulses forever between the scale of 5 just reached and 4, 0.5 s per leg.
                heartScaleTween = heartObject.transform.DOScale(4f, .5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
            });

            giftboxSequence.AppendInterval(1);

            giftboxSequence.AppendCallback(() =>
            {
                CompleteAnimation();
            });
            
        }

        public override void UpdateSoundState(bool isActive)
        {
            // Mutes rather than stops, so a clip already playing continues silently and becomes
            // audible again if sound is re-enabled mid-play.
            animationAudioSource.mute = !isActive;
        }
    }
}
