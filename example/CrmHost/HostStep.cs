// Part of the CRM host stand-in: what CRM does for a step and the fake host does not.
using System;
using System.Xml.Linq;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;

namespace Telrevia.CRM.Host
{
    /// <summary>
    /// Runs one plug-in as CRM would: the created record's id on a post-create target, the retrieve outputs under CRM's "BusinessEntity" and
    /// "BusinessEntityCollection" keys, the primary entity named for RetrieveMultiple and
    /// QualifyLead, records written as plain entities and tracing that takes the message as text.
    /// </summary>
    public class HostStep : IPlugin
    {
        private readonly IPlugin _plugin;

        public HostStep(IPlugin plugin)
        {
            _plugin = plugin;
        }

        public void Execute(IServiceProvider serviceProvider)
        {
            var context = (IPluginExecutionContext)serviceProvider.GetService(typeof(IPluginExecutionContext));
            var outputs = context.OutputParameters;

            // CRM gives a post-create step the created record's id on its target.
            if (outputs.Contains("id") && context.InputParameters.Contains("Target") && context.InputParameters["Target"] is Entity target && target.Id == Guid.Empty)
            {
                target.Id = (Guid)outputs["id"];
            }

            Move(outputs, "Entity", "BusinessEntity");
            Move(outputs, "EntityCollection", "BusinessEntityCollection");
            try
            {
                var entityName = string.IsNullOrEmpty(context.PrimaryEntityName) ? GetEntityName(context.InputParameters) : context.PrimaryEntityName;
                _plugin.Execute(new HostServices(serviceProvider, HostContext.Create(context, entityName)));
            }
            finally
            {
                Move(outputs, "BusinessEntity", "Entity");
                Move(outputs, "BusinessEntityCollection", "EntityCollection");
            }
        }

        private static void Move(ParameterCollection parameters, string from, string to)
        {
            if (parameters.Contains(from))
            {
                parameters[to] = parameters[from];
                parameters.Remove(from);
            }
        }

        private static string GetEntityName(ParameterCollection inputs)
        {
            switch (inputs.Contains("Query") ? inputs["Query"] : inputs.Contains("LeadId") ? inputs["LeadId"] : null)
            {
                case QueryExpression query: return query.EntityName;
                case QueryByAttribute query: return query.EntityName;
                case FetchExpression fetch: return (string)XElement.Parse(fetch.Query).Element("entity")?.Attribute("name");
                case EntityReference lead: return lead.LogicalName;
                default: return string.Empty;
            }
        }

        /// <summary>
        /// The services the host hands to a plug-in, with the named context, the host's organization
        /// service and text tracing.
        /// </summary>
        private class HostServices : IServiceProvider, ITracingService, IOrganizationServiceFactory
        {
            private readonly IServiceProvider _services;

            private readonly IPluginExecutionContext _context;

            public HostServices(IServiceProvider services, IPluginExecutionContext context)
            {
                _services = services;
                _context = context;
            }

            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IPluginExecutionContext))
                {
                    return _context;
                }

                return serviceType == typeof(ITracingService) || serviceType == typeof(IOrganizationServiceFactory) ? this : _services.GetService(serviceType);
            }

            public IOrganizationService CreateOrganizationService(Guid? userId)
            {
                var factory = (IOrganizationServiceFactory)_services.GetService(typeof(IOrganizationServiceFactory));
                return HostOrganizationService.Create(factory.CreateOrganizationService(userId));
            }

            public void Trace(string format, params object[] args)
            {
                var tracing = (ITracingService)_services.GetService(typeof(ITracingService));
                tracing?.Trace("{0}", args == null || args.Length == 0 ? format : string.Format(format, args));
            }
        }
    }
}
