/*
 * Variant of the DocControl viewer that passes documents to docxConvertToRtf in the native
 * ConverterLib instead of the base converter. It inherits the base's background conversion thread,
 * stopper handling and RTF display, and changes only the native call that does the conversion.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ViewersLib.Generic;
using ViewersLib.Generic.Utils;

namespace ViewersLib.Controls.DocCtl
{
	public class DocxControl : DocControl
	{
		private IContainer components;

		[DllImport("ConverterLib.dll")]
		private static extern IntPtr docxConvertToRtf(IntPtr /* CsStreamWrapper* */ stream, StringReceiverHandler receiver, IntPtr stopperPtr);
		
		public DocxControl()
		{
			InitializeComponent();
		}
		
		protected override IntPtr CallNativeConvertFn(IntPtr nativeViewerStream, StringReceiverHandler receiveHandler)
		{
			ParsingStopperWrapper s = CreateStopper();

			// A null stopper means the control was closed before conversion began, so the native
			// call is skipped.
			if(s == null)
				return IntPtr.Zero;

			return DocxControl.docxConvertToRtf(nativeViewerStream, receiveHandler, s.Self);
		}

		/// <summary>
		/// Disposes only this class's own designer container, then lets the base close the file and
		/// release the stopper.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if(components != null)
					components.Dispose();

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
