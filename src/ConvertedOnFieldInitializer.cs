/*
 * Runs after a contact is created, converting the Target to a ContactEntity and passing it with a
 * repository factory to ConvertedOnFieldInitializerCore.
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
    public class ConvertedOnFieldInitializer : Plugin
    {
        #region Constructors

        public ConvertedOnFieldInitializer() : base(typeof(ConvertedOnFieldInitializer))
        {
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Post, MessageName.Create, "contact", ExecuteConvertedOnFieldInitializer));
        }

        #endregion

        #region Helpers

        private static void ExecuteConvertedOnFieldInitializer(LocalPluginContext context)
        {
            var targetEntity = context.PluginExecutionContext.InputParameters.GetAttributeValue<Microsoft.Xrm.Sdk.Entity>(ParameterKeys.Target);

            // Uses plain ToEntity here, not the ToValidatableEntity that the other create handlers
            // call.
            var contactEntity = targetEntity.ToEntity<ContactEntity>();

            var repositoryFactory = new RepositoryFactory(context.OrganizationService);
            var convertedOnFieldInitializerCore = new ConvertedOnFieldInitializerCore(contactEntity, repositoryFactory);
            // Nothing is written back to Target, because at the post stage the contact is already
            // stored.
            convertedOnFieldInitializerCore.Execute();
        }

        #endregion
    }
}
