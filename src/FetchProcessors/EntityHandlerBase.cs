/*
 * Dispatches an EngageFetchProcessorEntity to the first processor in the supplied array that says
 * it can process it. When no processor accepts the entity, it fails the plugin call.
 */
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.Extensions;
using System.Collections.Generic;
using System.Linq;
using Telrevia.CRM.Plugins.FetchProcessors.Processors;

namespace Telrevia.CRM.Plugins.FetchProcessors
{
    public class EntityHandlerBase
    {
        private readonly IEntityProcessor[] _processors;

        protected EntityHandlerBase(IEntityProcessor[] processors)
        {
            _processors = processors;
        }

        public IEnumerable<IEntityProcessor> Processors => _processors;

        public void Execute(EngageFetchProcessorEntity entity)
        {
            // If several processors accept the same entity, only the earliest one in array order
            // runs.
            var executable = _processors.FirstOrDefault(x => x.CanProcess(entity));

            if (executable == null)
            {
                // InvalidPluginExecutionException is the platform's exception for reporting a
                // plugin failure message back to the caller.
                throw new InvalidPluginExecutionException($"Cannot process entity: {entity.EntityName.ToStringValue()}");
            }

            executable.Process(entity);

        }
    }
}
