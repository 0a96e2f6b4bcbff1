namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    using System;
    using Entities;

    /// <summary>
    /// Repository interface for Business Unit entity.
    /// </summary>
    public interface IBusinessUnitRepository
    {
        /// <summary>
        /// Retrieves a <see cref="BusinessUnitEntity"/> based on <see cref="SystemUserEntity"/> business unit ID linked with provided user ID.
        /// </summary>
        /// <param name="userId"><see cref="SystemUserEntity"/> user ID.</param>
        /// <returns>Found <see cref="BusinessUnitEntity"/> entity.</returns>
        BusinessUnitEntity GetBusinessUnitByUserId(Guid userId);
    }
}
