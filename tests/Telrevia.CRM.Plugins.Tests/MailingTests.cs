/*
 * Drives the mailing plugins end to end. Each test seeds leads, contacts and mailing definitions,
 * creates or updates an sp_engagemailing or a fetch manager, and then checks both the CRM records
 * and what the stub received, which Mailings reads from its /mailings endpoint. Definition and
 * Mailing build the records a send needs. Notes decodes the annotations the plugins attach as logs
 * and snapshots, and FailureLog pairs the Failed status check with reading the process log note.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.Communication.Results;
using Xunit;

namespace Telrevia.CRM.Plugins.Tests
{
    /// <summary>
    /// Jobs 4 to 6: automated mailing, mailing snapshot and batch to mailing.
    /// </summary>
    public class MailingTests
    {
        [Fact]
        public void AnAutomatedMailingToALeadOrAContactIsSent()
        {
            using var harness = new Harness(tracing: true);
            // A German culture is set so the assertions below show that the schedule and mailing
            // name come out in month-first, 12-hour form regardless of the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var leadId = harness.Service.Create(new Entity("lead") { ["sp_engageid"] = "501", ["sp_synctoengage"] = true });
            var contactId = harness.Service.Create(new Entity("contact") { ["sp_engageid"] = "502", ["sp_synctoengage"] = true });
            // Only this definition has personalization and a schedule. The plain one leaves both
            // empty, so the two mailings can be told apart by their substitutions and HTML.
            var personalized = Definition(harness, "1001", "Dear reader", new DateTime(2027, 1, 2, 15, 4, 5, DateTimeKind.Utc));
            var plain = Definition(harness, "1001", null, null);

            // The send runs inside Create, so the record read straight afterwards already holds
            // its final status and counts.
            var toLead = harness.Get("sp_engagemailing", Mailing(harness, personalized, new EntityReference("lead", leadId)));
            var toContact = harness.Get("sp_engagemailing", Mailing(harness, plain, new EntityReference("contact", contactId)));

            var sent = Mailings(harness);
            Assert.Equal(2, sent.Count);
            foreach (var (mailing, recordId, recipientId) in new[] { (toLead, leadId, "501"), (toContact, contactId, "502") })
            {
                Assert.Equal("Sent", mailing.GetAttributeValue<string>("sp_mailingstatus"));
                Assert.Equal("1", mailing.GetAttributeValue<string>("sp_recipientscount"));
                Assert.Equal("0", mailing.GetAttributeValue<string>("sp_recipientsfailedcount"));
                Assert.Equal(0, mailing.GetAttributeValue<int>("sp_serverretries"));
                // Pairs each CRM record with its mailing at the stub through the sp_engageid the
                // plugin wrote back.
                var atService = sent.Single(x => x.GetProperty("mailingId").GetString() == mailing.GetAttributeValue<string>("sp_engageid"));
                Assert.True(atService.GetProperty("committed").GetBoolean());
                var recipient = atService.GetProperty("recipients").EnumerateArray().Single();
                // crmSyncId is the lead or contact Guid in upper case, while recipientId is its
                // sp_engageid.
                Assert.Equal(recordId.ToString().ToUpperInvariant(), recipient.GetProperty("crmSyncId").GetString());
                Assert.Equal(recipientId, recipient.GetProperty("recipientId").GetString());
            }

            // The personalization text is placed in the HTML inside a paragraph. Without
            // personalization the paragraph is left empty.
            Assert.Contains("<p>Dear reader</p>", toLead.GetAttributeValue<string>("sp_htmlcontents"));
            Assert.Contains("<p></p>", toContact.GetAttributeValue<string>("sp_htmlcontents"));
            // sent[0] is taken to be the lead's mailing and sent[1] the contact's, following the
            // order in which the stub lists them.
            Assert.Equal("Dear reader", sent[0].GetProperty("substitutions").GetProperty("SP_CRM_BLOCK").GetString());
            // Example: a schedule of 15:04:05 UTC is sent as 03:04:05 PM with the month first and
            // a (UTC) suffix. The mailing name ends with the same time given to four decimal
            // places of seconds.
            Assert.Equal("01/02/2027 03:04:05 PM (UTC)", sent[0].GetProperty("scheduled").GetString());
            Assert.EndsWith(" 01/02/2027 03:04:05.0000 PM (UTC)", sent[0].GetProperty("name").GetString());
            Assert.Equal(new DateTime(2027, 1, 2, 15, 4, 5, DateTimeKind.Utc), toLead.GetAttributeValue<DateTime>("sp_sentdate"));
            // listId comes from sp_listid in the general settings the Harness wrote.
            Assert.Equal("77", sent[1].GetProperty("listId").GetString());
            Assert.Equal(0, sent[1].GetProperty("substitutions").EnumerateObject().Count());
            // Nine command records in total: one from fetching the access token, plus four for
            // each of the two mailings.
            Assert.Equal(1 + 2 * 4, harness.All("sp_engageapicommand").Count);
        }

        [Fact]
        public void AMailingThatCannotBeSentIsMarkedFailedWithItsReason()
        {
            using var harness = new Harness();
            var leadId = harness.Service.Create(new Entity("lead") { ["sp_engageid"] = "601", ["sp_synctoengage"] = true });

            // The first mailing has no source lead or contact. The second has a source but a
            // template id the stub does not know.
            var noSource = Mailing(harness, Definition(harness, "1001", null, null), null);
            var noTemplate = Mailing(harness, Definition(harness, "4040", null, null), new EntityReference("lead", leadId));

            Assert.Contains("SourceLead and SourceContact", FailureLog(harness, noSource));
            Assert.Contains("Template does not exist.", FailureLog(harness, noTemplate));
            // Both failures stop before any API command record is created or any mailing reaches
            // the stub.
            Assert.Empty(harness.All("sp_engageapicommand"));
            Assert.Empty(Mailings(harness));
        }

        [Fact]
        public void UpdatingAMailingsHtmlAttachesASnapshotWithScriptsRemovedAndResourcesInlined()
        {
            using var harness = new Harness();
            var mailingId = harness.Service.Create(new Entity("sp_engagemailing"));
            // The HTML covers each case the snapshot handles: a script and an onload handler to
            // strip; a stylesheet link, a CSS url() and an img pointing at the stub; a relative
            // image; and an image on port 1, where nothing answers.
            var html = $@"<html><head><script>alert(1)</script><link rel=""stylesheet"" href=""{harness.Url}/templates/style.css"" />
<style>.a {{ background: url('{harness.Url}/templates/logo.png'); }}</style></head>
<body onload=""go()""><img src=""{harness.Url}/templates/logo.png"" /><img src=""images/relative.png"" /><img src=""http://127.0.0.1:1/missing.png"" /></body></html>";

            harness.Service.Update(new Entity("sp_engagemailing", mailingId) { ["sp_htmlcontents"] = html });

            // The update produces two notes, keyed here by subject: the cleaned HTML and a log of
            // each resource fetched or skipped.
            var notes = Notes(harness, mailingId);
            var snapshot = notes["EngageMailing Snapshot"];
            var log = notes["EngageMailing Snapshot Log"];
            Assert.DoesNotContain("<script", snapshot);
            Assert.DoesNotContain("onload", snapshot);
            Assert.DoesNotContain("<link", snapshot);
            // The rules of the linked stylesheet, as served by the stub, are copied into the
            // document in place of the link element.
            Assert.Contains("font-family: sans-serif", snapshot);
            Assert.Contains("body > p { font-family: \"Segoe UI\", sans-serif; }", snapshot);
            // Both references to logo.png, in the img and in the CSS url(), become inline data
            // URIs, so the PNG data prefix appears exactly twice.
            Assert.Equal(2, snapshot.Split("data:image/png;base64,iVBORw0KGgo").Length - 1);
            // Resources that cannot be fetched keep their original URL, and the log records the
            // reason for each one.
            Assert.Contains(@"src=""images/relative.png""", snapshot);
            Assert.Contains(@"src=""http://127.0.0.1:1/missing.png""", snapshot);
            // The log's line endings are normalized to CRLF so the match holds whatever
            // Environment.NewLine is.
            Assert.Contains("Url: images/relative.png\r\nSkipped: URL is not in absolute format.", log.Replace(Environment.NewLine, "\r\n"));
            Assert.Contains("Something bad happened while retrieving data from http://127.0.0.1:1/missing.png", log);
        }

        [Fact]
        public void AFetchManagerSendsTheRecipientsOfABatchToAScheduledMailing()
        {
            using var harness = new Harness();
            // Four leads get recipient ids 701 to 704, and a fifth synced lead is given none.
            var leads = Enumerable.Range(1, 4).Select(i => harness.Service.Create(new Entity("lead") { ["sp_engageid"] = (700 + i).ToString(), ["sp_synctoengage"] = true })).ToList();
            leads.Add(harness.Service.Create(new Entity("lead") { ["sp_synctoengage"] = true }));
            var batchId = harness.Service.Create(new Entity("sp_engagefetchprocessor")
            {
                ["sp_action"] = "Fetch",
                ["sp_entityname"] = "Lead",
                ["sp_batchsize"] = 10,
                ["sp_rawrecipients"] = string.Join("\r\n", leads)
            });
            // Creating this command schedules a mailing at the stub. Its response carries the
            // continuation token the fetch manager needs to add recipients to that mailing.
            var schedule = harness.Get("sp_engageapicommand", harness.Service.Create(new Entity("sp_engageapicommand")
            {
                ["sp_name"] = "Init Scheduled Mailing",
                ["sp_request"] = "<Envelope><Body><ScheduleMailing><TEMPLATE_ID>1001</TEMPLATE_ID><MAILING_NAME>Batch</MAILING_NAME></ScheduleMailing></Body></Envelope>"
            }));
            var token = new ScheduleMailingResult(schedule.GetAttributeValue<string>("sp_response")).ContinuationToken;

            // Creating the manager with the batch id and the token sends the batch during Create.
            var manager = harness.Get("sp_engagefetchmanager", harness.Service.Create(new Entity("sp_engagefetchmanager") { ["sp_batchid"] = batchId.ToString(), ["sp_continuationtoken"] = token }));

            var recipients = Mailings(harness).Single().GetProperty("recipients").EnumerateArray().Select(x => x.GetProperty("recipientId").GetString());
            // Only the four leads that have a recipient id reach the stub.
            Assert.Equal(new[] { "701", "702", "703", "704" }, recipients);
            Assert.Equal("1 of 5", manager.GetAttributeValue<string>("sp_attempts"));
            Assert.Contains(token, manager.GetAttributeValue<string>("sp_request"));
            var added = new AddMailingRecipientsResult(manager.GetAttributeValue<string>("sp_response"));
            Assert.True(added.IsSuccess);
            // The fifth lead comes back as a failed recipient, while the call as a whole still
            // counts as a success.
            Assert.Equal("No recipient_id given.", added.FailedRecipients.Single().Reason);
            // A missing error log reads as null, so it is turned into an empty string before the
            // comparison.
            Assert.Equal(string.Empty, manager.GetAttributeValue<string>("sp_errorlog") ?? string.Empty);
        }

        /// <summary>
        /// A non-null personalization turns personalization on, and a null scheduled leaves
        /// sp_scheduled empty. The fresh Guid in the template name keeps names distinct when two
        /// definitions share a template id.
        /// </summary>
        private static Guid Definition(Harness harness, string templateId, string personalization, DateTime? scheduled)
        {
            return harness.Service.Create(new Entity("sp_engagemailingdefinition")
            {
                ["sp_templateid"] = templateId,
                ["sp_templatename"] = "Template " + templateId + " " + Guid.NewGuid(),
                ["sp_subject"] = "Subject",
                ["sp_fromname"] = "Sales",
                ["sp_fromaddress"] = "sales@example.com",
                ["sp_replytoaddress"] = "reply@example.com",
                ["sp_personalizationenabled"] = personalization != null,
                ["sp_personalization"] = personalization ?? "unused",
                ["sp_scheduled"] = scheduled
            });
        }

        /// <summary>
        /// Sets sp_sourcelead for a lead reference and sp_sourcecontact for any other entity. A
        /// null source sets neither.
        /// </summary>
        private static Guid Mailing(Harness harness, Guid definitionId, EntityReference source)
        {
            var mailing = new Entity("sp_engagemailing") { ["sp_mailingdefinition"] = new EntityReference("sp_engagemailingdefinition", definitionId) };
            if (source != null)
            {
                mailing[source.LogicalName == "lead" ? "sp_sourcelead" : "sp_sourcecontact"] = source;
            }

            return harness.Service.Create(mailing);
        }

        private static string FailureLog(Harness harness, Guid mailingId)
        {
            Assert.Equal("Failed", harness.Get("sp_engagemailing", mailingId).GetAttributeValue<string>("sp_mailingstatus"));
            return Notes(harness, mailingId)["Mailing Process Log"];
        }

        /// <summary>
        /// Collects the annotations attached to one record, keyed by subject, with documentbody
        /// decoded from base64 as UTF-8. ToDictionary throws if two notes share a subject.
        /// </summary>
        private static Dictionary<string, string> Notes(Harness harness, Guid objectId)
        {
            return harness.All("annotation")
                .Where(x => x.GetAttributeValue<EntityReference>("objectid")?.Id == objectId)
                .ToDictionary(x => x.GetAttributeValue<string>("subject"), x => Encoding.UTF8.GetString(Convert.FromBase64String(x.GetAttributeValue<string>("documentbody"))));
        }

        private static List<JsonElement> Mailings(Harness harness)
        {
            using var client = new HttpClient();
            return JsonDocument.Parse(client.GetStringAsync(harness.Url + "/mailings").GetAwaiter().GetResult()).RootElement.EnumerateArray().ToList();
        }
    }
}
