namespace WOK.Models
{
    /// <summary>
    /// The details pages of a business's wall: the list a brick is opened from is the business's.
    /// </summary>
    public class OrganizationBrickDetailsDispatcher : BrickDetailsDispatcher
    {
        public new void Init(string id, string businessId, string code)
        {
            base.Init(id, code, businessId);
        }
    }
}
