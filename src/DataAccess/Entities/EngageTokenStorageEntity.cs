/*
 * Stores an access token with an absolute expiry time in seconds, so IsValid can tell whether the
 * token may still be used.
 */
using System;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    [EntityLogicalNameAttribute("sp_engagetokenstorage")]
    public sealed class EngageTokenStorageEntity : Entity
    {
        public EngageTokenStorageEntity()
            : base("sp_engagetokenstorage")
        {
            // Every new instance gets the same fixed name.
            SetAttributeValue("sp_name", "Token");
        }

        public string AccessToken
        {
            get { return GetAttributeValue<string>("sp_access_token"); }
            set { SetAttributeValue("sp_access_token", value); }
        }

        public long Expiration
        {
            private get { return GetAttributeValue<string>("sp_expiration").ToLong(); }
            // Takes a lifetime, not a moment: assigning 3600 when CurrentSeconds is N stores N +
            // 3600 as text.
            set { SetAttributeValue("sp_expiration", (CurrentSeconds + value).ToString()); }
        }

        public bool IsValid
        {
            get { return CurrentSeconds < Expiration; }
        }

        private static long CurrentSeconds
        {
            // Whole seconds since DateTime.MinValue in UTC, so the value compares directly with
            // stored expiries.
            get { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond; }
        }
    }
}
