using UIToolkit.UI;
using WOK.Data.Menu;

namespace WOK.UI
{
    /// <summary>
    /// The notifications screen: a menu screen that takes its menu entry when it appears.
    /// </summary>
    public class NotificationsView : BaseView
    {
        private MenuType StateName { get { return MenuType.NOTIFICATION; } }

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            currentMenu = StateName;
        }
    }
}
