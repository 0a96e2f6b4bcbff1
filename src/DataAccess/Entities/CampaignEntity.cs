using Microsoft.Xrm.Sdk.Client;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    /// <summary>
    /// The Campaign entity.
    /// </summary>
    [EntityLogicalName("campaign")]
    public class CampaignEntity : Microsoft.Xrm.Sdk.Entity
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CampaignEntity"/> class.
        /// </summary>
        public CampaignEntity()
            : base("campaign")
        {
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            // Reads the "name" attribute; an absent value comes back as null.
            get { return this.GetAttributeValue<string>("name"); }
            set { this.SetAttributeValue("name", value); }
        }

        #endregion // Properties
    }
}
