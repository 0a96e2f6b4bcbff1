/*
 * Rewrites the result of RetrieveMultiple on sp_engagetokenstorage so that callers always receive
 * exactly one token storage record. The first returned record is reloaded through the repository,
 * or a new empty one is used when nothing came back, and any further records are deleted.
 * TokenManagerCore then runs on that record, in test-connection mode when the query asked for
 * sp_istestconnection. Its resulting storage replaces the returned entities.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Telrevia.CRM.Plugins.Actions.Core;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.Extensions;
using System;
using System.Linq;

namespace Telrevia.CRM.Plugins
{
    public class TokenManager : Plugin
    {
        public TokenManager()
            : base(typeof(TokenManager))
        {
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Post, MessageName.RetrieveMultiple, "sp_engagetokenstorage", ExecuteTokenManager));
        }

        private static void ExecuteTokenManager(LocalPluginContext context)
        {
            ParameterCollection inputParameters = context.PluginExecutionContext.InputParameters;
            ParameterCollection outputParameters = context.PluginExecutionContext.OutputParameters;

            var query = inputParameters.GetAttributeValue<QueryExpression>(ParameterKeys.Query);
            var results = outputParameters.GetAttributeValue<EntityCollection>(ParameterKeys.BusinessEntityCollection);

            var repositoryFactory = new RepositoryFactory(context.OrganizationService);

            IEngageTokenStorageRepository tokenStorageRepository = repositoryFactory.GetEngageTokenStorageRepository();
            EngageTokenStorageEntity tokenStorage = results.Entities.Any()
                ? tokenStorageRepository.GetEngageTokenStorage(results.Entities.First().Id)
                : new EngageTokenStorageEntity();

            // Extra rows are deleted so that only the first record survives. For example, three
            // results delete the second and third.
            if (results.Entities.Count > 1)
            {
                foreach (var id in results.Entities.Skip(1).Select(x => x.Id).ToArray())
                {
                    tokenStorageRepository.DeleteEngageTokenStorage(id);
                }
            }

            var core = new TokenManagerCore(tokenStorage, repositoryFactory);

            var isTestConnection = IsTestConnection(query);

            core.Execute(isTestConnection);

            // The caller sees only the core's storage, even when the query matched nothing.
            results.Entities.Clear();
            results.Entities.Add(core.TokenStorage.ToEntity<Entity>());
        }

        private static bool IsTestConnection(QueryExpression query)
        {
            // Column names are compared in lower case, and a null query reports false.
            return query?.ColumnSet.Columns.Select(x => x.ToLowerInvariant()).Contains("sp_istestconnection") ?? false;
        }
    }
}
