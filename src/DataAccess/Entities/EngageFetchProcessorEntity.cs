using System;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.DataAccess.Validation;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    /// <summary>
    /// The EngageFetchProcessor entity.
    /// </summary>
    [EntityLogicalName("sp_engagefetchprocessor")]
    public class EngageFetchProcessorEntity : Microsoft.Xrm.Sdk.Entity, IValidatableEntity
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EngageFetchProcessorEntity"/> class.
        /// </summary>
        public EngageFetchProcessorEntity()
            : base("sp_engagefetchprocessor")
        {
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether we should fetch next portion of data.
        /// </summary>
        public bool IsMoreRecipients
        {
            // A missing attribute reads as false.
            get { return this.GetAttributeValue<bool>("sp_ismorerecipients"); }
            set { this.SetAttributeValue("sp_ismorerecipients", value); }
        }

        /// <summary>
        /// Gets a value indicating whether we contain some recipients (EngageIds).
        /// </summary>
        public bool IsContainRecipients
        {
            // This is true whenever the comma-delimited id text is non-empty, even if it holds
            // only separators.
            get { return !string.IsNullOrEmpty(this.RawRecipientsIds); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the list is of account type.
        /// </summary>
        public bool IsAccountListType
        {
            get { return this.GetAttributeValue<bool>("sp_isaccountlisttype"); }
            set { this.SetAttributeValue("sp_isaccountlisttype", value); }
        }

        /// <summary>
        /// Gets or sets action.
        /// </summary>
        public ProcessorAction Action
        {
            // The action is parsed from the enum name with case ignored.
            get { return EnumHelper.FromString<ProcessorAction>(this.GetAttributeValue<string>("sp_action"), true); }
            set { this.SetAttributeValue("sp_action", value.ToStringValue()); }
        }

        /// <summary>
        /// Gets or sets campaign stage.
        /// </summary>
        public CampaignStage CampaignStage
        {
            get { return EnumHelper.FromString<CampaignStage>(this.GetAttributeValue<string>("sp_campaignstage"), true); }
            set { this.SetAttributeValue("sp_campaignstage", value.ToStringValue()); }
        }

        /// <summary>
        /// Gets or sets the type of entity (Lead, Contact, CampaignActivity).
        /// </summary>
        public EntityName EntityName
        {
            get { return EnumHelper.FromString<EntityName>(this.GetAttributeValue<string>("sp_entityname"), true); }
            set { this.SetAttributeValue("sp_entityname", value.ToStringValue()); }
        }

        /// <summary>
        /// Gets raw recipients, delimited by comma.
        /// </summary>
        public string RawRecipientsIds
        {
            // Read-only here; this wrapper never writes the raw recipient list.
            get { return this.GetAttributeValue<string>("sp_rawrecipients"); }
        }

        /// <summary>
        /// Gets or sets the current page number to fetch.
        /// </summary>
        public int Page
        {
            // A missing attribute reads as 0.
            get { return this.GetAttributeValue<int>("sp_page"); }
            set { this.SetAttributeValue("sp_page", value); }
        }

        /// <summary>
        /// Gets or sets the batch size.
        /// </summary>
        public int BatchSize
        {
            // A missing attribute reads as 0.
            get { return this.GetAttributeValue<int>("sp_batchsize"); }
            set { this.SetAttributeValue("sp_batchsize", value); }
        }

        /// <summary>
        /// Gets or sets the current paging cookie.
        /// </summary>
        public string CurrentPagingCookie
        {
            get { return this.GetAttributeValue<string>("sp_currentpagingcookie"); }
            set { this.SetAttributeValue("sp_currentpagingcookie", value); }
        }

        /// <summary>
        /// Gets or sets the next paging cookie.
        /// </summary>
        public string NextPagingCookie
        {
            get { return this.GetAttributeValue<string>("sp_nextpagingcookie"); }
            set { this.SetAttributeValue("sp_nextpagingcookie", value); }
        }

        /// <summary>
        /// Gets or sets recipients.
        /// </summary>
        public string Recipients
        {
            get { return this.GetAttributeValue<string>("sp_recipients"); }
            set { this.SetAttributeValue("sp_recipients", value); }
        }

        /// <summary>
        /// Gets or sets view type.
        /// </summary>
        public ViewType ViewType
        {
            // View type is parsed from the description text, as EngageApiCommandEntity.Name is.
            get { return EnumHelper.FromDescription<ViewType>(this.GetAttributeValue<string>("sp_viewtype"), true); }
            set { this.SetAttributeValue("sp_viewtype", value.ToStringValue()); }
        }

        /// <summary>
        /// Gets or sets view id.
        /// </summary>
        public Guid? ViewId
        {
            get
            {
                // The view id is stored as text and parsed into a Guid on read.
                var viewId = this.GetAttributeValue<string>("sp_viewid");

                if (string.IsNullOrEmpty(viewId))
                {
                    return null;
                }

                return viewId.ToNullableGuid();
            }

            set
            {
                var viewId = value.HasValue ? value.ToString() : null;
                this.SetAttributeValue("sp_viewid", viewId);
            }
        }

        /// <summary>
        /// Gets or sets campaign id.
        /// </summary>
        public Guid? CampaignId
        {
            get
            {
                // The campaign id is stored as text and parsed into a Guid on read.
                var campaignId = this.GetAttributeValue<string>("sp_campaignid");

                if (string.IsNullOrEmpty(campaignId))
                {
                    return null;
                }

                return campaignId.ToNullableGuid();
            }

            set
            {
                var campaignId = value.HasValue ? value.ToString() : null;
                this.SetAttributeValue("sp_campaignid", campaignId);
            }
        }

        /// <summary>
        /// Gets or sets campaign activity id.
        /// </summary>
        public Guid? CampaignActivityId
        {
            get
            {
                // The campaign activity id is stored as text and parsed into a Guid on read.
                var campaignActivityId = this.GetAttributeValue<string>("sp_campaignactivityid");

                if (string.IsNullOrEmpty(campaignActivityId))
                {
                    return null;
                }

                return campaignActivityId.ToNullableGuid();
            }

            set
            {
                var campaignActivityId = value.HasValue ? value.ToString() : null;
                this.SetAttributeValue("sp_campaignactivityid", campaignActivityId);
            }
        }

        /// <summary>
        /// Gets or sets total recipients count.
        /// </summary>
        public string TotalRecipients
        {
            // The count is kept as text, not as a number.
            get { return this.GetAttributeValue<string>("sp_totalrecipients"); }
            set { this.SetAttributeValue("sp_totalrecipients", value); }
        }

        /// <summary>
        /// Gets or sets current list id.
        /// </summary>
        public Guid? CurrentListId
        {
            get
            {
                // This text id is kept separate from the CurrentList lookup, and nothing here
                // keeps the two in step.
                var currentListId = this.GetAttributeValue<string>("sp_currentlistid");

                if (string.IsNullOrEmpty(currentListId))
                {
                    return null;
                }

                return currentListId.ToNullableGuid();
            }

            set
            {
                var currentListId = value.HasValue ? value.ToString() : null;
                this.SetAttributeValue("sp_currentlistid", currentListId);
            }
        }

        /// <summary>
        /// Gets or sets current list.
        /// </summary>
        public EntityReference CurrentList
        {
            get { return this.GetAttributeValue<EntityReference>("sp_currentlist"); }
            set { this.SetAttributeValue("sp_currentlist", value); }
        }

        /// <summary>
        /// Gets or sets processing lists queue.
        /// </summary>
        public string ProcessingLists
        {
            get { return this.GetAttributeValue<string>("sp_processinglists"); }
            set { this.SetAttributeValue("sp_processinglists", value); }
        }

        /// <summary>
        /// Gets or sets processed lists queue.
        /// </summary>
        public string ProcessedLists
        {
            get { return this.GetAttributeValue<string>("sp_processedlists"); }
            set { this.SetAttributeValue("sp_processedlists", value); }
        }

        /// <summary>
        /// Gets or sets list info.
        /// </summary>
        public string ListInfo
        {
            get { return this.GetAttributeValue<string>("sp_listinfo"); }
            set { this.SetAttributeValue("sp_listinfo", value); }
        }

        /// <summary>
        /// Gets or sets builded recipients count.
        /// </summary>
        public string RecipientsBatchCount
        {
            get { return this.GetAttributeValue<string>("sp_recipientsbatchcount"); }
            set { this.SetAttributeValue("sp_recipientsbatchcount", value); }
        }

        #endregion // Properties

        #region IValidatableEntity Members

        /// <summary>
        /// Validates the entity.
        /// </summary>
        public void Validate()
        {
            // The fields that are required depend on which entity type the processor fetches.
            switch (this.EntityName)
            {
                case EntityName.Lead:
                case EntityName.Contact:
                    // When explicit recipient ids are present no view is needed, so view checks
                    // are skipped.
                    if (this.IsContainRecipients)
                    {
                        break;
                    }

                    // Without explicit recipients, both a view type and a view id must be set to
                    // build the query.
                    if (this.ViewType == ViewType.Unknown)
                    {
                        throw new ArgumentException($"Parameter has to be set for {nameof(EngageFetchProcessorEntity)} entity.", nameof(this.ViewType));
                    }

                    if (!this.ViewId.HasValue)
                    {
                        throw new ArgumentException($"Parameter has to be set for {nameof(EngageFetchProcessorEntity)} entity.", nameof(this.ViewId));
                    }

                    break;

                case EntityName.CampaignActivity:
                    // A campaign activity fetch needs only the activity id.
                    if (!this.CampaignActivityId.HasValue)
                    {
                        throw new ArgumentException($"Parameter has to be set for {nameof(EngageFetchProcessorEntity)} entity.", nameof(this.CampaignActivityId));
                    }

                    break;

                case EntityName.Campaign:
                    if (!this.CampaignId.HasValue)
                    {
                        throw new ArgumentException($"Parameter has to be set for {nameof(EngageFetchProcessorEntity)} entity.", nameof(this.CampaignId));
                    }

                    // A count of a campaign needs only the campaign id; other actions also need a
                    // stage.
                    if (this.Action == ProcessorAction.Count)
                    {
                        break;
                    }

                    if (this.CampaignStage == CampaignStage.Unknown)
                    {
                        throw new ArgumentException($"Parameter has to be set for {nameof(EngageFetchProcessorEntity)} entity.", nameof(this.CampaignStage));
                    }

                    break;

                default:
                    // Account and any other entity name are rejected here as a plugin error, not
                    // as an argument error.
                    throw new InvalidPluginExecutionException($"Unknown entity name '{this.EntityName.ToStringValue()}' for Acoustic Campaign fetch processor.");
            }
        }

        #endregion // IValidatableEntity Members
    }
}
