/*
 * Static helpers that turn numbers, dates, byte arrays and integer codes into display strings.
 * Integer codes are looked up in fixed string tables, and out-of-range codes give "UNKNOWN". Sizes
 * use the shared SizeFormat, which the static constructor sets up. File-type descriptions come
 * from the native RPCNative library through P/Invoke. Null or empty byte arrays give an empty
 * string, and DateTime.MinValue or MaxValue give "undefined".
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

using dorlafen.Framework.IO;

namespace dorlafen.Framework
{
	public class FieldUtil
	{
		/// <summary>
		/// Shared by FormatSize and FormatBigSize. A new NumberFormatInfo starts with
		/// invariant-culture settings, so with zero decimals "N" adds comma grouping only: 1234567
		/// becomes "1,234,567". The field is public and mutable, so any change to it alters every
		/// later call.
		/// </summary>
		public static NumberFormatInfo SizeFormat = new NumberFormatInfo();
		[DllImport( "RPCNative", EntryPoint = "GetMagicTypeDescription" )]
		private static extern IntPtr GetMagicTypeDescription(int code);
		static FieldUtil()
		{
			SizeFormat.NumberDecimalDigits = 0;
		}
		/// <summary>
		/// Writes two upper-case hex digits and a space for each byte, so {0x1A, 0xFF} becomes "1A
		/// FF " with a trailing space. Null or empty input gives an empty string.
		/// </summary>
		public static string FormatRegestryData(byte[] value)
		{
			if( value == null )
				return string.Empty;
			if( value.Length == 0)
				return string.Empty;
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < value.Length; ++i)
			{
				sb.Append( value[i].ToString("X2") );
				sb.Append( ' ' );
			}
			string value_str = sb.ToString();
			if( value_str.Trim( '0' ) == string.Empty )
				return string.Empty;
			return sb.ToString();
		}
		public static string FormatVoid()
		{
			return string.Empty;
		}
		public static string FormatString(string value)
		{
			return value;
		}
		public static string FormatInt32(int value)
		{
			return value.ToString();
		}
		public static string FormatInt64(long value)
		{
			return value.ToString();
		}
		public static string FormatSize(int value)
		{
			return value.ToString("N", SizeFormat);
		}
		public static string FormatBigSize(long value)
		{
			return value.ToString("N", SizeFormat);
		}
		public static string FormatDateTime(DateTime value)
		{
			// Both extreme DateTime values show as "undefined". Any other value uses the current
			// culture's default format.
			if(value == DateTime.MinValue || value == DateTime.MaxValue)
				return "undefined";
			return value.ToString();
		}
		public static string FormatLocalDateTime(DateTime value)
		{
			if(value == DateTime.MinValue || value == DateTime.MaxValue)
				return "undefined";
			// ToLocalTime treats a value of Kind Unspecified as UTC and leaves a Local value
			// unchanged.
			return value.ToLocalTime().ToString();
		}
		static string[] priority = new string[] { "Fatal", "Error", "Warning", "Information" };
		public static string FormatPriority(int value)
		{
			// Negative or too-large codes map to "UNKNOWN", here and in the table lookups below,
			// so no index exception escapes.
			if(value < 0 || value >= priority.Length)
				return "UNKNOWN";
			return priority[value];
		}
		static string[] reg_type = new string[] {
			"REG_NONE",
			"REG_SZ",
			"REG_EXPAND_SZ",
			"REG_BINARY",
			"REG_DWORD",
			"REG_DWORD_BIG_ENDIAN",
			"REG_LINK",
			"REG_MULTI_SZ",
			"REG_RESOURCE_LIST",
			"REG_FULL_RESOURCE_DESCRIPTOR",
			"REG_RESOURCE_REQUIREMENTS_LIST",
			"REG_QWORD" };
		static string[] component = new string[] { "Server", "Agent", "Captain", "Proxy", "SQL" };
		public static string FormatRegType(int value)
		{
			if(value < 0 || value >= reg_type.Length)
				return "UNKNOWN";
			return reg_type[value];
		}

		static string[] proc_operation = new string[] { "Create Process", "Terminate Process", "Set Information Process" };
		public static string FormatProcOperation(int value)
		{
			if(value < 0 || value >= proc_operation.Length)
				return "UNKNOWN";
			return proc_operation[value];
		}

		static string[] reg_operation = new string[] { "Open Key", "Create Key", "Enumerate Key", "Query Value Key", "Set Value Key", "Delete Key", "Query Key" };
		public static string FormatRegOperation(int value)
		{
			if(value < 0 || value >= reg_operation.Length)
				return "UNKNOWN";
			return reg_operation[value];
		}

		public static string FormatFileTypeDesc(int type)
		{
			// The native call returns a pointer to an ANSI string. It is copied into a managed
			// string and then released with FreeCoTaskMem. A null or empty copy falls back to
			// "Unknown file type".
			IntPtr ptr = GetMagicTypeDescription(type);
			string result = Marshal.PtrToStringAnsi(ptr);
			Marshal.FreeCoTaskMem(ptr);
			string res = "Unknown file type";
			if (result != null && result != "")
			{
				res = result;
			}
			return res;
		}

		static string[] log__name = { "Walk", "Create", "Open", "Close", "Delete", "Rename", "Copy", "Remove", "Modify" };
		public static string FormatLogName(int value)
		{
			if(value < 0 || value >= log__name.Length)
				return "UNKNOWN";
			return log__name[value];
		}
		public static string FormatComponent(int value)
		{
			if(value < 0 || value >= component.Length)
				return "UNKNOWN";
			return component[value];
		}
		static string[] modes = new string[] { "NOT MONITORED", "MONITORED", "MONITORED WITHOUT MD5", "COMPLETELY MONITORED", "DELETED", "TRACKED", "TRACKED DELETED", "ABSENT" };
		public static string FormatMode(int value)
		{
			if(value < 0 || value >= modes.Length)
				return "UNKNOWN";
			return modes[value];
		}
        public static string FormatIpAddress(int value)
        {
            if (value == 0)
                return "(local)";

            return string.Format("{0}.{1}.{2}.{3}", value & 0xFF, (value >> 8) & 0xFF, (value >> 16) & 0xFF, (value >> 24) & 0xFF);
        }
		public static string FormatHex(byte[] value)
		{
			if( value == null )
				return string.Empty;
			if( value.Length == 0)
				return string.Empty;
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < value.Length; ++i)
				sb.Append( value[i].ToString("X2") );
			string value_str = sb.ToString();
			// Bytes are written with no separators, so {0x00, 0x00} gives "0000", which trims to
			// nothing and returns an empty string. {0x0A, 0x00} gives "0A00".
			if( value_str.Trim( '0' ) == string.Empty )
				return string.Empty;
			return sb.ToString();
		}
		public static string FormatBool(int value)
		{
			if(value == 0)
				return "Yes";
			return "No";
		}
		public static string FormatBool(bool value)
		{
			return value ? "Yes" : "No";
		}
	}
}
