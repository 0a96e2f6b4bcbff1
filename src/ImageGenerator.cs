/*
 * After an sp_engagemailing record is updated, the Target is converted to an EngageMailingEntity
 * and passed to ImageGeneratorCore with the isolation mode and a repository factory. Nothing is
 * written back, because the update is already stored.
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
    public class ImageGenerator : Plugin
    {
        #region Constructors

        public ImageGenerator() : base(typeof(ImageGenerator))
        {
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Post, MessageName.Update, "sp_engagemailing", ExecuteImageGenerator));
        }

        #endregion

        #region Helpers

        private static void ExecuteImageGenerator(LocalPluginContext context)
        {
            // At the post stage of Update, the Target still holds only the attributes in the
            // update request, not the whole mailing.
            var targetEntity = context.PluginExecutionContext.InputParameters.GetAttributeValue<Microsoft.Xrm.Sdk.Entity>(ParameterKeys.Target);

            var engageMailing = targetEntity.ToEntity<EngageMailingEntity>();
            var isolationMode = context.PluginExecutionContext.IsolationMode.FromInt<IsolationMode>();

            var repositoryFactory = new RepositoryFactory(context.OrganizationService);
            var imageGeneratorCore = new ImageGeneratorCore(engageMailing, isolationMode, repositoryFactory);
            imageGeneratorCore.Execute();
        }

        #endregion
    }
}
