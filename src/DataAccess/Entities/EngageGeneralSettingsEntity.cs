/*
 * Typed access to the general settings record: the remote endpoint, refresh token, list id and
 * tracing flag. Validate requires an endpoint.
 */
using System;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Telrevia.CRM.Plugins.Communication.Endpoints;
using Telrevia.CRM.Plugins.DataAccess.Validation;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    [EntityLogicalNameAttribute("sp_engagegeneralsettings")]
    public class EngageGeneralSettingsEntity : Entity, IValidatableEntity
    {
        public EngageGeneralSettingsEntity()
            : base("sp_engagegeneralsettings")
        {
        }

        /// <summary>
        /// Each read builds a new endpoint object from the stored URL text; assigning null clears
        /// the attribute.
        /// </summary>
        public TelreviaEndpoint Endpoint
        {
            get { return new TelreviaEndpoint(GetAttributeValue<string>("sp_endpoint")); }
            set { SetAttributeValue("sp_endpoint", value?.Url); }
        }

        public string RefreshToken
        {
            get { return GetAttributeValue<string>("sp_refreshtoken"); }
            set { SetAttributeValue("sp_refreshtoken", value); }
        }

        public string ListId
        {
            get { return GetAttributeValue<string>("sp_listid"); }
            set { SetAttributeValue("sp_listid", value); }
        }

        /// <summary>
        /// Reads false when the attribute is unset.
        /// </summary>
        public bool Tracing
        {
            get { return GetAttributeValue<bool>("sp_tracing"); }
            set { SetAttributeValue("sp_tracing", value); }
        }

        /// <summary>
        /// Checks the raw attribute rather than Endpoint, so no endpoint object is built; both null
        /// and empty fail.
        /// </summary>
        public void Validate()
        {
            if (string.IsNullOrEmpty(GetAttributeValue<string>("sp_endpoint")))
            {
                throw new ArgumentException($"Parameter has to be set for {nameof(EngageGeneralSettingsEntity)} entity.", nameof(this.Endpoint));
            }
        }
    }
}
