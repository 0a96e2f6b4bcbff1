/*
 * Carries the continuation token and recipients for an add-recipients call. The list is created in
 * the constructor and has only a getter, so callers fill it rather than replace it.
 */
using Telrevia.CRM.Plugins.DataAccess.Entities;
using System.Collections.Generic;

namespace Telrevia.CRM.Plugins.Communication.Arguments
{
    public class AddMailingRecipientsArgs
    {
        public AddMailingRecipientsArgs()
        {
            Recipients = new List<RecipientEntity>();
        }

        public string ContinuationToken { get; set; }

        public List<RecipientEntity> Recipients { get; }
    }
}
