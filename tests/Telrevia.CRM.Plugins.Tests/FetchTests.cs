/*
 * Checks what sp_engagefetchprocessor records hold after they are created in the Harness's
 * service. Each test seeds leads, contacts, lists, views or campaigns and then reads processor
 * records back. FetchAll plays the caller's side: one Count processor, then Fetch processors in a
 * loop, each carrying page, paging cookies, list progress and campaign stage from the previous
 * result until sp_ismorerecipients is false. Run merges the fixed action and a batch size of three
 * with the request and the carried state. Recipients parses the stored sp_recipients with
 * RecipientsHelper. The Lead, Contact and List helpers set sp_engageid and sp_synctoengage, which
 * decide which records the assertions expect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.DataAccess.Fetch;
using Telrevia.CRM.Plugins.DataAccess.Helpers;
using Telrevia.CRM.Plugins.Extensions;
using Xunit;

namespace Telrevia.CRM.Plugins.Tests
{
    /// <summary>
    /// Jobs 7 to 9: recipient fetch, processor filter and marketing campaign.
    /// </summary>
    public class FetchTests
    {
        /// <summary>
        /// One view that matches leads by lastname; the same FetchXML is stored as both a saved
        /// query and a user query.
        /// </summary>
        private const string ViewFetchXml = "<fetch><entity name='lead'><attribute name='leadid' /><filter><condition attribute='lastname' operator='eq' value='In view' /></filter></entity></fetch>";

        [Fact]
        public void LeadViewsAndExplicitIdsAreFetchedInBatches()
        {
            using var harness = new Harness();
            // Only these five are expected. The unsynced lead, the lead without sp_engageid and
            // the lead with another lastname must all be skipped, which is why the count is 5.
            var synced = Enumerable.Range(1, 5).Select(i => Lead(harness, "In view", i.ToString())).ToList();
            Lead(harness, "In view", "6", sync: false);
            harness.Service.Create(new Entity("lead") { ["lastname"] = "In view" });
            Lead(harness, "Elsewhere", "8");
            var savedQuery = harness.Service.Create(new Entity("savedquery") { ["fetchxml"] = ViewFetchXml });
            var userQuery = harness.Service.Create(new Entity("userquery") { ["fetchxml"] = ViewFetchXml });

            // Each view type string is paired with the id of the record of its kind, and both
            // views must give the same result.
            foreach (var (viewType, viewId) in new[] { ("1039", savedQuery), ("4230", userQuery) })
            {
                var batches = FetchAll(harness, new Entity("sp_engagefetchprocessor") { ["sp_entityname"] = "Lead", ["sp_viewtype"] = viewType, ["sp_viewid"] = viewId.ToString() }, out var count);

                Assert.Equal("5", count.GetAttributeValue<string>("sp_totalrecipients"));
                // With the batch size of three set in Run, five recipients split into a batch of 3
                // and then a batch of 2.
                Assert.Equal(new[] { 3, 2 }, batches.Select(x => Recipients(x).Count));
                Assert.Equal(synced.OrderBy(x => x), batches.SelectMany(Recipients).OrderBy(x => x));
            }

            // Explicit ids are given as CRLF-separated text, and one Fetch must return them in the
            // order written: synced[4] before synced[1]. Two ids fit a batch of three, so no more
            // recipients remain.
            var explicitIds = harness.Get("sp_engagefetchprocessor", harness.Service.Create(new Entity("sp_engagefetchprocessor")
            {
                ["sp_action"] = "Fetch",
                ["sp_entityname"] = "Lead",
                ["sp_batchsize"] = 3,
                ["sp_rawrecipients"] = synced[4] + "\r\n" + synced[1]
            }));
            Assert.Equal(new[] { synced[4], synced[1] }, Recipients(explicitIds));
            Assert.False(explicitIds.GetAttributeValue<bool>("sp_ismorerecipients"));
        }

        [Fact]
        public void AFetchQueryAsksForAllColumnsOnlyWhenSetAndAnyActionValueHasAName()
        {
            var writer = new StringWriter();
            // The serialized query for a bare FetchQuery.Create("lead") must not ask for all
            // attributes.
            new XmlSerializer(typeof(FetchQuery)).Serialize(writer, FetchQuery.Create("lead"));

            Assert.DoesNotContain("all-attributes", writer.ToString());
            // An int cast to ProcessorAction is expected to give its number as text through
            // ToStringValue.
            Assert.Equal("9", ((ProcessorAction)9).ToStringValue());
        }

        [Fact]
        public void ACampaignIsFetchedListsFirstThenItsLeads()
        {
            using var harness = new Harness();
            var campaign = harness.Service.Create(new Entity("campaign") { ["name"] = "Spring" });
            // Four synced leads go on the static list together with one unsynced lead that must be
            // left out. The synced lead with a null sp_engageid is created but never added to any
            // list.
            var staticMembers = Enumerable.Range(1, 4).Select(i => Lead(harness, "Static", "10" + i)).ToList();
            Lead(harness, "Static", null);
            var staticList = List(harness, staticMembers.Append(Lead(harness, "Static", "109", sync: false)));
            var dynamicMembers = Enumerable.Range(1, 2).Select(i => Contact(harness, "Dynamic", "20" + i)).ToList();
            Contact(harness, "Dynamic", "209", sync: false);
            // A dynamic list whose query matches contacts named Dynamic; the unsynced third
            // contact must not count.
            var dynamicList = harness.Service.Create(new Entity("list") { ["listname"] = "Dynamic", ["type"] = true, ["createdfromcode"] = new OptionSetValue(2), ["query"] = "<fetch><entity name='contact'><attribute name='contactid' /><filter><condition attribute='lastname' operator='eq' value='Dynamic' /></filter></entity></fetch>" });
            foreach (var list in new[] { staticList, dynamicList })
            {
                harness.Service.Create(new Entity("campaignitem") { ["entityid"] = list, ["campaignid"] = new EntityReference("campaign", campaign) });
            }

            // Leads tied to the campaign directly through campaignid; the one with no sp_engageid
            // must not count.
            var ownLeads = Enumerable.Range(1, 3).Select(i => Lead(harness, "Own", "30" + i, campaign: campaign)).ToList();
            Lead(harness, "Own", null, campaign: campaign);

            var batches = FetchAll(harness, new Entity("sp_engagefetchprocessor") { ["sp_entityname"] = "Campaign", ["sp_campaignid"] = campaign.ToString() }, out var count);

            // 9 is 4 static members plus 2 dynamic members plus 3 of the campaign's own leads.
            Assert.Equal("9", count.GetAttributeValue<string>("sp_totalrecipients"));
            var fetched = batches.SelectMany(Recipients).ToList();
            // List members must fill the first six places and the campaign's own leads the rest.
            // Order within each group is not checked.
            Assert.Equal(staticMembers.Concat(dynamicMembers).OrderBy(x => x), fetched.Take(6).OrderBy(x => x));
            Assert.Equal(ownLeads.OrderBy(x => x), fetched.Skip(6).OrderBy(x => x));
            Assert.Equal("Done", batches.Last().GetAttributeValue<string>("sp_campaignstage"));

            // A campaign with no lists at all must still yield its leads and end in the Done
            // stage.
            var leadsOnly = harness.Service.Create(new Entity("campaign") { ["name"] = "Leads only" });
            var leads = Enumerable.Range(1, 4).Select(i => Lead(harness, "Leads only", "40" + i, campaign: leadsOnly)).ToList();
            batches = FetchAll(harness, new Entity("sp_engagefetchprocessor") { ["sp_entityname"] = "Campaign", ["sp_campaignid"] = leadsOnly.ToString() }, out _);
            Assert.Equal(leads.OrderBy(x => x), batches.SelectMany(Recipients).OrderBy(x => x));
            Assert.Equal("Done", batches.Last().GetAttributeValue<string>("sp_campaignstage"));
        }

        [Fact]
        public void ACampaignActivityIsFetchedListByListAcrossPages()
        {
            using var harness = new Harness();
            var activity = Guid.NewGuid();
            harness.Service.Create(new Entity("campaignactivity", activity) { ["activityid"] = activity, ["subject"] = "Mail" });
            var first = Enumerable.Range(1, 6).Select(i => Lead(harness, "First", "50" + i)).ToList();
            var second = Enumerable.Range(1, 6).Select(i => Contact(harness, "Second", "60" + i)).ToList();
            // The first list has six synced leads and one unsynced lead. The second list gets
            // member type 2, so its members are linked as contacts.
            foreach (var list in new[] { List(harness, first.Append(Lead(harness, "First", "509", sync: false))), List(harness, second, 2) })
            {
                harness.Service.Create(new Entity("campaignactivityitem") { ["itemid"] = list, ["campaignactivityid"] = new EntityReference("campaignactivity", activity) });
            }

            var batches = FetchAll(harness, new Entity("sp_engagefetchprocessor") { ["sp_entityname"] = "CampaignActivity", ["sp_campaignactivityid"] = activity.ToString() }, out var count);

            // Each list ends on its second page exactly as a batch fills, so the next one starts over.
            Assert.Equal("12", count.GetAttributeValue<string>("sp_totalrecipients"));
            Assert.Equal(new[] { 3, 3, 3, 3 }, batches.Select(x => Recipients(x).Count));
            Assert.Equal(first.Concat(second).OrderBy(x => x), batches.SelectMany(Recipients).OrderBy(x => x));
        }

        [Fact]
        public void AnApiCallRetrievesOnlyTheProcessorsKeptAttributes()
        {
            using var harness = new Harness();
            var lead = Lead(harness, "Api", "801");
            // With sp_isapicall set, the record is expected to drop every requested attribute
            // except the page and batch count.
            var id = harness.Service.Create(new Entity("sp_engagefetchprocessor") { ["sp_action"] = "Fetch", ["sp_entityname"] = "Lead", ["sp_batchsize"] = 3, ["sp_rawrecipients"] = lead.ToString(), ["sp_isapicall"] = true });

            var apiCall = harness.Service.Retrieve("sp_engagefetchprocessor", id, new ColumnSet("sp_isapicall", "sp_recipients", "sp_recipientsbatchcount", "sp_entityname", "sp_page"));
            Assert.Equal(new[] { "sp_page", "sp_recipientsbatchcount" }, apiCall.Attributes.Keys.OrderBy(x => x));

            // A column set without sp_isapicall must still return the recipients and entity name
            // stored on the same record.
            var whole = harness.Service.Retrieve("sp_engagefetchprocessor", id, new ColumnSet("sp_recipients", "sp_recipientsbatchcount", "sp_entityname"));
            Assert.Equal(new[] { lead }, Recipients(whole));
            Assert.Equal("Lead", whole.GetAttributeValue<string>("sp_entityname"));
        }

        [Fact]
        public void AnEngageCampaignIsNamedAndGetsTheMembersOfABatch()
        {
            using var harness = new Harness();
            // The slash here and the colon in the campaign name are expected to vanish from the
            // full name. "North/EU" becomes "NorthEU", "Spring: Promo" becomes "Spring Promo", and
            // the two are joined with the upper-case campaign id by underscores.
            var unit = harness.Service.Create(new Entity("businessunit") { ["name"] = "North/EU" });
            var user = harness.Service.Create(new Entity("systemuser") { ["businessunitid"] = new EntityReference("businessunit", unit) });
            // Sets the calling user so the business unit name can be found through that user's
            // businessunitid.
            harness.Host.Context.CallerProperties.CallerId = new EntityReference("systemuser", user);
            var campaign = harness.Service.Create(new Entity("campaign") { ["name"] = "Spring: Promo" });
            // An earlier engage campaign for the same campaign must be gone once a second is
            // created, leaving only the newer id.
            var older = harness.Service.Create(EngageCampaign(campaign));

            var engageCampaign = harness.Service.Create(EngageCampaign(campaign));
            var created = harness.Get("sp_engagecampaign", engageCampaign);
            Assert.Equal("Spring: Promo", created.GetAttributeValue<string>("sp_campaignname"));
            Assert.Equal("North/EU", created.GetAttributeValue<string>("sp_businessunitname"));
            Assert.Equal("NorthEU_Spring Promo_" + campaign.ToString().ToUpperInvariant(), created.GetAttributeValue<string>("sp_fullcampaignname"));
            Assert.Equal(new[] { engageCampaign }, harness.All("sp_engagecampaign").Select(x => x.Id));

            var lead = Lead(harness, "Member", "901");
            var contact = Contact(harness, "Member", "902");
            // The batch lists a synced lead and a lead with no sp_engageid; only the first should
            // become a member.
            var batch = harness.Service.Create(new Entity("sp_engagefetchprocessor") { ["sp_action"] = "Fetch", ["sp_entityname"] = "Lead", ["sp_batchsize"] = 3, ["sp_rawrecipients"] = lead + "\r\n" + Lead(harness, "Member", null) });
            var update = EngageCampaign(campaign);
            update.Id = engageCampaign;
            // Setting sp_batchid on update is what asks for the batch's recipients to be added as
            // members.
            update["sp_batchid"] = batch.ToString();
            harness.Service.Update(update);

            // Single fails unless exactly one member exists. This shows the lead without an engage
            // id and the contact outside the batch were both left out.
            var member = harness.All("sp_engagecampaignmembers").Single();
            Assert.Equal(lead.ToString(), member.GetAttributeValue<string>("sp_memberid"));
            Assert.Equal("901", member.GetAttributeValue<string>("sp_memberengageid"));
            Assert.Equal("Lead", member.GetAttributeValue<string>("sp_membertype"));
            Assert.Equal(engageCampaign, member.GetAttributeValue<EntityReference>("sp_engagecampaign").Id);
            Assert.Equal(lead, member.GetAttributeValue<EntityReference>("sp_lead").Id);
            Assert.NotEqual(Guid.Empty, contact);
            Assert.DoesNotContain(older, harness.All("sp_engagecampaign").Select(x => x.Id));
        }

        /// <summary>
        /// The outside caller: a Count, then Fetch after Fetch while more recipients remain, each
        /// sending back what the previous one returned and moving on a page with a next cookie.
        /// </summary>
        private static List<Entity> FetchAll(Harness harness, Entity request, out Entity count)
        {
            // The Count runs with no carried state, and its sp_processinglists seeds the first
            // Fetch, which starts at page 1 in the List stage.
            count = Run(harness, request, "Count", new Entity());
            var state = new Entity { ["sp_page"] = 1, ["sp_processinglists"] = count.GetAttributeValue<string>("sp_processinglists"), ["sp_campaignstage"] = "List" };
            var batches = new List<Entity>();
            do
            {
                var batch = Run(harness, request, "Fetch", state);
                batches.Add(batch);
                
                // Stops a loop that never ends after 19 batches instead of hanging the test run.
                Assert.True(batches.Count < 20, "The fetch did not end.");

                // Every carried key is overwritten, set to null when the batch lacks it, so no
                // value from an older batch lingers in the next request.
                foreach (var key in new[] { "sp_page", "sp_currentpagingcookie", "sp_nextpagingcookie", "sp_processinglists", "sp_processedlists", "sp_campaignstage" })
                {
                    state[key] = batch.Contains(key) ? batch[key] : null;
                }

                // When a next cookie came back, the page goes up by one, that cookie becomes the
                // current one, and the next cookie is cleared. Otherwise the page stays as the
                // batch returned it.
                if (!string.IsNullOrEmpty(batch.GetAttributeValue<string>("sp_nextpagingcookie")))
                {
                    state["sp_page"] = batch.GetAttributeValue<int>("sp_page") + 1;
                    state["sp_currentpagingcookie"] = batch["sp_nextpagingcookie"];
                    state["sp_nextpagingcookie"] = string.Empty;
                }
            }
            while (batches.Last().GetAttributeValue<bool>("sp_ismorerecipients"));

            return batches;
        }

        private static Entity Run(Harness harness, Entity request, string action, Entity state)
        {
            // The action and the batch size of three are set first; the request's attributes and
            // then the carried state are added on top.
            var processor = new Entity("sp_engagefetchprocessor") { ["sp_action"] = action, ["sp_batchsize"] = 3 };
            processor.Attributes.AddRange(request.Attributes);
            processor.Attributes.AddRange(state.Attributes);

            // Create followed by Get returns the record as stored, including whatever was written
            // during the create.
            return harness.Get("sp_engagefetchprocessor", harness.Service.Create(processor));
        }

        private static List<Guid> Recipients(Entity processor)
        {
            // The ids of the recipients parsed from the record's sp_recipients text, in stored
            // order.
            return RecipientsHelper.Load(processor.GetAttributeValue<string>("sp_recipients")).Recipients.Select(x => x.Id).ToList();
        }

        private static Guid Lead(Harness harness, string lastName, string engageId, bool sync = true, Guid? campaign = null)
        {
            return harness.Service.Create(new Entity("lead")
            {
                ["lastname"] = lastName,
                ["sp_engageid"] = engageId,
                ["sp_synctoengage"] = sync,
                ["campaignid"] = campaign == null ? null : new EntityReference("campaign", campaign.Value)
            });
        }

        private static Guid Contact(Harness harness, string lastName, string engageId, bool sync = true)
        {
            return harness.Service.Create(new Entity("contact") { ["lastname"] = lastName, ["sp_engageid"] = engageId, ["sp_synctoengage"] = sync });
        }

        /// <summary>
        /// Member type 4 links members as leads and any other value as contacts; the list is static
        /// because type is false.
        /// </summary>
        private static Guid List(Harness harness, IEnumerable<Guid> members, int memberType = 4)
        {
            var list = harness.Service.Create(new Entity("list") { ["listname"] = "Static", ["type"] = false, ["createdfromcode"] = new OptionSetValue(memberType) });
            foreach (var member in members)
            {
                harness.Service.Create(new Entity("listmember") { ["listid"] = new EntityReference("list", list), ["entityid"] = new EntityReference(memberType == 4 ? "lead" : "contact", member) });
            }

            return list;
        }

        private static Entity EngageCampaign(Guid campaign)
        {
            // The campaign is given both as an id string and as a lookup to the campaign record.
            return new Entity("sp_engagecampaign") { ["sp_campaignid"] = campaign.ToString(), ["sp_parentcampaign"] = new EntityReference("campaign", campaign) };
        }
    }
}
