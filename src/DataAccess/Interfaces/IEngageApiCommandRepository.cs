namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    using System;
    using Entities;

    /// <summary>
    /// Repository interface for Engage API Command Entity.
    /// </summary>
    public interface IEngageApiCommandRepository
    {
        /// <summary>
        /// Create Engage API Command CRM Entity.
        /// </summary>
        /// <param name="entity">Engage API Command DTO entity.</param>
        /// <returns>Created CRM entity ID.</returns>
        Guid CreateEngageApiCommand(EngageApiCommandEntity entity);

        /// <summary>
        /// Get Engage API Command CRM Entity.
        /// </summary>
        /// <param name="id">CRM Engage API Command Entity ID.</param>
        /// <returns>A Engage API Command CRM entity.</returns>
        EngageApiCommandEntity GetEngageApiCommand(Guid id);

        /// <summary>
        /// Get Execute API Command CRM Entity.
        /// </summary>
        /// <param name="entity">Engage API Command DTO entity.</param>
        /// <returns>Updated CRM entity ID.</returns>
        EngageApiCommandEntity ExecuteEngageApiCommand(EngageApiCommandEntity entity);

        /// <summary>
        /// Deletes Engage API Command CRM entity.
        /// </summary>
        /// <param name="id">Entity ID.</param>
        void DeleteEngageApiCommand(Guid id);
    }
}
