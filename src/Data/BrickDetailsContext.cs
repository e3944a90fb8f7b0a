using System;

namespace WOK.Data
{
    /// <summary>
    /// What the brick details cells share: the handlers their buttons and toggle call with the id
    /// of the brick they show. The view hosting the cells sets them.
    /// </summary>
    public class BrickDetailsContext
    {
        public Action<string> OnViewOnWallClicked;
        public Action<string> OnReportClicked;
        public Action<string> OnLikeClicked;
        public Action<string> OnCheerClicked;
        public Action<string> OnLoveClicked;
        /// <summary>The brick's id and the toggle's state: true is private.</summary>
        public Action<string, bool> OnVisibilityToggleChanged;
    }
}
