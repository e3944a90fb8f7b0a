using UnityEngine;

namespace UIToolkit.UI
{
    /// <summary>
    /// A transition from the view that holds it to targetView: the source disappears and the
    /// target appears, each framed by its will/did calls.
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
            sourceView?.ViewDisappeared();
            targetView.ViewAppeared();
        }
    }
}
