/*
 * Hosts a native HTML window inside a viewer control. The constructor creates that window through
 * a native library, passing this module's instance and this control's handle as its parent, and
 * keeps the handles it returns. LoadFile decodes the whole stream to a string and hands it to the
 * native window, and CloseFile blanks it. The Resize handler keeps the native child window sized
 * to the client area, and Dispose closes it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;

namespace ViewersLib.Controls.HtmlCtl {
	public class HTMLControl : ViewersLib.Generic.ViewerBase {
		/// <summary>
		/// Создает экземпляр элемента управления.
		/// </summary>
		public HTMLControl () : this( null ) {
		}

		/// <summary>
		/// Reading Handle here forces the window handle to exist, so it can serve as the parent of
		/// the native window.
		/// </summary>
		public HTMLControl( Encoding encoding ) {
			InitializeComponent();
			this.encoding = encoding;

			Module m = Assembly.GetExecutingAssembly().GetModules()[0];

			// The native call returns the window object used by the HTML calls. It also fills
			// htmlWnd, the child window moved on resize, and parent, which is passed back when
			// closing.
			htmlWindow = CreateHTMLWindow( Marshal.GetHINSTANCE( m ), Handle, ref htmlWnd, ref parent );
		}

		[DllImport( "wxHTML" )]
		static extern IntPtr CreateHTMLWindow ( IntPtr instance, IntPtr parentWindow, ref IntPtr htmlWnd, ref IntPtr parent );

		[DllImport( "wxHTML" )]
		private static extern int CloseHTMLWindow ( IntPtr htmlWindow, IntPtr parent );

		[DllImport( "wxHTML" )]
		private static extern int HTMLWindow_SetHTML ( IntPtr htmlWindow, [MarshalAs( UnmanagedType.LPWStr )] string html );

		[DllImport( "user32.dll" )]
		private static extern int MoveWindow ( IntPtr handle, int x, int y, int width, int height, int repaint );

		public IntPtr HtmlWnd {
			get {
				return htmlWnd;
			}
		}

		public Encoding Encoding {
			get {
				return encoding;
			}
			set {
				encoding = value;
			}
		}


		/// <summary>
		/// Raises the started event, and raises completed only on success. On any failure,
		/// including a zero return from the native call, it raises the error event and rethrows, so
		/// completed is skipped.
		/// </summary>
		public override void LoadFile(Stream input)
		{
			RaiseLoadFileStarted(this);

			try
			{
				// read from stream
				string str;

				StreamReader sr = null;
				using (sr)
				{
					// With no encoding set, the reader detects a byte order mark and otherwise
					// falls back to UTF-8.
					if (encoding != null)
	                    sr = new StreamReader(input, encoding);
					else
						sr = new StreamReader(input, true /* detect BOM encoding */);

					str = sr.ReadToEnd();
				}
			
				if (HTMLWindow_SetHTML(htmlWindow, str) == 0)
					throw new Exception("Can't set html text to control.");
			}
			catch (Exception e)
			{
				RaiseLoadFileError(this, e);
				throw;
			}

            RaiseLoadFileCompleted(this);
		}

		public override void CloseFile()
		{
			HTMLWindow_SetHTML(htmlWindow, "");
		}

		private void HTMLControl_Resize(object sender, EventArgs e)
		{
			try
			{
				if (htmlWnd != IntPtr.Zero)
					MoveWindow(htmlWnd, 0, 0, ClientSize.Width, ClientSize.Height, 1);
			}
			catch (Exception)
			{
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Освободить все используемые ресурсы.
		/// </summary>
		/// <param name="disposing"> истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
		protected override void Dispose ( bool disposing ) {
			CloseHTMLWindow( htmlWindow, parent );
			if ( disposing && (components != null) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Требуемый метод для поддержки конструктора — не изменяйте 
		/// содержимое этого метода с помощью редактора кода.
		/// </summary>
		private void InitializeComponent () {
			this.SuspendLayout();

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "HTMLControl";
			this.Resize += new System.EventHandler(this.HTMLControl_Resize);
			this.ResumeLayout(false); 
		}
		#endregion

		#region Variables
		private IntPtr htmlWindow = IntPtr.Zero;
		private IntPtr htmlWnd = IntPtr.Zero;
		private IntPtr parent = IntPtr.Zero;
		private Encoding encoding = null;
		#endregion

		private System.ComponentModel.IContainer components;
	}
}
