/*
 * After a lead is qualified, passes the contact created during qualification to
 * QualifyLeadManagerCore. It works through repositories built on the context's organization
 * service.
 */
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.Actions.Core;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.Extensions;
using System.Linq;

namespace Telrevia.CRM.Plugins
{
    public class QualifyLeadManager : Plugin
    {
        public QualifyLeadManager()
            : base(typeof(QualifyLeadManager))
        {
            // Runs only for the QualifyLead message on lead, in the Post stage.
            RegisteredEvents.Add(new System.Tuple<MessageStage, MessageName, string, System.Action<LocalPluginContext>>(MessageStage.Post, MessageName.QualifyLead, "lead", ExecuteQualifyLeadManager));
        }

        private static void ExecuteQualifyLeadManager(LocalPluginContext context)
        {
            ParameterCollection inputParameters = context.PluginExecutionContext.InputParameters;
            EntityReferenceCollection createdEntities = context.PluginExecutionContext.OutputParameters.GetAttributeValue<EntityReferenceCollection>(ParameterKeys.CreatedEntities);

            // Nothing happens unless the request's CreateContact flag is true.
            if (!inputParameters.GetAttributeValue<bool>(ParameterKeys.CreateContact))
                return;

            // Qualifying can create other records as well, so the contact is picked out by its
            // logical name.
            var isContactCreatedDuringQualifyingLead = createdEntities.Any(x => x.LogicalName == "contact");

            if (!isContactCreatedDuringQualifyingLead)
                return;

            var manager = new QualifyLeadManagerCore(new RepositoryFactory(context.OrganizationService));

            // Single throws if more than one contact reference is present; the Any check above
            // guarantees there is at least one.
            var contactId = createdEntities.Single(x => x.LogicalName == "contact").Id;

            manager.Execute(contactId);
        }
    }
}
