/*
 * Converts query results into typed recipients by logical name. Entities whose logical name maps
 * to Lead become LeadEntity; every other entity becomes ContactEntity. The list is built eagerly
 * and keeps the collection's order.
 */
using System.Collections.Generic;

using Microsoft.Xrm.Sdk;

using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;

namespace Telrevia.CRM.Plugins.Extensions
{
    public static class EntityCollectionExtensions
    {
        public static IEnumerable<RecipientEntity> ToRecipients(this EntityCollection self)
        {
            var recipients = new List<RecipientEntity>();
            foreach (var entity in self.Entities)
            {
                RecipientEntity recipient;
                if (RecipientEntity.GetType(entity.LogicalName) == EntityName.Lead)
                {
                    recipient = entity.ToEntity<LeadEntity>();
                }
                else
                {
                    recipient = entity.ToEntity<ContactEntity>();
                }

                recipients.Add(recipient);
            }

            return recipients;
        }
    }
}
