/*
 * Before a contact or lead update is saved, the stored values from the pre-update image and the
 * incoming Target are converted to RecipientEntity and given to EntitySyncFlagHolderCore, which
 * receives no repositories. The post recipient is then turned back into an Entity and put in place
 * of Target, so whatever the core sets on it is saved with the update.
 */
using Telrevia.CRM.Plugins.Actions.Core;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.Extensions;
using DAEntities = Telrevia.CRM.Plugins.DataAccess.Entities;

using System;

using BusinessLayer = Microsoft.Crm.Sdk.Messages;

using Entities = Microsoft.Xrm.Sdk.Entity;

namespace Telrevia.CRM.Plugins
{
    public class EntitySyncFlagHolder : Plugin
    {
        #region Constructors

        public EntitySyncFlagHolder() : base(typeof(EntitySyncFlagHolder))
        {
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Pre, MessageName.Update, "contact", ExecuteEntitySyncFlagHolder));
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Pre, MessageName.Update, "lead", ExecuteEntitySyncFlagHolder));
        }

        #endregion

        #region Helpers

        private static void ExecuteEntitySyncFlagHolder(LocalPluginContext context)
        {
            Entities preEntity = context.PluginExecutionContext.PreEntityImages.GetEntity(ParameterKeys.PreUpdateImageName);
            // recipientPre is null when the step has no pre-update image; the core receives it as
            // is.
            DAEntities.RecipientEntity recipientPre = (preEntity != null) ? DAEntities.RecipientEntity.ToRecipient(preEntity) : null;

            var inputParametersCollection = context.PluginExecutionContext.InputParameters;

            var postEntity = inputParametersCollection.GetAttributeValue<Entities>(ParameterKeys.Target);
            DAEntities.RecipientEntity recipientPost = DAEntities.RecipientEntity.ToRecipient(postEntity);

            var entitySyncFlagHolderCore = new EntitySyncFlagHolderCore(recipientPre, recipientPost);
            entitySyncFlagHolderCore.Execute();

            // Only recipientPost is written back; changes made to recipientPre never reach the
            // update.
            inputParametersCollection[ParameterKeys.Target] = recipientPost.ToEntity<Entities>();
        }

        #endregion
    }
}
