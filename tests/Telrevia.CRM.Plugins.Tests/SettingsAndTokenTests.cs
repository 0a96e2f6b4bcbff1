using System;
using System.Linq;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Telrevia.CRM.Plugins.Cryptography;
using Telrevia.CRM.Plugins.Extensions;
using Xunit;

namespace Telrevia.CRM.Plugins.Tests
{
    /// <summary>
    /// Jobs 1 to 3: settings, access token and API commands.
    /// </summary>
    public class SettingsAndTokenTests
    {
        [Fact]
        public void SavingSettingsStoresThePlainRefreshTokenEncrypted()
        {
            using var harness = new Harness();
            var settings = harness.All("sp_engagegeneralsettings").Single();
            var stored = settings.GetAttributeValue<string>("sp_refreshtoken");

            Assert.NotEqual(Harness.RefreshToken, stored);
            Assert.True(stored.IsBase64());
            Assert.Equal(Harness.RefreshToken, Decryptor.Decrypt(stored));

            harness.Service.Update(new Entity("sp_engagegeneralsettings", settings.Id) { ["sp_refreshtoken"] = stored, ["sp_endpoint"] = harness.Url });
            Assert.Equal(stored, harness.Get("sp_engagegeneralsettings", settings.Id).GetAttributeValue<string>("sp_refreshtoken"));
        }

        [Fact]
        public void ReadingTokenStorageFetchesAnAccessTokenOnlyWhenNeeded()
        {
            using var harness = new Harness(tracing: true);
            var first = harness.All("sp_engagetokenstorage").Single();
            Assert.False(string.IsNullOrEmpty(first.GetAttributeValue<string>("sp_access_token")));
            Assert.True(long.Parse(first.GetAttributeValue<string>("sp_expiration")) > DateTime.UtcNow.Ticks / 10000000);
            Assert.Single(harness.All("sp_engageapicommand"));

            Assert.Equal(first.GetAttributeValue<string>("sp_access_token"), harness.All("sp_engagetokenstorage").Single().GetAttributeValue<string>("sp_access_token"));
            Assert.Single(harness.All("sp_engageapicommand"));

            var test = harness.Service.RetrieveMultiple(new QueryExpression("sp_engagetokenstorage") { ColumnSet = new ColumnSet("sp_istestconnection") }).Entities.Single();
            Assert.NotEqual(first.GetAttributeValue<string>("sp_access_token"), test.GetAttributeValue<string>("sp_access_token"));
        }
    }
}
