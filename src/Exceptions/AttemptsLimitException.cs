/*
 * Exception that carries only a message and adds nothing to Exception.
 */
using System;

namespace Telrevia.CRM.Plugins.Exceptions
{
    public class AttemptsLimitException : Exception
    {
        public AttemptsLimitException(string message) : base(message)
        {
            
        }
    }
}
