/*
 * Tracks where a paged fetch loop has got to: the page number, a batch size fixed at construction,
 * the cookie to send with the current request and the cookie returned by the last response.
 */
namespace Telrevia.CRM.Plugins.DataAccess.Fetch
{
    public class FetchPaging
    {
        public FetchPaging(int batchSize, int page, string currentPagingCookie, string nextPagingCookie)
        {
            BatchSize = batchSize;
            Page = page;
            CurrentPagingCookie = currentPagingCookie;
            NextPagingCookie = nextPagingCookie;
        }

        public int Page { get; private set; }

        public int BatchSize { get; }

        public string CurrentPagingCookie { get; private set; }

        public string NextPagingCookie { get; private set; }

        /// <summary>
        /// Call SetNextPagingCookie with the cookie the response returned before calling this.
        /// Example: page 1 with next cookie "x" becomes page 2 and sends "x" as its current cookie.
        /// </summary>
        public void SetNextPage()
        {
            Page++;
            CurrentPagingCookie = NextPagingCookie;
        }

        public void SetNextPagingCookie(string pagingCookie)
        {
            NextPagingCookie = pagingCookie;
        }

        /// <summary>
        /// Returns to page 1 with both cookies empty; BatchSize stays as it was.
        /// </summary>
        public void Reset()
        {
            Page = 1;
            CurrentPagingCookie = string.Empty;
            NextPagingCookie = string.Empty;
        }
    }
}
