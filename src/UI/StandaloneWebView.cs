using UIToolkit.UI;
using WOK.Models;

namespace WOK.UI
{
    /// <summary>
    /// The screen that holds the web view; hidden until a page opens. Its close button ends the
    /// page through the model, which reports the last URL to whoever opened it.
    /// </summary>
    public class StandaloneWebView : UIView
    {
        public static StandaloneWebView Instance;

        public StandaloneWebviewModel StandaloneWebviewModel;

        public override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public void ShowWebView()
        {
            SetVisible(true);
        }

        public void CloseWebView()
        {
            SetVisible(false);
        }

        public void CloseButtonTapped()
        {
            StandaloneWebviewModel.CloseWebView();
        }
    }
}
