/*
 * Sends the recipients stored on a fetch processor to a scheduled mailing through one API command
 * and records the outcome on the fetch manager. Execute loads the top general settings and
 * resolves the fetch processor from the manager's BatchId. It then parses the processor's stored
 * recipients, builds an XML add-recipients request carrying the manager's continuation token, and
 * runs it through the API command repository. The command's attempts, request, response and client
 * log are then copied back onto the fetch manager entity the caller passed in, so results reach
 * the caller only through that changed object.
 */
using System;
using System.Collections.Generic;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using Telrevia.CRM.Plugins.Communication.Arguments;
using Telrevia.CRM.Plugins.Communication.Commands;
using Telrevia.CRM.Plugins.Communication.Requests;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.DataAccess.Helpers;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.Common;

namespace Telrevia.CRM.Plugins.Actions.Core
{
    /// <summary>
    /// The Fetch Manager core class.
    /// </summary>
    public class FetchManagerCore
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FetchManagerCore"/> class.
        /// </summary>
        /// <param name="fetchManager">The Fetch Manager</param>
        /// <param name="repositoryFactory">The repository factory</param>
        public FetchManagerCore(EngageFetchManagerEntity fetchManager, RepositoryFactory repositoryFactory)
        {
            Check.ForNullReference(fetchManager, $"{nameof(fetchManager)} != null");
            Check.ForNullReference(repositoryFactory, $"{nameof(repositoryFactory)} != null");

            // The repositories are fetched once here and reused by every Execute call; the factory
            // itself is not kept.
            this.GeneralSettingsRepository = repositoryFactory.GetEngageGeneralSettingsRepository();
            this.ApiCommandRepository = repositoryFactory.GetEngageApiCommandRepository();
            this.FetchProcessorRepository = repositoryFactory.GetEngageFetchProcessorRepository();

            this.FetchManager = fetchManager;
        }

        /// <summary>
        /// Gets the general settings repository.
        /// </summary>
        private IEngageGeneralSettingsRepository GeneralSettingsRepository { get; }

        /// <summary>
        /// Gets the api command repository.
        /// </summary>
        private IEngageApiCommandRepository ApiCommandRepository { get; }

        /// <summary>
        /// Gets the FetchProcessor repository.
        /// </summary>
        private IEngageFetchProcessorRepository FetchProcessorRepository { get; }

        /// <summary>
        /// Gets or sets the general settings entity.
        /// </summary>
        private EngageGeneralSettingsEntity GeneralSettings { get; set; }

        /// <summary>
        /// Gets the Fetch Manager.
        /// </summary>
        private EngageFetchManagerEntity FetchManager { get; }

        /// <summary>
        /// Execute services.
        /// </summary>
        public void Execute()
        {
            // Settings are read again on every Execute call, and their Tracing flag later decides
            // whether the executed command record is kept.
            this.GeneralSettings = this.GeneralSettingsRepository.GetTopEngageGeneralSettings();
            if (this.GeneralSettings == null)
            {
                throw new InvalidPluginExecutionException("Acoustic Campaign General Settings was not found in MS CRM.");
            }

            // BatchId is nullable and its Value is read below, so a missing batch is rejected
            // before any lookup or API call.
            if (this.FetchManager.BatchId == null)
            {
                throw new ArgumentException($"Parameter has to be set for {nameof(EngageFetchManagerEntity)} entity.", nameof(this.FetchManager.BatchId));
            }

            // The resolved processor is stored on the fetch manager entity itself, so the caller
            // can see it after Execute returns.
            this.FetchManager.FetchProcessor = this.FetchProcessorRepository.GetEngageFetchProcessor(this.FetchManager.BatchId.Value);

            // The processor's stored Recipients value is parsed here, and only the parsed
            // recipient list goes into the request.
            var oldRecipients = RecipientsHelper.Load(this.FetchManager.FetchProcessor.Recipients);
            var requestBody = CreateAddMailingRecipientsRequest(this.FetchManager.ContinuationToken, oldRecipients.Recipients);

            var requestEntity = new EngageApiCommandEntity
            {
                Name = CommandName.AddRecipientsToScheduledMailing,
                Request = requestBody
            };

            // The repository returns the command entity after execution. The attempts, response
            // and log read below come from this returned object, not from the one built above.
            requestEntity = this.ApiCommandRepository.ExecuteEngageApiCommand(requestEntity);

            // delete parent api command if needed
            if (!this.GeneralSettings.Tracing)
            {
                // With tracing off the command record is deleted, but the values already held in
                // requestEntity are still copied onto the fetch manager below.
                this.ApiCommandRepository.DeleteEngageApiCommand(requestEntity.Id);
            }

            // These four fields are the only results Execute passes back, and they are written
            // only after the command has run.
            this.FetchManager.Attempts = requestEntity.Attempts;
            this.FetchManager.Request = requestEntity.Request;
            this.FetchManager.Response = requestEntity.Response;
            this.FetchManager.Log = requestEntity.ClientLog;
        }

        /// <summary>
        /// Creates Add Recipients to Scheduled Mailing request body.
        /// </summary>
        /// <param name="continuationToken">A continuation token</param>
        /// <param name="recipients">A list of recipients</param>
        /// <returns>Request body</returns>
        private static string CreateAddMailingRecipientsRequest(string continuationToken, IEnumerable<RecipientEntity> recipients)
        {
            // The continuation token is passed through as given, so a null token goes into the
            // request unchanged.
            var args = new AddMailingRecipientsArgs
            {
                ContinuationToken = continuationToken
            };

            // Recipients are appended in input order. With no recipients, the request still
            // carries the continuation token.
            foreach (var recipient in recipients)
            {
                args.Recipients.Add(recipient);
            }

            var command = new AddMailingRecipientsCommand(args);
            var requestBody = new XmlRequest(command);

            // The body is the command's serialized XML document, which is what the command
            // entity's Request field holds.
            return requestBody.Doc.ToString();
        }
    }
}
