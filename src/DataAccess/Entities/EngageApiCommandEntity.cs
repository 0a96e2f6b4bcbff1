using System;
using Microsoft.Xrm.Sdk.Client;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.DataAccess.Validation;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    /// <summary>
    /// The Engage API Command entity.
    /// </summary>
    [EntityLogicalName("sp_engageapicommand")]
    public class EngageApiCommandEntity : Microsoft.Xrm.Sdk.Entity, IValidatableEntity
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EngageApiCommandEntity"/> class.
        /// </summary>
        public EngageApiCommandEntity()
            : base("sp_engageapicommand")
        {
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public CommandName Name
        {
            // The stored text is matched against enum descriptions, not member names, with case
            // ignored.
            get { return EnumHelper.FromDescription<CommandName>(this.GetAttributeValue<string>("sp_name"), true); }
            set { this.SetAttributeValue("sp_name", value.ToStringValue()); }
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        public SendStatus Status
        {
            get
            {
                var status = this.GetAttributeValue<string>("sp_commandstatus");

                // A missing or empty status is read as Created, so new commands need no explicit
                // status.
                if (string.IsNullOrEmpty(status))
                {
                    return SendStatus.Created;
                }

                // Status is parsed from the enum name, unlike Name, which is parsed from its
                // description.
                return EnumHelper.FromString<SendStatus>(status, true);
            }

            set { this.SetAttributeValue("sp_commandstatus", value.ToStringValue()); }
        }

        /// <summary>
        /// Gets or sets the fail status.
        /// </summary>
        public FailStatus FailStatus { get; set; }

        /// <summary>
        /// Gets or sets the attempts.
        /// </summary>
        public string Attempts
        {
            get { return this.GetAttributeValue<string>("sp_attempts"); }
            set { this.SetAttributeValue("sp_attempts", value); }
        }

        /// <summary>
        /// Gets or sets the access token.
        /// </summary>
        public string AccessToken
        {
            get { return this.GetAttributeValue<string>("sp_accesstoken"); }
            set { this.SetAttributeValue("sp_accesstoken", value); }
        }

        /// <summary>
        /// Gets or sets the service URI.
        /// </summary>
        public string ServiceUri
        {
            get { return this.GetAttributeValue<string>("sp_serviceuri"); }
            set { this.SetAttributeValue("sp_serviceuri", value); }
        }

        /// <summary>
        /// Gets or sets the request XML.
        /// </summary>
        public string Request
        {
            get { return this.GetAttributeValue<string>("sp_request"); }
            set { this.SetAttributeValue("sp_request", value); }
        }

        /// <summary>
        /// Gets or sets the response XML.
        /// </summary>
        public string Response
        {
            get { return this.GetAttributeValue<string>("sp_response"); }
            set { this.SetAttributeValue("sp_response", value); }
        }

        /// <summary>
        /// Gets or sets the concise log.
        /// </summary>
        public string ClientLog
        {
            get { return this.GetAttributeValue<string>("sp_errorlogclient"); }
            set { this.SetAttributeValue("sp_errorlogclient", value); }
        }

        /// <summary>
        /// Gets or sets the complete log.
        /// </summary>
        public string FullLog
        {
            get { return this.GetAttributeValue<string>("sp_errorlogfull"); }

            set
            {
                // Setting FullLog also overwrites ClientLog, so the concise form always follows
                // the latest full log.
                var conciseLog = GetConciseLog(value);

                this.SetAttributeValue("sp_errorlogfull", value);
                // With no concise part found the whole log is copied, so ClientLog is never left
                // empty while FullLog has text.
                this.SetAttributeValue("sp_errorlogclient", !string.IsNullOrEmpty(conciseLog) ? conciseLog : value);
            }
        }

        #endregion // Properties

        #region IValidatableEntity Members

        /// <summary>
        /// Validates the entity.
        /// </summary>
        public void Validate()
        {
            // Unknown marks an unset or unmatched name, which cannot be sent as a command.
            if (Name == CommandName.Unknown)
            {
                throw new ArgumentException($"Parameter has to be set for {nameof(EngageApiCommandEntity)} entity.", nameof(this.Name));
            }
        }

        #endregion // IValidatableEntity Members

        private static string GetConciseLog(string log)
        {
            if (string.IsNullOrEmpty(log))
            {
                return string.Empty;
            }

            // The concise log is everything before the first "--- Attempts ---" marker, matched
            // without regard to case.
            var index = log.IndexOf("--- Attempts ---", StringComparison.OrdinalIgnoreCase);

            if (index != -1)
            {
                // For example, "Timeout\n--- Attempts ---\n1..." gives "Timeout"; a marker at the
                // very start gives an empty string, and the full log is then used.
                return log.Remove(index).Trim();
            }

            // With no marker the caller falls back to the full log.
            return string.Empty;
        }
    }
}
