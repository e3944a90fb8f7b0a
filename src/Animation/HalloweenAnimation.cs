/*
 * Plays a scripted Halloween gift reveal in a scene that a camera renders into a caller-supplied
 * texture. InitAnimation must run first, because it records the start transforms and active flags
 * that DisplayAnimation restores on every StartAnimation so the reveal can be replayed from the
 * same pose. DisplayAnimation builds one timed DOTween sequence for the box drop, the opening and
 * the prop entrances. Its last callback starts the RotateAround coroutine and
 * AroundObjectSequence, which ends by reporting completion. StopAllAnimation is the teardown
 * shared by stop, skip and every restart.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WOK.Animation
{
    public class HalloweenAnimation : GiftAnimations
    {
        public Camera camera;
        public GameObject cameraObject;
        public GameObject giftBox;

        [Space]
        public GameObject halloweenObject;
        public GameObject cauldinObject;
        public List<GameObject> ghostObjects;
        public GameObject batObject;
        public GameObject scrollObject;

        [Space]
        public ParticleSystem particleObject;
        public Animator boxAnimator;
        public Animator batAnimator;

        [Space]
        public float yPlatfom;
        public GameObject happyHalloweenTxtObject;
        public SpriteRenderer happyHalloweenGlowSprite;

        [Space]
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;

        Sequence giftboxSequence;
        Sequence halloweenAroundSequence;

        /// <summary>
        /// Snapshot of the starting scene, filled by InitAnimation and written back by
        /// DisplayAnimation; ghostStartPos holds one entry per ghost in list order.
        /// </summary>
        Vector3 giftBoxStartPos;
        Vector3 halloweenStartPos, halloweenStartScale, cauldinStartPos, cauldinStartScale;
        Vector3 batStartScale, scrollStartScale, txtStartScale, cameraStartPos;
        Quaternion halloweenStartRotation, cauldinStartRotation, scrollStartRotation;
        bool halloweenStartActive, cauldinStartActive, batStartActive, scrollStartActive;
        List<Vector3> ghostStartPos;

        public Ease easyTypeAnim = Ease.Linear;

        /// <summary>
        /// Handles to the loops started inside sequence callbacks. They are kept so
        /// StopAllAnimation can kill them, because killing a sequence does not reach tweens created
        /// from its callbacks.
        /// </summary>
        Tween halloweenTween;
        Tween cauldinTween;
        Tween ghostOneTween;
        Tween ghostTwoTween;
        Tween scrollTween;
        Tween scaleTween;
        Tween fadeTween;

        /// <summary>
        /// Captures the start state before any tween touches it, then points the camera at the
        /// given texture, widens the background, applies the sound setting and reports back.
        /// </summary>
        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, Action OnInitialized)
        {
            giftBoxStartPos = giftBox.transform.localPosition;
            halloweenStartPos = halloweenObject.transform.localPosition;
            halloweenStartScale = halloweenObject.transform.localScale;
            halloweenStartRotation = halloweenObject.transform.localRotation;
            halloweenStartActive = halloweenObject.activeSelf;
            cauldinStartPos = cauldinObject.transform.localPosition;
            cauldinStartScale = cauldinObject.transform.localScale;
            cauldinStartRotation = cauldinObject.transform.localRotation;
            cauldinStartActive = cauldinObject.activeSelf;
            batStartScale = batObject.transform.localScale;
            batStartActive = batObject.activeSelf;
            scrollStartScale = scrollObject.transform.localScale;
            scrollStartRotation = scrollObject.transform.localRotation;
            scrollStartActive = scrollObject.activeSelf;
            txtStartScale = happyHalloweenTxtObject.transform.localScale;
            cameraStartPos = cameraObject.transform.localPosition;
            ghostStartPos = ghostObjects.ConvertAll(x => x.transform.localPosition);

            camera.targetTexture = renderTexture;

            // Find returns null if no child is named Background_Mesh, and the next line then
            // throws. The x scale is doubled from its current value, so a second call doubles it
            // again: 1 becomes 2, then 4.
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

        /// <summary>
        /// Passes false for a natural finish; SkipAnimation passes true after tearing everything
        /// down, so listeners can tell the two apart.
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
        /// Stop(true) and Clear(true) include child particle systems. StopAllCoroutines is what
        /// ends RotateAround, which has no exit of its own.
        /// </summary>
        void StopAllAnimation()
        {
            if (giftboxSequence != null)
                giftboxSequence.Kill();
            if (halloweenAroundSequence != null)
                halloweenAroundSequence.Kill();

            animationAudioSource.Stop();

            boxAnimator.SetTrigger("resetBox");
            batAnimator.SetBool("IsFly", false);

            particleObject.Stop(true);
            particleObject.Clear(true);

            StopAllCoroutines();

            halloweenTween.Kill();
            cauldinTween.Kill();

            ghostTwoTween.Kill();
            ghostOneTween.Kill();

            scrollTween.Kill();
            scaleTween.Kill();
            fadeTween.Kill();
        }

        void DisplayAnimation()
        {
            // Clears any run in progress, then rewinds each recorded transform and flag.
            // ghostStartPos is indexed by position, so the ghost list must keep its count and
            // order after init.
            StopAllAnimation();
            giftBox.transform.localPosition = giftBoxStartPos;
            halloweenObject.transform.localPosition = halloweenStartPos;
            halloweenObject.transform.localScale = halloweenStartScale;
            halloweenObject.transform.localRotation = halloweenStartRotation;
            halloweenObject.SetActive(halloweenStartActive);
            cauldinObject.transform.localPosition = cauldinStartPos;
            cauldinObject.transform.localScale = cauldinStartScale;
            cauldinObject.transform.localRotation = cauldinStartRotation;
            cauldinObject.SetActive(cauldinStartActive);
            batObject.transform.localScale = batStartScale;
            batObject.SetActive(batStartActive);
            scrollObject.transform.localScale = scrollStartScale;
            scrollObject.transform.localRotation = scrollStartRotation;
            scrollObject.SetActive(scrollStartActive);
            happyHalloweenTxtObject.transform.localScale = txtStartScale;
            cameraObject.transform.localPosition = cameraStartPos;
            for (int i = 0; i < ghostObjects.Count; i++)
            {
                ghostObjects[i].transform.localPosition = ghostStartPos[i];
            }
            boxAnimator.SetTrigger("resetBox");

            if (giftboxSequence != null)
                giftboxSequence.Kill();

            // Timeline in seconds: sound at 0.2, box landed and opening at 1.6, gift shown at 5.1,
            // shrinking from 6.6, spinning from 7.1, and bat and scroll entering at 8.1.
            giftboxSequence = DOTween.Sequence();
            giftboxSequence.AppendInterval(.2f);
            giftboxSequence.AppendCallback(() =>
            {
                animationAudioSource.PlayOneShot(animationAudioClip);
            });
            // Fall to yPlatfom, hop 0.5 up, land again.
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 1f).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom + 0.5f, 0.2f).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 0.2f).SetEase(easyTypeAnim));
            giftboxSequence.AppendCallback(() =>
            {
                // Requires at least two ghosts. Each ghost bobs forever between its start y and
                // local y -3.5, 3 s per leg. Ghost two starts as the box opens, and ghost one
                // starts 3.5 s later at the reveal.
                ghostTwoTween = ghostObjects[1].transform.DOLocalMoveY(-3.5f, 3f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                boxAnimator.SetTrigger("boxOpen");
            });
            giftboxSequence.AppendInterval(3.5f);
            giftboxSequence.AppendCallback(() =>
            {
                //display gift
                halloweenObject.SetActive(true);
                cauldinObject.SetActive(true);
                particleObject.Play(true);

                ghostOneTween = ghostObjects[0].transform.DOLocalMoveY(-3.5f, 3f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            });
            giftboxSequence.AppendInterval(1.5f);
            giftboxSequence.AppendCallback(() =>
            {
                //gift animation
                halloweenObject.transform.DOScale(Vector3.one * .75f, 1f);
                halloweenObject.transform.DOLocalMoveY(-0.5f, 1f);
            });
            giftboxSequence.AppendInterval(.5f);
            giftboxSequence.AppendCallback(() =>
            {
                // FastBeyond360 makes the -360 target a full turn rather than no rotation, and
                // Restart repeats the 5 s turn forever; the cauldron later spins the opposite way.
                halloweenTween = halloweenObject.transform.DORotate(new Vector3(0, -360, 0), 5, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);

                cauldinObject.transform.DOScale(Vector3.one * 1.2f, 1f);
                cauldinObject.transform.DOLocalMoveY(-3.4f, 1f);
            });
            giftboxSequence.AppendInterval(1f);
            // Join attaches to the preceding 1 s interval, so the camera's world z moves to 0
            // during that second rather than after it.
            giftboxSequence.Join(cameraObject.transform.DOMoveZ(0, 1f));

            giftboxSequence.AppendCallback(() =>
            {
                cauldinTween = cauldinObject.transform.DORotate(new Vector3(0, 360, 0), 5, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);

                batObject.SetActive(true);
                scrollObject.SetActive(true);
                batAnimator.SetBool("IsFly", true);

                // Bat and scroll start 2 units in front of and behind the cauldron on local z
                // before both the coroutine and the second sequence move them.
                batObject.transform.localPosition = cauldinObject.transform.localPosition + new Vector3(0, 0, 2);
                scrollObject.transform.localPosition = cauldinObject.transform.localPosition + new Vector3(0, 0, -2);
                StartCoroutine(RotateAround());

                AroundObjectSequence();
            });
        }

        void AroundObjectSequence()
        {
            // Built without the null check used for giftboxSequence; the StopAllAnimation at the
            // start of DisplayAnimation has already killed the old one.
            halloweenAroundSequence = DOTween.Sequence();
            halloweenAroundSequence.AppendInterval(.5f);

            // Targets are read once, from the gift's local position at that moment. With the gift
            // at (0, -0.5, 0), the bat heads for (0, 1.7, 1.2) and the scroll for (0, 0, -1.4).
            Vector3 batAroundPosition = new Vector3(halloweenObject.transform.localPosition.x, halloweenObject.transform.localPosition.y + 2.2f, halloweenObject.transform.localPosition.z + 1.2f);
            Vector3 scrollAroundPosition = new Vector3(halloweenObject.transform.localPosition.x, halloweenObject.transform.localPosition.y + .5f, halloweenObject.transform.localPosition.z - 1.4f);

            halloweenAroundSequence.Append(batObject.transform.DOLocalMove(batAroundPosition, 1f));
            halloweenAroundSequence.Join(batObject.transform.DOScale(Vector3.one, .5f));

            halloweenAroundSequence.Join(scrollObject.transform.DOLocalMove(scrollAroundPosition, 1f));

            halloweenAroundSequence.AppendInterval(0.5f);
            // Joined to the 0.5 s interval, the 1 s scroll scale starts when the moves end and
            // runs 0.5 s past the interval, so the next callback waits for it.
            halloweenAroundSequence.Join(scrollObject.transform.DOScale(Vector3.one, 1f));

            halloweenAroundSequence.AppendCallback(() =>
            {
                // LocalAxisAdd adds a full turn about the scroll's own z axis every 2 s, on top of
                // its orbit.
                scrollTween = scrollObject.transform.DORotate(new Vector3(0, 0, -360f), 2f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
            });

            halloweenAroundSequence.AppendInterval(1f);
            halloweenAroundSequence.Append(happyHalloweenTxtObject.transform.DOScale(Vector3.one, .75f).SetEase(Ease.OutBack));

            halloweenAroundSequence.AppendCallback(() =>
            {
                scaleTween = happyHalloweenTxtObject.transform.DOScale(1.3f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                // The glow's fade waits 1.5 s, which is one leg of the text pulse, so the two yoyo
                // loops run half a cycle apart.
                fadeTween = happyHalloweenGlowSprite.DOFade(.5f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetDelay(1.5f);
            });

            halloweenAroundSequence.AppendInterval(3f);

            halloweenAroundSequence.AppendCallback(() =>
            {
                // Completion fires 3 s after the looping pulse starts; the loops keep running
                // until StopAnimation, SkipAnimation or the next StartAnimation.
                CompleteAnimation();
            });
        }

        /// <summary>
        /// Each frame, turns the bat and scroll about a vertical axis through the gift's local
        /// position at 100 degrees per second, in opposite directions. This runs alongside the
        /// tweens that are also moving them.
        /// </summary>
        private IEnumerator RotateAround()
        {
            while (true)
            {
                batObject.transform.RotateAround(halloweenObject.transform.localPosition, -Vector3.up, 100 * Time.deltaTime);
                scrollObject.transform.RotateAround(halloweenObject.transform.localPosition, Vector3.up, 100 * Time.deltaTime);

                yield return null;
            }
        }

        void GhostAnimation()
        {
        }

        public override void UpdateSoundState(bool isActive)
        {
            animationAudioSource.mute = !isActive;
        }
    }
}
