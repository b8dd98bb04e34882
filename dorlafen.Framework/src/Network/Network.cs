using System;
using System.Text.RegularExpressions;
using System.Net.Sockets;

namespace dorlafen.Framework.Network
{
	public class Network
	{
		/// <summary>
		/// Converting IP address string to Int32
		/// </summary>
		/// <param name="str">Converting string</param>
		/// <returns>Converted address as int or 0 for an empty string</returns>

		public static int IpToInt(string str)
		{
			// Only the empty string maps to 0; null reaches Regex.Match and throws.
			if( str == "" )
				return 0;
			Match res = Regex.Match(str, @"(\d{1,3})\.(\d{1,3})\.(\d{1,3})\.(\d{1,3})");
			return (int.Parse(res.Groups[4].Value) << 24)
				+ (int.Parse(res.Groups[3].Value) << 16)
				+ (int.Parse(res.Groups[2].Value) << 8)
				+ int.Parse(res.Groups[1].Value)
				;
		}
	}
}
