/*
 * Hands out repository implementations that all share one IOrganizationService, creating each on
 * first request. Every getter caches its instance in a field, so repeated calls on the same
 * factory return the same object. Separate factories, or factories with different services, do not
 * share instances. Nothing is created in the constructor, so building a factory costs no service
 * calls.
 */
using Microsoft.Xrm.Sdk;

using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.DataAccess.Repositories;

namespace Telrevia.CRM.Plugins.DataAccess
{ 
    /// <summary>
    /// Creates instances of repository interfaces, using given implementations
    /// </summary>
    public class RepositoryFactory
    {
        /// <summary>
        /// The single service every repository from this factory receives. It is passed to each new
        /// repository as is.
        /// </summary>
        private readonly IOrganizationService _organizationService;

        #region Dependencies

        /// <summary>
        /// One cached instance per repository interface. Each stays null until its getter is first
        /// called and is never reset afterwards.
        /// </summary>
        private IBusinessUnitRepository _businessUnitRepository;
        private ICampaignRepository _campaignRepository;
        private IEngageApiCommandRepository _engageApiCommandRepository;
        private IEngageCampaignMemberRepository _engageCampaignMemberRepository;
        private IEngageCampaignRepository _engageCampaignRepository;
        private IEngageDeletedObjectPointerRepository _engageDeletedObjectPointerRepository;
        private IEngageFetchProcessorRepository _engageFetchProcessorRepository;
        private IEngageGeneralSettingsRepository _engageGeneralSettingsRepository;
        private IEngageMailingDefinitionRepository _engageMailingDefinitionRepository;
        private IEngageMailingRepository _engageMailingRepository;
        private IEngageProxySettingsRepository _engageProxySettingsRepository;
        private IEngageSendMailSettingRepository _engageSendMailSettingRepository;
        private IEngageTokenStorageRepository _engageTokenStorageRepository;
        private IMarketingListRepository _marketingListRepository;
        private IOrganizationRepository _organizationRepository;
        private IQueryRepository _queryRepository;
        private IRecipientRepository _recipientRepository;

        #endregion

        /// <summary>
        /// Only stores the service. Repositories are built lazily by the getters.
        /// </summary>
        public RepositoryFactory(IOrganizationService organizationService)
        {
            _organizationService = organizationService;
        }

        public IEngageGeneralSettingsRepository GetEngageGeneralSettingsRepository()
        {
            // The null-coalescing pattern here, used by every getter, creates the repository on
            // the first call, stores it and returns it. Later calls return the stored object.
            return _engageGeneralSettingsRepository ?? (_engageGeneralSettingsRepository = new EngageGeneralSettingsRepository(_organizationService));
        }

        public IEngageSendMailSettingRepository GetEngageSendMailSettingRepository()
        {
            // The interface name is singular while the class is EngageSendMailSettingsRepository.
            // Both names stand as written.
            return _engageSendMailSettingRepository ?? (_engageSendMailSettingRepository = new EngageSendMailSettingsRepository(_organizationService));
        }

        public IEngageProxySettingsRepository GetEngageProxySettingsRepository()
        {
            return _engageProxySettingsRepository ?? (_engageProxySettingsRepository = new EngageProxySettingsRepository(_organizationService));
        }

        public IEngageMailingRepository GetEngageMailingRepository()
        {
            return _engageMailingRepository ?? (_engageMailingRepository = new EngageMailingRepository(_organizationService));
        }

        public IEngageMailingDefinitionRepository GetEngageMailingDefinitionRepository()
        {
            return _engageMailingDefinitionRepository ?? (_engageMailingDefinitionRepository = new EngageMailingDefinitionRepository(_organizationService));
        }

        public IEngageApiCommandRepository GetEngageApiCommandRepository()
        {
            // Returns the same stored instance on every call, so any state it holds is shared by
            // all callers of this factory.
            return _engageApiCommandRepository ?? (_engageApiCommandRepository = new EngageApiCommandRepository(_organizationService));
        }

        public IEngageFetchProcessorRepository GetEngageFetchProcessorRepository()
        {
            return _engageFetchProcessorRepository ?? (_engageFetchProcessorRepository = new EngageFetchProcessorRepository(_organizationService));
        }

        public IEngageCampaignRepository GetEngageCampaignRepository()
        {
            return _engageCampaignRepository ?? (_engageCampaignRepository = new EngageCampaignRepository(_organizationService));
        }

        public IEngageCampaignMemberRepository GetEngageCampaignMemberRepository()
        {
            return _engageCampaignMemberRepository ?? (_engageCampaignMemberRepository = new EngageCampaignMemberRepository(_organizationService));
        }

        public IEngageTokenStorageRepository GetEngageTokenStorageRepository()
        {
            return _engageTokenStorageRepository ?? (_engageTokenStorageRepository = new EngageTokenStorageRepository(_organizationService));
        }

        public IEngageDeletedObjectPointerRepository GetEngageDeletedObjectPointerRepository()
        {
            return _engageDeletedObjectPointerRepository ?? (_engageDeletedObjectPointerRepository = new EngageDeletedObjectPointerRepository(_organizationService));
        }

        public IRecipientRepository GetRecipientRepository()
        {
            // The recipient repository is cached like the others, so callers share one object per
            // factory.
            return _recipientRepository ?? (_recipientRepository = new RecipientRepository(_organizationService));
        }

        public ICampaignRepository GetCampaignRepository()
        {
            return _campaignRepository ?? (_campaignRepository = new CampaignRepository(_organizationService));
        }

        public IBusinessUnitRepository GetBusinessUnitRepository()
        {
            return _businessUnitRepository ?? (_businessUnitRepository = new BusinessUnitRepository(_organizationService));
        }

        public IOrganizationRepository GetOrganizationRepository()
        {
            return _organizationRepository ?? (_organizationRepository = new OrganizationRepository(_organizationService));
        }

        public IQueryRepository GetQueryRepository()
        {
            // Built against the same service as the other repositories, so their calls reach the
            // same organization.
            return _queryRepository ?? (_queryRepository = new QueryRepository(_organizationService));
        }

        public IMarketingListRepository GetMarketingListRepository()
        {
            // The last getter. Like the others, it creates the instance on first use and reuses it
            // afterwards.
            return _marketingListRepository ?? (_marketingListRepository = new MarketingListRepository(_organizationService));
        }
    }
}
