/*
 * Base class for platform plugins. Subclasses register handlers keyed by message stage, message
 * name and an optional entity logical name. Execute then runs the first matching handler with a
 * LocalPluginContext built from the service provider. Entry and exit traces bracket every call,
 * and organization service faults are traced and then rethrown so the platform still sees the
 * failure.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Common.Enums;

namespace Telrevia.CRM.Plugins
{
    public class Plugin : IPlugin
    {
        internal Plugin(Type childClassName)
        {
            ChildClassName = childClassName.ToString();
        }

        private string ChildClassName { get; }

        private Collection<Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>> _registeredEvents;

        /// <summary>
        /// The collection is created on first access, so subclasses can add to it from their
        /// constructors.
        /// </summary>
        protected Collection<Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>> RegisteredEvents
            => _registeredEvents ?? (_registeredEvents = new Collection<Tuple<MessageStage, MessageName, string, Action<LocalPluginContext>>>());

        public void Execute(IServiceProvider serviceProvider)
        {
            Check.ForNullReference(serviceProvider, "serviceProvider != null");

            var context = new LocalPluginContext(serviceProvider);

            string contextEntity = context.PluginExecutionContext.PrimaryEntityName;
            // The context's stage number and message name are mapped to enum values, and message
            // names match regardless of case.
            var contextStage = EnumHelper.FromInt<MessageStage>(context.PluginExecutionContext.Stage);
            var contextMessage = EnumHelper.FromString<MessageName>(context.PluginExecutionContext.MessageName, ignoreCase: true);

            // ReSharper disable once PossibleNullReferenceException
            context.Trace("Entered " + ChildClassName + ".Execute()");

            try
            {
                // Stage and message must match exactly, while an empty or whitespace entity name
                // in a registration matches any entity. Only the first match runs, in registration
                // order.
                var action = RegisteredEvents.Where(x => x.Item1 == contextStage && x.Item2 == contextMessage && (string.IsNullOrWhiteSpace(x.Item3) || x.Item3 == contextEntity)).Select(x => x.Item4).FirstOrDefault();
                if (action == null)
                {
                    // A combination that is not registered does nothing beyond the entry and exit
                    // traces.
                    return;
                }

                context.Trace($"{ChildClassName} is firing for Entity: {contextEntity}, Message: {contextMessage}");

                action(context);
            }
            catch (FaultException<OrganizationServiceFault> ex)
            {
                context.Trace($"Exception: {ex}");

                // Only organization service faults are traced here. Other exceptions pass through
                // untraced, though the finally block still logs the exit.
                throw;
            }
            finally
            {
                context.Trace("Exiting " + ChildClassName + ".Execute()");
            }
        }

        protected class LocalPluginContext
        {
            private LocalPluginContext() { }

            internal LocalPluginContext(IServiceProvider serviceProvider)
            {
                var organizationServiceFactory = (IOrganizationServiceFactory)serviceProvider.GetService(typeof(IOrganizationServiceFactory));

                // The execution context is required and its absence throws. The tracing service
                // may be missing, which Trace tolerates.
                PluginExecutionContext = (IPluginExecutionContext)serviceProvider.GetService(typeof(IPluginExecutionContext))
                    ?? throw new ArgumentNullException(nameof(serviceProvider));
                TracingService = (ITracingService)serviceProvider.GetService(typeof(ITracingService));

                // Organization service calls are made as the context's UserId.
                OrganizationService = organizationServiceFactory.CreateOrganizationService(PluginExecutionContext.UserId);
            }

            internal IOrganizationService OrganizationService { get; }

            internal IPluginExecutionContext PluginExecutionContext { get; }

            private ITracingService TracingService { get; }

            internal void Trace(string message)
            {
                // Blank messages are dropped, and with no tracing service nothing is traced.
                if (string.IsNullOrWhiteSpace(message) || TracingService == null)
                {
                    return;
                }

                if (PluginExecutionContext == null)
                {
                    TracingService.Trace(message);
                }
                else
                {
                    // The correlation id and initiating user are appended so that entries from one
                    // request can be matched up.
                    TracingService.Trace($"{message}, Correlation Id: {PluginExecutionContext.CorrelationId}, Initiating User: {PluginExecutionContext.InitiatingUserId}");
                }
            }
        }

        /// <summary>
        /// Names of the input and output parameters and image keys that the derived plugins read.
        /// </summary>
        protected static class ParameterKeys
        {
            public static string Query => "Query";

            public static string Target => "Target";

            public static string CreateContact => "CreateContact";

            public static string CreatedEntities => "CreatedEntities";

            public static string BusinessEntity => "BusinessEntity";

            public static string BusinessEntityCollection => "BusinessEntityCollection";

            public static string PreUpdateImageName => "PreImgUpdate";

            public static string PreDeleteImageName => "PreImgDelete";
        }
    }
}
