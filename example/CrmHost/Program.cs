// Runs the CRM host stand-in against the marketing service stand-in: the settings a CRM
// administrator would write, then one automated mailing to a contact.
using System;
using System.Linq;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;

namespace Telrevia.CRM.Host
{
    /// <summary>
    /// Seeds the settings records first, then a mailing definition and a contact, and only then the
    /// mailing that points to both. That way the settings already exist when the mailing is
    /// created.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Arguments: the marketing service's URL and its refresh token.
        /// </summary>
        public static void Main(string[] args)
        {
            // The defaults match MarketingService's default port and refresh token, so with no
            // arguments it talks to that service as it starts by default.
            var url = args.Length > 0 ? args[0] : "http://127.0.0.1:5055";
            var refreshToken = args.Length > 1 ? args[1] : "stub-refresh-token";
            var service = new CrmHost().Service;

            service.Create(new Entity("sp_proxysettings") { ["sp_isproxyenabled"] = false });
            // Both the general settings' sp_endpoint and the SSE settings' sp_hostname get the
            // same URL, so every call goes to one service.
            service.Create(new Entity("sp_engagegeneralsettings") { ["sp_endpoint"] = url, ["sp_refreshtoken"] = refreshToken, ["sp_listid"] = "1", ["sp_tracing"] = false });
            service.Create(new Entity("sp_engagessesettings") { ["sp_hostname"] = url });

            var definitionId = service.Create(new Entity("sp_engagemailingdefinition")
            {
                ["sp_templateid"] = "1001",
                ["sp_templatename"] = "Sample newsletter",
                ["sp_subject"] = "Hello from CRM",
                ["sp_fromname"] = "Sales",
                ["sp_fromaddress"] = "sales@example.com",
                ["sp_replytoaddress"] = "reply@example.com",
                ["sp_personalizationenabled"] = true,
                ["sp_personalization"] = "Dear customer"
            });
            // The contact carries an sp_engageid and has sp_synctoengage set, so the mailing has a
            // recipient with an id at the marketing service.
            var contactId = service.Create(new Entity("contact") { ["lastname"] = "Sample", ["sp_engageid"] = "1234", ["sp_synctoengage"] = true });
            // Both lookups use the ids returned by the Create calls above, so the definition and
            // contact must be created before this record.
            var mailingId = service.Create(new Entity("sp_engagemailing")
            {
                ["sp_mailingdefinition"] = new EntityReference("sp_engagemailingdefinition", definitionId),
                ["sp_sourcecontact"] = new EntityReference("contact", contactId)
            });

            // Reads the mailing back with every column instead of using the local Entity, so
            // values written during Create are visible. A column that was never set gives null,
            // which prints as an empty value.
            var mailing = service.Retrieve("sp_engagemailing", mailingId, new ColumnSet(true));
            Console.WriteLine("Mailing status: " + mailing.GetAttributeValue<string>("sp_mailingstatus"));
            Console.WriteLine("Mailing id at the marketing service: " + mailing.GetAttributeValue<string>("sp_engageid"));

            // Only notes whose objectid is the mailing are listed, with just their subject.
            var notes = new QueryExpression("annotation") { ColumnSet = new ColumnSet("subject") };
            notes.Criteria.AddCondition("objectid", ConditionOperator.Equal, mailingId);
            foreach (var subject in service.RetrieveMultiple(notes).Entities.Select(x => x.GetAttributeValue<string>("subject")))
            {
                Console.WriteLine("Note: " + subject);
            }
        }
    }
}
