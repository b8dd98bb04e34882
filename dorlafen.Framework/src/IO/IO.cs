/*
 * Binary helpers for length-prefixed strings and plain values. Writer emits a 4-byte count of the
 * encoded bytes, then the bytes themselves, as UTF-16 little-endian or ASCII. An empty string
 * writes only the zero count. Reader reads that framing back, and also reads primitive values, raw
 * byte blocks as hex, and dates stored as doubles.
 */
using System;
using System.Text;
using System.IO;

namespace dorlafen.Framework.IO
{
	public class Writer
	{
		public static void WriteWString(BinaryWriter writer, string text)
		{
			byte[] bytes = Encoding.Unicode.GetBytes(text);
			writer.Write(bytes.Length);
			if(bytes.Length != 0)
				writer.Write(bytes);
		}

		public static void WriteString(BinaryWriter writer, string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			writer.Write(bytes.Length);
			if(bytes.Length != 0)
				writer.Write(bytes);
		}
	}

	public class Reader
	{
		public static byte ReadInt8(BinaryReader reader)
		{
			return reader.ReadByte();
		}

		public static short ReadInt16(BinaryReader reader)
		{
			return reader.ReadInt16();
		}

		public static int ReadInt32(BinaryReader reader)
		{
			return reader.ReadInt32();
		}

		public static long ReadInt64(BinaryReader reader)
		{
			return reader.ReadInt64();
		}

		/// <summary>
		/// The prefix here is a character count, decoded with the BinaryReader's own encoding.
		/// ReadString and RPCReadWString work the same way. ReadAString and ReadWString instead
		/// treat their prefix as a byte count.
		/// </summary>
		public static string RPCReadString(BinaryReader reader)
		{
			int length = reader.ReadInt32();
			return new string(reader.ReadChars(length));
		}

		public static string RPCReadWString(BinaryReader reader)
		{
			int length = reader.ReadInt32();
			return new string(reader.ReadChars(length));
		}

		public static string ReadString(BinaryReader reader)
		{
			int length = reader.ReadInt32();
			return new string(reader.ReadChars(length));
		}
		public static string ReadAString(BinaryReader reader)
		{
			int length = reader.ReadInt32();
			if(length == 0)
				return string.Empty;
			return Encoding.ASCII.GetString(reader.ReadBytes(length));
		}

		public static string ReadWString(BinaryReader reader)
		{
			int length = reader.ReadInt32();
			if(length == 0)
				return string.Empty;
			return Encoding.Unicode.GetString(reader.ReadBytes(length));
		}
		/// <summary>
		/// The byte count includes a two-byte terminator, which is read but dropped: length 6
		/// yields two characters. A length of 2 or less returns an empty string without reading
		/// those bytes.
		/// </summary>
		public static string ReadWString(BinaryReader reader, bool endl)
		{
			int length = reader.ReadInt32();
			if(length <= 2)
				return string.Empty;
			byte[] bytes = reader.ReadBytes(length);
			return Encoding.Unicode.GetString(bytes, 0, length - 2);
		}

		public static DateTime ReadDateTime(BinaryReader reader)
		{
			return DateTimeConvertor.ToDateTime(reader.ReadDouble());
		}

		public static byte[] ReadBinary(BinaryReader reader)
		{
			int length = reader.ReadInt32();
			return reader.ReadBytes(length);
		}
		public static string ReadRaw(BinaryReader reader)
		{
			int length = reader.ReadInt32();
			if(length == 0)
				return string.Empty;
			byte[] raw = reader.ReadBytes(length);
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < length; ++i)
				sb.Append( raw[i].ToString("x2") );
			return sb.ToString();
		}

		public static float ReadSingle(BinaryReader reader)
		{
			return reader.ReadSingle();
		}

		public static double ReadDouble(BinaryReader reader)
		{
			return reader.ReadDouble();
		}
	}
}
