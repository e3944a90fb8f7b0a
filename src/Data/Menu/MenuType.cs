// BaseView (namespace WOK.UI, `using Data;`) names the enum Menu.MenuType; a using directive
// imports types, not nested namespaces, so the alias makes that name resolve.
global using Menu = WOK.Data.Menu;

namespace WOK.Data.Menu
{
    /// <summary>
    /// The app's menu entries; BaseView routes each to its screen.
    /// </summary>
    public enum MenuType
    {
        WOK,
        MYPROFILE,
        SENDGIFT,
        MYPINGS,
        FINDPING,
        SETTINGS,
        EVENTREMINDER,
        REMINDER,
        AREXPERIANCE,
        NOTIFICATION,
        MANAGE_NOTIFICATION,
        SCAN
    }
}
