using System;
using System.ComponentModel;
using System.Linq;

namespace DortaTor.Csa.UI.Utility
{
    public static class EnumHelpers
    {
        /// <summary>
        /// Read the description attribute of input enum
        /// </summary>
        /// <param name="e"></param>
        /// <returns>returns string from "Description"</returns>
        public static string GetDescription(Enum e)
        {
            // Takes the first DescriptionAttribute declared on the enum member's field.
            var desc = e.GetType()
                .GetField(e.ToString())
                .GetCustomAttributes(false)
                .OfType<DescriptionAttribute>()
                .FirstOrDefault();

            // Without a DescriptionAttribute the member name is returned.
            return desc is null ? e.ToString() : desc.Description;
        }
    }
}
