/*
 * Compiles an XSLT stylesheet once and applies it to report XML with two fixed color parameters.
 * It also offers helpers that copy a stream to a file and compute an MD5 hex string. GenReport can
 * be called many times with the same compiled transform and arguments.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;

using System.IO;
using System.Security.Cryptography;

namespace LanneTra.Reports
{
	public class XSLTProcessor
	{
		XslCompiledTransform trans = new XslCompiledTransform();
		XsltArgumentList argsList = new XsltArgumentList();
		string headerBgColor;
		string bookmarkBgColor;

		public XSLTProcessor(Stream xsltstream)
		{
			// With a null resolver, external resources are not resolved while the stylesheet
			// loads.
			using (XmlReader rd = new XmlTextReader(xsltstream) { XmlResolver = null })
			{
				trans.Load(rd);
			}


			headerBgColor = "#326E69";
			bookmarkBgColor = "#53B2AA";
			// Parameters are added with an empty namespace URI, so the stylesheet reads them by
			// plain name.
			argsList.AddParam("headerBgColor", String.Empty, headerBgColor);
			argsList.AddParam("bookmarkBgColor", String.Empty, bookmarkBgColor);
		}

		public void GenReport(Stream instream, Stream outstream)
		{
			using( XmlReader rd = new XmlTextReader(instream) { XmlResolver = null })
			using (XmlTextWriter wr = new XmlTextWriter(outstream, Encoding.Unicode))
			{
				trans.Transform(rd, argsList, wr);
			}
		}


		public static void DumnStream(Stream stream, string filename)
		{
			// The stream is rewound before and after the copy, so it must be seekable, and it ends
			// at its start.
			stream.Seek(0, SeekOrigin.Begin);
			using (Stream outstream = File.Create(filename))
			{
				byte[] buffer = new byte[1024];
				int red = 0;
				do
				{
					red = stream.Read(buffer, 0, buffer.Length);
					// The last pass writes zero bytes, which ends the loop.
					outstream.Write(buffer, 0, red);
				} while (red > 0);
			}
			stream.Seek(0, SeekOrigin.Begin);
		}

		public static string CalcFileMD5(string filepath)
		{
			using (Stream stream = File.OpenRead(filepath))
			{
				return CalcMD5(stream);
			}
		}
		public static string CalcMD5(Stream stream)
		{
			MD5 md5 = new MD5CryptoServiceProvider();
			byte[] hash = md5.ComputeHash(stream);

			StringBuilder builder = new StringBuilder();

			foreach (byte digit in hash)
			{
				// "X2" gives two uppercase hex digits, so byte 10 becomes "0A" and a 16-byte hash
				// becomes 32 characters.
				builder.Append(digit.ToString("X2"));
			}

			return builder.ToString();
		}
	}
}
