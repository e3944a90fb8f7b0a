using UIToolkit.UI;
using WOK.Data.Menu;

namespace WOK.UI
{
    /// <summary>
    /// The search screen: a menu screen that takes its menu entry when it appears.
    /// </summary>
    public class FindBrickView : BaseView
    {
        private MenuType StateName { get { return MenuType.FINDPING; } }

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            currentMenu = StateName;
        }
    }
}
