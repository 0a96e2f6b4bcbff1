/*
 * Maintains an engage campaign record through two plugin messages. On Create it links the record
 * to its campaign and to the calling user's business unit. It builds a combined name with the
 * disallowed characters removed and deletes the engage campaign records the repository returns for
 * the same campaign id. On Update it loads the fetch processor for the record's batch id. It then
 * creates one member record for each recipient in that batch that has an EngageId. Other message
 * names do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.DataAccess.Helpers;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.Actions.Core
{
    public class EngageCampaignManagerCore
    {
        #region Properties

        /// <summary>
        /// Get a campaign repository.
        /// </summary>
        private ICampaignRepository CampaignRepository { get; }

        /// <summary>
        /// Get a businessUnit repository.
        /// </summary>
        private IBusinessUnitRepository BusinessUnitRepository { get; }

        /// <summary>
        /// Get a engage campaignRepository.
        /// </summary>
        private IEngageCampaignRepository EngageCampaignRepository { get; }

        /// <summary>
        /// Get a engage campaign member repository.
        /// </summary>
        private IEngageCampaignMemberRepository EngageCampaignMemberRepository { get; }

        /// <summary>
        /// Get a engage fetch processor repository.
        /// </summary>
        private IEngageFetchProcessorRepository FetchProcessorRepository { get; }

        /// <summary>
        /// Get a EngageCampaignEntity
        /// </summary>
        private EngageCampaignEntity EngageCampaign { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// EngageCampaignManagerCore Constructor
        /// </summary>
        /// <param name="engageCampaign">A EngageCampaignEntity.</param>
        /// <param name="repositoryFactory">A repository factory.</param>
        public EngageCampaignManagerCore(EngageCampaignEntity engageCampaign, RepositoryFactory repositoryFactory)
        {
            // The campaign entity and factory are required; nothing else is read until Execute.
            Check.ForNullReference(engageCampaign, "engageCampaign != null");
            Check.ForNullReference(repositoryFactory, "repositoryFactory != null");

            this.CampaignRepository = repositoryFactory.GetCampaignRepository();
            this.BusinessUnitRepository = repositoryFactory.GetBusinessUnitRepository();
            this.EngageCampaignRepository = repositoryFactory.GetEngageCampaignRepository();
            this.EngageCampaignMemberRepository = repositoryFactory.GetEngageCampaignMemberRepository();
            this.FetchProcessorRepository = repositoryFactory.GetEngageFetchProcessorRepository();
            this.EngageCampaign = engageCampaign;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Executes the business logic related to the EngageCampaignManagerCore class.
        /// </summary>
        /// <param name="userId">The userId</param>
        /// <param name="messageName">The messageName</param>
        public void Execute(Guid userId, MessageName messageName)
        {
            // Only Create and Update are handled; any other message falls through the switch with
            // no effect.
            switch (messageName)
            {
                case MessageName.Create:

                    // A Create without a campaign id is rejected with an ArgumentException naming
                    // CampaignId.
                    if (!this.EngageCampaign.CampaignId.HasValue)
                    {
                        throw new ArgumentException($@"Parameter has to be set for {nameof(EngageCampaignEntity)} entity.",
                            nameof(this.EngageCampaign.CampaignId));
                    }
                    this.EngageCampaign.Campaign = this.CampaignRepository.GetCampaign(this.EngageCampaign.CampaignId.Value);
                    // The business unit comes from the calling user, not from the campaign.
                    this.EngageCampaign.BusinessUnit = this.BusinessUnitRepository.GetBusinessUnitByUserId(userId);
                    var businessUnitName = this.EngageCampaign.BusinessUnit.Name;
                    var campaignName = this.EngageCampaign.Campaign.Name;
                    var campaignId = this.EngageCampaign.Campaign.Id;
                    // The campaign id is passed as an upper-case string and is not filtered by the
                    // name regex.
                    var fullCampaignName = BuildFullCampaignName(businessUnitName, campaignName, campaignId.ToString().ToUpperInvariant());

                    // Reference, names and full name are set on the record itself; the repository
                    // does not save them here.
                    this.EngageCampaign.CampaignRef = this.EngageCampaign.Campaign.ToEntityReference();
                    this.EngageCampaign.CampaignName = this.EngageCampaign.Campaign.Name;
                    this.EngageCampaign.BusinessUnitName = this.EngageCampaign.BusinessUnit.Name;
                    this.EngageCampaign.FullCampaignName = fullCampaignName;

                    // Deletes each engage campaign record the repository returns for this campaign
                    // id, one delete call per record.
                    this.DeleteEngageCampaignByCampaignId(this.EngageCampaign.CampaignId.Value);
                    break;

                case MessageName.Update:

                    // An Update without a batch id is rejected with an ArgumentException naming
                    // BatchId.
                    if (this.EngageCampaign.BatchId == null)
                    {
                        throw new ArgumentException($@"Parameter has to be set for {nameof(EngageCampaignEntity)} entity.",
                            nameof(this.EngageCampaign.BatchId));
                    }

                    this.EngageCampaign.EngageFetchProcessor =
                        this.FetchProcessorRepository.GetEngageFetchProcessor(this.EngageCampaign.BatchId.Value);

                    // Only recipients that already have an EngageId become members.
                    var processorRecipients = GetProcessorRecipients(this.EngageCampaign.EngageFetchProcessor);
                    this.CreateEngageCampaignMembers(this.EngageCampaign, processorRecipients);
                    break;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Removes every character except letters, digits, parentheses, underscore, dot, hash,
        /// space and hyphen, ignoring case. It then joins the parts with underscores; e.g. "Sales
        /// &amp; Co." and "Spring/Promo!" give "Sales  Co._SpringPromo_" plus the id. Braces are
        /// removed from both names, so a name cannot add a placeholder that a later Replace would
        /// change.
        /// </summary>
        private static string BuildFullCampaignName(string businessUnitName, string campaignName, string campaignId)
        {
            var reg = new Regex(@"[^a-z0-9()_.# -]", RegexOptions.CultureInvariant | RegexOptions.Compiled | RegexOptions.IgnoreCase);

            var buName = reg.Replace(businessUnitName, string.Empty);
            var cName = reg.Replace(campaignName, string.Empty);
            var fullCampaignName = "{BusinessUnitName}_{CampaignName}_{CampaignId}"
                                        .Replace("{BusinessUnitName}", buName)
                                        .Replace("{CampaignName}", cName)
                                        .Replace("{CampaignId}", campaignId);

            return fullCampaignName;
        }

        private void DeleteEngageCampaignByCampaignId(Guid campaignId)
        {
            // Each returned record is deleted by id in its own call.
            var engageCampaigns = this.EngageCampaignRepository.GetEngageCampaignsByCampaignId(campaignId);
            foreach (var engageCampaign in engageCampaigns)
            {
                this.EngageCampaignRepository.DeleteEngageCampaign(engageCampaign.Id);
            }
        }

        private static IEnumerable<RecipientEntity> GetProcessorRecipients(EngageFetchProcessorEntity fetchProcessor)
        {
            // The processor's Recipients value is parsed by RecipientsHelper.
            var recipients = RecipientsHelper.Load(fetchProcessor.Recipients);

            // Empty or null EngageIds are filtered out lazily, as the caller enumerates.
            return recipients.Recipients.Where(x => !string.IsNullOrEmpty(x.EngageId));
        }

        /// <summary>
        /// One member record is created per recipient. Lead or Contact is set to match the
        /// recipient type, and the other stays null; a recipient of any other type gets neither.
        /// </summary>
        private void CreateEngageCampaignMembers(Entity engageCampaign, IEnumerable<RecipientEntity> recipients)
        {
            foreach (var recipient in recipients)
            {
                var engageCampaignMember = new EngageCampaignMemberEntity
                {
                    Name = "Engage Campaign Member",
                    MemberId = recipient.Id.ToString(),
                    MemberEngageId = recipient.EngageId,
                    MemberType = recipient.Type,
                    EngageCampaign = engageCampaign.ToEntityReference(),
                    Lead = recipient.Type == EntityName.Lead ? recipient.ToEntityReference() : null,
                    Contact = recipient.Type == EntityName.Contact ? recipient.ToEntityReference() : null
                };

                // Members are created one at a time, so an exception partway leaves the earlier
                // ones created.
                this.EngageCampaignMemberRepository.CreateEngageCampaignMember(engageCampaignMember);
            }
        }

        #endregion
    }
}
