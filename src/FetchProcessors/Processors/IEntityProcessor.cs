/*
 * Contract for fetch-processor handlers: CanProcess reports whether a handler takes an entity, and
 * Process handles it.
 */
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.FetchProcessors.Processors
{
    public interface IEntityProcessor
    {
        bool CanProcess(EngageFetchProcessorEntity entity);
        void Process(EngageFetchProcessorEntity entity);
    }
}
