/*
 * Plays a shorter gift-opening scene into a supplied RenderTexture: the box drops, bounces and
 * opens, a particle effect fires, then a text object falls into place and completion is reported.
 * All timing sits in one DOTween sequence. InitAnimation must run first, because DisplayAnimation
 * restores the box and text positions it saved.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace WOK.Animation
{
    public class FireworksAnimation : GiftAnimations
    {
        public Camera camera;
        public GameObject giftBox;
        public GameObject cameraObject;
        public ParticleSystem particleObject;
        public Animator boxAnimator;
        public float yPlatfom;
        public GameObject fireworksTxtObject;
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;
        public Ease easyTypeAnim = Ease.Linear;

        Sequence giftboxSequence;

        Vector3 giftBoxStartPos;
        Vector3 txtStartPos;

        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, Action OnInitialized)
        {
            giftBoxStartPos = giftBox.transform.localPosition;
            txtStartPos = fireworksTxtObject.transform.localPosition;
            // Uses the first Camera found on this object or its children, not the camera field.
            GetComponentInChildren<Camera>().targetTexture = renderTexture;
            Transform bgTransform = transform.Find("Background_Mesh");
            bgTransform.localScale = new Vector3(bgTransform.localScale.x * 2, bgTransform.localScale.y, bgTransform.localScale.z);
            UpdateSoundState(isSoundActive);
            OnInitialized?.Invoke();
        }

        public override void StartAnimation(Action OnStarted)
        {
            DisplayAnimation();
            OnStarted?.Invoke();
        }

        public override void CompleteAnimation()
        {
            // False marks a natural end; SkipAnimation passes true.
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
                giftboxSequence.Kill(false);

            animationAudioSource.Stop();
            boxAnimator.SetTrigger("resetBox");

            particleObject.Stop(true);
            particleObject.Clear(true);

            StopAllCoroutines();
        }

        /// <summary>
        /// Does not call StopAllAnimation, so a restart replaces the sequence and resets the box
        /// and text, but particles or audio still running are not cleared.
        /// </summary>
        void DisplayAnimation()
        {
            giftBox.transform.localPosition = giftBoxStartPos;
            fireworksTxtObject.transform.localPosition = txtStartPos;

            boxAnimator.SetTrigger("resetBox");
            if (giftboxSequence != null)
            {
                giftboxSequence.Kill(false);
            }
            // Timeline: the box lands and opens at 1.6 s, particles start at 5.1 s, the text drops
            // to local y 4.6 with a bounce from 7.1 s to 8.1 s, and CompleteAnimation fires at
            // 13.1 s.
            giftboxSequence = DOTween.Sequence();

            giftboxSequence.AppendInterval(0.2f);
            giftboxSequence.AppendCallback(() => { animationAudioSource.PlayOneShot(animationAudioClip); });
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 1).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom + 0.5f, 0.2f).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 0.2f).SetEase(easyTypeAnim));
            giftboxSequence.AppendCallback(() => { boxAnimator.SetTrigger("boxOpen"); });
            giftboxSequence.AppendInterval(3.5f);
            giftboxSequence.AppendCallback(() =>
            {
                particleObject.Play(true);
            });
            giftboxSequence.AppendInterval(2);
            giftboxSequence.Append(fireworksTxtObject.transform.DOLocalMoveY(4.6f, 1f).SetEase(Ease.OutBounce));
            giftboxSequence.AppendInterval(5);
            giftboxSequence.AppendCallback(() => { CompleteAnimation(); });
        }

        public override void UpdateSoundState(bool isActive)
        {
            // Mute keeps the one-shot clip playing silently rather than stopping it.
            animationAudioSource.mute = !isActive;
        }
    }
}
