/*
 * Runs before an sp_engagecampaign record is created or updated. The Target is wrapped as a
 * validatable EngageCampaignEntity and handed to EngageCampaignManagerCore with the calling user's
 * id and whether the message is a create or an update. It is then put back into the input
 * parameters, so values set by the core are saved.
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
    public class EngageCampaignManager : Plugin
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EngageCampaignManager"/> class.
        /// </summary>
        public EngageCampaignManager()
          : base(typeof(EngageCampaignManager))
        {
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Pre, MessageName.Create, "sp_engagecampaign", ExecuteEngageCampaignManager));
            // On Update the Target holds only the attributes being changed, so the core sees a
            // partial record.
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Pre, MessageName.Update, "sp_engagecampaign", ExecuteEngageCampaignManager));
        }

        #endregion

        #region Helpers

        private static void ExecuteEngageCampaignManager(LocalPluginContext context)
        {
            var inputParametersCollection = context.PluginExecutionContext.InputParameters;

            var targetEntity = inputParametersCollection.GetAttributeValue<Microsoft.Xrm.Sdk.Entity>(ParameterKeys.Target);
            var campaignEntity = targetEntity.ToValidatableEntity<EngageCampaignEntity>();

            var repositoryFactory = new RepositoryFactory(context.OrganizationService);
            var engageCampaignManagerCore = new EngageCampaignManagerCore(campaignEntity, repositoryFactory);
            // The message name string is parsed into MessageName, e.g. "Update" becomes
            // MessageName.Update, which lets one handler serve both registrations.
            var operation = context.PluginExecutionContext.MessageName.FromString<MessageName>(true);
            engageCampaignManagerCore.Execute(context.PluginExecutionContext.UserId, operation);
            // Replacing Target after Execute is how the core's changes reach the saved record.
            inputParametersCollection[ParameterKeys.Target] = campaignEntity.ToEntity<Microsoft.Xrm.Sdk.Entity>();
        }

        #endregion
    }
}
