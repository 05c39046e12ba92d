using System;
using System.Reflection;

namespace cyravik.Contract.Common
{
    /// <summary>
    /// Reads and looks up the StringValue attribute of enum members (for example the column
    /// alias "obj.Name" of dvStandardField.Object_Name).
    /// </summary>
    public static class StringEnum
    {
        /// <summary>
        /// The StringValue of the member, or null when it has none.
        /// </summary>
        public static string GetStringValue(this Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());
            if (fi == null)
            {
                return null;
            }

            var attrs = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            return attrs.Length > 0 ? attrs[0].Value : null;
        }

        /// <summary>
        /// The member of the enum type whose StringValue is the given text, or null when none has it.
        /// </summary>
        public static object Parse(Type type, string stringValue, bool ignoreCase)
        {
            foreach (FieldInfo fi in type.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attrs = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
                if (attrs.Length > 0 && string.Compare(attrs[0].Value, stringValue, ignoreCase) == 0)
                {
                    return Enum.Parse(type, fi.Name);
                }
            }

            return null;
        }
    }
}
