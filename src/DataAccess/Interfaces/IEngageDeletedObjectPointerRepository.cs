namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    using System;
    using Entities;

    /// <summary>
    /// Repository interface for Engage Deleted Object Pointer entity.
    /// </summary>
    public interface IEngageDeletedObjectPointerRepository
    {
        /// <summary>
        /// Creates Engage Deleted Object Pointer CRM entity.
        /// </summary>
        /// <param name="entity">Entity to create.</param>
        /// <returns>Created Entity ID.</returns>
        Guid CreateDeletedObjectPointer(EngageDeletedObjectPointerEntity entity);
    }
}
