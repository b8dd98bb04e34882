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
	}
}
