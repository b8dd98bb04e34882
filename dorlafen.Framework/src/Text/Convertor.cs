/*
 * Static helpers for numbers, hex strings, MD5 hashes and int arrays. ArrayToString and
 * StringToArray are inverse lowercase hex encodings, StringToMD5 builds on StringToArray with a
 * 16-byte check, and GetMD5 hashes text.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace dorlafen.Framework.Text
{
    public class Convertor
    {
        public static int ToInt32(string value)
        {
            // Only the empty string maps to 0 here; other non-numeric text makes Convert throw
            // FormatException.
            if (value == "")
            {
                return 0;
            }

            return Convert.ToInt32(value);
        }

        public static long ToInt64(string value)
        {
            if (value == "")
            {
                return 0;
            }

            return Convert.ToInt64(value);
        }

        public static string ArrayToString(byte[] array)
        {
            if (array == null)
            {
                return "";
            }

            string res = "";
            foreach (byte b in array)
            {
                // "{0:x}" gives lowercase hex without padding, so the loop adds one '0' for single
                // digits; for example, {0x0A, 0xFF} becomes "0aff".
                string s = string.Format("{0:x}", b);
                for (int i = 0; i < 2 - s.Length; i++)
                {
                    res += '0';
                }

                res += s;
            }

            return res;
        }

        public static byte[] StringToArray(string md5_str)
        {
            if (md5_str == null || md5_str == "")
            {
                return null;
            }

            // Odd lengths get a trailing '0', so "abc" decodes as {0xAB, 0xC0}; invalid hex digits
            // make Convert.ToByte throw.
            if (md5_str.Length%2 != 0)
            {
                md5_str += "0";
            }

            byte[] res = new byte[md5_str.Length >> 1];
            for (int i = 0; i < md5_str.Length; i += 2)
            {
                string s = md5_str.Substring(i, 2);
                res[i >> 1] = Convert.ToByte(s, 16);
            }

            return res;
        }

        public static string EmptyHash = "00000000000000000000000000000000";

        public static bool ContainString(string[] list, string str)
        {
            for (int i = 0; i < list.Length; i++)
            {
                string s = list[i];
                // String == compares ordinally and is case-sensitive.
                if (s == str)
                {
                    return true;
                }
            }

            return false;
        }

        public static byte[] GetMD5(string str)
        {
            var md5 = new MD5CryptoServiceProvider();
            var res = new byte[0];
            // The empty string decodes from Base64 to zero bytes. Any other text is hashed as its
            // UTF-16 little-endian bytes, so the same text hashed as UTF-8 elsewhere gives a
            // different result.
            if (str.Length == 0)
            {
                res = md5.ComputeHash(Convert.FromBase64String(str));
            }
            else res = md5.ComputeHash(Encoding.Unicode.GetBytes(str));
            return res;
        }

        public static byte[] StringToMD5(string md5_str)
        {
            var res = StringToArray(md5_str);
            // A valid input has 32 hex digits, or 31 before padding.
            if (res.Length != 16)
            {
                throw new Exception("Bad Length MD5");
            }

            return res;
        }

        /*------------------------------------------------------
        * ReadSQLString
        * Read a length-prefixed string.
        * -----------------------------------------------------
        * Input
        *    reader : System.IO.BinaryReader
        * Output
        *    System.String : the string that was read from the reader
        * -----------------------------------------------------*/

        public static string ReadSQLString(BinaryReader reader)
        {
            //-- The first 4 bytes is the number of characters...
            var num_chars = reader.ReadInt32();
            //-- ...followed by num_chars characters
            return new string(reader.ReadChars(num_chars));
        }

        /// <summary>
        /// Returns, in v1 order, the values of v1 that are absent from v2, boxed in an ArrayList.
        /// Duplicates in v1 are kept, so {1, 1, 2} minus {2} gives [1, 1]. Each element scans all
        /// of v2.
        /// </summary>
        public static ArrayList DifVectors(int[] v1, int[] v2)
        {
            var res = new ArrayList();
            for (var i = 0; i < v1.Length; i++)
            {
                var j = 0;

                for (; j < v2.Length; j++)
                {
                    if (v1[i] == v2[j])
                    {
                        break;
                    }
                }

                if (j == v2.Length) res.Add(v1[i]);
            }

            return res;
        }
    }
}
