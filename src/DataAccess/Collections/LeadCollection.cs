/*
 * Holds one page of leads from a paged query, with the flag and cookie used to fetch the next
 * page.
 */
using System.Collections.Generic;
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.DataAccess.Collections
{
    public class LeadCollection
    {
        public LeadCollection()
        {
            // Starts as an empty list, not null.
            Leads = new List<LeadEntity>(0);
        }

        public IEnumerable<LeadEntity> Leads { get; set; }

        public bool MoreRecords { get; set; }

        public string PagingCookie { get; set; }
    }
}
