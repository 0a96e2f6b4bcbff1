/*
 * Typed access to a mailing record: content, sender details, recipient counts, retry counters,
 * dates, status, and the lead or contact that triggered it. A mailing is either filled in directly
 * or built from a definition. To build it, the caller assigns Definition and calls
 * SetFromDefinition, which copies the template fields and sets status and timestamps. Validate
 * does not throw; it writes messages into a private log, and callers read IsValid and Log
 * afterwards. Definition and Recipient are plain properties, not attributes, so they are not saved
 * with the record.
 */
using System;
using System.Globalization;
using System.Text;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.DataAccess.Validation;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    [EntityLogicalNameAttribute("sp_engagemailing")]
    public class EngageMailingEntity : Entity, IValidatableEntity
    {
        /// <summary>
        /// Holds validation messages, and empty means valid. Only Validate writes to it.
        /// </summary>
        private readonly StringBuilder _log;

        public EngageMailingEntity()
            : base("sp_engagemailing")
        {
            _log = new StringBuilder();
        }

        public string MailingName
        {
            get { return GetAttributeValue<string>("sp_mailingname"); }
            // Text setters in this class store an empty string for null, so the attribute is
            // written as empty rather than cleared.
            set { SetAttributeValue("sp_mailingname", value ?? string.Empty); }
        }

        public string EngageMailingId
        {
            get { return GetAttributeValue<string>("sp_engageid"); }
            set { SetAttributeValue("sp_engageid", value ?? string.Empty); }
        }

        public string Subject
        {
            get { return GetAttributeValue<string>("sp_subject"); }
            set { SetAttributeValue("sp_subject", value ?? string.Empty); }
        }

        public string Personalization
        {
            get { return GetAttributeValue<string>("sp_personalization"); }
            set { SetAttributeValue("sp_personalization", value ?? string.Empty); }
        }

        public string FromName
        {
            get { return GetAttributeValue<string>("sp_fromname"); }
            set { SetAttributeValue("sp_fromname", value ?? string.Empty); }
        }

        public string FromAddress
        {
            get { return GetAttributeValue<string>("sp_fromaddress"); }
            set { SetAttributeValue("sp_fromaddress", value ?? string.Empty); }
        }

        public string ReplyToAddress
        {
            get { return GetAttributeValue<string>("sp_replytoaddress"); }
            set { SetAttributeValue("sp_replytoaddress", value ?? string.Empty); }
        }

        public string HtmlContents
        {
            get { return GetAttributeValue<string>("sp_htmlcontents"); }
            set { SetAttributeValue("sp_htmlcontents", value ?? string.Empty); }
        }

        /// <summary>
        /// The recipient counts are held as text, not as numbers.
        /// </summary>
        public string TotalRecipients
        {
            get { return GetAttributeValue<string>("sp_recipientscount"); }
            set { SetAttributeValue("sp_recipientscount", value ?? string.Empty); }
        }

        public string SucceedeedRecipients
        {
            get { return GetAttributeValue<string>("sp_recipientssucceedeedcount"); }
            set { SetAttributeValue("sp_recipientssucceedeedcount", value ?? string.Empty); }
        }

        public string FailedRecipients
        {
            get { return GetAttributeValue<string>("sp_recipientsfailedcount"); }
            set { SetAttributeValue("sp_recipientsfailedcount", value ?? string.Empty); }
        }

        /// <summary>
        /// Retry counters read as 0 when unset.
        /// </summary>
        public int TotalRetries
        {
            get { return GetAttributeValue<int>("sp_totalretries"); }
            set { SetAttributeValue("sp_totalretries", value); }
        }

        public int ServerRetries
        {
            get { return GetAttributeValue<int>("sp_serverretries"); }
            set { SetAttributeValue("sp_serverretries", value); }
        }

        public DateTime? Requested
        {
            get { return GetAttributeValue<DateTime?>("sp_requesteddate"); }
            set { SetAttributeValue("sp_requesteddate", value); }
        }

        public DateTime? Scheduled
        {
            // Read and written through the sp_sentdate attribute.
            get { return GetAttributeValue<DateTime?>("sp_sentdate"); }
            set { SetAttributeValue("sp_sentdate", value); }
        }

        public string ProcessDuration
        {
            get { return GetAttributeValue<string>("sp_processduration"); }
            set { SetAttributeValue("sp_processduration", value ?? string.Empty); }
        }

        public MailingStatus MailingStatus
        {
            get
            {
                // A missing or empty status reads as Created, so a new record reports Created
                // before any status is stored.
                var value = GetAttributeValue<string>("sp_mailingstatus");

                return string.IsNullOrEmpty(value)
                           ? MailingStatus.Created
                           : EnumHelper.FromString<MailingStatus>(value, true);
            }
            set { SetAttributeValue("sp_mailingstatus", value.ToStringValue()); }
        }

        public MailingSourceType SourceType
        {
            // Read back by description text and written through ToStringValue.
            get { return EnumHelper.FromDescription<MailingSourceType>(GetAttributeValue<string>("sp_sourcetype"), true); }
            set { SetAttributeValue("sp_sourcetype", value.ToStringValue()); }
        }

        public EntityReference DefinitionRef
        {
            get { return GetAttributeValue<EntityReference>("sp_mailingdefinition"); }
            set { SetAttributeValue("sp_mailingdefinition", value); }
        }

        public EntityReference SourceLead
        {
            get { return GetAttributeValue<EntityReference>("sp_sourcelead"); }
            set { SetAttributeValue("sp_sourcelead", value); }
        }

        public EntityReference SourceContact
        {
            get { return GetAttributeValue<EntityReference>("sp_sourcecontact"); }
            set { SetAttributeValue("sp_sourcecontact", value); }
        }

        public string Log
        {
            get { return _log.ToString(); }
        }

        /// <summary>
        /// Meaningful only after Validate, which clears and refills the log.
        /// </summary>
        public bool IsValid
        {
            get { return _log.Length == 0; }
        }

        public EngageMailingDefinitionEntity Definition { get; set; }
        
        public RecipientEntity Recipient { get; set; }

        public void Validate()
        {
            // Clearing first keeps repeated calls from piling up old messages.
            _log.Clear();

            // Mailings with no definition skip the source check entirely.
            if (DefinitionRef == null)
            {
                return;
            }

            // A mailing built from a definition needs a source lead or a source contact. On
            // failure, the log gets the message on one line and the parameter names on the next.
            if (SourceLead == null && SourceContact == null)
            {
                string message = $"Parameter has to be set for {nameof(EngageMailingEntity)} entity.";
                const string parameter = "SourceLead and SourceContact";

                _log.AppendLine(message);
                _log.AppendLine(parameter);
            }
        }

        /// <summary>
        /// Precondition: Definition must be set, since every line below reads it.
        /// </summary>
        public void SetFromDefinition()
        {
            // One timestamp serves both Requested and, when the definition has no schedule,
            // Scheduled, so the two then match exactly.
            var now = DateTime.UtcNow;
            var schedule = Definition.Scheduled ?? now;

            // Invariant culture fixes the layout: the template name, then month/day/year, then
            // 12-hour time with four fractional-second digits and AM/PM, then "(UTC)".
            MailingName = string.Format(CultureInfo.InvariantCulture, "{0} {1:MM/dd/yyyy hh:mm:ss.ffff tt} (UTC)", Definition.TemplateName, schedule);
            // Mailings built here are marked automated and start in Processing rather than
            // Created.
            SourceType = MailingSourceType.Automated;
            MailingStatus = MailingStatus.Processing;
            Subject = Definition.Subject;
            Personalization = Definition.IsPersonalized
                                  ? Definition.Personalization
                                  : string.Empty;
            FromName = Definition.FromName;
            FromAddress = Definition.FromAddress;
            ReplyToAddress = Definition.ReplyToAddress;
            Requested = now;
            Scheduled = schedule;
        }
    }
}
