using UIToolkit.UI;
using WOK.Data.Menu;

namespace WOK.UI
{
    /// <summary>
    /// The event reminders screen: a menu screen that takes its menu entry when it appears.
    /// </summary>
    public class EventReminderView : BaseView
    {
        private MenuType StateName { get { return MenuType.EVENTREMINDER; } }

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            currentMenu = StateName;
        }
    }
}
