/*
 * Copies a mailing's name and definition into flat values for a schedule request. Subject, from
 * name and personalization default to empty strings when null, and mailing and its Definition must
 * be non-null.
 */
using System.Globalization;
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.Communication.Arguments
{
    public class ScheduleMailingArgs
    {
        public ScheduleMailingArgs(string listId, EngageMailingEntity mailing)
        {
            ListId = listId;
            MailingName = mailing.MailingName;

            TemplateId = mailing.Definition.TemplateId;
            Subject = mailing.Definition.Subject ?? string.Empty;
            FromName = mailing.Definition.FromName ?? string.Empty;
            // FromAddress, ReplyToAddress and TemplateId get no default and may stay null.
            FromAddress = mailing.Definition.FromAddress;
            ReplyToAddress = mailing.Definition.ReplyToAddress;
            // With no schedule this is an empty string. Otherwise it uses the invariant culture
            // with a 12-hour clock and AM/PM marker, followed by " (UTC)".
            Scheduled = !mailing.Definition.Scheduled.HasValue ? string.Empty : string.Format(CultureInfo.InvariantCulture, "{0:MM/dd/yyyy hh:mm:ss tt} (UTC)", mailing.Definition.Scheduled);
            Personalization = mailing.Definition.Personalization ?? string.Empty;
            IsPersonalized = mailing.Definition.IsPersonalized;
        }

        public string ListId { get; }

        public string MailingName { get; }

        public string TemplateId { get; }

        public string Subject { get; }

        public string FromName { get; }

        public string FromAddress { get; }

        public string ReplyToAddress { get; }

        public string Scheduled { get; }

        public string Personalization { get; }

        public bool IsPersonalized { get; }
    }
}
