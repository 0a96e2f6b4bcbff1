/*
 * Contract that writes back a mailing entity and attaches an annotation entity to a record given
 * as an EntityReference.
 */
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Microsoft.Xrm.Sdk;

namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    public interface IEngageMailingRepository
    {
        void UpdateEngageMailing(EngageMailingEntity entity);
        void AttachNote(EntityReference entityReference, AnnotationEntity note);
    }
}
