/*
 * Tracks retry attempts as a one-based counter against a byte limit, and stores that state as text
 * of the form "used of limit". Load reads stored text through a private constructor. Next advances
 * the counter, Validate throws once the limit is passed, and ToString writes the counter back for
 * storage. The counter may rise to one past the limit; that extra step marks exhaustion, and
 * ToString hides it.
 */
using System;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.Exceptions;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.Communication
{
    public class Attempts
    {
        private const string Delimeter = "of";

        /// <summary>
        /// A new counter starts on its first attempt. A limit of zero is rejected, so every
        /// instance has a limit of at least 1.
        /// </summary>
        public Attempts(byte limit)
        {
            if (limit <= 0)
            {
                throw new InvalidPluginExecutionException("Limit must be equal or greater then 1.");
            }
            
            Limit = limit;
            Used = 1;
        } 
        
        /// <summary>
        /// Chains to the public constructor, so the limit is checked and Used is set to 1 before
        /// the stored count is checked.
        /// </summary>
        private Attempts(byte used, byte limit) : this(limit)
        {
            if (used <= 0)
            {
                throw new InvalidPluginExecutionException("Current attempt must be equal or greater than 1.");
            }

            if (used > limit)
            {
                Used = limit;
            }
            Used = used;
        }

        private byte Limit { get; set; }

        public int Used { get; private set; }

        public bool IsFirst
        {
            get { return Used == 1; }
        }

        private bool IsLimitExceeded
        {
            get { return Used > Limit; }
        }

        /// <summary>
        /// Stops incrementing at Limit + 1: with a limit of 3, Used goes 1, 2, 3, 4, and later
        /// calls leave it at 4.
        /// </summary>
        public void Next()
        {
            if (IsLimitExceeded)
            {
                return;
            }

            Used++;
        }

        public void Validate()
        {
            if (IsLimitExceeded)
            {
                throw new AttemptsLimitException($"The maximum number of retries exceeded ({Limit}).");
            }
        }

        /// <summary>
        /// Example: with limit 3 and Used at 4 this prints "3 of 3", so the text never shows a
        /// count above the limit.
        /// </summary>
        public override string ToString()
        {
            var used = IsLimitExceeded
                           ? Used - 1
                           : Used;

            return string.Format("{0} {1} {2}", used, Delimeter, Limit);
        }

        public static Attempts Load(string attempts)
        {
            if (string.IsNullOrEmpty(attempts))
            {
                throw new ArgumentException("Unable to parse input string to Attempts - empty string.", attempts);
            }

            // The text must hold exactly one non-empty part on each side of "of"; "of 3" or "1 of
            // 2 of 3" fail the count check below.
            var pair = attempts.Split(new[] { Delimeter }, StringSplitOptions.RemoveEmptyEntries);

            if (pair.Length != 2)
            {
                throw new FormatException("Unable to parse input string to Attempts - unknown format.");
            }

            var used = pair[0].ToByte();
            var limit = pair[1].ToByte();

            return new Attempts(used, limit);
        }

        /// <summary>
        /// With Used at 3 of 3, a call that got a response counts 2 failures and one without a
        /// response counts 3. Otherwise the current attempt is not counted, so Used 2 gives 1.
        /// </summary>
        public int GetNumberOfFailures(bool hasResponse)
        {
            if (Used == Limit)
            {
                return hasResponse
                           ? Used - 1
                           : Used;
            }

            return Used - 1;
        }
    }
}
