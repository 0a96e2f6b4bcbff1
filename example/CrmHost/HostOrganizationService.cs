// Part of the CRM host stand-in: the organization service a plug-in gets from the host.
using System.Linq;
using System.Reflection;
using Microsoft.Xrm.Sdk;

namespace Telrevia.CRM.Host
{
    /// <summary>
    /// Hands the records a plug-in writes to the fake as CRM receives them over the wire: as plain
    /// entities, whatever class the plug-in built them with.
    /// </summary>
    public class HostOrganizationService : DispatchProxy
    {
        private IOrganizationService _service;

        public static IOrganizationService Create(IOrganizationService service)
        {
            var proxy = Create<IOrganizationService, HostOrganizationService>();
            ((HostOrganizationService)(object)proxy)._service = service;

            return proxy;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            var plainArgs = args.Select(x => x is Entity entity && x.GetType() != typeof(Entity) ? ToPlainEntity(entity) : x).ToArray();
            try
            {
                return targetMethod.Invoke(_service, plainArgs);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                throw ex.InnerException;
            }
        }

        private static Entity ToPlainEntity(Entity entity)
        {
            var plain = new Entity(entity.LogicalName, entity.Id);
            plain.Attributes.AddRange(entity.Attributes);

            return plain;
        }
    }
}
