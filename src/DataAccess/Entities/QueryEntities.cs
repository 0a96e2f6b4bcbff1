/*
 * Read-only access to the FetchXML text of system views (savedquery) and personal views
 * (userquery). The property reads as null when the attribute was not retrieved.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    [EntityLogicalNameAttribute("savedquery")]
    public class SavedQueryEntity : Entity
    {
        public SavedQueryEntity()
            : base("savedquery")
        {
        }

        public string FetchXml
        {
            get { return GetAttributeValue<string>("fetchxml"); }
        }
    }

    [EntityLogicalNameAttribute("userquery")]
    public class UserQueryEntity : Entity
    {
        public UserQueryEntity()
            : base("userquery")
        {
        }

        public string FetchXml
        {
            get { return GetAttributeValue<string>("fetchxml"); }
        }
    }
}
