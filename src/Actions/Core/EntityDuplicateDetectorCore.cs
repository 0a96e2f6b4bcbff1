/*
 * Stops a lead or contact save when another lead or contact already has the same EngageId. The
 * check is skipped when the EngageId is empty, or when an earlier image exists with an unchanged
 * EngageId. Otherwise the repository is queried by EngageId for both leads and contacts, and any
 * match throws InvalidPluginExecutionException.
 */
using System.Linq;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;

namespace Telrevia.CRM.Plugins.Actions.Core
{
    public class EntityDuplicateDetectorCore
    {
        #region Properties

        /// <summary>
        /// DataInterface Recipient property
        /// </summary>
        private IRecipientRepository RecipientRepository { get; }

        /// <summary>
        /// Recipient property
        /// </summary>
        private RecipientEntity PreRecipient { get; }

        /// <summary>
        /// Recipient property
        /// </summary>
        private RecipientEntity CurrentRecipient { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// EntityDuplicateDetectorCore constructor
        /// </summary>
        /// <param name="preRecipient">The pre recipient entity.</param>
        /// <param name="currentRecipient">The current recipient entity.</param>
        /// <param name="repositoryFactory">A repository factory.</param>
        public EntityDuplicateDetectorCore(RecipientEntity preRecipient, RecipientEntity currentRecipient, RepositoryFactory repositoryFactory)
        {
            // The earlier image may be null, e.g. on create; only the current recipient is
            // required.
            Check.ForNullReference(currentRecipient, "currentRecipient != null");
            Check.ForNullReference(repositoryFactory, "repositoryFactory != null");

            this.RecipientRepository = repositoryFactory.GetRecipientRepository();
            this.PreRecipient = preRecipient;
            this.CurrentRecipient = currentRecipient;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Executes the business logic related to the EntityDuplicateDetectorCore class.
        /// </summary>
        public void Execute()
        {
            // Records without an EngageId are never checked.
            if (string.IsNullOrEmpty(this.CurrentRecipient.EngageId))
            {
                return;
            }

            // An unchanged EngageId skips the query, so a record is not flagged against its own
            // existing value.
            if (this.PreRecipient != null && this.PreRecipient.EngageId == this.CurrentRecipient.EngageId)
            {
                return;
            }

            // Both entity types are searched, so a lead and a contact cannot share an EngageId
            // either.
            var leads = this.RecipientRepository.GetRecipientsByEngageId("lead", this.CurrentRecipient.EngageId);
            var contacts = this.RecipientRepository.GetRecipientsByEngageId("contact", this.CurrentRecipient.EngageId);

            if (leads.Any() || contacts.Any())
            {
                // Throwing this plugin exception stops the operation and shows the message to the
                // user.
                throw new InvalidPluginExecutionException("Contact/Lead with the same recipient id already exists.");
            }
        }

        #endregion
    }
}
