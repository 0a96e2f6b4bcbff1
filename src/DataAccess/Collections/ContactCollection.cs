/*
 * Holds one page of contacts from a paged query, with the flag and cookie used to fetch the next
 * page.
 */
using System.Collections.Generic;
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.DataAccess.Collections
{
    public class ContactCollection
    {
        public ContactCollection()
        {
            // Starts as an empty list, not null.
            Contacts = new List<ContactEntity>(0);
        }

        public IEnumerable<ContactEntity> Contacts { get; set; }

        public bool MoreRecords { get; set; }

        public string PagingCookie { get; set; }
    }
}
