using UIToolkit.UI;

namespace WOK.UI
{
    /// <summary>
    /// The busy overlay shown while a call runs.
    /// </summary>
    public class LoadingView : UIView
    {
        public static LoadingView Instance;

        public override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public void Show()
        {
            SetVisible(true);
        }

        public void Hide()
        {
            SetVisible(false);
        }
    }
}
