/*
 * Typed access to a mailing definition: template, subject, sender and reply-to, personalization
 * and an optional schedule. EngageMailingEntity.SetFromDefinition copies these into a new mailing.
 */
using System;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    [EntityLogicalNameAttribute("sp_engagemailingdefinition")]
    public class EngageMailingDefinitionEntity : Entity
    {
        public EngageMailingDefinitionEntity()
            : base("sp_engagemailingdefinition")
        {
        }

        /// <summary>
        /// Also forms the start of the generated mailing name.
        /// </summary>
        public string TemplateName
        {
            get { return GetAttributeValue<string>("sp_templatename"); }
            set { SetAttributeValue("sp_templatename", value); }
        }

        public string TemplateId
        {
            get { return GetAttributeValue<string>("sp_templateid"); }
            set { SetAttributeValue("sp_templateid", value); }
        }

        public string Subject
        {
            get { return GetAttributeValue<string>("sp_subject"); }
            set { SetAttributeValue("sp_subject", value); }
        }

        public string FromName
        {
            get { return GetAttributeValue<string>("sp_fromname"); }
            set { SetAttributeValue("sp_fromname", value); }
        }

        public string FromAddress
        {
            get { return GetAttributeValue<string>("sp_fromaddress"); }
            set { SetAttributeValue("sp_fromaddress", value); }
        }

        public string ReplyToAddress
        {
            get { return GetAttributeValue<string>("sp_replytoaddress"); }
            set { SetAttributeValue("sp_replytoaddress", value); }
        }

        /// <summary>
        /// Copied into a mailing only when IsPersonalized is true; otherwise the mailing gets an
        /// empty string.
        /// </summary>
        public string Personalization
        {
            get { return GetAttributeValue<string>("sp_personalization"); }
            set { SetAttributeValue("sp_personalization", value); }
        }

        /// <summary>
        /// Reads false when unset, so personalization is off by default.
        /// </summary>
        public bool IsPersonalized
        {
            get { return GetAttributeValue<bool>("sp_personalizationenabled"); }
            set { SetAttributeValue("sp_personalizationenabled", value); }
        }

        /// <summary>
        /// When null, SetFromDefinition schedules the mailing for the current UTC time.
        /// </summary>
        public DateTime? Scheduled
        {
            get { return GetAttributeValue<DateTime?>("sp_scheduled"); }
            set { SetAttributeValue("sp_scheduled", value); }
        }
    }
}
