/*
 * Plays a teddy bear gift reveal into a supplied RenderTexture as one DOTween sequence. The box
 * drops, bounces and opens, then the bear appears, grows, rises and spins while the camera moves
 * in. The bear then dances with particles, the text and a heart appear, and completion is
 * reported. InitAnimation records the states that DisplayAnimation restores before each run.
 * SkipAnimation and StopAnimation share StopAllAnimation, which kills the sequence, stops audio
 * and particles, and sets reset triggers on both animators. OnCompleted gets false at the natural
 * end and true on a skip.
 */
using DG.Tweening;
using UnityEngine;

namespace WOK.Animation
{
    public class TeddybearAnimation : GiftAnimations
    {
        public GameObject giftBox;
        public Animator boxAnimator;
        /// <summary>
        /// Local Y the box drops to; the bounce peaks 0.5 higher.
        /// </summary>
        public float yPlatfom;
        public Camera camera;
        public GameObject cameraObject;
        public GameObject teddyBearObject;
        public ParticleSystem teddyBearParticles;
        public Animator teddyBearAnimator;
        public GameObject bigHugsTxtObject;
        public SpriteRenderer bigHugsGlowSprite;
        public GameObject heartObject;
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;

        /// <summary>
        /// The current timeline, killed before a replacement is built or when stopped.
        /// </summary>
        private Sequence giftboxSequence;
        private Vector3 giftBoxStartPos;
        private Vector3 giftStartPos;
        private Vector3 giftStartScale, txtStartPos, txtStartScale, cameraStartPos;
        private Quaternion giftStartRotation;
        private bool giftStartActive, txtStartActive, heartStartActive;
        public Ease easyTypeAnim = Ease.Linear;

        /// <summary>
        /// Captures the box, bear, text, heart and camera start states before anything moves them.
        /// </summary>
        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, System.Action OnInitialized)
        {
            giftBoxStartPos = giftBox.transform.localPosition;
            giftStartPos = teddyBearObject.transform.localPosition;
            giftStartScale = teddyBearObject.transform.localScale;
            giftStartRotation = teddyBearObject.transform.localRotation;
            giftStartActive = teddyBearObject.activeSelf;
            txtStartPos = bigHugsTxtObject.transform.localPosition;
            txtStartScale = bigHugsTxtObject.transform.localScale;
            txtStartActive = bigHugsTxtObject.activeSelf;
            heartStartActive = heartObject.activeSelf;
            cameraStartPos = cameraObject.transform.localPosition;
            // The camera renders into the caller's texture rather than to the screen.
            camera.targetTexture = renderTexture;
            Transform t = transform.Find("Background_Mesh");
            // Doubles the background width on every call, so a second InitAnimation widens it to
            // four times the original.
            t.localScale = new Vector3(t.localScale.x * 2, t.localScale.y, t.localScale.z);
            // Sets the mute state before the first clip can play.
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

        /// <summary>
        /// Stops everything, then reports a skip (true).
        /// </summary>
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
            // Sends the bear animator back to its initial state alongside the box reset.
            teddyBearAnimator.SetTrigger("resetAnimation");

            teddyBearParticles.Stop(true);
            // Clear removes particles already emitted; Stop alone would let them finish their
            // lifetimes.
            teddyBearParticles.Clear(true);
        }

        void DisplayAnimation()
        {
            // Puts box, bear, text, heart and camera back to their recorded states so each run
            // starts from the same frame.
            giftBox.transform.localPosition = giftBoxStartPos;
            teddyBearObject.transform.localPosition = giftStartPos;
            teddyBearObject.transform.localScale = giftStartScale;
            teddyBearObject.transform.localRotation = giftStartRotation;
            teddyBearObject.SetActive(giftStartActive);
            bigHugsTxtObject.transform.localPosition = txtStartPos;
            bigHugsTxtObject.transform.localScale = txtStartScale;
            bigHugsTxtObject.SetActive(txtStartActive);
            heartObject.SetActive(heartStartActive);
            cameraObject.transform.localPosition = cameraStartPos;
            boxAnimator.SetTrigger("resetBox");
            if (giftboxSequence != null)
                giftboxSequence.Kill();

            giftboxSequence = DOTween.Sequence();
            // Timeline: sound at 0.2 s, box drop and bounce until 1.6 s, box opens at 1.6 s, bear
            // appears at 5.1 s, and the camera moves from 5.6 to 6.6 s. The dance starts at 7.6 s
            // and runs 15 s. The text appears at 22.6 s, the heart at 24.6 s, and completion comes
            // at 26.6 s.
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
                    teddyBearObject.SetActive(true);
                    teddyBearAnimator.SetTrigger("outBox");

                    // These three tweens are started from the callback and are not children of the
                    // sequence, so they run on their own timing: scale to 0.7 in 0.5 s, rise to
                    // local Y 0.7 in 1 s, and one full -360 degree turn in 2 s.
                    teddyBearObject.transform.DOScale(Vector3.one * 0.7f, .5f).SetEase(easyTypeAnim);
                    teddyBearObject.transform.DOLocalMoveY(0.7f, 1).SetEase(easyTypeAnim);
                    teddyBearObject.transform.DORotate(new Vector3(0, -360, 0), 2f, RotateMode.FastBeyond360).SetEase(Ease.Linear);
                })
                .AppendInterval(.5f)
                .Append(cameraObject.transform.DOMoveZ(0, 1))
                .AppendInterval(1f)
                .AppendCallback(() =>
                {
                    teddyBearParticles.Play(true);
                    teddyBearAnimator.SetTrigger("dance");
                })
                .AppendInterval(15)
                .AppendCallback(() =>
                {
                    // Clears the dance particles before the text appears.
                    teddyBearParticles.Stop(true);
                    teddyBearParticles.Clear(true);
                    bigHugsTxtObject.SetActive(true);
                    // Free-standing tweens: the text jumps to scale 1.5 in 0.2 s and moves to
                    // world Z 8.5 over 1 s.
                    bigHugsTxtObject.transform.DOScale(Vector3.one * 1.5f, 0.2f);
                    bigHugsTxtObject.transform.DOMoveZ(8.5f, 1f);
                })
                .AppendInterval(2f)
                .AppendCallback(() =>
                {
                    heartObject.SetActive(true);
                })
                .AppendInterval(2f)
                .AppendCallback(() =>
                {
                    // Reports a normal end (false) 2 s after the heart is shown.
                    CompleteAnimation();
                });
        }

        public override void UpdateSoundState(bool isActive)
        {
            // Mutes without stopping, so toggling sound back on resumes any clip still playing.
            animationAudioSource.mute = !isActive;
        }
    }
}
