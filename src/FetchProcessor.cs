/*
 * Before an sp_engagefetchprocessor record is created, the Target becomes a validatable
 * EngageFetchProcessorEntity and FetchProcessorCore runs on it with a repository factory. The
 * result replaces Target, so values set by the core are stored with the new record.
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
    public class FetchProcessor : Plugin
    {
        #region Constructors

        public FetchProcessor() : base(typeof(FetchProcessor))
        {
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Pre, MessageName.Create, "sp_engagefetchprocessor", ExecuteFetchProcessor));
        }

        #endregion

        #region Helpers

        private static void ExecuteFetchProcessor(LocalPluginContext context)
        {
            var inputParametersCollection = context.PluginExecutionContext.InputParameters;

            var targetEntity = inputParametersCollection.GetAttributeValue<Microsoft.Xrm.Sdk.Entity>(ParameterKeys.Target);
            // The same record type is also handled on Retrieve by FetchProcessorFilterManager,
            // which works on the output entity instead of the input.
            var fetchProcessorEntity = targetEntity.ToValidatableEntity<EngageFetchProcessorEntity>();

            var repositoryFactory = new RepositoryFactory(context.OrganizationService);
            var fetchProcessorCore = new FetchProcessorCore(fetchProcessorEntity, repositoryFactory);

            fetchProcessorCore.Execute();

            // Replacing Target is what lets this pre-stage handler change the saved record.
            inputParametersCollection[ParameterKeys.Target] = fetchProcessorEntity.ToEntity<Microsoft.Xrm.Sdk.Entity>();
        }

        #endregion
    }
}
