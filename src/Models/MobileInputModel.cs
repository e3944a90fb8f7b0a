using System;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.Models
{
    /// <summary>
    /// The on-screen keyboard and the sums that keep a focused input above it. The desktop player
    /// has no on-screen keyboard: the events are raised only when the host reports one through
    /// KeyboardShown(height in pixels) and KeyboardHidden(), on the next frame as a device's
    /// keyboard events arrive.
    /// </summary>
    public class MobileInputModel : MonoBehaviour
    {
        /// <summary>
        /// Gap kept between the input and the keyboard, in canvas units.
        /// </summary>
        private const float Margin = 20f;

        public event Action<int> OnKeyboardShow;
        public event Action OnKeyboardHide;

        public void KeyboardShown(int height)
        {
            FrameLoop.Post(() => OnKeyboardShow?.Invoke(height));
        }

        public void KeyboardHidden()
        {
            FrameLoop.Post(() => OnKeyboardHide?.Invoke());
        }

        /// <summary>
        /// Scrolls so that the input's centre sits in the middle of the scroll view.
        /// </summary>
        public void ScrollToInputCenter(ScrollRect scroll, RectTransform input)
        {
            float viewport = ((RectTransform)scroll.transform).rect.height;
            float hidden = scroll.content.rect.height - viewport;
            if (hidden <= 0)
            {
                return;
            }
            float fromTop = scroll.content.position.y + scroll.content.rect.yMax - input.position.y - input.rect.center.y;
            scroll.verticalNormalizedPosition = 1f - (fromTop - viewport / 2f) / hidden;
        }

        /// <summary>
        /// The parent's anchored y that lifts the input's bottom edge just above a keyboard of the
        /// given height; 0 when the input is clear of it.
        /// </summary>
        public float GetTargetYPos(RectTransform input, Canvas canvas, int keyboardHeightPx, RectTransform parent)
        {
            var corners = new Vector3[4];
            input.GetWorldCorners(corners);
            float scale = canvas.scaleFactor;
            // The bottom edge in screen pixels with the parent at rest.
            float bottom = corners[0].y - parent.anchoredPosition.y * scale;
            return Mathf.Max(0f, (keyboardHeightPx - bottom) / scale + Margin);
        }
    }
}
