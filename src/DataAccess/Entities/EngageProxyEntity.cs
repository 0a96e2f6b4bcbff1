/*
 * Typed, mostly read-only access to proxy settings: an enabled flag, address, user name and
 * password. Communicator uses these to build its WebProxy.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Telrevia.CRM.Plugins.Communication.Endpoints;
using Telrevia.CRM.Plugins.DataAccess.Validation;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    [EntityLogicalNameAttribute("sp_proxysettings")]
    public class EngageProxyEntity : Entity, IValidatableEntity
    {
        public EngageProxyEntity()
            : base("sp_proxysettings")
        {
        }

        public bool IsEnabled
        {
            get { return GetAttributeValue<bool>("sp_isproxyenabled"); }
            set { SetAttributeValue("sp_isproxyenabled", value); }
        }

        /// <summary>
        /// Each read builds a new endpoint from the stored address text; Communicator uses its
        /// ProxyUri.
        /// </summary>
        public ProxyEndpoint Address
        {
            get { return new ProxyEndpoint(GetAttributeValue<string>("sp_proxyaddress")); }
        }

        public string UserName
        {
            get { return GetAttributeValue<string>("sp_username"); }
        }

        public string Password
        {
            get { return GetAttributeValue<string>("sp_password"); }
        }

        /// <summary>
        /// A disabled proxy passes without an address; only an enabled one must have one.
        /// </summary>
        public void Validate()
        {
            if (!IsEnabled)
            {
                return;
            }

            if (string.IsNullOrEmpty(GetAttributeValue<string>("sp_proxyaddress")))
            {
                throw new InvalidPluginExecutionException("Address has to be set is Acoustic Campaign Proxy Settings.");
            }
        }

        /// <summary>
        /// Builds an unsaved, disabled settings object. When passed to Communicator, it makes the
        /// constructor skip proxy setup.
        /// </summary>
        public static EngageProxyEntity GetStubEntity()
        {
            return new EngageProxyEntity
                       {
                           IsEnabled = false,
                       };
        }
    }
}
