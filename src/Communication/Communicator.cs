/*
 * Sends HTTP POST requests through a WebClient subclass, optionally via an authenticated proxy,
 * and returns the raw response bytes. CommunicatorProxy owns the shared header dictionary and the
 * per-request settings. Communicator adds the authenticate and send calls, each of which writes
 * its headers into that dictionary, copies them onto the client with SetHeaders, then uploads.
 * When the server answers with an HTTP error that carries a body, both calls return that body
 * instead of throwing, so callers must inspect the payload. GetProxyInfo and GetRequestHeaders
 * produce diagnostic text with the password and the Authorization value masked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.Communication
{
    public class Communicator : CommunicatorProxy
    {
        /// <summary>
        /// The settings are kept for GetProxyInfo. The WebProxy is built only when the settings are
        /// enabled; otherwise the client's Proxy is left as it is.
        /// </summary>
        public Communicator(EngageProxyEntity proxySettings)
        {
            ProxySettings = proxySettings;

            if (proxySettings.IsEnabled)
            {
                InitializeProxy(proxySettings);
            }
        }

        private EngageProxyEntity ProxySettings { get; }

        public byte[] Authenticate(Uri uri, byte[] data)
        {
            Check.ForNullReference(uri, "uri != null");
            Check.ForNullReference(data, "data != null");

            // Encoding is UTF-8 from the base constructor, so this becomes
            // "application/x-www-form-urlencoded; charset=utf-8". Entries set by earlier calls on
            // this instance stay in RequestHeaders and are sent again.
            RequestHeaders["Content-Type"] = $"application/x-www-form-urlencoded; charset={Encoding.WebName}";

            SetHeaders();

            try
            {
                return UploadData(uri, "POST", data);
            }
            catch (Exception ex)
            {
                // Only a WebException that carries an HTTP response becomes a result; timeouts,
                // failed name lookups and all other exceptions are rethrown unchanged.
                var response = (ex as WebException)?.Response as HttpWebResponse;

                if (response == null)
                {
                    throw;
                }

                var responseStream = response.GetResponseStream();

                if (responseStream == null)
                {
                    throw;
                }

                // The error body is read as text and re-encoded with the client encoding, so the
                // caller receives it in the same byte form as a successful upload.
                using (var reader = new StreamReader(responseStream))
                {
                    return Encoding.GetBytes(reader.ReadToEnd());
                }
            }
        }

        public byte[] Send(Uri uri, string accessToken, byte[] request)
        {
            Check.ForNullReference(uri, "uri != null");
            Check.ForNullReference(accessToken, "accessToken != null");
            Check.ForNullReference(request, "request != null");

            // The token, the XML body type and the XML accept header replace any earlier values in
            // the dictionary. Authorization then stays there for later calls on the same instance.
            RequestHeaders["Authorization"] = "Bearer " + accessToken;
            RequestHeaders["Content-Type"] = $"text/xml; charset={Encoding.WebName}";
            RequestHeaders["Accept"] = $"application/xml; charset={Encoding.WebName}";

            SetHeaders();

            try
            {
                return UploadData(uri, "POST", request);
            }
            catch (Exception ex)
            {
                var response = (ex as WebException)?.Response as HttpWebResponse;

                if (response == null)
                {
                    throw;
                }

                var responseStream = response.GetResponseStream();

                // Same fallback as Authenticate: an HTTP error with a readable body becomes the
                // return value, and otherwise the exception propagates.
                if (responseStream != null)
                {
                    using (var reader = new StreamReader(responseStream))
                    {
                        return Encoding.GetBytes(reader.ReadToEnd());
                    }
                }

                throw;
            }
        }

        public string GetProxyInfo()
        {
            StringBuilder builder = new StringBuilder();
            // When the proxy is disabled, only this line is returned.
            builder.AppendLine("Send via proxy: " + ProxySettings.IsEnabled);

            if (!ProxySettings.IsEnabled)
            {
                return builder.ToString();
            }

            builder.AppendLine("Address: " + ProxySettings.Address);
            builder.AppendLine("User: " + ProxySettings.UserName);
            builder.AppendLine("Password: *** HIDDEN ***");

            return builder.ToString();
        }

        public string GetRequestHeaders()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("Headers sent");

            // Lists the dictionary built by this class, not the client's Headers collection. The
            // bearer token is masked whatever the casing of its key.
            foreach (var header in RequestHeaders)
            {
                var value = string.Equals(header.Key, "Authorization", StringComparison.OrdinalIgnoreCase)
                                ? "*** HIDDEN ***"
                                : header.Value;

                builder.AppendLine("Key: " + header.Key + ", Value: " + value);
            }

            return builder.ToString();
        }
    }

    public class CommunicatorProxy : WebClient
    {
        /// <summary>
        /// Every instance starts with UTF-8 encoding and a fixed User-Agent entry, which SetHeaders
        /// sends with every request.
        /// </summary>
        protected CommunicatorProxy()
        {
            Encoding = Encoding.UTF8;
            RequestHeaders = new Dictionary<string, string> { { "User-Agent", "Acoustic Campaign MS CRM Integration Client" } };
        }

        protected Dictionary<string, string> RequestHeaders { get; }

        /// <summary>
        /// Local addresses bypass the proxy. Only the configured user name and password are offered
        /// to it, never the process's default credentials.
        /// </summary>
        protected void InitializeProxy(EngageProxyEntity proxySettings)
        {
            Proxy = new WebProxy
                        {
                            Address = proxySettings.Address.ProxyUri,
                            Credentials = new NetworkCredential
                                              {
                                                  UserName = proxySettings.UserName,
                                                  Password = proxySettings.Password
                                              },
                            BypassProxyOnLocal = true,
                            UseDefaultCredentials = false
                        };
        }

        /// <summary>
        /// Copies the entries onto WebClient.Headers, overwriting any with the same name. It must
        /// run after the caller fills RequestHeaders and before UploadData.
        /// </summary>
        protected void SetHeaders()
        {
            foreach (var header in RequestHeaders)
            {
                Headers[header.Key] = header.Value;
            }
        }

        protected override WebRequest GetWebRequest(Uri uri)
        {
            // WebClient calls this for each request; requests that are not HTTP pass through
            // unchanged.
            var webRequest = base.GetWebRequest(uri) as HttpWebRequest;

            if (webRequest != null)
            {
                // Keep-alive off and HTTP/1.0 mean each upload opens its own connection and closes
                // it after the response. The ServicePoint allows one connection at a time to this
                // host.
                webRequest.KeepAlive = false;

                webRequest.ProtocolVersion = HttpVersion.Version10;
                webRequest.ServicePoint.ConnectionLimit = 1;

                // Gzip or deflate responses are inflated before UploadData returns them, so
                // callers get plain bytes.
                webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }

            return webRequest;
        }
    }
}
