/*
 * Base class for lead and contact records that adds the shared sync flag, remote id and status. It
 * also converts a generic record into the matching typed class.
 */
using System;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    public abstract class RecipientEntity : Entity
    {
        protected RecipientEntity(string entityName)
            : base(entityName)
        {
        }

        public bool EngageSync
        {
            get { return GetAttributeValue<bool>("sp_synctoengage"); }
            set { SetAttributeValue("sp_synctoengage", value); }
        }

        public string EngageId
        {
            get { return GetAttributeValue<string>("sp_engageid"); }
            set { SetAttributeValue("sp_engageid", value); }
        }

        public OptionSetValue StatusCode
        {
            get { return GetAttributeValue<OptionSetValue>("statuscode"); }
            set { SetAttributeValue("statuscode", value); }
        }

        /// <summary>
        /// Throws for any logical name other than lead or contact.
        /// </summary>
        public EntityName Type
        {
            get { return GetType(LogicalName); }
        }

        public static EntityName GetType(string type)
        {
            // Any other value that parses still throws below, so only the two recipient types get
            // through.
            var entityType = EnumHelper.FromString<EntityName>(type, true);

            if (entityType == EntityName.Lead || entityType == EntityName.Contact)
            {
                return entityType;
            }

            throw new ArgumentException("Type should be lead or contact.");
        }

        public static RecipientEntity ToRecipient(Entity entity)
        {
            if (entity == null)
            {
                throw new ArgumentException("Entity should not be null.");
            }

            // GetType has already rejected other names, so anything that is not a lead is
            // converted to a contact. ToEntity copies the attributes into the typed class.
            return GetType(entity.LogicalName) == EntityName.Lead
                       ? entity.ToEntity<LeadEntity>()
                       : (RecipientEntity)entity.ToEntity<ContactEntity>();
        }
    }
}
