/*
 * Before an sp_engagefetchmanager record is created, the Target is wrapped as a validatable
 * EngageFetchManagerEntity and run through FetchManagerCore with a repository factory. It is then
 * written back to Target, so the core's changes are part of the saved record.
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
    public class FetchManager : Plugin
    {
        #region Constructors

        public FetchManager() : base(typeof(FetchManager))
        {
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Pre, MessageName.Create, "sp_engagefetchmanager", ExecuteFetchManager));
        }

        #endregion

        #region Helpers

        private static void ExecuteFetchManager(LocalPluginContext context)
        {
            var inputParametersCollection = context.PluginExecutionContext.InputParameters;

            var targetEntity = inputParametersCollection.GetAttributeValue<Microsoft.Xrm.Sdk.Entity>(ParameterKeys.Target);
            // The same fetchManagerEntity instance is handed to the core and later converted back.
            var fetchManagerEntity = targetEntity.ToValidatableEntity<EngageFetchManagerEntity>();

            var repositoryFactory = new RepositoryFactory(context.OrganizationService);
            var fetchManagerCore = new FetchManagerCore(fetchManagerEntity, repositoryFactory);

            // Execute runs first, so the entity written back below already carries what the core
            // set.
            fetchManagerCore.Execute();

            inputParametersCollection[ParameterKeys.Target] = fetchManagerEntity.ToEntity<Microsoft.Xrm.Sdk.Entity>();
        }

        #endregion
    }
}
