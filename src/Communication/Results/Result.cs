/*
 * Shared outcome of a reply: IsValid marks a parsed reply, IsSuccess a reported success, and Fault
 * the error details.
 */
using Telrevia.CRM.Plugins.Communication.Faults;

namespace Telrevia.CRM.Plugins.Communication.Results
{
    public abstract class Result
    {
        protected Result()
        {
            Fault = new Fault();
        }

        public bool IsValid { get; protected set; }

        public bool IsSuccess { get; protected set; }

        public Fault Fault { get; }
    }
}
