/*
 * Checks the plugins that guard and record changes on leads and contacts: sp_engageid must be
 * unique across both entities, deleting a synced record leaves a pointer record, the sync flag
 * stays set, lead qualification is refused when it would copy a recipient id onto the new contact,
 * and converted contacts get a date stamp. The plugins run inside the same Create, Update, Delete
 * or Execute call made through the Harness. One test also runs QualifyLeadManager directly through
 * the host's FakeXrmEasy context.
 */
using System;
using System.Linq;
using FakeXrmEasy.Plugins;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Xunit;

namespace Telrevia.CRM.Plugins.Tests
{
    /// <summary>
    /// Jobs 10 to 14: bookkeeping on leads and contacts.
    /// </summary>
    public class RecipientRecordTests
    {
        [Fact]
        public void ARecipientIdAnotherLeadOrContactHasIsRefused()
        {
            using var harness = new Harness();
            var lead = harness.Service.Create(new Entity("lead") { ["sp_engageid"] = "11" });
            var contact = harness.Service.Create(new Entity("contact") { ["sp_engageid"] = "12" });
            // Records without a recipient id never count as duplicates of each other, so these two
            // blank records save.
            harness.Service.Create(new Entity("lead"));
            harness.Service.Create(new Entity("contact"));

            // Any exception type passes as long as its message contains the duplicate text.
            void Refused(Action save) => Assert.Contains("Contact/Lead with the same recipient id already exists.", Assert.ThrowsAny<Exception>(save).Message);
            Refused(() => harness.Service.Create(new Entity("contact") { ["sp_engageid"] = "11" }));
            Refused(() => harness.Service.Create(new Entity("lead") { ["sp_engageid"] = "12" }));
            Refused(() => harness.Service.Update(new Entity("contact", contact) { ["sp_engageid"] = "11" }));

            // Saving a lead with the id it already holds is allowed, so the check ignores the
            // record being saved.
            harness.Service.Update(new Entity("lead", lead) { ["sp_engageid"] = "11", ["lastname"] = "Kept" });
            // Only the first lead and the blank lead exist, because the refused lead was never
            // created. The refused update left the contact's id at 12.
            Assert.Equal(2, harness.All("lead").Count);
            Assert.Equal("12", harness.Get("contact", contact).GetAttributeValue<string>("sp_engageid"));
        }

        [Fact]
        public void DeletingASyncedLeadOrContactRecordsAPointer()
        {
            using var harness = new Harness();
            var lead = harness.Service.Create(new Entity("lead") { ["sp_engageid"] = "21", ["sp_synctoengage"] = true });
            var contact = harness.Service.Create(new Entity("contact") { ["sp_engageid"] = "22", ["sp_synctoengage"] = true });
            var unsynced = harness.Service.Create(new Entity("contact") { ["sp_engageid"] = "23", ["sp_synctoengage"] = false });
            var disqualified = harness.Service.Create(new Entity("lead") { ["sp_engageid"] = "24", ["sp_synctoengage"] = true, ["statuscode"] = new OptionSetValue(6) });

            harness.Service.Delete("lead", lead);
            harness.Service.Delete("contact", contact);
            harness.Service.Delete("contact", unsynced);
            harness.Service.Delete("lead", disqualified);

            // Only the two synced records get pointers; the unsynced contact and the lead with
            // statuscode 6 leave none. Sorting by recipient id puts the lead (21) before the
            // contact (22).
            var pointers = harness.All("sp_deletedobjectpointer").OrderBy(x => x.GetAttributeValue<string>("sp_deletedobjectengageid")).ToList();
            Assert.Equal(new[] { lead.ToString(), contact.ToString() }, pointers.Select(x => x.GetAttributeValue<string>("sp_deletedobjectid")));
            Assert.Equal(new[] { "lead", "contact" }, pointers.Select(x => x.GetAttributeValue<string>("sp_deletedobjecttype")));
            Assert.Equal(new[] { "21", "22" }, pointers.Select(x => x.GetAttributeValue<string>("sp_deletedobjectengageid")));
            Assert.All(pointers, x => Assert.True(DateTime.UtcNow - x.GetAttributeValue<DateTime>("sp_objectdeleteddate") < TimeSpan.FromMinutes(1)));
            Assert.All(pointers, x => Assert.NotNull(x.GetAttributeValue<DateTime?>("sp_pluginexecutiondate")));
        }

