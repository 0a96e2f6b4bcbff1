// Part of the CRM host stand-in: the execution context with the primary entity CRM would name.
using System.Reflection;
using Microsoft.Xrm.Sdk;

namespace Telrevia.CRM.Host
{
    /// <summary>
    /// Passes every call to the fake's context but the primary entity name.
    /// </summary>
    public class HostContext : DispatchProxy
    {
        private IPluginExecutionContext _context;

        private string _primaryEntityName;

        public static IPluginExecutionContext Create(IPluginExecutionContext context, string primaryEntityName)
        {
            var proxy = Create<IPluginExecutionContext, HostContext>();
            var host = (HostContext)(object)proxy;
            host._context = context;
            host._primaryEntityName = primaryEntityName;

            return proxy;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            if (targetMethod.Name == "get_PrimaryEntityName")
            {
                return _primaryEntityName;
            }

            try
            {
                return targetMethod.Invoke(_context, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                throw ex.InnerException;
            }
        }
    }
}
