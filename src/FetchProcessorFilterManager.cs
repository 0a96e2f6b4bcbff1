/*
 * After an sp_engagefetchprocessor record is retrieved, the returned entity is taken from the
 * output parameters. It is passed through FetchProcessorFilterManagerCore with a flag saying
 * whether it carries an sp_isapicall attribute. The core's entity then replaces the output, so
 * callers receive the processed record.
 */
using Microsoft.Xrm.Sdk;

using Telrevia.CRM.Plugins.Actions.Core;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.Extensions;

using System;
using System.Linq;

namespace Telrevia.CRM.Plugins
{
    public class FetchProcessorFilterManager : Plugin
    {
        #region Constructors

        public FetchProcessorFilterManager() : base(typeof(FetchProcessorFilterManager))
        {
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Post, MessageName.Retrieve, "sp_engagefetchprocessor", ExecuteFetchProcessorFilterManager));
        }

        #endregion

        #region Helpers

        private static void ExecuteFetchProcessorFilterManager(LocalPluginContext context)
        {
            var outputParametersCollection = context.PluginExecutionContext.OutputParameters;
            var targetEntity = outputParametersCollection.GetAttributeValue<Entity>(ParameterKeys.BusinessEntity);
            // If there is no BusinessEntity in the output, the response is left untouched.
            if (targetEntity == null)
            {
                return;
            }

            var fetchProcessorEntity = targetEntity.ToEntity<EngageFetchProcessorEntity>();
            var fetchProcessorFilterManagerCore = new FetchProcessorFilterManagerCore(fetchProcessorEntity);

            var isApiCall = IsApiCall(fetchProcessorEntity);
            fetchProcessorFilterManagerCore.Execute(isApiCall);

            // The core's FetchProcessorEntity property is written back, not the local
            // fetchProcessorEntity, so the caller gets whatever instance the core holds.
            outputParametersCollection[ParameterKeys.BusinessEntity] = fetchProcessorFilterManagerCore.FetchProcessorEntity.ToEntity<Entity>();
        }

        /// <summary>
        /// True when any attribute key matches sp_isapicall in any casing, e.g. "SP_IsApiCall"; the
        /// attribute's value, even false or null, is not examined.
        /// </summary>
        private static bool IsApiCall(Entity entity)
        {
            var keys = entity.Attributes.Keys.Select(x => x.ToLowerInvariant());
            return keys.Contains("sp_isapicall");
        }

        #endregion
    }
}
