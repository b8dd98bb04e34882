/*
 * Read-only rich text viewer built around a nested RichTextBox subclass. The inner box uses the
 * RICHEDIT50W window class when msftedit.dll can be loaded and the default class otherwise. It has
 * its own context menu for copying text or RTF source, with clipboard errors reported through the
 * owning viewer's load-error event. LoadFile reads a whole stream as text into the Rtf property,
 * and CloseFile clears it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ViewersLib.Generic;

namespace ViewersLib.Controls.RtfModernCtl
{
	public class ModernRichTextBox : ViewerBase
	{
		private ModRichTextBox rtb;

		class ModRichTextBox : RichTextBox
		{
			private  ViewerBase viewerBase;

			private MenuItem miCopy;
			private MenuItem miCopyRTFSource;

			[DllImport("kernel32.dll")]
			static extern IntPtr LoadLibrary(string lpFileName);
		
			protected override CreateParams CreateParams
			{
				get 
				{
					CreateParams createParams = base.CreateParams;
				
					IntPtr h = LoadLibrary("msftedit.dll");
					if( h != IntPtr.Zero )
					{
						createParams.ClassName = "RICHEDIT50W";
					}

					return createParams;
				}
			}

			public ModRichTextBox(ViewerBase viewerBase)
			{
				this.viewerBase = viewerBase;

				this.miCopy = new MenuItem("Copy", new EventHandler(this.ContextMenu_Copy));
				this.miCopyRTFSource = new MenuItem("Copy RTF Source", new EventHandler(this.ContextMenu_CopyRTF));
				MenuItem miSep    = new MenuItem("-");
				MenuItem miSelAll = new MenuItem("Select All", new EventHandler(this.ContextMenu_SelectAll));

				ContextMenu cm = new ContextMenu(new MenuItem[] {miCopy, miCopyRTFSource, miSep, miSelAll});
				cm.Popup += new EventHandler(this.cm_Popup);
				this.ContextMenu = cm;

				// Keeps the selection highlighted when the box loses focus, for example while its
				// context menu is open.
				this.HideSelection = false;
			}

			private void cm_Popup(object sender, EventArgs e)
			{
				// Copy is disabled when nothing is selected.
				this.miCopy.Enabled = !(this.SelectedText == String.Empty);
			}

			private void ContextMenu_Copy(object sender, EventArgs a)
			{
				this.TrySetClipboardText(this.SelectedText);
			}

			private void ContextMenu_CopyRTF(object sender, EventArgs a)
			{
				try
				{
					string str = this.Rtf;
					// Null or empty RTF is not copied; SetDataObject keeps the data after the
					// application exits and retries 3 times, 100 ms apart, if the clipboard is
					// busy.
					if (str != null && str != String.Empty)
						Clipboard.SetDataObject(str, true, 3, 100);
				}
				catch (Exception ex)
				{
					viewerBase.OnRaiseLoadFileError(ex);
				}
			}

			private void ContextMenu_SelectAll(object sender, EventArgs a)
			{
				this.SelectAll();
			}

			private void TrySetClipboardText(string s)
			{
				try
				{
					if (s != null && s != String.Empty)
						Clipboard.SetDataObject(s, true, 3, 100);
				}
				catch (Exception ex)
				{
					viewerBase.OnRaiseLoadFileError(ex);
				}
			}
		}

		public ModernRichTextBox()
		{
			this.rtb = new ModRichTextBox(this);
			this.rtb.CreateControl();
		
			this.SuspendLayout();

			this.Controls.Add(this.rtb);
			this.rtb.Dock = DockStyle.Fill;

			this.ResumeLayout();

			// A read-only RichTextBox normally shows a grayed background, so the window color is
			// set after ReadOnly.
			this.rtb.ReadOnly = true;
			this.rtb.BackColor = System.Drawing.SystemColors.Window;
		}

		public string Rtf
		{
			get { return this.rtb.Rtf;}
			set { this.rtb.Rtf = value;}
		}

		#region Overriden
		/// <summary>Loads "guaranteed" RTF stream into RichEdit control</summary>
        public override void LoadFile(Stream input)
		{
			this.RaiseLoadFileStarted(this);
			try
			{
				string strRtf;;
	
				// The encoding is taken from a byte-order mark when one is present, and the whole
				// stream is read before the text is assigned.
				using (StreamReader sr = new StreamReader(input, true))
				{
					strRtf = sr.ReadToEnd();	
				}

				this.Rtf = strRtf;	
				this.rtb.Visible = true;
			}
			catch (Exception ex)
			{
				// Errors are raised through LoadFileError and rethrown, so LoadFileCompleted
				// follows only a successful load.
				this.RaiseLoadFileError(this, ex);
				throw;
			}

			this.RaiseLoadFileCompleted(this);
		}

		/// <summary>Clears RTB control</summary>
		public override void CloseFile()
		{
			this.rtb.Clear();
			// IMPORTANT - garbage collect all the memory
			// that is not used anymore or RichEdit control will
			// fail when loading new document
			GC.Collect();
		}
		#endregion
    }
}
