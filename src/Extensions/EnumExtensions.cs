using System;
using System.ComponentModel;
using System.Linq;

namespace Telrevia.CRM.Plugins.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Returns the first [Description] text on the enum member; without one, or for a value that
        /// is no single member, the value's name.
        /// </summary>
        public static string ToStringValue(this Enum self)
        {
            var descriptionAttributes = (DescriptionAttribute[]) self.GetType().GetField(self.ToString())?.GetCustomAttributes(typeof (DescriptionAttribute), false) ?? new DescriptionAttribute[0];

            return descriptionAttributes.Any() ? descriptionAttributes.First().Description : self.ToString();
        }
    }
}
