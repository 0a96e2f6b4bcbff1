/*
 * Before a contact or lead is created or updated, the record's earlier state and the incoming
 * Target are both converted to RecipientEntity. Both are given, with a repository factory, to
 * EntityDuplicateDetectorCore. Nothing is written back to Target, so this handler affects the
 * operation only through what the core itself does.
 */
using Telrevia.CRM.Plugins.Actions.Core;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.Extensions;
using DAEntities = Telrevia.CRM.Plugins.DataAccess.Entities;

using System;

using BusinessLayer = Microsoft.Crm.Sdk.Messages;

using Entities = Microsoft.Xrm.Sdk.Entity;

namespace Telrevia.CRM.Plugins
{
    public class EntityDuplicateDetector : Plugin
    {
        #region Constructors

        public EntityDuplicateDetector()
           : base(typeof(EntityDuplicateDetector))
        {
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Pre, MessageName.Create, "contact", ExecuteEntityDuplicateDetector));
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Pre, MessageName.Create, "lead", ExecuteEntityDuplicateDetector));
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Pre, MessageName.Update, "contact", ExecuteEntityDuplicateDetector));
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Pre, MessageName.Update, "lead", ExecuteEntityDuplicateDetector));
        }

        #endregion

        #region Helpers

        private static void ExecuteEntityDuplicateDetector(LocalPluginContext context)
        {
            // On Create there is no earlier record, so no pre-image exists and recipientPre is
            // null. On Update the pre-image supplies the stored values that the partial Target
            // lacks.
            Entities preEntity = context.PluginExecutionContext.PreEntityImages.GetEntity(ParameterKeys.PreUpdateImageName);
            DAEntities.RecipientEntity recipientPre = (preEntity != null) ? DAEntities.RecipientEntity.ToRecipient(preEntity) : null;
            var postEntity = context.PluginExecutionContext.InputParameters.GetAttributeValue<Entities>(ParameterKeys.Target);
            // Target is present for both Create and Update, so it is converted without a null
            // check.
            DAEntities.RecipientEntity recipientPost = DAEntities.RecipientEntity.ToRecipient(postEntity);

            var repositoryFactory = new RepositoryFactory(context.OrganizationService);
            var entityDuplicateDetectorCore = new EntityDuplicateDetectorCore(recipientPre, recipientPost, repositoryFactory);

            entityDuplicateDetectorCore.Execute();
        }

        #endregion
    }
}
