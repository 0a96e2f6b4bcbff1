/*
 * A plugin class with only a constructor that passes its type to the base and adds no registered
 * events.
 */
using Telrevia.CRM.Plugins.Actions.Core;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.Extensions;


namespace Telrevia.CRM.Plugins
{
    public class TelreviaApiCommandCreator : Plugin
    {
        #region Constructors

        public TelreviaApiCommandCreator() : base(typeof(TelreviaApiCommandCreator))
        {
        }

        #endregion
    }
}
