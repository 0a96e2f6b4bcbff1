/*
 * Holds one page of lead or contact recipients from a paged query, with the flag and cookie used
 * to fetch the next page.
 */
using System.Collections.Generic;
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.DataAccess.Collections
{
    public class RecipientCollection
    {
        public RecipientCollection()
        {
            // Starts as an empty list, not null.
            Recipients = new List<RecipientEntity>(0);
        }

        public IEnumerable<RecipientEntity> Recipients { get; set; }

        public bool MoreRecords { get; set; }

        public string PagingCookie { get; set; }
    }
}
