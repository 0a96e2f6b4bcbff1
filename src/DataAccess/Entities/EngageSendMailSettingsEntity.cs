/*
 * Typed access to the send-mail settings record. Its host name becomes an endpoint and must be
 * present.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Telrevia.CRM.Plugins.Communication.Endpoints;
using Telrevia.CRM.Plugins.DataAccess.Validation;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    [EntityLogicalNameAttribute("sp_engagessesettings")]
    public class EngageSendMailSettingsEntity : Entity, IValidatableEntity
    {
        public EngageSendMailSettingsEntity()
            : base("sp_engagessesettings")
        {
        }

        /// <summary>
        /// Builds a new endpoint on each read.
        /// </summary>
        public TelreviaEndpoint Host
        {
            get { return new TelreviaEndpoint(GetAttributeValue<string>("sp_hostname")); }
        }

        /// <summary>
        /// Both null and empty host names throw.
        /// </summary>
        public void Validate()
        {
            if (string.IsNullOrEmpty(GetAttributeValue<string>("sp_hostname")))
            {
                throw new InvalidPluginExecutionException("Host has to be set is Acoustic Campaign Settings.");
            }
        }
    }
}
