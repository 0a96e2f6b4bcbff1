/*
 * Exception that carries only a message and adds nothing to Exception.
 */
using System;

namespace Telrevia.CRM.Plugins.Exceptions
{
    public class FatalErrorException : Exception
    {
        public FatalErrorException(string message) : base(message)
        {
            
        }
    }
}
