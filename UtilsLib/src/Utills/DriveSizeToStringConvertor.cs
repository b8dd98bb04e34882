using System;

namespace UtilsLib.Utills
{
    /// <summary>
    /// Writes drive and file sizes for display
    /// </summary>
    public static class DriveSizeToStringConvertor
    {
        private static readonly string[] units = new string[] { "bytes", "KB", "MB", "GB", "TB", "PB" };

        /// <summary>
        /// Gives the size in the largest unit that keeps it at 1 or more, with two decimals, e.g.
        /// "1.50 GB"; withBytes adds the exact count, e.g. "1.50 GB (1,610,612,736 bytes)"
        /// </summary>
        public static string sizeStringFromLong(long size, bool withBytes)
        {
            double value = size;
            int unit = 0;
            while (Math.Abs(value) >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            string result = unit == 0 ? String.Format("{0} {1}", size, units[0]) : String.Format("{0:0.00} {1}", value, units[unit]);
            if (withBytes && unit > 0)
            {
                result += String.Format(" ({0:#,0} {1})", size, units[0]);
            }
            return result;
        }
    }
}
