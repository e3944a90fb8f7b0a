using UnityEngine;

namespace UIToolkit.UI
{
    /// <summary>
    /// A screen of the app. Views start hidden and stay active while hidden; SetVisible shows or
    /// hides the view's camera and canvas, and the appear/disappear calls frame each change.
    /// </summary>
    public class UIView : MonoBehaviour
    {
        public Camera camera;

        public bool IsVisible { get; private set; }

        public virtual void Awake()
        {
            if (camera == null)
            {
                camera = GetComponentInChildren<Camera>(true);
            }
            SetVisible(false);
        }

        public virtual void ViewWillAppear(UIView sourceView = null)
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewWillDissappear()
        {
        }

        public virtual void ViewDisappeared()
        {
        }

        public void SetVisible(bool visible)
        {
            IsVisible = visible;
            if (camera != null)
            {
                camera.enabled = visible;
            }
            foreach (Canvas canvas in GetComponents<Canvas>())
            {
                canvas.enabled = visible;
            }
        }
    }
}
