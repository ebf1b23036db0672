using System;
using System.Linq;
using System.Reflection;
using System.ComponentModel;

namespace Ionic
{
    /// <summary>
    ///   A utility class for working with Enums.
    /// </summary>
    internal sealed class EnumUtil
    {
        // private ctor: hides the default public ctor, preventing instances of this type.
        // It's not meant to be instantiated. It's just a container.
        private EnumUtil() { }


        /// <summary>
        ///   This method extracts the Description attribute from an Enum, if there is
        ///   one.  It can be used to store "nice names" along with Enums that may contain illegal 
        ///   characters (like space chars).
        /// </summary>
        /// 
        /// <param name="value">
        ///   The enum for which to get the Description. 
        /// </param>
        /// 
        ///  <returns>
        ///    The Description text.
        ///    </returns>
        internal static string GetDescription(System.Enum value)
        {
            // The value must be a single named member; a combined flags value or an undefined
            // number has no matching field, so fi is null and the next call throws.
            FieldInfo fi = value.GetType().GetField(value.ToString());

            DescriptionAttribute[] attributes =
                (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Only the first DescriptionAttribute counts. A member without one falls back to its
            // name, so the loop in Parse matches plain names as well.
            if (attributes.Length > 0) return attributes[0].Description;

            return value.ToString();
        }


        /// <summary>
        ///   This method "reverses" the GetDescription method: it converts a string into 
        ///   an Enum value, matching either the Description or the Name of an Enum value.
        /// </summary>
        /// <param name="enumType">The type of the enum being considered.</param>
        /// <param name="stringRepresentation">
        ///   A string that is potentially the Name (!) of an Enum.
        /// </param>
        /// <returns>
        ///   an Enum value of the given type.
        ///   </returns>
        /// 
        /// <seealso cref="Ionic.EnumUtil.GetDescription(System.Enum)" />
        internal static object Parse(Type enumType, String stringRepresentation)
        {
            return Parse(enumType, stringRepresentation, false);
        }


        /// <summary>
        ///   This method "reverses" the GetDescription method: it converts a string into 
        ///   an Enum value, matching either the Description or the Name of an Enum value.
        /// </summary>
        /// 
        ///   <param name="enumType">The type of the enum being considered.</param>
        /// 
        ///   <param name="stringRepresentation">
        ///     A string that is potentially the Name of an Enum, or the Description
        ///    associated with an Enum, via the DescriptionAttribute. 
        ///   </param>
        /// 
        ///   <param name="ignoreCase">
        ///     If true, specifies case-insensitive comparison.
        ///   </param>
        /// 
        ///   <returns>
        ///     The Enum value associated with the description or the name.
        ///   </returns>
        ///  
        internal static object Parse(Type enumType, String stringRepresentation, bool ignoreCase)
        {
            // Both sides are lowercased before comparing, which is how ignoreCase applies to
            // descriptions.
            if (ignoreCase)
                stringRepresentation = stringRepresentation.ToLower();

            // Descriptions win over names. If two members share a description, the first in
            // GetValues order is returned.
            foreach (System.Enum val in System.Enum.GetValues(enumType))
            {
                string description = GetDescription(val);
                if (ignoreCase)
                    description = description.ToLower();
                if (description == stringRepresentation)
                    return val;
            }
            // This is reached only when no description matched. Enum.Parse throws
            // ArgumentException for unknown text, and also accepts numeric and comma-separated
            // names.
            return System.Enum.Parse(enumType, stringRepresentation, ignoreCase);
        }

    }
}
