using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using ViewersLib.Generic;
using ViewersLib.Controls.RtfModernCtl;
using ViewersLib.Generic.Utils;

namespace ViewersLib.Controls.DocCtl
{
	public class DocControl : ViewerBase
	{
		[DllImport("ConverterLib.dll")]
		private static extern IntPtr docConvertToRtf(IntPtr /* CsStreamWrapper* */stream, StringReceiverHandler receiver, IntPtr stopperPtr);
		
		protected bool isDisposed = false;
		protected ParsingStopperWrapper stopper = null; // Intantiated for every load up

		protected readonly Object loDisposeSync = new Object(); // It is stick to instance itself

		private ModernRichTextBox internalRtb;

		private IContainer components;

		#region Overriden Methods
		/// <summary>
		/// Returns immediately. Conversion runs on a worker thread, and completion or failure is
		/// raised later on the UI thread.
		/// </summary>
		public override void LoadFile(Stream input)
		{
			this.RaiseLoadFileStarted(this); // Raise LoadFileStarted event
			
			// Clearing the flag lets CreateStopper work again after a previous CloseFile.
			lock(loDisposeSync)
				this.isDisposed = false;
			
			this.parsingThread = new Thread(new ParameterizedThreadStart(ConvertThread));
			this.parsingThread.Start(input);
		}

		public override void CloseFile()
		{
			// The flag is set and the stopper signalled under one lock, so the worker cannot
			// create a fresh stopper or post results after this point.
			lock(loDisposeSync)
			{
				isDisposed = true;
				
				if(this.stopper != null)
					this.stopper.SetStopped(true);
			}

			this.WaitParsingThread();

			// The RTB is cleared only after the worker has been waited for.
			this.internalRtb.CloseFile();
		}

		/// <summary>
		/// Only signals the native parser to stop; it does not wait for the thread.
		/// </summary>
		public override void AbortReadingAsync()
		{
			lock(loDisposeSync)
			{
				if(this.stopper != null)
					this.stopper.SetStopped(true);
			}
		}
		#endregion


		public DocControl()
		{
			this.internalRtb = new ModernRichTextBox();

			InitializeComponent();

			this.SuspendLayout();

			this.Controls.Add(this.internalRtb);
			this.internalRtb.Dock = DockStyle.Fill;

			this.ResumeLayout();
		}

		/// <summary>
		/// Returns null once the control is closed, and the caller then skips conversion with a
		/// zero status.
		/// </summary>
		protected ParsingStopperWrapper CreateStopper()
		{
			lock(loDisposeSync)
			{
				if(this.isDisposed)
					return null;

				this.stopper = new ParsingStopperWrapper();
				return this.stopper;
			}
		}

        // That's very common function for DocConvert and DocxConvert
		protected virtual IntPtr CallNativeConvertFn(IntPtr nativeViewerStream, StringReceiverHandler receiveHandler)
		{
			ParsingStopperWrapper s = CreateStopper();

			if(s == null)
				return IntPtr.Zero;

			return DocControl.docConvertToRtf(nativeViewerStream, receiveHandler, s.Self);
		}


        private void ConvertThread(Object o)
		{
			try
			{
			    Stream r = (Stream) o;		
                
				using(CsStreamWrapper csStream = new CsStreamWrapper(r))
				using(AnsiStringReceiver rtbReceiver = new AnsiStringReceiver())
				{	
					ViewerLibException.Dispatch(CallNativeConvertFn(csStream.NativeViewerStream, rtbReceiver.ReceiveHandler));
					
					// String is null, if conversion was interrupted
					if(rtbReceiver.String != null)
					{ 
						lock(loDisposeSync)
						{
							// Results are posted inside the lock only while the control is open,
							// so nothing is queued after CloseFile.
							if(!this.isDisposed)
                                this.BeginInvoke(new EventHandler(ConvertThread_InvokeRes), new Object[] {rtbReceiver.String} );
						}
					}
				} // Dispose native stream
			}
			catch(Exception ex)
			{
				lock(loDisposeSync)
				{
					if(!this.isDisposed)
                        this.BeginInvoke(new EventHandler(ConvertThread_InvokeResFail), new Object[] {ex});
				}
			}
		}

		/// <summary>
		/// Actually pushes parsed data to RTB
		/// </summary>
		/// <remarks>This event handler is called from thread WHICH created the control</remarks>
		/// <param name="o">new text to be set to RTB</param>
		/// <param name="a">empty</param>
		private void ConvertThread_InvokeRes(Object o, EventArgs a)
		{
			// CloseFile can run between posting and dispatch, so the flag is checked again on the
			// UI thread.
			lock(loDisposeSync)
			{
				if(this.isDisposed)
					return;
			}

			this.internalRtb.Rtf = (String) o;
			this.RaiseLoadFileCompleted(this); // Raise LoadFileCompleted event
		}

		/// <summary>
		/// Pushes exception to upper levels
		/// </summary>
		/// <remarks>This event handler is called from thread WHICH created the control</remarks>
		/// <param name="o">exception to be pushed</param>
		/// <param name="a">empty</param>
		private void ConvertThread_InvokeResFail(Object o, EventArgs a)
		{
			lock(loDisposeSync)
			{
				if(this.isDisposed)
					return;
			}

			this.RaiseLoadFileError(this, (Exception) o);
		}

		protected override void Dispose( bool disposing )
		{
			// The worker is stopped and waited for before the stopper is destroyed.
			this.CloseFile();

			lock(loDisposeSync)
			{
				if(this.stopper != null)
				{
					this.stopper.Dispose();
					this.stopper = null;
				}
			}
            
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
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "WordControl";
			this.Size = new System.Drawing.Size(236, 195);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
