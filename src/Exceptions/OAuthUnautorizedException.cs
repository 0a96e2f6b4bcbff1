/*
 * WebException subtype that keeps both a message and the exception that caused it.
 */
using System;
using System.Net;


namespace Telrevia.CRM.Plugins.Exceptions
{
    [Serializable]
    public class OAuthUnautorizedException : WebException
    {
        public OAuthUnautorizedException(string message, Exception exception) : base(message, exception)
        {
        }
    }
}
