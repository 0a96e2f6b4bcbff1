/*
 * Starts the MarketingService stub on a loopback port, then creates a CrmHost and seeds the proxy,
 * general and SSE settings records that point the plugins at that stub. The stub has to start
 * before the settings are written, because the settings use the Url it reports once it is running.
 * Tests reach records through Service, Get and All. RestartStub keeps the same port so the stored
 * settings stay valid, and Dispose stops the stub.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Telrevia.CRM.Host;
using Telrevia.Stubs.MarketingService;

namespace Telrevia.CRM.Plugins.Tests
{
    /// <summary>
    /// The CRM host stand-in with the settings records pointing at a marketing service stand-in
    /// started on a free loopback port.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        /// <summary>
        /// The stub is always started with this refresh token, whatever the constructor's
        /// refreshToken is. Passing a different value writes a token into the settings that the
        /// stub does not accept.
        /// </summary>
        public const string RefreshToken = "refresh-token-of-the-stand-in-0123456789";

        /// <summary>
        /// stubOptions are appended after the port and refresh-token arguments on every start,
        /// restarts included. host replaces Url only in sp_engagessesettings, so the endpoint in
        /// the general settings still points at the stub.
        /// </summary>
        public Harness(bool tracing = false, string refreshToken = RefreshToken, string host = null, params string[] stubOptions)
        {
            this.StubOptions = stubOptions;
            // Port 0 leaves the choice of port to the stub, and StartStub reads the real address
            // back into Url afterwards.
            this.StartStub(0);
            this.Host = new CrmHost();
            this.Service = this.Host.Service;
            this.Service.Create(new Entity("sp_proxysettings") { ["sp_isproxyenabled"] = false });
            this.Service.Create(new Entity("sp_engagegeneralsettings") { ["sp_endpoint"] = this.Url, ["sp_refreshtoken"] = refreshToken, ["sp_listid"] = "77", ["sp_tracing"] = tracing });
            this.Service.Create(new Entity("sp_engagessesettings") { ["sp_hostname"] = host ?? this.Url });
        }

        public CrmHost Host { get; }

        public IOrganizationService Service { get; }

        public WebApplication Stub { get; private set; }

        public string Url { get; private set; }

        private string[] StubOptions { get; }

        /// <summary>
        /// Starts the stand-in anew on the same port: the tokens it issued before are unknown to it.
        /// </summary>
        public void RestartStub()
        {
            this.Stub.StopAsync().GetAwaiter().GetResult();
            // Reads the port from Url so the new instance answers at the address already written
            // into the settings records.
            this.StartStub(new Uri(this.Url).Port);
        }

        public Entity Get(string entityName, Guid id)
        {
            return this.Service.Retrieve(entityName, id, new ColumnSet(true));
        }

        public List<Entity> All(string entityName)
        {
            return this.Service.RetrieveMultiple(new QueryExpression(entityName) { ColumnSet = new ColumnSet(true) }).Entities.ToList();
        }

        public void Dispose()
        {
            this.Stub.StopAsync().GetAwaiter().GetResult();
        }

        private void StartStub(int port)
        {
            this.Stub = MarketingService.Build(new[] { "--port", port.ToString(), "--refresh-token", RefreshToken }.Concat(this.StubOptions).ToArray());
            this.Stub.StartAsync().GetAwaiter().GetResult();
            this.Url = this.Stub.Urls.First();
        }
    }
}
