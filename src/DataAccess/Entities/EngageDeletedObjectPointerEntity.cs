/*
 * Typed access to a record that points at a deleted object. It holds the object's id and type as
 * text, its id on the remote side, when the object was deleted and when the plugin handled it.
 */
using System;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    [EntityLogicalNameAttribute("sp_deletedobjectpointer")]
    public class EngageDeletedObjectPointerEntity : Entity 
    {
        public EngageDeletedObjectPointerEntity() : base("sp_deletedobjectpointer")
        {
        }

        public string DeletedObjectId
        {
            get { return GetAttributeValue<string>("sp_deletedobjectid"); }
            set { SetAttributeValue("sp_deletedobjectid", value); }
        }

        public string DeletedObjectType
        {
            get { return GetAttributeValue<string>("sp_deletedobjecttype"); }
            set { SetAttributeValue("sp_deletedobjecttype", value); }
        }

        /// <summary>
        /// Both dates are nullable, so they read as null when the attribute is unset, not as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? DeletedObjectDate
        {
            get { return GetAttributeValue<DateTime?>("sp_objectdeleteddate"); }
            set { SetAttributeValue("sp_objectdeleteddate", value); }
        }

        public DateTime? PluginExecutionDate
        {
            get { return GetAttributeValue<DateTime?>("sp_pluginexecutiondate"); }
            set { SetAttributeValue("sp_pluginexecutiondate", value); }
        }

        /// <summary>
        /// The object's id on the remote side, kept as plain text next to its local id.
        /// </summary>
        public string DeletedObjectEngageId
        {
            get { return GetAttributeValue<string>("sp_deletedobjectengageid"); }
            set { SetAttributeValue("sp_deletedobjectengageid", value); }
        }
    }
}
