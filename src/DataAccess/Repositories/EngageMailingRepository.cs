using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    /// <summary>
    /// Repository for performing operations with <see cref="EngageMailingEntity"/>.
    /// </summary>
    public class EngageMailingRepository : RepositoryBase, IEngageMailingRepository
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EngageMailingRepository"/> class.
        /// </summary>
        /// <param name="service">An instance of <see cref="IOrganizationService"/> type.</param>
        public EngageMailingRepository(IOrganizationService service)
            : base(service)
        {
        }

        #endregion // Constructors

        #region IEngageMailingRepository Members

        /// <summary>
        /// Update engage mailing entity.
        /// </summary>
        /// <param name="entity">Instance of <see cref="EngageMailingEntity"/> type.</param>
        public void UpdateEngageMailing(EngageMailingEntity entity)
        {
            // Only the attributes set on the wrapper are sent in the update.
            this.UpdateEntity(entity);
        }

        /// <summary>
        /// Attaches CRM note to the referenced entity.
        /// </summary>
        /// <param name="objectId">The object id.</param>
        /// <param name="note">The note.</param>
        public void AttachNote(EntityReference objectId, AnnotationEntity note)
        {
            // The passed note is changed in place, so the caller's instance keeps the new
            // ObjectId.
            note.ObjectId = objectId;

            // Setting ObjectId first means the created note is linked to the referenced record.
            this.CreateEntity(note);
        }

        #endregion // IEngageMailingRepository Members
    }
}
