using System;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace WOK.UI
{
    /// <summary>
    /// Follows the wall's scroller over the loaded bricks and raises OnPageCompleted when it
    /// reaches the last loaded brick while the wall holds more, once per arrival there.
    /// </summary>
    public class UIBrickSlider : MonoBehaviour
    {
        public event Action OnPageCompleted;

        Scroller scroller;
        int loadedCount, totalCount;
        bool atEnd;

        public void Init(Scroller scroller, RectTransform content)
        {
            this.scroller = scroller;
        }

        /// <summary>pageReset: the bricks start again from the first page, so back to the start.</summary>
        public void UpdateSlider(int loadedCount, int totalCount, bool pageReset)
        {
            // A new last brick is a new end to arrive at.
            atEnd &= !pageReset && loadedCount == this.loadedCount;
            this.loadedCount = loadedCount;
            this.totalCount = totalCount;
            scroller.SetTotalCount(loadedCount);
            if (pageReset)
            {
                scroller.JumpTo(0);
            }
        }

        void Update()
        {
            if (scroller == null)
            {
                return;
            }
            bool end = loadedCount > 0 && loadedCount < totalCount && scroller.Position >= loadedCount - 1;
            if (end && !atEnd)
            {
                OnPageCompleted?.Invoke();
            }
            atEnd = end;
        }
    }
}
