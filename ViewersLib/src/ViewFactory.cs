using System;
using ViewersLib.Generic;
using ViewersLib.Controls.DocCtl;
using ViewersLib.Controls.HtmlCtl;
using ViewersLib.Controls.ImageCtl;
using ViewersLib.Controls.RtfModernCtl;

namespace ViewersLib
{
	/// <summary>
	/// Makes the viewer control for a ViewerType.
	/// </summary>
	public class ViewFactory
	{
		/// <summary>
		/// Returns a new viewer, or null for None or a type no viewer shows. Text goes to the HTML
		/// viewer, the only one that takes an encoding.
		/// </summary>
		public static IViewer CreateView(ViewerType viewType)
		{
			switch (viewType)
			{
				case ViewerType.Txt:
				case ViewerType.Html:
					return new HTMLControl();
				case ViewerType.Rtf:
					return new ModernRichTextBox();
				case ViewerType.Doc:
					return new DocControl();
				case ViewerType.Docx:
					return new DocxControl();
				case ViewerType.Image:
					return new ImageViewControl();
				default:
					return null;
			}
		}

		/// <summary>
		/// Returns the viewer for a detected type id: the text ids the text viewer knows (ASCII, local
		/// ASCII, UTF-7/8/16/32 and XML in UTF-16LE) give the text viewer; RTF (4) and pictures (9),
		/// which the project names no id for, take the engine stand-in's ids. Any other id gives None.
		/// </summary>
		public static ViewerType GetDetectedViewerType(int detectedType)
		{
			switch (detectedType)
			{
				case 90000000:
				case 90000001:
				case 90000002:
				case 90000003:
				case 90000004:
				case 90000008:
				case 90000009:
				case 90000010:
				case 1458:
					return ViewerType.Txt;
				case 4:
					return ViewerType.Rtf;
				case 9:
					return ViewerType.Image;
				default:
					return ViewerType.None;
			}
		}
	}
}
