/*
 * Formats the span between two dates as text such as "1 day, 2 hours, 5 seconds". Any zero part is
 * left out, and so are milliseconds.
 */
using System;
using System.Collections.Generic;

namespace Telrevia.CRM.Plugins.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Returns a friendly string describing the difference between 2 dates in days, hours, minutes or seconds.
        /// </summary>
        public static string Diff(this DateTime startDt, DateTime endDt)
        {
            // If endDt is before startDt, every part is negative, so nothing is added and the
            // result is an empty string. A span under one second also gives an empty string.
            var timeSpan = endDt - startDt;

            var diff = new List<string>();

            if (timeSpan.Days > 0)
            {
                var suffix = timeSpan.Days == 1 ? "day" : "days";

                diff.Add(timeSpan.Days + " " + suffix);
            }

            // Hours, Minutes and Seconds are the remainders after the larger units. For example,
            // 26 h 0 min 5 s gives Days 1, Hours 2, Minutes 0 and Seconds 5.
            if (timeSpan.Hours > 0)
            {
                var suffix = timeSpan.Hours == 1 ? "hour" : "hours";

                diff.Add(timeSpan.Hours + " " + suffix);
            }

            if (timeSpan.Minutes > 0)
            {
                var suffix = timeSpan.Minutes == 1 ? "minute" : "minutes";

                diff.Add(timeSpan.Minutes + " " + suffix);
            }

            if (timeSpan.Seconds > 0)
            {
                var suffix = timeSpan.Seconds == 1 ? "second" : "seconds";

                diff.Add(timeSpan.Seconds + " " + suffix);
            }

            return string.Join(", ", diff);
        }
    }
}
