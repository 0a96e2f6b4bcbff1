/*
 * Carries one page of fetched recipients together with the flag and cookie needed to ask for the
 * next page. The parameterless constructor gives an empty sequence, IsMoreRecords false and a null
 * cookie, so callers can treat it as a finished fetch with nothing in it.
 */
using System.Collections.Generic;
using System.Linq;
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.DataAccess.Fetch
{
    public class FetchResult
    {
        public FetchResult(IEnumerable<RecipientEntity> entities, bool isMoreRecords, string pagingCookie)
        {
            Entities = entities;
            IsMoreRecords = isMoreRecords;
            PagingCookie = pagingCookie;
        }

        public FetchResult()
        {
            Entities = Enumerable.Empty<RecipientEntity>();
        }

        public IEnumerable<RecipientEntity> Entities { get; }

        public bool IsMoreRecords { get; }

        public string PagingCookie { get; }
    }
}
