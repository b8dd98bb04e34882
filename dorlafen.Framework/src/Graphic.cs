/*
 * Integer size helpers that centre one size inside another, scale a size to fit inside another
 * while keeping its aspect ratio, and scale a size to a given height or width. Each throws
 * ArgumentException for an empty size. Size.IsEmpty is true only when both width and height are
 * zero.
 */
using System;
using System.Drawing;

namespace dorlafen.Framework
{
    public class Graphic
	{
		public static Point GetCenterLocation(Size sourceSize, Size targetSize)
		{
			if (sourceSize.IsEmpty)
				throw new ArgumentException("Size can't be empty", "sourceSize");
			if (targetSize.IsEmpty)
				throw new ArgumentException("Size can't be empty", "targetSize");

			Point pnt = new Point( 0, 0);
			// Each half uses integer division. Source 101x51 and target 20x10 give (50-10, 25-5) =
			// (40, 20). A target larger than the source gives negative offsets.
			pnt.X = sourceSize.Width / 2 - targetSize.Width / 2;
			pnt.Y = sourceSize.Height / 2 - targetSize.Height / 2;
			return pnt;
		}

		public static Size GetClipSize(Size sourceSize, Size targetSize)
		{
			if (sourceSize.IsEmpty)
				throw new ArgumentException("Size can't be empty", "sourceSize");
			if (targetSize.IsEmpty)
				throw new ArgumentException("Size can't be empty", "targetSize");

			Size resultSize = new Size(0, 0);

			double heightRatio = (double)sourceSize.Height / (double)targetSize.Height;
			double widthRatio = (double)sourceSize.Width / (double)targetSize.Width;

			// The smaller ratio makes both sides fit. Source 200x100 and target 50x50 give ratios
			// 2 and 4, so the result is 100x100. Results are truncated.
			double minRatio = Math.Min(heightRatio, widthRatio);

			resultSize.Height = (int)(targetSize.Height * minRatio);
			resultSize.Width = (int)(targetSize.Width * minRatio);

			return resultSize;
		}

		public static Size FitByHeight(Size targetSize, int length)
		{
			if (targetSize.IsEmpty)
				throw new ArgumentException("Size can't be empty", "targetSize");
			if (length == 0)
				throw new ArgumentException("length can't equal zero", "length");


			Size resultSize = new Size(0, 0);

			double ratio = (double)targetSize.Height / (double)targetSize.Width;

			resultSize.Height = length;
			// Target 40x20 with length 10 gives ratio 0.5 and width 20.
			resultSize.Width = (int)(resultSize.Height / ratio);

			return resultSize;
		}

		public static Size FitByWidth(Size targetSize, int length)
		{
			if (targetSize.IsEmpty)
				throw new ArgumentException("Size can't be empty", "targetSize");
			if (length == 0)
				throw new ArgumentException("length can't equal zero", "length");


			Size resultSize = new Size(0, 0);

			double ratio = (double)targetSize.Height / (double)targetSize.Width;

			resultSize.Width = length;
			// Target 40x20 with length 10 gives height 5.
			resultSize.Height = (int)(resultSize.Width * ratio);

			return resultSize;
		}
	}
}
