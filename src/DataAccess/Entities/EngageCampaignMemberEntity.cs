using System;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    /// <summary>
    /// The Engage Campaign Members entity.
    /// </summary>
    [EntityLogicalName("sp_engagecampaignmembers")]
    public class EngageCampaignMemberEntity : Microsoft.Xrm.Sdk.Entity
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EngageCampaignMemberEntity"/> class.
        /// </summary>
        public EngageCampaignMemberEntity()
            : base("sp_engagecampaignmembers")
        {
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return this.GetAttributeValue<string>("sp_name"); }
            set { this.SetAttributeValue("sp_name", value); }
        }

        /// <summary>
        /// Gets or sets the member id.
        /// </summary>
        public string MemberId
        {
            get { return this.GetAttributeValue<string>("sp_memberid"); }
            set { this.SetAttributeValue("sp_memberid", value); }
        }

        /// <summary>
        /// Gets or sets the member engage id.
        /// </summary>
        public string MemberEngageId
        {
            get { return this.GetAttributeValue<string>("sp_memberengageid"); }
            set { this.SetAttributeValue("sp_memberengageid", value); }
        }

        /// <summary>
        /// Gets or sets the member type.
        /// </summary>
        public EntityName MemberType
        {
            get
            {
                // Stored values other than Lead or Contact are read back as Unknown.
                var memberType = EnumHelper.FromString<EntityName>(this.GetAttributeValue<string>("sp_membertype"), true);

                switch (memberType)
                {
                    case EntityName.Lead:
                    case EntityName.Contact:
                        return memberType;

                    default:
                        return EntityName.Unknown;
                }
            }

            set
            {
                // Only Lead and Contact can be written; any other value throws before the
                // attribute is touched.
                switch (value)
                {
                    case EntityName.Lead:
                    case EntityName.Contact:
                        this.SetAttributeValue("sp_membertype", value.ToStringValue());
                        break;

                    default:
                        throw new ArgumentException("Lead or Contact only supported for " + LogicalName + " entity and MemberType.");
                }
            }
        }

        /// <summary>
        /// Gets or sets the related Engage Campaign entity.
        /// </summary>
        public EntityReference EngageCampaign
        {
            get { return this.GetAttributeValue<EntityReference>("sp_engagecampaign"); }
            set { this.SetAttributeValue("sp_engagecampaign", value); }
        }

        /// <summary>
        /// Gets or sets the related Lead entity.
        /// </summary>
        public EntityReference Lead
        {
            get { return this.GetAttributeValue<EntityReference>("sp_lead"); }
            set { this.SetAttributeValue("sp_lead", value); }
        }

        /// <summary>
        /// Gets or sets the related Contact entity.
        /// </summary>
        public EntityReference Contact
        {
            get { return this.GetAttributeValue<EntityReference>("sp_contact"); }
            set { this.SetAttributeValue("sp_contact", value); }
        }

        #endregion // Properties
    }
}
