/*
 * Holds a proxy address that is checked once in the constructor. The URL string read back is the
 * parsed Uri's absolute form, or empty if unset.
 */
using System;
using Microsoft.Xrm.Sdk;

namespace Telrevia.CRM.Plugins.Communication.Endpoints
{
    public class ProxyEndpoint
    {
        public Uri ProxyUri { get; private set; }

        public string ProxyUrl
        {
            get => ProxyUri?.AbsoluteUri ?? string.Empty;
            private set
            {
                // Blank or relative input throws before assignment, so a constructed instance
                // always has a non-null ProxyUri.
                if (string.IsNullOrWhiteSpace(value) ||
                    !Uri.TryCreate(value, UriKind.Absolute, out var proxyUri))
                    throw new InvalidPluginExecutionException(
                        "Proxy Uri must have an Absolute UriKind format.");

                ProxyUri = proxyUri;
            }
        }

        public ProxyEndpoint(string url)
        {
            ProxyUrl = url;
        }
    }
}
