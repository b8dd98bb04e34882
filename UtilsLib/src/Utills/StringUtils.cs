using System;

namespace UtilsLib.Utills
{
    /// <summary>
    /// String utilities
    /// </summary>
	public static class StringUtils
	{
        /// <summary>
        /// Replace all CR with empty spaces
        /// </summary>
        /// <param name="str">The input string</param>
        /// <returns>The filtered string</returns>
		public static string ReplaceCarret(string str)
		{
			// Each CR or LF becomes one space, so "a\r\nb" yields "a  b" with two spaces and the
			// length stays the same.
			string filtered = str.Replace('\n', ' ');
			filtered = filtered.Replace('\r',' ');
			return filtered;
		}
	}
}
