// Part of the CRM host stand-in: CRM's lead-to-contact field mapping on qualification, for an
// organization that maps the recipient id (sp_engageid); the fake host copies no lead field.
using System;
using System.Linq;
using FakeXrmEasy.Abstractions;
using Microsoft.Xrm.Sdk;

namespace Telrevia.CRM.Host
{
    /// <summary>
    /// Copies the lead's recipient id onto the contacts its qualification created, in the store
    /// itself: CRM maps fields as it creates the contact, so no update event fires.
    /// </summary>
    public class LeadToContactMapping : IPlugin
    {
        private readonly IXrmFakedContext _context;

        public LeadToContactMapping(IXrmFakedContext context)
        {
            _context = context;
        }

        public void Execute(IServiceProvider serviceProvider)
        {
            var execution = (IPluginExecutionContext)serviceProvider.GetService(typeof(IPluginExecutionContext));
            var lead = _context.GetEntityById("lead", ((EntityReference)execution.InputParameters["LeadId"]).Id);
            var created = (EntityReferenceCollection)execution.OutputParameters["CreatedEntities"];

            foreach (var contact in created.Where(x => x.LogicalName == "contact"))
            {
                _context.UpdateEntity(new Entity("contact", contact.Id) { ["sp_engageid"] = lead.GetAttributeValue<string>("sp_engageid") });
            }
        }
    }
}
