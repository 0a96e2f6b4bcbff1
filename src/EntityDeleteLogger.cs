/*
 * After a contact or lead is deleted, the pre-delete image is converted to a RecipientEntity and
 * passed with a repository factory to EntityDeleteLoggerCore. The image is the handler's only
 * source of the record's values, since the row is already gone at the post stage.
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
    public class EntityDeleteLogger : Plugin
    {
        #region Constructors

        public EntityDeleteLogger()
           : base(typeof(EntityDeleteLogger))
        {
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Post, MessageName.Delete, "contact", ExecuteEntityDeleteLogger));
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Post, MessageName.Delete, "lead", ExecuteEntityDeleteLogger));
        }

        #endregion

        #region Helpers

        private static void ExecuteEntityDeleteLogger(LocalPluginContext context)
        {
            Entities entity = context.PluginExecutionContext.PreEntityImages.GetEntity(ParameterKeys.PreDeleteImageName);
            // If the step carries no image named PreDeleteImageName, entity is null and the core
            // receives a null recipient, so it has to cope with that case.
            DAEntities.RecipientEntity recipient = (entity != null) ? DAEntities.RecipientEntity.ToRecipient(entity) : null;

            var repositoryFactory = new RepositoryFactory(context.OrganizationService);
            var entityDeleteLoggerCore = new EntityDeleteLoggerCore(recipient, repositoryFactory);

            entityDeleteLoggerCore.Execute();
        }

        #endregion
    }
}
