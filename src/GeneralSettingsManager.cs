/*
 * Before an sp_engagegeneralsettings record is created or updated, the Target is wrapped as a
 * validatable EngageGeneralSettingsEntity and processed by GeneralSettingsManagerCore. It is then
 * written back to Target, so the core's changes are saved with the record.
 */
using Telrevia.CRM.Plugins.Actions.Core;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.Extensions;

using System;

namespace Telrevia.CRM.Plugins
{
    public class GeneralSettingsManager : Plugin
    {
        #region Constructors

        public GeneralSettingsManager() : base(typeof(GeneralSettingsManager))
        {
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Pre, MessageName.Create, "sp_engagegeneralsettings", ExecuteGeneralSettingsManager));
            // On Update the Target has only the attributes being changed, so the core works on a
            // partial record.
            RegisteredEvents.Add(new Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>(MessageStage.Pre, MessageName.Update, "sp_engagegeneralsettings", ExecuteGeneralSettingsManager));
        }

        #endregion

        #region Helpers

        private static void ExecuteGeneralSettingsManager(LocalPluginContext context)
        {
            var inputParametersCollection = context.PluginExecutionContext.InputParameters;

            var targetEntity = inputParametersCollection.GetAttributeValue<Microsoft.Xrm.Sdk.Entity>(ParameterKeys.Target);
            var generalSettingsEntity = targetEntity.ToValidatableEntity<EngageGeneralSettingsEntity>();

            // The core is given no repository factory, only the entity.
            var generalSettingsManagerCore = new GeneralSettingsManagerCore(generalSettingsEntity);
            generalSettingsManagerCore.Execute();

            inputParametersCollection[ParameterKeys.Target] = generalSettingsEntity.ToEntity<Microsoft.Xrm.Sdk.Entity>();
        }

        #endregion
    }
}
