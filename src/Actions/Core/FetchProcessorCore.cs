/*
 * Runs the entity handler over one fetch processor record and reports any failure as a plugin
 * error. The constructor checks and stores the processor and the repository factory. Execute
 * builds an EntityHandler from the factory and passes it the processor.
 */
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.FetchProcessors;
using Telrevia.CRM.Plugins.Common;
using Microsoft.Xrm.Sdk;

namespace Telrevia.CRM.Plugins.Actions.Core
{
    /// <summary>
    /// The FetchProcessor core class.
    /// </summary>
    public class FetchProcessorCore
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FetchProcessorCore"/> class.
        /// </summary>
        /// <param name="engageFetchProcessor">The FetchProcessor</param>
        /// <param name="repositoryFactory">The repository factory</param>
        public FetchProcessorCore(EngageFetchProcessorEntity engageFetchProcessor, RepositoryFactory repositoryFactory)
        {
            Check.ForNullReference(engageFetchProcessor, $"{nameof(engageFetchProcessor)} != null");
            Check.ForNullReference(repositoryFactory, $"{nameof(repositoryFactory)} != null");

            this.EngageFetchProcessor = engageFetchProcessor;
            this.RepositoryFactory = repositoryFactory;
        }

        /// <summary>
        /// Gets the repository factory.
        /// </summary>
        private RepositoryFactory RepositoryFactory { get; }

        /// <summary>
        /// Gets the engage FetchProcessor.
        /// </summary>
        private EngageFetchProcessorEntity EngageFetchProcessor { get; }

        /// <summary>
        /// Execute services.
        /// </summary>
        public void Execute()
        {
            // A new handler is created on every Execute call, so no handler state carries over
            // between runs.
            var handler = new EntityHandler(this.RepositoryFactory);
            try
            {
                handler.Execute(this.EngageFetchProcessor);
            }
            catch (System.Exception ex)
            {
                // Every exception is rewrapped with its message only, so the platform reports it
                // as a plugin failure. The original exception type, stack trace and inner
                // exception are not carried into the new exception.
                throw new InvalidPluginExecutionException(ex.Message);
            }
        }
    }
}
