/*
 * Pairs the id of a recipient the service did not send to with the reason it gave.
 */
namespace Telrevia.CRM.Plugins.Communication.Results
{
    public class RecipientResultElement
    {
        public RecipientResultElement(string recipientId, string reason)
        {

            RecipientId = recipientId;
            Reason = reason;
        }

        public string RecipientId { get; }
        public string Reason { get; }
    }
}
