/*
 * Runs before an sp_engageapicommand record is created. The Target entity is wrapped as a
 * validatable typed entity and handed, with the mapped isolation mode and a repository factory, to
 * ApiCommandManagerCore. It is then written back into the input parameters, so values the core set
 * go into the create.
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
    public class ApiCommandManager : Plugin
    {
        #region Constructors

        public ApiCommandManager() : base(typeof(ApiCommandManager))
        {
            // Pre stage of Create, so the record can still be changed before it is first saved.
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Pre, MessageName.Create, "sp_engageapicommand", ExecuteApiCommandManager));
        }

        #endregion

        #region Helpers

        private static void ExecuteApiCommandManager(LocalPluginContext context)
        {
            var inputParametersCollection = context.PluginExecutionContext.InputParameters;

            var targetEntity = inputParametersCollection.GetAttributeValue<Microsoft.Xrm.Sdk.Entity>(ParameterKeys.Target);
            var apiCommandEntity = targetEntity.ToValidatableEntity<EngageApiCommandEntity>();

            // The context's integer isolation mode is mapped to the IsolationMode enum for the
            // core.
            var isolationMode = context.PluginExecutionContext.IsolationMode.FromInt<IsolationMode>();

            var repositoryFactory = new RepositoryFactory(context.OrganizationService);
            var apiCommandManagerCore = new ApiCommandManagerCore(apiCommandEntity, isolationMode, repositoryFactory);
            apiCommandManagerCore.Execute();

            // Runs after Execute, so the replaced Target that the platform saves already carries
            // the core's changes.
            inputParametersCollection[ParameterKeys.Target] = apiCommandEntity.ToEntity<Microsoft.Xrm.Sdk.Entity>();
        }

        #endregion
    }
}
