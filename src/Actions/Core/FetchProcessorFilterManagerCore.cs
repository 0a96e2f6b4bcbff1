/*
 * Trims a fetch processor entity down to a fixed set of attributes when Execute is called for an
 * API call, removing both the value and the formatted value of every other key. When isApiCall is
 * false the entity is left as it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.Actions.Core
{
    public class FetchProcessorFilterManagerCore
    {
        public EngageFetchProcessorEntity FetchProcessorEntity { get; }

        public FetchProcessorFilterManagerCore(EngageFetchProcessorEntity fetchProcessorEntity)
        {
            FetchProcessorEntity = fetchProcessorEntity;
        }

        public void Execute(bool isApiCall)
        {
            if (isApiCall)
            {
                FilterApiCall();
            }
        }

        private void FilterApiCall()
        {
            // This list holds the attributes to keep. Any key not in the list is removed.
            var keepKeys = new List<string>
            {
                "sp_engagefetchprocessorid",
                "sp_action",
                "sp_campaignid",
                "sp_engagecampaignid",
                "sp_campaignactivityid",
                "sp_currentlistid",
                "sp_viewtype",
                "sp_viewid",
                "sp_engagefetchprocessor",
                "sp_totalrecipients",
                "sp_processinglists",
                "sp_processedlists",
                "sp_batchsize",
                "sp_recipientsbatchcount",
                "sp_page",
                "sp_currentpagingcookie",
                "sp_nextpagingcookie",
                "sp_campaignstage",
                "sp_ismorerecipients",
                "sp_isaccountlisttype"
            };

            // The keys are copied to an array first, because removing entries while enumerating
            // the live key collection would invalidate the enumeration.
            var keys = FetchProcessorEntity.Attributes.Keys.ToArray();

            foreach (var key in keys)
            {
                // The entity key is lowercased before the lookup, and every list entry is
                // lowercase, so a key is kept whatever its casing.
                if (!keepKeys.Contains(key.ToLowerInvariant()))
                {
                    FetchProcessorEntity.Attributes.Remove(key);
                    // The formatted value is removed as well, so no display text is left behind
                    // for a dropped attribute.
                    FetchProcessorEntity.FormattedValues.Remove(key);
                }
            }
        }
    }
}
