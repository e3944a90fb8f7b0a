/*
 * Plays a gift-opening scene into a supplied RenderTexture: a box drops, bounces and opens, a tree
 * grows and spins, surrounding objects fly out and orbit it, then a text banner pulses until
 * completion is reported. InitAnimation takes snapshots of the starting transforms and active
 * states. It must run before StartAnimation, because DisplayAnimation writes every snapshot back
 * before building a new timeline. Timing lives in two DOTween sequences chained by callbacks:
 * giftboxSequence hands over to AroundObjectSequence and the RotateAround coroutine, and that
 * second sequence reports completion. Stop and Skip halt motion without restoring positions; the
 * next start does that.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WOK.Animation
{
    public class ChristmasAnimation : GiftAnimations
    {
        public Camera camera;
        public GameObject giftBox;
        public GameObject christmasObject;
        /// <summary>
        /// Needs at least seven entries: AroundObjectSequence reads indices 0, 1, 3 and 5, and
        /// RotateAround reads 0 through 6.
        /// </summary>
        public List<GameObject> christmasAroundObject;
        public GameObject cameraObject;
        public ParticleSystem particleObject;
        public Animator boxAnimator;
        public Animator snowAnimator;
        /// <summary>
        /// Local Y the gift box drops to and bounces on.
        /// </summary>
        public float yPlatfom;
        public GameObject christmasTxtObject;
        public SpriteRenderer ChristmasGlowSprite;
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;
        /// <summary>
        /// Ease used only for the box's drop and bounce tweens.
        /// </summary>
        public Ease easyTypeAnim = Ease.Linear;

        Sequence giftboxSequence;
        Sequence christmasAroundSequence;
        /// <summary>
        /// Snapshots taken in InitAnimation and written back at every start, so each replay begins
        /// from the authored layout.
        /// </summary>
        Vector3 giftBoxStartPos;
        Vector3 treeStartPos, treeStartScale, cameraStartPos, txtStartScale;
        Quaternion treeStartRotation;
        bool treeStartActive;
        List<Vector3> aroundStartPos;
        List<bool> aroundStartActive;

        /// <summary>
        /// These are infinite-loop tweens that never finish on their own, so StopAllAnimation has
        /// to kill each one.
        /// </summary>
        Tween christmasTween;
        Tween christmasAroundOneTween;
        Tween christmasAroundTwoTween;
        Tween christmasAroundThreeTween;
        Tween christmasAroundFourTween;
        Tween scaleTween;
        Tween fadeTween;

        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, Action OnInitialized)
        {
            giftBoxStartPos = giftBox.transform.localPosition;
            treeStartPos = christmasObject.transform.localPosition;
            treeStartScale = christmasObject.transform.localScale;
            treeStartRotation = christmasObject.transform.localRotation;
            treeStartActive = christmasObject.activeSelf;
            cameraStartPos = cameraObject.transform.localPosition;
            txtStartScale = christmasTxtObject.transform.localScale;
            // ConvertAll keeps list order, so aroundStartPos[i] and aroundStartActive[i] line up
            // with christmasAroundObject[i] in DisplayAnimation.
            aroundStartPos = christmasAroundObject.ConvertAll(x => x.transform.localPosition);
            aroundStartActive = christmasAroundObject.ConvertAll(x => x.activeSelf);
            camera.targetTexture = renderTexture;
            Transform bgTransform = transform.Find("Background_Mesh");
            // Doubles the current X scale, so the widening compounds on every InitAnimation call;
            // if no child is named Background_Mesh, Find returns null and this line throws.
            bgTransform.localScale = new Vector3(bgTransform.localScale.x * 2, bgTransform.localScale.y, bgTransform.localScale.z);
            // Applies the mute flag before anything can play.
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
            // Reports a natural end with false; the looping tweens and the orbit keep running
            // until Stop, Skip or the next start.
            OnCompleted?.Invoke(false);
        }

        public override void SkipAnimation()
        {
            StopAllAnimation();
            // Passing true tells the listener the scene was skipped; stopping first means nothing
            // is still moving when the report arrives.
            OnCompleted?.Invoke(true);
        }

        public override void StopAnimation()
        {
            StopAllAnimation();
        }

        /// <summary>
        /// Shared by Skip, Stop and each start. It kills the sequences and looping tweens and
        /// stops the orbit coroutine, but leaves positions and scales where they were.
        /// </summary>
        void StopAllAnimation()
        {
            if (giftboxSequence != null)
                giftboxSequence.Kill(false);
            if (christmasAroundSequence != null)
                christmasAroundSequence.Kill(false);

            animationAudioSource.Stop();

            boxAnimator.SetTrigger("resetBox");
            snowAnimator.SetBool("SnowAnim", false);

            particleObject.Stop(true);
            particleObject.Clear(true);

            christmasTween.Kill(false);
            christmasAroundOneTween.Kill(false);
            christmasAroundTwoTween.Kill(false);
            christmasAroundThreeTween.Kill(false);
            christmasAroundFourTween.Kill(false);

            scaleTween.Kill(false);
            fadeTween.Kill(false);

            StopAllCoroutines();
        }

        void DisplayAnimation()
        {
            // Kills anything left from a previous run before the resets below, so an old tween
            // cannot overwrite the restored values.
            StopAllAnimation();
            giftBox.transform.localPosition = giftBoxStartPos;
            christmasObject.transform.localPosition = treeStartPos;
            christmasObject.transform.localScale = treeStartScale;
            christmasObject.transform.localRotation = treeStartRotation;
            christmasObject.SetActive(treeStartActive);
            cameraObject.transform.localPosition = cameraStartPos;
            christmasTxtObject.transform.localScale = txtStartScale;
            for (int i = 0; i < christmasAroundObject.Count; i++)
            {
                christmasAroundObject[i].transform.localPosition = aroundStartPos[i];
                christmasAroundObject[i].SetActive(aroundStartActive[i]);
            }

            boxAnimator.SetTrigger("resetBox");
            if (giftboxSequence != null)
            {
                giftboxSequence.Kill(false);
                christmasAroundSequence.Kill(false);
            }

            // Timeline: a 0.2 s wait, a 1 s drop, then 0.2 s up and 0.2 s down reach boxOpen at
            // 1.6 s. After the 3.5 s wait the tree appears at 5.1 s and grows from 5.3 s, and the
            // hand-off callbacks fire at 6.3 s.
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
                christmasObject.SetActive(true);
                particleObject.Play(true);
            });
            giftboxSequence.AppendInterval(0.2f);
            giftboxSequence.Append(christmasObject.transform.DOScale(Vector3.one * 0.75f, 1));
            giftboxSequence.Join(christmasObject.transform.DOLocalMoveY(-0.5f, 1));
            // DOMoveZ works in world space, unlike the local moves around it: the camera slides to
            // world z 0 while the tree grows to 0.75 scale and sinks to local y -0.5.
            giftboxSequence.Join(cameraObject.transform.DOMoveZ(0, 1));
            giftboxSequence.AppendCallback(() =>
            {
                snowAnimator.SetBool("SnowAnim", true);

                christmasAroundObject.ForEach(x => x.SetActive(true));
                // One full turn every 5 s, repeating forever; FastBeyond360 makes the 360 degree
                // target a full spin rather than no change.
                christmasTween = christmasObject.transform.DORotate(new Vector3(0f, 360, 0f), 5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
            });
            giftboxSequence.AppendCallback(() => {
                // Runs only after the tree has settled, so the fly-out targets use its final
                // position.
                StartCoroutine(RotateAround());
                AroundObjectSequence();
            });
        }

        void AroundObjectSequence()
        {
            // A fresh sequence is made on each run; StopAllAnimation killed the previous one.
            christmasAroundSequence = DOTween.Sequence();

            float _height = 0.2f;
            int _side = 1;
            float _timeMove = 0.3f;
            for (int i = 0; i < christmasAroundObject.Count; i++)
            {
                // Each object lands 1.2 to 1.8 units from the tree along z. The moves run one
                // after another, 0.3 s each, so seven objects take 2.1 s.
                var _distance = UnityEngine.Random.Range(1.2f, 1.8f);
                var _position = new Vector3(christmasObject.transform.localPosition.x, christmasObject.transform.localPosition.y + _height, christmasObject.transform.localPosition.z + (_distance * _side));
                christmasAroundSequence.Append(christmasAroundObject[i].transform.DOLocalMove(_position, _timeMove));
                // Example: the heights go 0.2, 0.6, 1.0 and so on, and the side flips between +z
                // and -z through _side.
                _height += 0.4f;
                _side = _side * -1;
            }

            // These four begin spinning about their own z axis at once, in parallel with the
            // fly-out moves rather than after them, at one turn per 5 s.
            christmasAroundOneTween = christmasAroundObject[0].transform.DORotate(new Vector3(0f, 0, 360f), 5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
            christmasAroundTwoTween = christmasAroundObject[1].transform.DORotate(new Vector3(0f, 0, 360f), 5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
            christmasAroundThreeTween = christmasAroundObject[3].transform.DORotate(new Vector3(0f, 0, 360f), 5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
            christmasAroundFourTween = christmasAroundObject[5].transform.DORotate(new Vector3(0f, 0, 360f), 5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);

            // After 1 s the banner grows to unit scale with an overshoot and then pulses. With
            // seven objects, CompleteAnimation fires 7.85 s after this sequence starts, about
            // 14.15 s into the scene.
            christmasAroundSequence.AppendInterval(1);
            christmasAroundSequence.Append(christmasTxtObject.transform.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBack));
            christmasAroundSequence.AppendCallback(() =>
            {
                // Scale swings between 1 and 1.5, each half-cycle lasting 1.5 s. The glow fades
                // toward half alpha and back on the same period, starting 1.5 s later.
                scaleTween = christmasTxtObject.transform.DOScale(1.5f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                fadeTween = ChristmasGlowSprite.DOFade(0.5f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetDelay(1.5f);
            });
            christmasAroundSequence.AppendInterval(4);
            christmasAroundSequence.AppendCallback(() => { CompleteAnimation(); });
        }

        IEnumerator RotateAround()
        {
            // Degrees per second. It is multiplied by Time.deltaTime each frame, so one orbit
            // takes about 5.1 s at any frame rate.
            float rotateSpeed = 70;

            while (true)
            {
                // Objects 0, 1, 4 and 6 turn around -up, and 2, 3 and 5 turn around up, so the
                // groups circle in opposite directions. The pivot is read from the tree's
                // localPosition each frame.
                christmasAroundObject[0].transform.RotateAround(christmasObject.transform.localPosition, -Vector3.up, rotateSpeed * Time.deltaTime);
                christmasAroundObject[1].transform.RotateAround(christmasObject.transform.localPosition, -Vector3.up, rotateSpeed * Time.deltaTime);

                christmasAroundObject[2].transform.RotateAround(christmasObject.transform.localPosition, Vector3.up, rotateSpeed * Time.deltaTime);
                christmasAroundObject[3].transform.RotateAround(christmasObject.transform.localPosition, Vector3.up, rotateSpeed * Time.deltaTime);

                christmasAroundObject[4].transform.RotateAround(christmasObject.transform.localPosition, -Vector3.up, rotateSpeed * Time.deltaTime);

                christmasAroundObject[5].transform.RotateAround(christmasObject.transform.localPosition, Vector3.up, rotateSpeed * Time.deltaTime);

                christmasAroundObject[6].transform.RotateAround(christmasObject.transform.localPosition, -Vector3.up, rotateSpeed * Time.deltaTime);

                // Yields one frame; only StopAllCoroutines ends the loop.
                yield return null;
            }

        }

        public override void UpdateSoundState(bool isActive)
        {
            Debug.Log(isActive);
            // Muting instead of stopping keeps the clip playing, so turning sound back on
            // mid-scene makes the rest audible.
            animationAudioSource.mute = !isActive;
        }
    }
}
