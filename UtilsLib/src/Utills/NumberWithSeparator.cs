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

        /// <summary>
        /// Whether values of type are whole numbers
        /// </summary>
        public static bool IsIntegerType(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return true;
                default:
                    return false;
            }
        }
    }
}
