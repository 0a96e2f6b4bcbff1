// Part of the CRM host stand-in: CRM's default status reason (statuscode 1) for a new lead or
// contact created without one; the fake host leaves statuscode empty.
using System;
using Microsoft.Xrm.Sdk;

namespace Telrevia.CRM.Host
{
    /// <summary>
    /// Gives a created record the default status reason when the caller set none, before the
    /// plug-in steps of that create see the target.
    /// </summary>
    public class DefaultStatusReason : IPlugin
    {
        public void Execute(IServiceProvider serviceProvider)
        {
            var execution = (IPluginExecutionContext)serviceProvider.GetService(typeof(IPluginExecutionContext));
            var target = (Entity)execution.InputParameters["Target"];

            if (!target.Contains("statuscode"))
            {
                target["statuscode"] = new OptionSetValue(1);
            }
        }
    }
}
