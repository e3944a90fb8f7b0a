using UIToolkit.UI;
using WOK.Data.Menu;

namespace WOK.UI
{
    /// <summary>
    /// The scan screen: a menu screen that takes its menu entry when it appears.
    /// </summary>
    public class ScanGatewayView : BaseView
    {
        private MenuType StateName { get { return MenuType.SCAN; } }

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            currentMenu = StateName;
        }
    }
}
