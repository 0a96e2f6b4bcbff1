namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    using System;
    using Entities;

    /// <summary>
    /// Repository interface for EngageFetchProcessor entity.
    /// </summary>
    public interface IEngageFetchProcessorRepository
    {
        /// <summary>
        /// Gets CRM Engage Fetch Processor entity with specified ID.
        /// </summary>
        /// <param name="id">CRM Engage Fetch Processor ID.</param>
        /// <returns>A CRM Engage Fetch Processor entity.</returns>
        EngageFetchProcessorEntity GetEngageFetchProcessor(Guid id);
    }
}
