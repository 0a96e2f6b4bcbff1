/*
 * Turns text with one recipient per line into lead or contact entities, and writes them back in
 * the same layout. Load splits each line on spaces and reads the crm_sync_id, recipient_id and
 * type properties with regular expressions. Only lines with a parsable GUID and a known type
 * become recipients. ToString produces text that Load can read again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.DataAccess.Helpers
{
    public class RecipientsHelper
    {
        /// <summary>
        /// Lower-case hex only as written, but FindMatch passes IgnoreCase, so upper-case GUIDs
        /// match too.
        /// </summary>
        private const string GuidPattern = @"\b[a-f0-9]{8}(?:-[a-f0-9]{4}){3}-[a-f0-9]{12}\b";
        /// <summary>
        /// Takes the first run of digits, e.g. "346" from "recipient_id='346'".
        /// </summary>
        private const string NumericPattern = @"\d+";
        /// <summary>
        /// Takes the text between the first pair of single quotes, without the quotes.
        /// </summary>
        private const string OptionValuePattern = @"(?<=')[^']+(?=')";

        private RecipientsHelper()
        {
            Recipients = new List<RecipientEntity>(0);
        }

        public RecipientsHelper(List<RecipientEntity> recipients)
        {
            Recipients = recipients;
        }

        public List<RecipientEntity> Recipients { get; }

        public static RecipientsHelper Load(string lines)
        {
            if (string.IsNullOrEmpty(lines))
            {
                return new RecipientsHelper();
            }

            var recepients = new List<RecipientEntity>();

            var newLine = Utilities.GetNewLine(LineDelimeter.Text);
            var splittedLines = lines.Split(new[] { newLine }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var splittedLine in splittedLines)
            {
                // lines e.g. "crm_sync_id='e87c228d-edde-e811-8114-000d3a14bf43' recipient_id='346' type='contact'"
                Guid? crmSyncId = null;
                string recipientId = null;
                string type = null;

                // Splitting on spaces means any value that contains a space is cut at that point.
                // If a property appears twice, the later one wins.
                var splittedProperties = splittedLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var property in splittedProperties)
                {
                    // The prefix test is case-sensitive, and any token beginning with "type" is
                    // taken as the type property.
                    if (property.StartsWith("crm_sync_id"))
                    {
                        crmSyncId = GetCrmSyncId(property);
                    }
                    else if (property.StartsWith("recipient_id"))
                    {
                        recipientId = GetRecipientId(property);
                    }
                    else if (property.StartsWith("type"))
                    {
                        type = GetType(property);
                    }
                }

                // Lines without a parsable GUID, or whose type maps to Unknown, are skipped.
                var entityName = RecipientEntity.GetType(type);
                if (crmSyncId != null && entityName != EntityName.Unknown)
                {
                    RecipientEntity recepient;
                    // Any known type other than Lead becomes a ContactEntity.
                    if (entityName == EntityName.Lead)
                        recepient = new LeadEntity(crmSyncId.Value);
                    else
                        recepient = new ContactEntity(crmSyncId.Value);

                    // Stays null when the line has no recipient_id, and becomes an empty string
                    // when the value has no digits.
                    recepient.EngageId = recipientId;

                    recepients.Add(recepient);
                }
            }

            return new RecipientsHelper(recepients);
        }

        private static Guid? GetCrmSyncId(string crmSyncId)
        {
            var match = FindMatch(crmSyncId, GuidPattern);
            if (!match.Success)
            {
                return null;
            }

            // Only a regex match that also parses as a GUID counts. Otherwise null is returned and
            // Load drops the line.
            var parsed = Guid.TryParse(match.Value, out var result);
            return parsed ? result : (Guid?) null;
        }

        private static string GetRecipientId(string recipientId)
        {
            var match = FindMatch(recipientId, NumericPattern);
            if (!match.Success)
            {
                return string.Empty;
            }

            return match.Value;
        }

        private static string GetType(string type)
        {
            var match = FindMatch(type, OptionValuePattern);
            if (!match.Success)
            {
                return string.Empty;
            }

            return match.Value;
        }

        private static Match FindMatch(string line, string pattern)
        {
            return Regex.Match(line, pattern, RegexOptions.IgnoreCase);
        }


        public override string ToString()
        {
            var sb = new StringBuilder();
            // Writes the same crm_sync_id/recipient_id/type layout Load parses, with the type
            // lower-cased, one line per recipient ended by the delimiter Load splits on.
            var lines = Recipients.Select(x =>
                "crm_sync_id='{0}' recipient_id='{1}' type='{2}'".Replace("{0}", x.Id.ToString()).Replace("{1}", x.EngageId).Replace("{2}", x.Type.ToStringValue().ToLowerInvariant()));
            foreach (var line in lines)
            {
                // A null EngageId is removed by Replace, which leaves recipient_id='', so reading
                // it back with Load gives an empty string.
                sb.Append(line).Append(Utilities.GetNewLine(LineDelimeter.Text));
            }

            return sb.ToString();
        }
    }
}
