using System;

namespace WOK.Models
{
    /// <summary>
    /// A business's wall: the wall dispatcher searching by organisation, so its paging and search
    /// codes work the same way.
    /// </summary>
    public class OrganizationBrickDispatcher : BrickDispatcher
    {
        public string BusinessId { get; private set; }

        /// <summary>
        /// Starts the business's wall from its first page; a search text narrows it.
        /// </summary>
        public void Init(string organizationId, string search, Action OnSuccess)
        {
            BusinessId = organizationId;
            SetFilter((int)BricksModel.FilterType.ORGANIZATION, (organizationId + " " + search).Trim(), OnSuccess);
        }
    }
}
