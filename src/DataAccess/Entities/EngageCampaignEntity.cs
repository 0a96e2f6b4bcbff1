using System;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Telrevia.CRM.Plugins.DataAccess.Validation;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    /// <summary>
    /// The Engage Campaign entity.
    /// </summary>
    [EntityLogicalName("sp_engagecampaign")]
    public class EngageCampaignEntity : Microsoft.Xrm.Sdk.Entity, IValidatableEntity
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EngageCampaignEntity"/> class.
        /// </summary>
        public EngageCampaignEntity()
            : base("sp_engagecampaign")
        {
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the CampaignId.
        /// </summary>
        public Guid? CampaignId
        {
            get
            {
                // The id is stored as text, not as a lookup, so it is parsed into a Guid on read.
                var id = this.GetAttributeValue<string>("sp_campaignid");

                // A missing or empty value is read as null instead of being parsed.
                if (string.IsNullOrEmpty(id))
                {
                    return null;
                }

                return id.ToNullableGuid();
            }

            set
            {
                // On write the Guid is stored in its default string form, and null clears the
                // attribute.
                var id = value.HasValue ? value.ToString() : null;
                this.SetAttributeValue("sp_campaignid", id);
            }
        }

        /// <summary>
        /// Gets or sets the BatchId.
        /// </summary>
        public Guid? BatchId
        {
            get
            {
                // The batch id is stored as text and parsed into a Guid on read.
                var batchId = this.GetAttributeValue<string>("sp_batchid");

                if (string.IsNullOrEmpty(batchId))
                {
                    return null;
                }

                return batchId.ToNullableGuid();
            }

            set
            {
                var batchId = value.HasValue ? value.ToString() : null;
                this.SetAttributeValue("sp_batchid", batchId);
            }
        }

        /// <summary>
        /// Gets or sets the campaign ref.
        /// </summary>
        public EntityReference CampaignRef
        {
            // This lookup is what Validate checks; the Campaign property below is never loaded
            // from it here.
            get { return this.GetAttributeValue<EntityReference>("sp_parentcampaign"); }
            set { this.SetAttributeValue("sp_parentcampaign", value); }
        }

        /// <summary>
        /// Gets or sets the campaign.
        /// </summary>
        public CampaignEntity Campaign { get; set; }

        /// <summary>
        /// Gets or sets the business unit.
        /// </summary>
        public BusinessUnitEntity BusinessUnit { get; set; }

        /// <summary>
        /// Gets or sets the EngageFetchProcessor entity.
        /// </summary>
        public EngageFetchProcessorEntity EngageFetchProcessor { get; set; }

        /// <summary>
        /// Gets or sets the campaign name.
        /// </summary>
        public string CampaignName
        {
            get { return this.GetAttributeValue<string>("sp_campaignname"); }
            set { this.SetAttributeValue("sp_campaignname", value); }
        }

        /// <summary>
        /// Gets or sets the business unit name.
        /// </summary>
        public string BusinessUnitName
        {
            get { return this.GetAttributeValue<string>("sp_businessunitname"); }
            set { this.SetAttributeValue("sp_businessunitname", value); }
        }

        /// <summary>
        /// Gets or sets the full campaign name (business unit name and campaign name).
        /// </summary>
        public string FullCampaignName
        {
            get { return this.GetAttributeValue<string>("sp_fullcampaignname"); }
            set { this.SetAttributeValue("sp_fullcampaignname", value); }
        }

        #endregion // Properties

        #region IValidatableEntity Members

        /// <summary>
        /// Validates the entity.
        /// </summary>
        public void Validate()
        {
            // Both the text campaign id and the parent campaign lookup are required.
            if (!this.CampaignId.HasValue)
            {
                throw new ArgumentException($"Parameter has to be set for {nameof(EngageCampaignEntity)} entity.", nameof(this.CampaignId));
            }

            if (this.CampaignRef == null)
            {
                // The reported parameter name is Campaign, although the check is on CampaignRef.
                throw new ArgumentException($"Parameter has to be set for {nameof(EngageCampaignEntity)} entity.", nameof(this.Campaign));
            }
        }

        #endregion // IValidatableEntity Members
    }
}
