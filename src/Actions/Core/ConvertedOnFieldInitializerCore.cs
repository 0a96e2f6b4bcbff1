using System;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;

namespace Telrevia.CRM.Plugins.Actions.Core
{
    /// <summary>
    /// Stamps the conversion date on contacts that came from a lead.
    /// </summary>
    public class ConvertedOnFieldInitializerCore
    {
        #region Properties

        /// <summary>
        /// DataInterface Recipient property
        /// </summary>
        private IRecipientRepository RecipientRepository { get; }

        /// <summary>
        /// Contact Entity property
        /// </summary>
        private ContactEntity Contact { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// ConvertedOnFieldInitializerCore Constructor
        /// </summary>
        /// <param name="contact">A Contact Entity.</param>
        /// <param name="repositoryFactory">A repository factory.</param>
        public ConvertedOnFieldInitializerCore(ContactEntity contact, RepositoryFactory repositoryFactory)
        {
            Check.ForNullReference(contact, "contact != null");
            Check.ForNullReference(repositoryFactory, "repositoryFactory != null");

            this.RecipientRepository = repositoryFactory.GetRecipientRepository();
            this.Contact = contact;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Executes the business logic related to the ConvertedOnFieldInitializerCore class.
        /// </summary>
        public void Execute()
        {
            // Only contacts with an originating lead count as converted, so other contacts keep
            // ConvertedOn empty.
            if (this.Contact.OriginatingLead == null)
            {
                return;
            }

            // A new entity with only the id and ConvertedOn set, so the update writes just that
            // one field and leaves the rest of the contact untouched.
            var contact = new ContactEntity { Id = this.Contact.Id, ConvertedOn = DateTime.UtcNow };
            this.RecipientRepository.UpdateContact(contact);
        }

        #endregion
    }
}
