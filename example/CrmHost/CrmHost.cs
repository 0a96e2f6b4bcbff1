// Stand-in for the CRM host: FakeXrmEasy's in-memory organization service with its plug-in
// pipeline simulation, registering the plug-in steps as CRM's step registration would.
using System.Collections.Generic;
using System.Reflection;
using FakeXrmEasy.Abstractions;
using FakeXrmEasy.Abstractions.Enums;
using FakeXrmEasy.Abstractions.Plugins.Enums;
using FakeXrmEasy.FakeMessageExecutors;
using FakeXrmEasy.Middleware;
using FakeXrmEasy.Middleware.Crud;
using FakeXrmEasy.Middleware.Messages;
using FakeXrmEasy.Middleware.Pipeline;
using FakeXrmEasy.Pipeline;
using FakeXrmEasy.Plugins.Definitions;
using FakeXrmEasy.Plugins.PluginImages;
using FakeXrmEasy.Plugins.PluginSteps;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins;

namespace Telrevia.CRM.Host
{
    /// <summary>
    /// The CRM host stand-in: an organization service whose messages run the registered steps.
    /// </summary>
    public class CrmHost
    {
        private const ProcessingStepStage Pre = ProcessingStepStage.Prevalidation;

        private const ProcessingStepStage Post = ProcessingStepStage.Postoperation;

        /// <summary>
        /// Builds the in-memory organization and registers every plug-in step.
        /// </summary>
        public CrmHost()
        {
            this.Context = MiddlewareBuilder.New()
                .AddCrud()
                .AddFakeMessageExecutors(Assembly.GetAssembly(typeof(QualifyLeadRequestExecutor)))
                .AddFakeMessageExecutor<QueryExpressionToFetchXmlRequest>(new QueryExpressionToFetchXmlExecutor())
                .AddPipelineSimulation(new PipelineOptions())
                .UsePipelineSimulation().UseCrud().UseMessages()
                .SetLicense(FakeXrmEasyLicense.RPL_1_5)
                .Build();

            this.Register(new ApiCommandManager(), "Create", "sp_engageapicommand", Pre);
            this.Register(new AutomatedSendMailManager(), "Create", "sp_engagemailing", Post);
            this.Register(new ConvertedOnFieldInitializer(), "Create", "contact", Post);
            this.Register(new EngageCampaignManager(), "Create", "sp_engagecampaign", Pre);
            this.Register(new EngageCampaignManager(), "Update", "sp_engagecampaign", Pre);
            this.Register(new EntityDuplicateDetector(), "Create", "contact", Pre);
            this.Register(new EntityDuplicateDetector(), "Create", "lead", Pre);
            this.Register(new FetchManager(), "Create", "sp_engagefetchmanager", Pre);
            this.Register(new FetchProcessor(), "Create", "sp_engagefetchprocessor", Pre);
            this.Register(new FetchProcessorFilterManager(), "Retrieve", "sp_engagefetchprocessor", Post);
            this.Register(new GeneralSettingsManager(), "Create", "sp_engagegeneralsettings", Pre);
            this.Register(new GeneralSettingsManager(), "Update", "sp_engagegeneralsettings", Pre);
            this.Register(new ImageGenerator(), "Update", "sp_engagemailing", Post);

            foreach (var entity in new[] { "contact", "lead" })
            {
                // CRM's default status reason is on the record before any step of its create runs.
                this.Context.RegisterPluginStep<DefaultStatusReason>(new PluginStepDefinition { MessageName = "Create", EntityLogicalName = entity, Stage = Pre, Rank = 0, PluginInstance = new DefaultStatusReason() });
                this.Register(new EntityDeleteLogger(), "Delete", entity, Post, "PreImgDelete");
                this.Register(new EntityDuplicateDetector(), "Update", entity, Pre, "PreImgUpdate");
                this.Register(new EntitySyncFlagHolder(), "Update", entity, Pre, "PreImgUpdate");
            }

            // The fake fires RetrieveMultiple and QualifyLead steps only when they name no entity;
            // HostStep then supplies the entity CRM would name ("sp_engagetokenstorage", "lead").
            // CRM's field mapping has filled the new contact before the QualifyLead post steps.
            this.Context.RegisterPluginStep<LeadToContactMapping>(new PluginStepDefinition { MessageName = "QualifyLead", Stage = Post, Rank = 0, PluginInstance = new LeadToContactMapping(this.Context) });
            this.Register(new QualifyLeadManager(), "QualifyLead", null, Post);
            this.Register(new TokenManager(), "RetrieveMultiple", null, Post);

            this.Service = this.Context.GetOrganizationService();
        }

        /// <summary>
        /// Gets the faked organization context.
        /// </summary>
        public IXrmFakedContext Context { get; }

        /// <summary>
        /// Gets the organization service that callers use as CRM users do.
        /// </summary>
        public IOrganizationService Service { get; }

        private void Register(IPlugin plugin, string message, string entity, ProcessingStepStage stage, string preImage = null)
        {
            var step = new PluginStepDefinition
            {
                MessageName = message,
                EntityLogicalName = entity,
                Stage = stage,
                Mode = ProcessingStepMode.Synchronous,
                Rank = 1,
                PluginInstance = new HostStep(plugin),
                ImagesDefinitions = preImage == null ? null : new List<IPluginImageDefinition> { new PluginImageDefinition(preImage, ProcessingStepImageType.PreImage) }
            };

            this.Context.RegisterPluginStep<HostStep>(step);
        }
    }
}
