/*
 * Keeps the focused text field above the on-screen keyboard by shifting a parent RectTransform.
 * Init subscribes to MobileInputModel's keyboard show and hide events and snaps the parent to the
 * origin; UnSubscribe detaches them. On show, the focused listed field is scrolled to the centre
 * of its ScrollRect and the parent tweens to a Y the model computes; on hide, a coroutine waits
 * and eases the parent back only if no listed field is focused by then.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WOK.Models;

namespace WOK.Controllers
{
    public class ScreenHeightController : MonoBehaviour
    {
        public MobileInputModel MobileInputModel;

        [SerializeField] private Canvas canvas;
        [SerializeField] private RectTransform parent;
        [SerializeField] private List<TMP_InputField> inputFields;

        private TMP_InputField previousInput;
        private float previousHeight;

        private Tween tween;
        private Coroutine delayedHideCoroutine;

        float iosAnimationTime = 0.3f;
        float androidAnimationTime = 0.2f;

        private float GetAnimationTime =>
            iosAnimationTime;

        /// <summary>
        /// With the 0.3 s animation time the delay is 0.3 × 0.8 = 0.24 s, so the focus check runs
        /// before a full tween length has passed.
        /// </summary>
        private float GetHideDelay =>
            GetAnimationTime * 0.8f; // delay is slightly shorter than animation

        /// <summary>
        /// Null when no listed field is focused; the show handler and the delayed reset both rely
        /// on that.
        /// </summary>
        private TMP_InputField GetInput =>
            inputFields.Find(f => f.isFocused);

        public void Init()
        {
            Subscribe();
            ResetViewportPosition(animated: false);
        }

        public void Subscribe()
        {
            MobileInputModel.OnKeyboardShow += OnKeyboardShow;
            MobileInputModel.OnKeyboardHide += OnKeyboardHide;
        }

        public void UnSubscribe()
        {
            MobileInputModel.OnKeyboardShow -= OnKeyboardShow;
            MobileInputModel.OnKeyboardHide -= OnKeyboardHide;
        }

        private void OnKeyboardShow(int height)
        {
            var input = GetInput;
            // No listed field is focused: there is nothing of this panel to keep in view.
            if (input == null)
                return;

            // Same field with a new keyboard height, for example 300 then 350 px: snap the parent
            // to the origin first so the next adjustment starts from the unshifted position.
            if (previousInput == input && previousHeight != height)
            {
                ResetViewportPosition(animated: false);
            }

            previousInput = input;
            previousHeight = height;

            var scroll = input.GetComponentInParent<ScrollRect>();

            if (scroll != null)
                MobileInputModel.ScrollToInputCenter(scroll, input.GetComponent<RectTransform>());

            AdjustViewportForKeyboard(input, height);
        }

        private void OnKeyboardHide()
        {
            ResetViewportPosition();
        }

        private void AdjustViewportForKeyboard(TMP_InputField inputField, int keyboardHeightPx)
        {
            RectTransform inputRectTransform = inputField.GetComponent<RectTransform>();

            var yTarget = MobileInputModel.GetTargetYPos(inputRectTransform,
                                                   canvas,
                                                   keyboardHeightPx,
                                                   parent);

            parent.DOAnchorPosY(yTarget, GetAnimationTime)
                  .SetEase(Ease.OutCubic);
        }

        public void ResetViewportPosition(bool animated = true)
        {
            // Cancels any pending delayed reset so at most one waits; each hide restarts the wait.
            if (delayedHideCoroutine != null)
                StopCoroutine(delayedHideCoroutine);

            if (animated)
            {
                delayedHideCoroutine = StartCoroutine(DelayedResetCoroutine());
            }
            else
            {
                parent.anchoredPosition = Vector2.zero;
            }
        }

        private IEnumerator DelayedResetCoroutine()
        {
            yield return new WaitForSeconds(GetHideDelay);

            // Only reset if the input is still not focused
            if (GetInput == null)
            {
                // Clearing previousInput makes the next show count any field as new, so no
                // snap-back happens before its adjustment.
                DoReset();
                previousInput = null;
            }
            else
            {
                Debug.Log("Reset skipped – input is still focused.");
            }

            delayedHideCoroutine = null;
        }

        private void DoReset()
        {
            // Stops a still-running reset tween so two DOAnchorPos tweens don't fight over the
            // same anchor.
            if (tween != null && tween.IsActive())
                tween.Kill();

            tween = parent
                .DOAnchorPos(Vector2.zero, GetAnimationTime)
                .SetEase(Ease.OutCubic);
        }
    }


}
