/*
 * Typed access to a marketing list: its name, static or dynamic type, member type and, for dynamic
 * lists, the stored query. It also holds query and count details that callers set.
 */
using System;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    [EntityLogicalNameAttribute("list")]
    public sealed class MarketingListEntity : Entity
    {
        public MarketingListEntity()
            : base("list")
        {
        }

        public MarketingListEntity(Guid id, string name)
            : this()
        {
            Id = id;
            Name = name;
        }

        public string Name
        {
            get { return GetAttributeValue<string>("listname"); }
            // The setter is private, so the name can only be set through the two-argument
            // constructor.
            private set { SetAttributeValue("listname", value); }
        }

        public string ListQuery
        {
            get
            {
                // Static lists return fixed descriptive text instead of a runnable query.
                return Type == ListType.Dynamic
                           ? GetAttributeValue<string>("query")
                           : "Standard list - listmember - contact/lead query";
            }
        }

        /// <summary>
        /// These three are plain properties, not attributes, and are not saved with the record.
        /// </summary>
        public string CountQuery { get; set; }

        public int TotalMembers { get; set; }

        public bool LimitExceeded { get; set; }

        public ListType Type
        {
            get
            {
                // Reads false when unset, so a list with no type value is treated as static.
                bool type = GetAttributeValue<bool>("type");

                return type
                           ? ListType.Dynamic
                           : ListType.Static;
            }
        }

        public ListMemberType MemberType
        {
            get
            {
                var memberType = GetAttributeValue<OptionSetValue>("createdfromcode");

                // A missing member type reads as Unknown instead of failing.
                return memberType == null
                           ? ListMemberType.Unknown
                           : EnumHelper.FromInt<ListMemberType>(memberType.Value);
            }
        }

        public override string ToString()
        {
            return string.Format("ID: {0}, Name: {1}", Id, Name);
        }
    }
}
