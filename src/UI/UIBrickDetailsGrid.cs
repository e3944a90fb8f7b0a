using UnityEngine.UI.Extensions;
using WOK.Data;

namespace WOK.UI
{
    /// <summary>
    /// The row of brick details cells; every cell shares its Context, set by the hosting view.
    /// </summary>
    public class UIBrickDetailsGrid : FancyGridView<BrickData, BrickDetailsContext>
    {
        public new BrickDetailsContext Context
        {
            get { return base.Context; }
        }
    }
}
