/*
 * Typed lead record carrying the shared recipient fields. The Guid overload makes one that refers
 * to an existing record by id.
 */
using System;
using Microsoft.Xrm.Sdk.Client;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    [EntityLogicalNameAttribute("lead")]
    public sealed class LeadEntity : RecipientEntity
    {
        public LeadEntity()
            : base("lead")
        {
        }

        public LeadEntity(Guid id)
            : this()
        {
            Id = id;
        }
    }
}