        [Fact]
        public void UpdatingASyncedRecipientKeepsItsSyncFlag()
        {
            using var harness = new Harness();
            var lead = harness.Service.Create(new Entity("lead") { ["sp_engageid"] = "31", ["sp_synctoengage"] = true, ["lastname"] = "Before" });
            var contact = harness.Service.Create(new Entity("contact") { ["sp_engageid"] = "32", ["sp_synctoengage"] = true });

            harness.Service.Update(new Entity("lead", lead) { ["lastname"] = "After" });
            // Neither update keeps sp_synctoengage false: the lead update leaves the flag out, and
            // the contact update sets it to false, yet both records read true afterwards.
            harness.Service.Update(new Entity("contact", contact) { ["sp_synctoengage"] = false });

            Assert.True(harness.Get("lead", lead).GetAttributeValue<bool>("sp_synctoengage"));
            Assert.Equal("After", harness.Get("lead", lead).GetAttributeValue<string>("lastname"));
            Assert.True(harness.Get("contact", contact).GetAttributeValue<bool>("sp_synctoengage"));
        }

        [Fact]
        public void QualifyingALeadIsRefusedOnlyWhenTheNewContactCarriesItsRecipientId()
        {
            using var harness = new Harness();
            var plain = harness.Service.Create(new Entity("lead") { ["lastname"] = "Plain" });
            var synced = harness.Service.Create(new Entity("lead") { ["lastname"] = "Synced", ["sp_engageid"] = "41" });

            // A lead without a recipient id qualifies normally, and the new contact points back at
            // it through originatingleadid.
            var created = ((QualifyLeadResponse)harness.Service.Execute(Qualify(plain))).CreatedEntities.Single();
            Assert.Equal(plain, harness.Get("contact", created.Id).GetAttributeValue<EntityReference>("originatingleadid").Id);

            var refusal = Assert.ThrowsAny<Exception>(() => harness.Service.Execute(Qualify(synced)));
            Assert.Contains("Acoustic Campaign Id from lead was mapped to the contact.", refusal.Message);

            // Runs QualifyLeadManager by hand at stage 40, with an output holding only an account.
            // The test passes if no exception is thrown, showing the check does nothing when no
            // contact was created.
            var withoutContact = harness.Host.Context.GetDefaultPluginContext();
            withoutContact.MessageName = "QualifyLead";
            withoutContact.Stage = 40;
            withoutContact.PrimaryEntityName = "lead";
            withoutContact.InputParameters = new ParameterCollection { ["CreateContact"] = true };
            withoutContact.OutputParameters = new ParameterCollection { ["CreatedEntities"] = new EntityReferenceCollection { new EntityReference("account", Guid.NewGuid()) } };
            harness.Host.Context.ExecutePluginWith(withoutContact, new QualifyLeadManager());
        }

        [Fact]
        public void AContactCreatedFromALeadIsStampedConvertedOn()
        {
            using var harness = new Harness();
            var lead = harness.Service.Create(new Entity("lead"));
            var converted = harness.Service.Create(new Entity("contact") { ["originatingleadid"] = new EntityReference("lead", lead) });
            var own = harness.Service.Create(new Entity("contact"));

            // Only a contact with originatingleadid gets sp_convertedon, set within the last
            // minute. A contact created on its own keeps it null.
            Assert.True(DateTime.UtcNow - harness.Get("contact", converted).GetAttributeValue<DateTime>("sp_convertedon") < TimeSpan.FromMinutes(1));
            Assert.Null(harness.Get("contact", own).GetAttributeValue<DateTime?>("sp_convertedon"));
        }

        private static QualifyLeadRequest Qualify(Guid lead)
        {
            return new QualifyLeadRequest { LeadId = new EntityReference("lead", lead), CreateContact = true, CreateAccount = false, CreateOpportunity = false, Status = new OptionSetValue(3) };
        }
    }
}
