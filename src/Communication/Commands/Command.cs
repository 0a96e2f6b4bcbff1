/*
 * Base for commands that write their own element into a request.
 */
using Telrevia.CRM.Plugins.Communication.Requests;

namespace Telrevia.CRM.Plugins.Communication.Commands
{
    public abstract class Command
    {
        public abstract void Create(Request request);
    }
}
