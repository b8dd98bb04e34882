using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using ViewersLib.Generic;
using ViewersLib.Generic.Utils;

namespace ViewersLib.ExifLib
{
	/// <summary>
	/// Reads the EXIF tags of an image stream, through the property items System.Drawing decodes,
	/// into a PropertyBag. Only the tags named in the table below are taken.
	/// </summary>
	public class ExifReader
	{
		/// <summary>
		/// Tag id -> { category, name }.
		/// </summary>
		private static readonly Dictionary<int, string[]> tags = new Dictionary<int, string[]>
		{
			{ 0x010E, new string[] { "Image", "Image Description" } },
			{ 0x010F, new string[] { "Image", "Make" } },
			{ 0x0110, new string[] { "Image", "Model" } },
			{ 0x0112, new string[] { "Image", "Orientation" } },
			{ 0x011A, new string[] { "Image", "X Resolution" } },
			{ 0x011B, new string[] { "Image", "Y Resolution" } },
			{ 0x0128, new string[] { "Image", "Resolution Unit" } },
			{ 0x0131, new string[] { "Image", "Software" } },
			{ 0x0132, new string[] { "Image", "Date Time" } },
			{ 0x013B, new string[] { "Image", "Artist" } },
			{ 0x8298, new string[] { "Image", "Copyright" } },
			{ 0x829A, new string[] { "Photo", "Exposure Time" } },
			{ 0x829D, new string[] { "Photo", "F Number" } },
			{ 0x8822, new string[] { "Photo", "Exposure Program" } },
			{ 0x8827, new string[] { "Photo", "ISO Speed" } },
			{ 0x9003, new string[] { "Photo", "Date Time Original" } },
			{ 0x9004, new string[] { "Photo", "Date Time Digitized" } },
			{ 0x9204, new string[] { "Photo", "Exposure Bias" } },
			{ 0x9205, new string[] { "Photo", "Max Aperture" } },
			{ 0x9207, new string[] { "Photo", "Metering Mode" } },
			{ 0x9209, new string[] { "Photo", "Flash" } },
			{ 0x920A, new string[] { "Photo", "Focal Length" } },
			{ 0xA002, new string[] { "Photo", "Pixel X Dimension" } },
			{ 0xA003, new string[] { "Photo", "Pixel Y Dimension" } },
			{ 0xA403, new string[] { "Photo", "White Balance" } },
			{ 0x0001, new string[] { "GPS", "Latitude Ref" } },
			{ 0x0002, new string[] { "GPS", "Latitude" } },
			{ 0x0003, new string[] { "GPS", "Longitude Ref" } },
			{ 0x0004, new string[] { "GPS", "Longitude" } },
			{ 0x0006, new string[] { "GPS", "Altitude" } },
		};

		private PropertyBag propertyBag = null;

		/// <summary>
		/// Reads the tags at once, from the start of input. The stream is left open.
		/// </summary>
		public ExifReader(Stream input, IGuiManager guiManager)
		{
			input.Position = 0;

			using (Image image = Image.FromStream(input, false, false))
			{
				foreach (PropertyItem item in image.PropertyItems)
				{
					string[] tag;
					if (!tags.TryGetValue(item.Id, out tag))
						continue;

					if (propertyBag == null)
						propertyBag = new PropertyBag();

					propertyBag.Properties.Add(new PropertySpec(tag[1], tag[0], FormatValue(item)));
				}
			}
		}

		/// <summary>
		/// Null when the image has none of the tags.
		/// </summary>
		public PropertyBag GetPropertyBag()
		{
			return propertyBag;
		}

		/// <summary>
		/// Text of a tag value by its EXIF type: ASCII as text, numbers separated by ", ",
		/// rationals as "n/d" (or n when d is 1), anything else as hex bytes.
		/// </summary>
		private static string FormatValue(PropertyItem item)
		{
			byte[] v = item.Value;
			StringBuilder sb = new StringBuilder();

			switch (item.Type)
			{
				case 2: // ASCII
					return Encoding.ASCII.GetString(v).TrimEnd('\0');
				case 3: // SHORT
					for (int i = 0; i + 2 <= v.Length; i += 2)
						Append(sb, BitConverter.ToUInt16(v, i).ToString());
					break;
				case 4: // LONG
					for (int i = 0; i + 4 <= v.Length; i += 4)
						Append(sb, BitConverter.ToUInt32(v, i).ToString());
					break;
				case 9: // SLONG
					for (int i = 0; i + 4 <= v.Length; i += 4)
						Append(sb, BitConverter.ToInt32(v, i).ToString());
					break;
				case 5: // RATIONAL
					for (int i = 0; i + 8 <= v.Length; i += 8)
						Append(sb, Rational(BitConverter.ToUInt32(v, i), BitConverter.ToUInt32(v, i + 4)));
					break;
				case 10: // SRATIONAL
					for (int i = 0; i + 8 <= v.Length; i += 8)
						Append(sb, Rational(BitConverter.ToInt32(v, i), BitConverter.ToInt32(v, i + 4)));
					break;
				default:
					return BitConverter.ToString(v);
			}

			return sb.ToString();
		}

		private static string Rational(long numerator, long denominator)
		{
			return denominator == 1 ? numerator.ToString() : numerator + "/" + denominator;
		}

		private static void Append(StringBuilder sb, string s)
		{
			if (sb.Length > 0)
				sb.Append(", ");
			sb.Append(s);
		}
	}
}
