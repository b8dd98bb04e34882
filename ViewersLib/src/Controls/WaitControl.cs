/*
 * Status strip that shows either fixed text or a pulsing wait text. StartWait starts a background
 * thread that ramps a blend factor up and down and, through Invoke on the UI thread, sets the
 * label color between background and foreground. StopWait aborts and joins that thread and
 * restores the foreground color. ShowStatus and Dispose stop the thread first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace ViewersLib.Controls {
	public partial class WaitControl : UserControl, IDisposable {

		public string WaitText {
			get { return waitText; }
			set { waitText = value; }
		}

		public WaitControl () {
			InitializeComponent();
			colFg = labWait.ForeColor;
			colBg = labWait.BackColor;
		}

		public void Dispose_ () {
			StopWait();
		}

		private delegate void SetColorDelegate ( Color c );

		private Color GetColor ( byte alpha ) {
			ColorFloat fg = new ColorFloat(colFg);
			ColorFloat bg = new ColorFloat(colBg);
			ColorFloat newCol = default(ColorFloat);

			newCol.A = alpha / 255.0f;
			// Linear blend: alpha 0 yields the background and 255 the foreground. For example,
			// black on white at alpha 128 gives about 127 per channel.
			newCol.R = newCol.A * fg.R + ( 1.0f - newCol.A ) * bg.R;
			newCol.G = newCol.A * fg.G + ( 1.0f - newCol.A ) * bg.G;
			newCol.B = newCol.A * fg.B + ( 1.0f - newCol.A ) * bg.B;

			return Color.FromArgb( (int)newCol.R, (int)newCol.G, (int)newCol.B );
		}

		public void ShowStatus ( string status ) {
			StopWait();
			labWait.Text = status;
			Refresh();
		}

		public void StartWait () {
			StopWait();

			labWait.Text = waitText;
			waitThread = new Thread( Wait );
			waitThread.Start();
		}
		public void StopWait () {
			if ( waitThread != null && waitThread.IsAlive ) {
				waitThread.Abort();
				waitThread.Join();
				labWait.ForeColor = colFg;
				waitThread = null;
			}
		}

		private void Wait ( object arg ) {
			Color o = colFg;

			// Alpha climbs by 1 up to 255 and then falls back to 0, one step per 5 ms sleep, so a
			// full pulse takes at least about 2.5 s.
			int state = 1;
			byte alpha = 0;
			SetColorDelegate di = new SetColorDelegate( Inv_SetColor );

			try {
				while ( true ) {
					switch ( state ) {
						case 1:
							if ( ++alpha == 255 )
								state = 2;
							break;
						case 2:
							if ( --alpha == 0 )
								state = 1;
							break;
					}

					o = GetColor( alpha );

					if ( IsHandleCreated )
						Invoke( di, new object[] { o } );

					Thread.Sleep( 5 );
				}

			}
			catch ( Exception ) {
			}
		}

		private void Inv_SetColor ( Color c ) {
			// Drops color updates that arrive when no wait thread is running.
			if ( waitThread != null && waitThread.IsAlive )
				labWait.ForeColor = c;
		}

		#region Variables
		private struct ColorFloat {
			public ColorFloat ( Color src ) {
				R = src.R;
				G = src.G;
				B = src.B;
				A = src.A;
			}

			public float R, G, B, A;
		}

		private Color colFg, colBg;
		private Thread waitThread;

		private object lockObj1 = new object();
		private object lockObj2 = new object();

		private string waitText = "Please wait";
		#endregion
	}
}
