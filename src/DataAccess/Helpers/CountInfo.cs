using Telrevia.CRM.Plugins.DataAccess.Queries;

namespace Telrevia.CRM.Plugins.DataAccess.Helpers
{
    /// <summary>
    /// Member count of a list, capped for display at 5000.
    /// </summary>
    public class CountInfo
    {
        /// <summary>
        ///     Gets the num of count of members in a specitifed list.
        /// </summary>
        /// <value>
        ///     The count of members in a list.
        /// </value>
        public int MembersCount { get; }

        /// <summary>
        ///     Gets a value indicating whether the limit of 5000 has been exceeded.
        /// </summary>
        /// <value>
        ///     <c>true</c> if [limit exceeded]; otherwise, <c>false</c>.
        /// </value>
        public bool LimitExceeded { get; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="CountInfo" /> class.
        /// </summary>
        /// <param name="membersCount">The count of members in a list.</param>
        /// <param name="limitExceeded">The value indicating whether the limit of 5000 has been exceeded.</param>
        public CountInfo(int membersCount = 0, bool limitExceeded = false)
        {
            MembersCount = membersCount;
            LimitExceeded = limitExceeded;
        }

        /// <summary>
        ///     Converts this instance to a string.
        /// </summary>
        /// <returns>A <see cref="string" /> that represents this instance.</returns>
        public override string ToString()
        {
            // Once LimitExceeded is set, MembersCount is ignored here: a count of 7000 with the
            // flag set prints "5000+", while 120 without it prints "120".
            return LimitExceeded ? $"{Constants.QueryLimit}+" : MembersCount.ToString();
        }

    }
}
