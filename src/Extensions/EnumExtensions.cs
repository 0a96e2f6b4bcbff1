using System;
using System.ComponentModel;
using System.Linq;

namespace Telrevia.CRM.Plugins.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Returns the first [Description] text on the enum member; without one, the member name.
        /// </summary>
        public static string ToStringValue(this Enum self)
        {
            var descriptionAttributes = (DescriptionAttribute[]) self.GetType().GetField(self.ToString()).GetCustomAttributes(typeof (DescriptionAttribute), false);

            return descriptionAttributes.Any() ? descriptionAttributes.First().Description : self.ToString();
        }
    }
}
