/*
 * Turns a configured base host or URL into the two service addresses the plugin calls: an OAuth
 * token URL and an XML API URL. The constructor normalizes the input, stores it as Url, and
 * derives both addresses through private setters that throw unless each result is an absolute URI.
 */
using System;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.Common;

namespace Telrevia.CRM.Plugins.Communication.Endpoints
{
    public class TelreviaEndpoint
    {
        public Uri OAuthApiUri { get; private set; }

        public Uri XmlApiUri { get; private set; }

        public string OAuthApiUrl
        {
            get => OAuthApiUri?.AbsoluteUri ?? string.Empty;
            private set
            {
                if (string.IsNullOrWhiteSpace(value) ||
                    !Uri.TryCreate(value, UriKind.Absolute, out var oAuthUri))
                    throw new InvalidPluginExecutionException(
                        "OAuth Uri must have an Absolute UriKind format.");

                OAuthApiUri = oAuthUri;
            }
        }

        public string XmlApiUrl
        {
            get => XmlApiUri?.AbsoluteUri ?? string.Empty;
            private set
            {
                if (string.IsNullOrWhiteSpace(value) ||
                    !Uri.TryCreate(value, UriKind.Absolute, out var apiUri))
                    throw new InvalidPluginExecutionException(
                        "Api Uri must have an Absolute UriKind format.");

                XmlApiUri = apiUri;
            }
        }

        /// <summary>
        /// The base host or URL both addresses are derived from, as a settings record stores it.
        /// </summary>
        public string Url { get; private set; }

        public TelreviaEndpoint(string url)
        {
            Check.ForNullReference(url, nameof(url) + " != null");
            // Dropping all trailing slashes keeps the appended paths free of a double slash.
            url = url.TrimEnd('/');
            if (!url.ToLower().StartsWith(Uri.UriSchemeHttp))
                url = Uri.UriSchemeHttps + "://" + url;

            Url = url;
            OAuthApiUrl = url + "/oauth/token";
            XmlApiUrl = url + "/XMLAPI";
        }
    }
}
