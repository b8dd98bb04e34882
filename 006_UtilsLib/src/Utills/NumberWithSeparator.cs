using System;

namespace UtilsLib.Utills
{
    /// <summary>
    /// Writes numbers with group separators
    /// </summary>
    public static class NumberWithSeparator
    {
        /// <summary>
        /// Gives the number with the current culture's group separator and no decimals, e.g.
        /// "1,234,567"
        /// </summary>
        public static string Convert(object number)
        {
            return String.Format("{0:N0}", number);
        }
    }
}
