/*
 * Base for outgoing requests; each subclass must provide its wire text through ToString.
 */
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Communication.Commands;

namespace Telrevia.CRM.Plugins.Communication.Requests
{
    public abstract class Request
    {
        public abstract override string ToString();
    }
}
