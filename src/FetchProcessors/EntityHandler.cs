/*
 * Builds the fetch-processor handler with a fixed set of campaign, campaign activity and recipient
 * processors, all sharing one RepositoryFactory.
 */
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.FetchProcessors.Processors;

namespace Telrevia.CRM.Plugins.FetchProcessors
{
    public class EntityHandler : EntityHandlerBase
    {
        public EntityHandler(RepositoryFactory repositoryFactory) : base(GetProcessors(repositoryFactory))
        {
        }

        private static IEntityProcessor[] GetProcessors(RepositoryFactory repositoryFactory)
        {
            // Order matters here, because the base Execute runs the first processor whose
            // CanProcess accepts the entity.
            return new IEntityProcessor[]
            {
                new CampaignProcessor(repositoryFactory),
                new CampaignActivityProcessor(repositoryFactory),
                new RecipientProcessor(repositoryFactory)
            };
        }
    }
}
