/*
 * Writes a deleted-object pointer record when a lead or contact is deleted. This happens only if
 * the recipient is synced with a non-empty EngageId and has a status code. It is skipped for four
 * lead status values: Opportunity, Customer, NoLongerInterested and Cannotcontact. The pointer
 * stores the recipient id, lower-case type name, EngageId and the current UTC time.
 */
using System;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.Actions.Core
{
    public class EntityDeleteLoggerCore
    {
        #region Properties

        /// <summary>
        /// DataInterface Acoustic Deleted Object Pointer property
        /// </summary>
        private IEngageDeletedObjectPointerRepository DeletedObjectPointerRepository { get; }

        /// <summary>
        /// Recipient property
        /// </summary>
        private RecipientEntity Recipient { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// EntityDeleteLoggerCore constructor
        /// </summary> 
        /// <param name="recipient">A recipient entity.</param> 
        /// <param name="repositoryFactory">A repository factory.</param>
        public EntityDeleteLoggerCore(RecipientEntity recipient, RepositoryFactory repositoryFactory)
        {
            // Only the factory is checked; a null recipient is accepted and makes Execute return
            // at once.
            Check.ForNullReference(repositoryFactory, "repositoryFactory != null");

            this.DeletedObjectPointerRepository = repositoryFactory.GetEngageDeletedObjectPointerRepository();
            this.Recipient = recipient;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Executes the business logic related to the EntityDeleteLoggerCore class.
        /// </summary>
        public void Execute()
        {
            // If there is no recipient we do nothing
            if (this.Recipient == null)
            {
                return;
            }

            // Need not handle status codes which are handled by workflow
            if (!IsEngageSync(this.Recipient) || this.Recipient.StatusCode == null || IsStatusDisqualified(this.Recipient))
            {
                // All three conditions must pass: synced, a status code present, and not one of
                // the excluded statuses.
                return;
            }

            // Create Entity
            var deletedObjectPointer = GetDeletedObjectPointer();
            this.DeletedObjectPointerRepository.CreateDeletedObjectPointer(deletedObjectPointer);
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Both the sync flag and a non-empty EngageId are required.
        /// </summary>
        private static bool IsEngageSync(RecipientEntity recipient)
        {
            return recipient.EngageSync && !string.IsNullOrEmpty(recipient.EngageId);
        }

        private static bool IsStatusDisqualified(RecipientEntity recipient)
        {
            // The status code's number is compared with the four LeadStatus values whatever the
            // recipient type.
            return recipient.StatusCode != null && (recipient.StatusCode.Value == (int)LeadStatus.Opportunity
                || recipient.StatusCode.Value == (int)LeadStatus.Customer
                || recipient.StatusCode.Value == (int)LeadStatus.NoLongerInterested
                || recipient.StatusCode.Value == (int)LeadStatus.Cannotcontact);
        }

        private EngageDeletedObjectPointerEntity GetDeletedObjectPointer()
        {
            var engageDeletedObjectPointer = new EngageDeletedObjectPointerEntity
            {
                DeletedObjectId = this.Recipient.Id.ToString(),
                DeletedObjectType = this.Recipient.Type.ToStringValue().ToLowerInvariant(),
                DeletedObjectDate = DateTime.UtcNow,
                PluginExecutionDate = DateTime.UtcNow,
                DeletedObjectEngageId = !string.IsNullOrEmpty(this.Recipient.EngageId) ? this.Recipient.EngageId : null
            };

            return engageDeletedObjectPointer;
        }

        #endregion
    }
}
