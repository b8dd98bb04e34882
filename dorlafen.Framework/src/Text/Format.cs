/*
 * Formatting helpers: SizeFormat is a number format with no decimal digits, and FormatRegestryData
 * renders registry bytes as spaced hex.
 */
using System;
using System.Globalization;


namespace dorlafen.Framework.Text
{
	internal class Format
	{
		public static System.Globalization.NumberFormatInfo SizeFormat;
		static Format()
		{
			SizeFormat = new System.Globalization.NumberFormatInfo();
			SizeFormat.NumberDecimalDigits = 0;
		}

		/// <summary>
		/// Converts the block of the registry data bytes into a string
		/// </summary>
		/// <param name="value">Data value</param>
		public static string FormatRegestryData(byte[] value)
		{
			if (value == null)
				return string.Empty;
			if(value.Length==0)
				return string.Empty;
			
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			for (int j = 0; j < value.Length; j++)
			{
				// Each byte becomes two uppercase hex digits plus a space, so {0x01, 0xAB} gives
				// "01 AB ", trailing space included.
				sb.Append(value[j].ToString("X2"));
				sb.Append(' ');
			}

			string res = sb.ToString();
			if (res.Trim('0') == String.Empty)
                return string.Empty;
			
			return sb.ToString();
		}
	}
}
