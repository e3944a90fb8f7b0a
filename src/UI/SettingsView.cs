using UIToolkit.UI;
using WOK.Data.Menu;

namespace WOK.UI
{
    /// <summary>
    /// The settings screen: a menu screen that takes its menu entry when it appears.
    /// </summary>
    public class SettingsView : BaseView
    {
        private MenuType StateName { get { return MenuType.SETTINGS; } }

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            currentMenu = StateName;
        }
    }
}
