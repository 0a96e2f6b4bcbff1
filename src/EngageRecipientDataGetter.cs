/*
 * A plugin class whose constructor only passes its type to the base constructor and registers no
 * events, so it declares no handler of its own.
 */
using Telrevia.CRM.Plugins.Actions.Core;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.Extensions;


namespace Telrevia.CRM.Plugins
{
    public class EngageRecipientDataGetter : Plugin
    {
        #region Constructors

        public EngageRecipientDataGetter() : base(typeof(EngageRecipientDataGetter))
        {
        }

        #endregion
    }
}
