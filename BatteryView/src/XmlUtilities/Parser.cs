/*
 * Converts a string to T through T's TypeConverter, so "42".Parse(0) gives 42. Null or empty text
 * returns defVal, and text that cannot be converted throws.
 */
using System;

namespace XmlUtilities
{
    public static class Parser
    {
        public static T Parse<T>(this string value, T defVal)
        {
            T val = defVal;
            if (!String.IsNullOrEmpty(value))
            {
                System.ComponentModel.TypeConverter tc = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                val = (T)tc.ConvertFrom(value);
            }

            return val;
        }

    }
}
