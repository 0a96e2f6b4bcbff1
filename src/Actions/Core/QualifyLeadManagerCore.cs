/*
 * Checks, during lead-to-contact conversion, that the target contact exists and has no Engage ID
 * yet. Execute loads the contact by ID through the recipient repository and throws a plugin
 * exception if either check fails. When both checks pass it returns without changing anything.
 */
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using System;
using Telrevia.CRM.Plugins.Communication.Requests;
using Telrevia.CRM.Plugins.Communication.Arguments;
using Telrevia.CRM.Plugins.Communication.Commands;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.Actions.Core
{
    /// <summary>
    ///  The qualify lead core class.
    /// </summary>
    public class QualifyLeadManagerCore
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QualifyLeadManagerCore"/> class.
        /// </summary>
        /// <param name="repositoryFactory">The repository factory</param>
        public QualifyLeadManagerCore(RepositoryFactory repositoryFactory)
        {
            Check.ForNullReference(repositoryFactory, $"{nameof(repositoryFactory)} != null");

            // Only the recipient repository is needed, so it is taken from the factory once and
            // the factory is not kept.
            this.RecipientRepository = repositoryFactory.GetRecipientRepository();
        }

        /// <summary>
        /// Gets the recipient repository.
        /// </summary>
        private IRecipientRepository RecipientRepository { get; }

        /// <summary>
        /// Executes services.
        /// </summary>
        /// <param name="contactId">A contact ID</param>
        public void Execute(Guid contactId)
        {
            var contact = this.RecipientRepository.GetContactById(contactId);

            // A missing contact fails the operation, and its ID is included in the message.
            if (contact == null)
            {
                throw new InvalidPluginExecutionException(
                    $"Contact with id {contactId} was not found in MS CRM.");
            }

            // check engage ID
            if (!string.IsNullOrEmpty(contact.EngageId))
            {
                // IsNullOrEmpty treats a whitespace-only EngageId as present, so it fails here
                // too. Only a null or empty value lets Execute return normally.
                throw new InvalidPluginExecutionException("An error occurred during lead to contact conversion. Acoustic Campaign Id from lead was mapped to the contact. Please remove existing mapping and try again.");
            }
        }
    }
}
