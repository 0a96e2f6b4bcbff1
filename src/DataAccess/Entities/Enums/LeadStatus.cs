namespace Telrevia.CRM.Plugins.DataAccess.Entities.Enums
{
    /// <summary>
    /// Lead status reasons of closed leads; the open ones (1 and 2) are shared with contacts.
    /// </summary>
    public enum LeadStatus
    {
        /// <summary>
        /// Qualified into an opportunity.
        /// </summary>
        Opportunity = 3,

        /// <summary>
        /// Qualified into a customer.
        /// </summary>
        Customer = 3,

        /// <summary>
        /// Disqualified: could not be contacted.
        /// </summary>
        Cannotcontact = 5,

        /// <summary>
        /// Disqualified: no longer interested.
        /// </summary>
        NoLongerInterested = 6,
    }
}
