/*
 * Tests the settings, token and API command plugins against the stub. The refresh token is
 * encrypted on save, reading sp_engagetokenstorage fetches or reuses an access token, and creating
 * an sp_engageapicommand posts its XML request and records the status, attempts and response. Some
 * tests call Communicator, ApiCommandManagerCore and XmlResult directly to check token reuse,
 * fatal faults and fault classification without a save. Preview builds the unsaved command these
 * tests send.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Telrevia.CRM.Plugins.Actions.Core;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.Communication;
using Telrevia.CRM.Plugins.Communication.Endpoints;
using Telrevia.CRM.Plugins.Communication.Results;
using Telrevia.CRM.Plugins.Cryptography;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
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

            // Saving the stored ciphertext again leaves it unchanged instead of encrypting it a
            // second time.
            harness.Service.Update(new EngageGeneralSettingsEntity { Id = settings.Id, RefreshToken = stored, Endpoint = new TelreviaEndpoint(harness.Url) }.ToEntity<Entity>());
            Assert.Equal(stored, harness.Get("sp_engagegeneralsettings", settings.Id).GetAttributeValue<string>("sp_refreshtoken"));
            Assert.Equal(harness.Url, harness.Get("sp_engagegeneralsettings", settings.Id).GetAttributeValue<string>("sp_endpoint"));

            // Sixteen copies of Tok3 make 64 characters, all from the base64 alphabet and a
            // multiple of four long. The value therefore passes as base64 yet is a plain token,
            // and it must still be encrypted on save.
            var lettersAndDigits = string.Concat(Enumerable.Repeat("Tok3", 16));
            harness.Service.Update(new Entity("sp_engagegeneralsettings", settings.Id) { ["sp_refreshtoken"] = lettersAndDigits, ["sp_endpoint"] = harness.Url });
            Assert.Equal(lettersAndDigits, Decryptor.Decrypt(harness.Get("sp_engagegeneralsettings", settings.Id).GetAttributeValue<string>("sp_refreshtoken")));
        }

        [Fact]
        public void ReadingTokenStorageFetchesAnAccessTokenOnlyWhenNeeded()
        {
            using var harness = new Harness(tracing: true);
            // The first read of token storage creates the record and fetches an access token from
            // the stub.
            var first = harness.All("sp_engagetokenstorage").Single();
            Assert.False(string.IsNullOrEmpty(first.GetAttributeValue<string>("sp_access_token")));
            // Ticks count 100-nanosecond units, so dividing by 10,000,000 gives whole seconds, and
            // the stored expiration must lie ahead of now.
            Assert.True(long.Parse(first.GetAttributeValue<string>("sp_expiration")) > DateTime.UtcNow.Ticks / 10000000);
            Assert.Single(harness.All("sp_engageapicommand"));

            // A second read returns the same token and adds no command record, because the stored
            // token has not expired.
            Assert.Equal(first.GetAttributeValue<string>("sp_access_token"), harness.All("sp_engagetokenstorage").Single().GetAttributeValue<string>("sp_access_token"));
            Assert.Single(harness.All("sp_engageapicommand"));

            // A read that asks for sp_istestconnection returns a token different from the stored
            // one.
            var test = harness.Service.RetrieveMultiple(new QueryExpression("sp_engagetokenstorage") { ColumnSet = new ColumnSet("sp_istestconnection") }).Entities.Single();
            Assert.NotEqual(first.GetAttributeValue<string>("sp_access_token"), test.GetAttributeValue<string>("sp_access_token"));
        }

        [Fact]
        public void TokenStorageKeepsOneRecordAndFailsOnARefreshTokenTheServiceDoesNotKnow()
        {
            using var harness = new Harness();
            harness.Service.Create(new Entity("sp_engagetokenstorage") { ["sp_name"] = "Token" });
            harness.Service.Create(new Entity("sp_engagetokenstorage") { ["sp_name"] = "Token" });
            harness.All("sp_engagetokenstorage");
            // After the two extra records named Token are created, the next read leaves only one
            // record.
            Assert.Single(harness.All("sp_engagetokenstorage"));

            // The stub only accepts Harness.RefreshToken, so a settings record holding any other
            // value makes the token request fail.
            using var unknown = new Harness(refreshToken: "a-refresh-token-the-stand-in-never-issued");
            var error = Assert.ThrowsAny<Exception>(() => unknown.All("sp_engagetokenstorage"));
            // ToString includes inner exceptions, so the message is found even when it is wrapped.
            Assert.Contains("An error occurred while retrieving token from " + unknown.Url + "/oauth/token", error.ToString());
        }

        [Fact]
        public void CreatingAnApiCommandPostsItsXmlWithTheStoredAccessToken()
        {
            using var harness = new Harness();
            var command = harness.Get("sp_engageapicommand", harness.Service.Create(Preview("1001")));

            Assert.Equal("Succeeded", command.GetAttributeValue<string>("sp_commandstatus"));
            Assert.Contains("%SP_CRM_BLOCK%", new PreviewMailingResult(command.GetAttributeValue<string>("sp_response")).HtmlBody);
            Assert.Equal("1 of 5", command.GetAttributeValue<string>("sp_attempts"));
            // sp_accesstoken records which token the send used, and it matches the one in token
            // storage.
            Assert.Equal(harness.All("sp_engagetokenstorage").Single().GetAttributeValue<string>("sp_access_token"), command.GetAttributeValue<string>("sp_accesstoken"));

            using var communicator = new Communicator(new EngageProxyEntity());
            var request = Encoding.UTF8.GetBytes(Preview("1001").GetAttributeValue<string>("sp_request"));
            communicator.Send(new TelreviaEndpoint(harness.Url).XmlApiUri, command.GetAttributeValue<string>("sp_accesstoken"), request);
            // Sending the same request twice with one access token shows the token stays usable
            // across calls.
            var again = communicator.Send(new TelreviaEndpoint(harness.Url).XmlApiUri, command.GetAttributeValue<string>("sp_accesstoken"), request);
            Assert.Contains("%SP_CRM_BLOCK%", new PreviewMailingResult(Encoding.UTF8.GetString(again)).HtmlBody);
        }

        [Fact]
        public void AFatalFaultEndsTheCommandAtOnce()
        {
            using var harness = new Harness();
            var command = Preview("9999").ToEntity<EngageApiCommandEntity>();
            // Runs the command manager directly on an unsaved entity and reads the outcome from
            // the entity itself.
            new ApiCommandManagerCore(command, IsolationMode.None, new RepositoryFactory(harness.Service)).Execute();

            // Template 9999 returns errorid 181, a fatal fault, so the command stops after the
            // first of its five attempts.
            Assert.Equal(SendStatus.Failed, command.Status);
            Assert.Equal(FailStatus.FatalError, command.FailStatus);
            Assert.Equal("1 of 5", command.Attempts);
            Assert.Contains("<errorid>181</errorid>", command.Response);
        }

        [Fact]
        public void ATokenTheServiceNoLongerKnowsIsRetriedUntilTheStoredOneExpires()
        {
            using var harness = new Harness(tracing: true);
            harness.Service.Create(Preview("1001"));
            // The first command stores an access token. After the restart the stub no longer knows
            // that token, while its stored expiration still lies ahead.
            harness.RestartStub();

            var expired = harness.Get("sp_engageapicommand", harness.Service.Create(Preview("1001")));
            Assert.Equal("Failed", expired.GetAttributeValue<string>("sp_commandstatus"));
            // All five attempts fail with errorid 145, because the unexpired stored token is
            // reused rather than replaced.
            Assert.Equal("5 of 5", expired.GetAttributeValue<string>("sp_attempts"));
            Assert.Contains("<errorid>145</errorid>", expired.GetAttributeValue<string>("sp_response"));

            var storage = harness.All("sp_engagetokenstorage").Single();
            // An expiration of 0 makes the stored token count as expired, so the next command
            // fetches a new token and succeeds.
            harness.Service.Update(new Entity("sp_engagetokenstorage", storage.Id) { ["sp_expiration"] = "0" });
            var renewed = harness.Get("sp_engageapicommand", harness.Service.Create(Preview("1001")));
            Assert.Equal("Succeeded", renewed.GetAttributeValue<string>("sp_commandstatus"));
            Assert.NotEqual(storage.GetAttributeValue<string>("sp_access_token"), renewed.GetAttributeValue<string>("sp_accesstoken"));
        }

        [Fact]
        public void ACommandToAHostThatDoesNotAnswerUsesUpItsAttempts()
        {
            // Only sp_hostname changes; it points at port 1, where nothing answers.
            using var harness = new Harness(tracing: true, host: "http://127.0.0.1:1");
            var command = harness.Get("sp_engageapicommand", harness.Service.Create(Preview("1001")));

            Assert.Equal("Failed", command.GetAttributeValue<string>("sp_commandstatus"));
            Assert.Equal("5 of 5", command.GetAttributeValue<string>("sp_attempts"));
            var log = command.GetAttributeValue<string>("sp_errorlogfull");
            // The full error log starts with the retry limit and names each of the five connection
            // attempts.
            Assert.StartsWith("The maximum number of retries exceeded (5).", log);
            Assert.All(Enumerable.Range(1, 5), i => Assert.Contains("Connection attempt: " + i, log));
        }

        [Fact]
        public void IpAndRecordsLimitFaultsComeBackAsFailedResults()
        {
            const string Fault = "<Envelope><Body><RESULT><SUCCESS>false</SUCCESS></RESULT><Fault><FaultString>No</FaultString><detail><error><errorid>{0}</errorid><class>SP.API</class></error></detail></Fault></Body></Envelope>";

            // errorid 150 is classified as IpAddressNotPermitted and 1102 as RecordsLimitExceeded.
            Assert.True(new XmlResult(string.Format(Fault, 150)).Fault.IpAddressNotPermitted());
            Assert.True(new XmlResult(string.Format(Fault, 1102)).Fault.RecordsLimitExceeded());
        }

        /// <summary>
        /// The given id is placed in the request XML as MailingId.
        /// </summary>
        private static Entity Preview(string templateId)
        {
            return new Entity("sp_engageapicommand")
            {
                ["sp_name"] = "Preview Mailing",
                ["sp_request"] = $"<Envelope><Body><PreviewMailing><MailingId>{templateId}</MailingId></PreviewMailing></Body></Envelope>"
            };
        }
    }
}
