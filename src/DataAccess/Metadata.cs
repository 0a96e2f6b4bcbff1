namespace Telrevia.CRM.Plugins.DataAccess
{
    using System;

	/// <summary>
	/// Dynamics CRM Entities Metadata.
	/// </summary>
    public static class Metadata
    {
        #region Queries Metadata

        /// <summary>
        /// Class containing named queries.
        /// </summary>
        public abstract class Query
        {
            /// <summary>
            /// Fetch xml query name.
            /// </summary>
            public const string FetchXml = "fetchxml";

            /// <summary>
            /// Prevents a default instance of the <see cref="Query"/> class from being created.
            /// </summary>
            protected Query()
            {
            }
        }

        #endregion

        #region Annotation Metadata
        /// <summary>
        /// Class containing metadata for <see cref="Annotation"/> CRM record.
        /// </summary>
        public static class Annotation
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "annotation";

            /// <summary>
            /// Object ID field name.
            /// </summary>
            public const string ObjectId = "objectid";

            /// <summary>
            /// Subject field name.
            /// </summary>
            public const string Subject = "subject";

            /// <summary>
            /// Note Text field name.
            /// </summary>
            public const string NoteText = "notetext";

            /// <summary>
            /// Mime Type field name.
            /// </summary>
            public const string MimeType = "mimetype";

            /// <summary>
            /// File Name field name.
            /// </summary>
            public const string FileName = "filename";

            /// <summary>
            /// Document Body field name.
            /// </summary>
            public const string DocumentBody = "documentbody";
        }
        #endregion

        #region Business Unit Metadata
        /// <summary>
        /// Class containing metadata for <see cref="BusinessUnit"/> CRM record.
        /// </summary>
        public static class BusinessUnit
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "businessunit";

            /// <summary>
            /// Business Unit ID field name.
            /// </summary>
            public const string BusinessUnitId = "businessunitid";

            /// <summary>
            /// Name field name.
            /// </summary>
            public const string Name = "name";
        }
        #endregion

        #region Campaign Metadata
        /// <summary>
        /// Class containing metadata for <see cref="Campaign"/> CRM record.
        /// </summary>
        public static class Campaign
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "campaign";

            /// <summary>
            /// Name field name.
            /// </summary>
            public const string Name = "name";

            /// <summary>
            /// Campaign ID field name.
            /// </summary>
            public const string CampaignId = "campaignid";
        }

		#endregion

		#region Campaign Activity Metadata
		/// <summary>
		/// Class containing metadata for <see cref="CampaignActivity"/> CRM record.
		/// </summary>
		public static class CampaignActivity
		{
			/// <summary>
			/// Entity logical name.
			/// </summary>
			public const string EntityName = "campaignactivity";

			/// <summary>
			/// Activity ID field name.
			/// </summary>
			public const string ActivityId = "activityid";
		}

		#endregion

		#region Campaign Activity Item Metadata
		/// <summary>
		/// Class containing metadata for <see cref="CampaignActivityItem"/> CRM record.
		/// </summary>
		public static class CampaignActivityItem
		{
			/// <summary>
			/// Entity logical name.
			/// </summary>
			public const string EntityName = "campaignactivityitem";

			/// <summary>
			/// Item ID field name.
			/// </summary>
			public const string ItemId = "itemid";
			
			/// <summary>
			/// Campaign Activity ID field name.
			/// </summary>
			public const string CampaignActivityId = "campaignactivityid";
		}

		#endregion

		#region Campaign Item Metadata
		/// <summary>
		/// Class containing metadata for <see cref="CampaignItem"/> CRM record.
		/// </summary>
		public static class CampaignItem
		{
			/// <summary>
			/// Entity logical name.
			/// </summary>
			public const string EntityName = "campaignitem";

			/// <summary>
			/// Entity ID field name.
			/// </summary>
			public const string EntityId = "entityid";

			/// <summary>
			/// Campaign ID field name.
			/// </summary>
			public const string CampaignId = "campaignid";
		}
		#endregion

        #region Contact Metadata
        /// <summary>
        /// Class containing metadata for <see cref="Contact"/> CRM record.
        /// </summary>
        public static class Contact
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "contact";

			/// <summary>
			/// Contact ID field name.
			/// </summary>
			public const string ContactId = "contactid";

			/// <summary>
			/// Converted On field name.
			/// </summary>
			public const string ConvertedOn = "sp_convertedon";

			/// <summary>
			/// Originating Lead ID field name.
			/// </summary>
			public const string OriginatingLeadId = "originatingleadid";
		}
		#endregion

		#region CRM Common Field Metadata
		/// <summary>
		/// Class containing general metadata for CRM records.
		/// </summary>
		public static class CrmCommonFields
        {
			/// <summary>
			/// Created On field name.
			/// </summary>
			public const string CreatedOn = "createdon";

			/// <summary>
			/// Status Code field name.
			/// </summary>
			public const string StatusCode = "statuscode";
        }
        #endregion

        #region EngageApiCommand Metadata
        /// <summary>
        /// Class containing metadata for <see cref="EngageApiCommand"/> CRM record.
        /// </summary>
        public static class EngageApiCommand
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "sp_engageapicommand";

            /// <summary>
            /// Command Name field name.
            /// </summary>
            public const string CommandName = "sp_name";

            /// <summary>
            /// Command Status field name.
            /// </summary>
            public const string CommandStatus = "sp_commandstatus";

            /// <summary>
            /// Access Token field name.
            /// </summary>
            public const string AccessToken = "sp_accesstoken";

            /// <summary>
            /// Request field name.
            /// </summary>
            public const string Request = "sp_request";

            /// <summary>
            /// Response field name.
            /// </summary>
            public const string Response = "sp_response";

            /// <summary>
            /// Connection Attempts field name.
            /// </summary>
            public const string ConnectionAttempts = "sp_attempts";

            /// <summary>
            /// Error Log Full field name.
            /// </summary>
            public const string ErrorLogFull = "sp_errorlogfull";

            /// <summary>
            /// Error Log Client field name.
            /// </summary>
            public const string ErrorLogClient = "sp_errorlogclient";

            /// <summary>
            /// Service URI field name.
            /// </summary>
            public const string ServiceUri = "sp_serviceuri";
        }
        #endregion

        #region EngageCampaign Metadata
        /// <summary>
        /// Class containing metadata for <see cref="EngageCampaign"/> CRM record.
        /// </summary>
        public static class EngageCampaign
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "sp_engagecampaign";

            /// <summary>
            /// Engage Campaign ID field name.
            /// </summary>
            public const string EngageCampaignId = "sp_engagecampaignid";

            /// <summary>
            /// Campaign Lookup field name.
            /// </summary>
            public const string Campaign = "sp_parentcampaign";

            /// <summary>
            /// Campaign ID field name.
            /// </summary>
            public const string CampaignId = "sp_campaignid";

            /// <summary>
            /// Campaign Name field name.
            /// </summary>
            public const string CampaignName = "sp_campaignname";

            /// <summary>
            /// Business Unit field name.
            /// </summary>
            public const string BusinessUnitName = "sp_businessunitname";

            /// <summary>
            /// Full Campaign Name field name.
            /// </summary>
            public const string FullCampaignName = "sp_fullcampaignname";

            /// <summary>
            /// Batch ID field name.
            /// </summary>
            public const string BatchId = "sp_batchid";
        }
        #endregion

        #region EngageCampaignMember Metadata
        /// <summary>
        /// Class containing metadata for <see cref="EngageCampaignMember"/> CRM record.
        /// </summary>
        public static class EngageCampaignMember
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "sp_engagecampaignmembers";

            /// <summary>
            /// Name field name.
            /// </summary>
            public const string Name = "sp_name";

            /// <summary>
            /// Engage Campaign lookup field name.
            /// </summary>
            public const string EngageCampaign = "sp_engagecampaign";

            /// <summary>
            /// Member ID field name.
            /// </summary>
            public const string MemberId = "sp_memberid";

            /// <summary>
            /// Member CRM ID field name.
            /// </summary>
            public const string MemberEngageId = "sp_memberengageid";

            /// <summary>
            /// Member Type field name.
            /// </summary>
            public const string MemberType = "sp_membertype";

            /// <summary>
            /// Contact lookup field name.
            /// </summary>
            public const string Contact = "sp_contact";

            /// <summary>
            /// Lead lookup field name.
            /// </summary>
            public const string Lead = "sp_lead";
        }
        #endregion

        #region EngageDeletedObjectPointer Metadata
        /// <summary>
        /// Class containing metadata for <see cref="EngageDeletedObjectPointer"/> CRM record.
        /// </summary>
        public static class EngageDeletedObjectPointer
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "sp_deletedobjectpointer";

            /// <summary>
            /// Deleted Object ID field name.
            /// </summary>
            public const string DeletedObjectId = "sp_deletedobjectid";

            /// <summary>
            /// Deleted Object Engage ID field name.
            /// </summary>
            public const string DeletedObjectEngageId = "sp_deletedobjectengageid";

            /// <summary>
            /// Deleted Object Type field name.
            /// </summary>
            public const string DeletedObjectType = "sp_deletedobjecttype";

            /// <summary>
            /// Deleted Object Date field name.
            /// </summary>
            public const string DeletedObjectDate = "sp_objectdeleteddate";

            /// <summary>
            /// Plugin Execution Date field name.
            /// </summary>
            public const string PluginExecutionDate = "sp_pluginexecutiondate";
        }
        #endregion

        #region EngageFetchManager Metadata
        /// <summary>
        /// Class containing metadata for <see cref="EngageFetchManager"/> CRM record.
        /// </summary>
        public static class EngageFetchManager
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "sp_engagefetchmanager";

            /// <summary>
            /// Batch ID field name.
            /// </summary>
            public const string BatchId = "sp_batchid";

            /// <summary>
            /// Continuation Token field name.
            /// </summary>
            public const string ContinuationToken = "sp_continuationtoken";

            /// <summary>
            /// Request field name.
            /// </summary>
            public const string Request = "sp_request";

            /// <summary>
            /// Response field name.
            /// </summary>
            public const string Response = "sp_response";

            /// <summary>
            /// Connection Attempts field name.
            /// </summary>
            public const string ConnectionAttempts = "sp_attempts";

            /// <summary>
            /// Error Log field name.
            /// </summary>
            public const string ErrorLog = "sp_errorlog";
        }
        #endregion

        #region EngageFetchProcessor Metadata
        /// <summary>
        /// Class containing metadata for <see cref="EngageFetchProcessor"/> CRM record.
        /// </summary>
        public static class EngageFetchProcessor
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "sp_engagefetchprocessor";

            /// <summary>
            /// Engage Fetch Processor ID field name.
            /// </summary>
            public const string EngageFetchProcessorId = "sp_engagefetchprocessorid";

            /// <summary>
            /// Action field name.
            /// </summary>
            public const string Action = "sp_action";

            /// <summary>
            /// Campaign Stage field name.
            /// </summary>
            public const string CampaignStage = "sp_campaignstage";

            /// <summary>
            /// Entity Name field name.
            /// </summary>
            public const string ProcessingEntityName = "sp_entityname";

            /// <summary>
            /// Batch Size field name.
            /// </summary>
            public const string BatchSize = "sp_batchsize";

            /// <summary>
            /// View Type field name.
            /// </summary>
            public const string ViewType = "sp_viewtype";

            /// <summary>
            /// View ID field name.
            /// </summary>
            public const string ViewId = "sp_viewid";

            /// <summary>
            /// Campaign Activity ID field name.
            /// </summary>
            public const string CampaignActivityId = "sp_campaignactivityid";

            /// <summary>
            /// Campaign ID field name.
            /// </summary>
            public const string CampaignId = "sp_campaignid";

            /// <summary>
            /// Engage Campaign ID field name.
            /// </summary>
            public const string EngageCampaignId = "sp_engagecampaignid";

            /// <summary>
            /// Processing Lists field name.
            /// </summary>
            public const string ProcessingLists = "sp_processinglists";

            /// <summary>
            /// Processed Lists field name.
            /// </summary>
            public const string ProcessedLists = "sp_processedlists";

            /// <summary>
            /// Current List field name.
            /// </summary>
            public const string CurrentList = "sp_currentlist";

            /// <summary>
            /// Current List ID field name.
            /// </summary>
            public const string CurrentListId = "sp_currentlistid";

            /// <summary>
            /// Total Recipients field name.
            /// </summary>
            public const string TotalRecipients = "sp_totalrecipients";

            /// <summary>
            /// Is More Recipients field name.
            /// </summary>
            public const string IsMoreRecipients = "sp_ismorerecipients";

            /// <summary>
            /// Is Account List Type field name.
            /// </summary>
            public const string IsAccountListType = "sp_isaccountlisttype";

            /// <summary>
            /// Page field name.
            /// </summary>
            public const string Page = "sp_page";

            /// <summary>
            /// Current Paging Cookie field name.
            /// </summary>
            public const string CurrentPagingCookie = "sp_currentpagingcookie";

            /// <summary>
            /// Next Paging Cookie field name.
            /// </summary>
            public const string NextPagingCookie = "sp_nextpagingcookie";

            /// <summary>
            /// Recipients field name.
            /// </summary>
            public const string Recipients = "sp_recipients";

            /// <summary>
            /// Raw Recipients field name.
            /// </summary>
            public const string RawRecipients = "sp_rawrecipients";

            /// <summary>
            /// Recipients Batch Count field name.
            /// </summary>
            public const string RecipientsBatchCount = "sp_recipientsbatchcount";

            /// <summary>
            /// List Info field name.
            /// </summary>
            public const string ListInfo = "sp_listinfo";

            /// <summary>
            /// Is API Call field name.
            /// </summary>
            public const string IsApiCall = "sp_isapicall";
        }
        #endregion

        #region  EngageGeneralSettings Metadata
        /// <summary>
        /// Class containing metadata for <see cref="EngageGeneralSettings"/> CRM record.
        /// </summary>
        public static class EngageGeneralSettings
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "sp_engagegeneralsettings";

            /// <summary>
            /// End Point field name.
            /// </summary>
            public const string EndPoint = "sp_endpoint";

            /// <summary>
            /// Refresh Token field name.
            /// </summary>
            public const string RefreshToken = "sp_refreshtoken";

            /// <summary>
            /// List ID field name.
            /// </summary>
            public const string ListId = "sp_listid";

            /// <summary>
            /// Tracing field name.
            /// </summary>
            public const string Tracing = "sp_tracing";
        }
        #endregion

        #region EngageMailing Metadata
        /// <summary>
        /// Class containing metadata for <see cref="EngageMailing"/> CRM record.
        /// </summary>
        public static class EngageMailing
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "sp_engagemailing";

            /// <summary>
            /// Mailing Name field name.
            /// </summary>
            public const string MailingName = "sp_mailingname";

            /// <summary>
            /// Definition field name.
            /// </summary>
            public const string Definition = "sp_mailingdefinition";

            /// <summary>
            /// Mailing Status field name.
            /// </summary>
            public const string MailingStatus = "sp_mailingstatus";

            /// <summary>
            /// Engage Mailing ID field name.
            /// </summary>
            public const string EngageMailingId = "sp_engageid";

            /// <summary>
            /// Subject field name.
            /// </summary>
            public const string Subject = "sp_subject";

            /// <summary>
            /// Personalization field name.
            /// </summary>
            public const string Personalization = "sp_personalization";

            /// <summary>
            /// From Name field name.
            /// </summary>
            public const string FromName = "sp_fromname";

            /// <summary>
            /// From Address field name.
            /// </summary>
            public const string FromAddress = "sp_fromaddress";

            /// <summary>
            /// Reply To Address field name.
            /// </summary>
            public const string ReplyToAddress = "sp_replytoaddress";

            /// <summary>
            /// Recipients Count field name.
            /// </summary>
            public const string TotalRecipients = "sp_recipientscount";

            /// <summary>
            /// Recipients succeedeed Count field name.
            /// </summary>
            public const string SucceedeedRecipients = "sp_recipientssucceedeedcount";

            /// <summary>
            /// Recipients Failed Count field name.
            /// </summary>
            public const string FailedRecipients = "sp_recipientsfailedcount";

            /// <summary>
            /// Total Retries field name.
            /// </summary>
            public const string TotalRetries = "sp_totalretries";

            /// <summary>
            /// Server Retries field name.
            /// </summary>
            public const string ServerRetries = "sp_serverretries";

            /// <summary>
            /// Requested Date field name.
            /// </summary>
            public const string Requested = "sp_requesteddate";

            /// <summary>
            /// Schedule Date field name.
            /// </summary>
            public const string Scheduled = "sp_sentdate";

            /// <summary>
            /// Process Duration field name.
            /// </summary>
            public const string ProcessDuration = "sp_processduration";

            /// <summary>
            /// Source Type field name.
            /// </summary>
            public const string SourceType = "sp_sourcetype";

            /// <summary>
            /// Source Lead field name.
            /// </summary>
            public const string SourceLead = "sp_sourcelead";

            /// <summary>
            /// Source Contact field name.
            /// </summary>
            public const string SourceContact = "sp_sourcecontact";

            /// <summary>
            /// HTML Contents field name.
            /// </summary>
            public const string HtmlContents = "sp_htmlcontents";
        }
        #endregion

        #region EngageMailingDefinition Metadata
        /// <summary>
        /// Class containing metadata for <see cref="EngageMailingDefinition"/> CRM record.
        /// </summary>
        public static class EngageMailingDefinition
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "sp_engagemailingdefinition";

            /// <summary>
            /// Template ID field name.
            /// </summary>
            public const string TemplateId = "sp_templateid";

            /// <summary>
            /// Template Name field name.
            /// </summary>
            public const string TemplateName = "sp_templatename";

            /// <summary>
            /// Subject field name.
            /// </summary>
            public const string Subject = "sp_subject";

            /// <summary>
            /// From Name field name.
            /// </summary>
            public const string FromName = "sp_fromname";

            /// <summary>
            /// From Address field name.
            /// </summary>
            public const string FromAddress = "sp_fromaddress";

            /// <summary>
            /// Reply To Address field name.
            /// </summary>
            public const string ReplyToAddress = "sp_replytoaddress";

            /// <summary>
            /// Scheduled field name.
            /// </summary>
            public const string Scheduled = "sp_scheduled";

            /// <summary>
            /// Personalization Enabled field name.
            /// </summary>
            public const string PersonalizationEnabled = "sp_personalizationenabled";

            /// <summary>
            /// Personalization field name.
            /// </summary>
            public const string Personalization = "sp_personalization";
        }
        #endregion

        #region EngageProxySettings Metadata
        /// <summary>
        /// Class containing metadata for <see cref="EngageProxySettings"/> CRM record.
        /// </summary>
        public static class EngageProxySettings
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "sp_proxysettings";

            /// <summary>
            /// Is Enabled field name.
            /// </summary>
            public const string IsEnabled = "sp_isproxyenabled";

            /// <summary>
            /// Address field name.
            /// </summary>
            public const string Address = "sp_proxyaddress";

            /// <summary>
            /// User Name field name.
            /// </summary>
            public const string UserName = "sp_username";

            /// <summary>
            /// Password field name.
            /// </summary>
            public const string Password = "sp_password";
        }
        #endregion

        #region EngageSendMailSettings Metadata
        /// <summary>
        /// Class containing metadata for <see cref="EngageSendMailSettings"/> CRM record.
        /// </summary>
        public static class EngageSendMailSettings
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "sp_engagessesettings";

            /// <summary>
            /// Host Name field name.
            /// </summary>
            public const string HostName = "sp_hostname";
        }
        #endregion

        #region EngageSyncFields Metadata
        /// <summary>
        /// Class containing metadata for EngageSyncFields.
        /// </summary>
        public static class EngageSyncFields
        {
            /// <summary>
            /// Sync With Engage field name.
            /// </summary>
            public const string EngageSync = "sp_synctoengage";

            /// <summary>
            /// Engage ID field name.
            /// </summary>
            public const string EngageId = "sp_engageid";
        }
        #endregion

        #region  EngageTokenStorage Metadata
        /// <summary>
        /// Class containing metadata for <see cref="EngageTokenStorage"/> CRM record.
        /// </summary>
        public static class EngageTokenStorage
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "sp_engagetokenstorage";

            /// <summary>
            /// Name field name.
            /// </summary>
            public const string Name = "sp_name";

            /// <summary>
            /// Access Token field name.
            /// </summary>
            public const string AccessToken = "sp_access_token";

            /// <summary>
            /// Expiration field name.
            /// </summary>
            public const string Expiration = "sp_expiration";

            /// <summary>
            /// Is Test Connection field name.
            /// </summary>
            public const string IsTestConnection = "sp_istestconnection";
        }
        #endregion

        #region Lead Metadata
        /// <summary>
        /// Class containing metadata for <see cref="Lead"/> CRM record.
        /// </summary>
        public static class Lead
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "lead";

            /// <summary>
            /// Lead ID field name.
            /// </summary>
            public const string LeadId = "leadid";

			/// <summary>
			/// Source Campaign ID field name.
			/// </summary>
			public const string SourceCampaign = "campaignid";
		}
        #endregion

        #region MarketingList Metadata
        /// <summary>
        /// Class containing metadata for <see cref="MarketingList"/> CRM record.
        /// </summary>
        public static class MarketingList
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "list";

            /// <summary>
            /// List ID field name.
            /// </summary>
            public const string ListId = "listid";

            /// <summary>
            /// List Name field name.
            /// </summary>
            public const string ListName = "listname";

            /// <summary>
            /// List Type field name.
            /// </summary>
            public const string ListType = "type";

            /// <summary>
            /// List Query field name.
            /// </summary>
            public const string ListQuery = "query";

            /// <summary>
            /// List Member Type field name.
            /// </summary>
            public const string ListMemberType = "createdfromcode";
        }
        #endregion

        #region MarketingListMember Metadata
        /// <summary>
        /// Class containing metadata for <see cref="MarketingListMember"/> CRM record.
        /// </summary>
        public static class MarketingListMember
        {
            /// <summary>
            /// Entity logical name.
            /// </summary>
            public const string EntityName = "listmember";

            /// <summary>
            /// Entity ID field name.
            /// </summary>
            public const string EntityId = "entityid";

            /// <summary>
            /// List ID field name.
            /// </summary>
            public const string ListId = "listid";
        }

		#endregion

		#region Saved Query Metadata
		/// <summary>
		/// Class containing metadata for <see cref="SavedQuery"/> CRM record.
		/// </summary>
		public static class SavedQuery
		{
			/// <summary>
			/// Entity logical name.
			/// </summary>
			public const string EntityName = "savedquery";

			/// <summary>
			/// Saved Query ID field name.
			/// </summary>
			public const string SavedQueryId = "savedqueryid";
		}

		#endregion

		#region System User Metadata
		/// <summary>
		/// Class containing metadata for <see cref="SystemUser"/> CRM record.
		/// </summary>
		public static class SystemUser
		{
			/// <summary>
			/// Entity logical name.
			/// </summary>
			public const string EntityName = "systemuser";

			/// <summary>
			/// System User ID field name.
			/// </summary>
			public const string SystemUserId = "systemuserid";

			/// <summary>
			/// Business Unit ID field name.
			/// </summary>
			public const string BusinessUnitId = "businessunitid";
		}
		#endregion

		#region User Query Metadata

		/// <summary>
		/// Class containing metadata for <see cref="UserQuery"/> CRM record.
		/// </summary>
		public static class UserQuery
		{
			/// <summary>
			/// Entity logical name.
			/// </summary>
			public const string EntityName = "userquery";

			/// <summary>
			/// User Query ID field name.
			/// </summary>
			public const string UserQueryId = "userqueryid";
		}
        #endregion
    }
}
