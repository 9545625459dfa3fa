using System;

namespace NORSAREL.ExtensionMethods
{
    /// <summary>
    /// Extension methods on strings.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// True when the string ends with any one of the given endings (ordinal comparison).
        /// </summary>
        public static bool EndsWithAny(this string value, string[] endings)
        {
            if (value == null) throw new ArgumentNullException("value");
            if (endings == null) return false;
            foreach (string ending in endings)
                if (ending != null && value.EndsWith(ending, StringComparison.Ordinal))
                    return true;
            return false;
        }
    }
}
