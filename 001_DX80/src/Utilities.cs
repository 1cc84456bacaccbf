using System;
using System.ComponentModel;
using System.Linq;

namespace Device
{
    public static class Utilities
    {
        /// <summary>
        /// Returns the text of the value's Description attribute, else the value's name.
        /// </summary>
        public static string GetDescriptionFromEnumValue(Enum value)
        {
            var attribute = value.GetType().GetField(value.ToString())?
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .FirstOrDefault() as DescriptionAttribute;

            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
