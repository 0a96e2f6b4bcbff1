/*
 * After an sp_engagemailing record has been created, the Target is wrapped as a validatable
 * EngageMailingEntity and passed with a repository factory to AutomatedSendMailManagerCore, whose
 * Execute does the work.
 */
using Telrevia.CRM.Plugins.Actions.Core;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.Extensions;

using System;

namespace Telrevia.CRM.Plugins
{
    public class AutomatedSendMailManager : Plugin
    {
        #region Constructors

        public AutomatedSendMailManager() : base(typeof(AutomatedSendMailManager))
        {
            // Post stage: the record already exists, so unlike the pre-stage handlers, Target is
            // not written back after the core runs.
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Post, MessageName.Create, "sp_engagemailing", ExecuteAutomatedSendMailManager));
        }

        #endregion

        #region Helpers

        private static void ExecuteAutomatedSendMailManager(LocalPluginContext context)
        {
            var inputParametersCollection = context.PluginExecutionContext.InputParameters;

            var targetEntity = inputParametersCollection.GetAttributeValue<Microsoft.Xrm.Sdk.Entity>(ParameterKeys.Target);
            var engageMailing = targetEntity.ToValidatableEntity<EngageMailingEntity>();

            // The repository factory is built over the organization service supplied by the plugin
            // context.
            var repositoryFactory = new RepositoryFactory(context.OrganizationService);
            var automatedSendMailManagerCore = new AutomatedSendMailManagerCore(engageMailing, repositoryFactory);
            automatedSendMailManagerCore.Execute();
        }

        #endregion
    }
}
