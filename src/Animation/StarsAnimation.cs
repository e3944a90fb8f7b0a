/*
 * Plays a star gift reveal into a supplied RenderTexture as one DOTween sequence. The box drops,
 * bounces and opens, the star appears and grows while the camera moves in, then the star spins and
 * pulses, the text pops in and glows, and completion is reported. InitAnimation must run first: it
 * records the start states that DisplayAnimation restores on each run, and it widens the
 * background mesh. SkipAnimation and StopAnimation share StopAllAnimation, which kills the
 * sequence and the four looping tweens, stops audio and particles, and resets the box animator.
 * OnCompleted receives false at the natural end and true on a skip.
 */
using DG.Tweening;
using UnityEngine;

namespace WOK.Animation
{
    public class StarsAnimation : GiftAnimations
    {
        public Camera camera;
        public GameObject giftBox;
        public GameObject starObject;
        public GameObject cameraObject;
        public GameObject starTextObject;
        public SpriteRenderer starGlowSprite;
        public ParticleSystem particleObject;
        public Animator boxAnimator;
        /// <summary>
        /// Local Y the box drops to; the bounce rises 0.5 above it and settles back.
        /// </summary>
        public float yPlatfom;
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;

        /// <summary>
        /// Holds the running timeline so it can be killed before a new run or on stop.
        /// </summary>
        private Sequence giftboxSequence;
        private Vector3 giftBoxStartPos;
        private Vector3 starStartPos, starStartScale, txtStartScale, cameraStartPos;
        private Quaternion starStartRotation;
        private bool starStartActive, txtStartActive;
        /// <summary>
        /// Looping tweens started inside sequence callbacks are not children of the sequence, so
        /// killing the sequence leaves them running; StopAllAnimation kills each one separately.
        /// </summary>
        private Tween starScaleTween, starRotateTween, scaleTween, fadeTween;

        public Ease easyTypeAnim = Ease.Linear;

        /// <summary>
        /// Records the box rest position and the star, text and camera start states first so
        /// DisplayAnimation can put them back on every replay.
        /// </summary>
        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, System.Action OnInitialized)
        {
            giftBoxStartPos = giftBox.transform.localPosition;
            starStartPos = starObject.transform.localPosition;
            starStartScale = starObject.transform.localScale;
            starStartRotation = starObject.transform.localRotation;
            starStartActive = starObject.activeSelf;
            txtStartScale = starTextObject.transform.localScale;
            txtStartActive = starTextObject.activeSelf;
            cameraStartPos = cameraObject.transform.localPosition;
            // The camera draws into the caller's texture instead of the screen.
            camera.targetTexture = renderTexture;
            Transform t = transform.Find("Background_Mesh");
            // Each call doubles the width again, so calling InitAnimation twice leaves the mesh
            // four times its prefab width.
            t.localScale = new Vector3(t.localScale.x * 2, t.localScale.y, t.localScale.z);
            // Applies the mute state before any sound can play.
            UpdateSoundState(isSoundActive);
            OnInitialized?.Invoke();
        }

        public override void StartAnimation(System.Action OnStarted)
        {
            DisplayAnimation();
            OnStarted?.Invoke();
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

            // Returns the box animator to its closed state so a later "boxOpen" trigger can play
            // again.
            boxAnimator.SetTrigger("resetBox");
            particleObject.Stop(true);
            particleObject.Clear(true);

            starScaleTween.Kill();
            starRotateTween.Kill();
            scaleTween.Kill();
            fadeTween.Kill();
        }

        void DisplayAnimation()
        {
            // Clears loops and particles left over from a previous run before the states below are
            // restored.
            StopAllAnimation();
            // Resets positions, scales, active states and the box so a replay starts from the same
            // frame as the first run.
            giftBox.transform.localPosition = giftBoxStartPos;
            starObject.transform.localPosition = starStartPos;
            starObject.transform.localScale = starStartScale;
            starObject.transform.localRotation = starStartRotation;
            starObject.SetActive(starStartActive);
            starTextObject.transform.localScale = txtStartScale;
            starTextObject.SetActive(txtStartActive);
            cameraObject.transform.localPosition = cameraStartPos;
            boxAnimator.SetTrigger("resetBox");
            if (giftboxSequence != null)
                giftboxSequence.Kill();

            giftboxSequence = DOTween.Sequence();
            // Timeline: 0.2 s wait, sound, then drop 0.2–1.2 s, up 1.2–1.4 s and down 1.4–1.6 s.
            // The box opens at 1.6 s, the star and particles appear at 5.1 s, and the star grows
            // from 7.1 to 8.1 s. Loops start at 8.1 s, the text pops in from 11.1 to 11.85 s, and
            // completion comes at 13.85 s.
            giftboxSequence
                .AppendInterval(.2f)
                .AppendCallback(() =>
                {
                    animationAudioSource.PlayOneShot(animationAudioClip);
                })
                .Append(giftBox.transform.DOLocalMoveY(yPlatfom, 1).SetEase(easyTypeAnim))
                .Append(giftBox.transform.DOLocalMoveY(yPlatfom + 0.5f, 0.2f).SetEase(easyTypeAnim))
                .Append(giftBox.transform.DOLocalMoveY(yPlatfom, 0.2f).SetEase(easyTypeAnim))
                .AppendCallback(() =>
                {
                    boxAnimator.SetTrigger("boxOpen");
                })
                .AppendInterval(3.5f)
                .AppendCallback(() =>
                {
                    starObject.SetActive(true);
                    particleObject.Play(true);
                })
                .AppendInterval(2f)
                .Append(starObject.transform.DOScale(Vector3.one * 2, 1f))
                .Join(starObject.transform.DOLocalMoveY(.8f, 1f))
                .Join(cameraObject.transform.DOMoveZ(0f, 1f))
                .AppendCallback(() =>
                {
                    starTextObject.SetActive(true);
                    // Loops forever (-1), one full turn every 5 s; FastBeyond360 makes it turn the
                    // full 360 degrees instead of taking the shortest path.
                    starRotateTween = starObject.transform.DORotate(new Vector3(0, 360, 0), 5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
                    // Starts from the scale of 2 reached by the grow tween, so the star pulses
                    // between 2 and 1.5 every 2 s.
                    starScaleTween = starObject.transform.DOScale(Vector3.one * 1.5f, 2f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                })
                .AppendInterval(3f)
                .Append(starTextObject.transform.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBack))
                .AppendCallback(() =>
                {
                    scaleTween = starTextObject.transform.DOScale(1.35f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                    // The 1.5 s delay applies only once, so the glow fades out of step with the
                    // text scale loop, alternating alpha toward 0.5.
                    fadeTween = starGlowSprite.DOFade(.5f, 1.5f).SetDelay(1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                })
                .AppendInterval(2f)
                .AppendCallback(() =>
                {
                    // Reports a normal end (false) after the loops have run 2 s; the loops keep
                    // going until StopAllAnimation kills them.
                    CompleteAnimation();
                });
        }

        public override void UpdateSoundState(bool isActive)
        {
            // Mutes rather than stops, so a clip already playing continues silently and is heard
            // again when unmuted.
            animationAudioSource.mute = !isActive;
        }
    }
}
