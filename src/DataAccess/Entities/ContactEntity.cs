using System;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    /// <summary>
    /// The Contact entity.
    /// </summary>
    [EntityLogicalName("contact")]
    public sealed class ContactEntity : RecipientEntity
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactEntity"/> class.
        /// </summary>
        public ContactEntity()
            : base("contact")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactEntity"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public ContactEntity(Guid id)
            : this()
        {
            // Sets the record id so an instance can be used for an update without first retrieving
            // it.
            this.Id = id;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the date and time when the lead was converted.
        /// </summary>
        public DateTime? ConvertedOn
        {
            // The getter returns null when the attribute is absent.
            get { return this.GetAttributeValue<DateTime?>("sp_convertedon"); }
            set { this.SetAttributeValue("sp_convertedon", value); }
        }

        /// <summary>
        /// Gets or sets the originating lead (optional).
        /// </summary>
        public EntityReference OriginatingLead
        {
            // Returns null when the contact has no originating lead.
            get { return this.GetAttributeValue<EntityReference>("originatingleadid"); }
            set { this.SetAttributeValue("originatingleadid", value); }
        }

        #endregion // Properties
    }
}
