/*
 * A plugin class whose constructor only passes its type to the base constructor; it registers no
 * events, so this class adds no handler for any message.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Telrevia.CRM.Plugins.Actions.Core;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.Extensions;


namespace Telrevia.CRM.Plugins
{
    public class PreValidateLeadQualifyLead : Plugin
    {
        #region Constructors

        public PreValidateLeadQualifyLead() : base(typeof(PreValidateLeadQualifyLead))
        {
        }

        #endregion
    }
}
