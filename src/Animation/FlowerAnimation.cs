/*
 * Plays a flower-themed gift opening into a supplied RenderTexture: the box drops and opens, a
 * flower appears, grows and blooms, the camera moves in, a text rises, and two spheres fly to
 * pivot points and orbit them. InitAnimation takes snapshots of transforms and active states.
 * DisplayAnimation calls StopAllAnimation, restores those snapshots and builds giftboxSequence. A
 * late callback in that sequence starts AroundObjectSequence, which in turn starts the
 * RotateAround coroutine. Completion is reported by giftboxSequence, not by the sphere sequence.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WOK.Animation
{
    public class FlowerAnimation : GiftAnimations
    {
        public GameObject giftBox;
        public Animator boxAnimator;
        public float yPlatfom;
        public Camera camera;
        public GameObject cameraObject;
        public GameObject flowerObject;
        public ParticleSystem flowerParticles;
        public Animator flowerAnimator;
        public GameObject loveTxtObject;
        public SpriteRenderer loveGlowSprite;
        /// <summary>
        /// AroundObjectSequence and RotateAround use indices 0 and 1 of both this list and
        /// flowerRotatePoint, so each needs at least two entries.
        /// </summary>
        public List<GameObject> sphereBloom;
        public List<GameObject> flowerRotatePoint;
        public ParticleSystem firefliesParticle;
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;
        public Ease easyTypeAnim = Ease.Linear;

        Sequence giftboxSequence;
        Sequence flowerAroundSequence;
        Vector3 giftBoxStartPos;
        Vector3 giftStartPos;
        Vector3 giftStartScale, cameraStartPos, txtStartPos, txtStartScale;
        bool giftStartActive, firefliesStartActive;
        List<Vector3> sphereStartPos, sphereStartScale;

        Tween scaleTween;
        Tween fadeTween;

        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, Action OnInitialized)
        {
            giftBoxStartPos = giftBox.transform.localPosition;
            giftStartPos = flowerObject.transform.localPosition;
            giftStartScale = flowerObject.transform.localScale;
            giftStartActive = flowerObject.activeSelf;
            cameraStartPos = cameraObject.transform.localPosition;
            txtStartPos = loveTxtObject.transform.localPosition;
            txtStartScale = loveTxtObject.transform.localScale;
            firefliesStartActive = firefliesParticle.gameObject.activeSelf;
            // Captured in list order, so sphereStartPos[i] and sphereStartScale[i] pair with
            // sphereBloom[i] during the reset.
            sphereStartPos = sphereBloom.ConvertAll(x => x.transform.localPosition);
            sphereStartScale = sphereBloom.ConvertAll(x => x.transform.localScale);
            camera.targetTexture = renderTexture;
            Transform bgTransform = transform.Find("Background_Mesh");
            // Doubles the current X scale, so repeated InitAnimation calls compound the widening.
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
            // Reached 18.7 s into the scene; the sphere orbit goes on after this until Stop, Skip
            // or the next start.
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
        /// This does not stop the text tweens or the spheres' scale tweens, which end on their own
        /// within 2 s; the sequences, the orbit coroutine and the particles are halted.
        /// </summary>
        void StopAllAnimation()
        {
            if (giftboxSequence != null)
                giftboxSequence.Kill(false);
            if (flowerAroundSequence != null)
                flowerAroundSequence.Kill(false);
            StopAllCoroutines();

            animationAudioSource.Stop();

            scaleTween.Kill(false);
            fadeTween.Kill(false);

            boxAnimator.SetTrigger("resetBox");
            flowerAnimator.SetTrigger("resetAnimation");

            flowerParticles.Stop(true);
            flowerParticles.Clear(true);
            firefliesParticle.Stop(true);
            firefliesParticle.Clear(true);
        }

        void DisplayAnimation()
        {
            // Halts the previous run first, so its sequences cannot write over the positions
            // restored below.
            StopAllAnimation();
            giftBox.transform.localPosition = giftBoxStartPos;
            flowerObject.transform.localPosition = giftStartPos;
            flowerObject.transform.localScale = giftStartScale;
            flowerObject.SetActive(giftStartActive);
            cameraObject.transform.localPosition = cameraStartPos;
            loveTxtObject.transform.localPosition = txtStartPos;
            loveTxtObject.transform.localScale = txtStartScale;
            firefliesParticle.gameObject.SetActive(firefliesStartActive);
            for (int i = 0; i < sphereBloom.Count; i++)
            {
                sphereBloom[i].transform.localPosition = sphereStartPos[i];
                sphereBloom[i].transform.localScale = sphereStartScale[i];
            }

            boxAnimator.SetTrigger("resetBox");
            if (giftboxSequence != null)
                giftboxSequence.Kill(false);

            // Timeline: the box opens at 1.6 s, and the flower and its particles appear at 5.1 s.
            // The flower grows to 0.8 scale from 8.1 s and blooms at 9.1 s. The camera moves from
            // 12.7 s to 13.7 s, text and fireflies start at 15.7 s, and CompleteAnimation fires at
            // 18.7 s.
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
                flowerObject.SetActive(true);
                flowerParticles.Play(true);
            });
            giftboxSequence.AppendInterval(3f);
            giftboxSequence.Append(flowerObject.transform.DOScale(Vector3.one * 0.8f, 1));
            giftboxSequence.AppendCallback(() =>
            {
                flowerAnimator.SetTrigger("flowerOpen");
            });
            giftboxSequence.AppendInterval(3.6f);
            // The target is an absolute local point, not an offset from the restored start
            // position.
            giftboxSequence.Append(cameraObject.transform.DOLocalMove(new Vector3(0, -0.2f, 0), 1));
            giftboxSequence.AppendInterval(2f);
            giftboxSequence.AppendCallback(() =>
            {
                loveTxtObject.transform.DOLocalMoveY(1.5f, 2).SetEase(easyTypeAnim);
                loveTxtObject.transform.DOScale(0.5f, 2).SetEase(easyTypeAnim);
                firefliesParticle.gameObject.SetActive(true);
                // Starts 3 s before completion, so the spheres' moves and shrinking end as
                // CompleteAnimation is called.
                AroundObjectSequence();
            });
            giftboxSequence.AppendInterval(3f);
            giftboxSequence.AppendCallback(() => { CompleteAnimation(); });
        }

        void AroundObjectSequence()
        {
            flowerAroundSequence = DOTween.Sequence();

            // Each target is the pivot's world position plus a z offset (1.0 for sphere 0, 0.75
            // for sphere 1), passed to DOLocalMove. The two moves run back to back, 0.5 s each.
            Vector3 _position = flowerRotatePoint[0].transform.position + new Vector3(0, 0, 1.0f);
            flowerAroundSequence.Append(sphereBloom[0].transform.DOLocalMove(_position, 0.5f));

            Vector3 _position2 = flowerRotatePoint[1].transform.position + new Vector3(0, 0, 0.75f);
            flowerAroundSequence.Append(sphereBloom[1].transform.DOLocalMove(_position2, 0.5f));

            flowerAroundSequence.AppendCallback(() =>
            {
                // Both spheres shrink to 0.12 together over 2 s; the interval below waits for that
                // before orbiting begins.
                sphereBloom[0].transform.DOScale(Vector3.one * 0.12f, 2f);
                sphereBloom[1].transform.DOScale(Vector3.one * 0.12f, 2f);
            });
            flowerAroundSequence.AppendInterval(2);
            // Fires 3 s into this sequence, the same moment giftboxSequence reaches
            // CompleteAnimation, so the orbit plays mostly after completion.
            flowerAroundSequence.AppendCallback(() => { StartCoroutine(RotateAround()); });

        }

        IEnumerator RotateAround()
        {
            while (true)
            {
                // Sphere 0 circles its pivot around -up at 30 degrees per second, one lap per 12
                // s. Sphere 1 goes the other way at 50, one lap per 7.2 s. Pivots are read again
                // each frame.
                sphereBloom[0].transform.RotateAround(flowerRotatePoint[0].transform.position, -Vector3.up, 30 * Time.deltaTime);
                sphereBloom[1].transform.RotateAround(flowerRotatePoint[1].transform.position, Vector3.up, 50 * Time.deltaTime);
                // Waits one frame; only StopAllCoroutines ends the loop.
                yield return null;
            }
        }

        public override void UpdateSoundState(bool isActive)
        {
            // Mutes instead of stopping, so playback keeps its place.
            animationAudioSource.mute = !isActive;
        }
    }
}
