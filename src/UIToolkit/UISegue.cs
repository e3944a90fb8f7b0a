using System.Collections;
using UnityEngine;

namespace UIToolkit.UI
{
    /// <summary>
    /// A transition from the view that holds it to targetView: the source disappears and the
    /// target appears, each framed by its will/did calls. The transition ends on a later frame,
    /// as an animated one would, so code right after Perform still runs inside it.
    /// </summary>
    public class UISegue : MonoBehaviour
    {
        public UIView targetView;

        public void Perform()
        {
            UIView sourceView = GetComponentInParent<UIView>(true);
            if (sourceView == targetView)
            {
                sourceView = null;
            }

            sourceView?.ViewWillDissappear();
            targetView.ViewWillAppear(sourceView);
            sourceView?.SetVisible(false);
            targetView.SetVisible(true);
            StartCoroutine(EndTransition(sourceView, targetView));
        }

        IEnumerator EndTransition(UIView sourceView, UIView target)
        {
            yield return null;
            sourceView?.ViewDisappeared();
            target.ViewAppeared();
        }
    }
}
