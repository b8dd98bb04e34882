/*
 * Image viewer control with a toolbar for zoom, rotation and an EXIF toggle, a scrolling panel
 * holding an ImageViewer with a fit-mode context menu, and an ExifControl docked on the right.
 * LoadFile decodes the stream into a StreamedImage, which keeps the image and its source stream
 * together until both are disposed, then can read EXIF data from the same stream and set up the
 * panel through ProcessExif. The panel opens and closes through a timer-driven width animation
 * held in an ExifControlEffectContext. Several EXIF settings are static, so every instance shares
 * the panel's enabled state, toggle state and remembered width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using ViewersLib.Generic;
using ViewersLib.Generic.Utils;
using ViewersLib.Controls;
using ViewersLib.ExifLib;

namespace ViewersLib.Controls.ImageCtl
{
	/// <summary>
	/// The control can be used to manipulate with in memory image
	/// </summary>
	public class ImageViewControl : ViewerBase
	{
		private IContainer components;

		private PropertyBag exifPropertiesBag;
		/// <summary>
		/// Per-click zoom factors that nearly cancel: zooming in then out leaves 1.5 × 0.666 =
		/// 0.999 of the previous zoom.
		/// </summary>
		private const float ZoomInMult  = 1.5f;
		private const float ZoomOutMult = 0.666f;

		private ImageViewer  pictureBox = new ImageViewer();
		private Panel picturePanel      = new Panel();

		private ToolStrip toolStripImageActions = new ToolStrip();

		private ToolStripButton btnZoomIn  ;
		private ToolStripButton btnZoomOut ;
		private ToolStripButton btnRotateCW;
		private ToolStripButton btnRotateCCW;

		private ToolStripButton btnExifInfo;

		private ContextMenuStrip contextMenu = new ContextMenuStrip();

		private ToolStripMenuItem menuItemActualSize;
		private ToolStripMenuItem menuItemFitSize;
		private ToolStripMenuItem menuItemFitWidth;
		private ToolStripMenuItem menuItemFitHeight;

		/// <summary>
		/// Streams of this length or longer are wrapped in a BufferedStream before decoding;
		/// shorter ones are decoded directly.
		/// </summary>
		private const uint MaxUnbufferedStream = 10 * 1024 * 1024; // 10 Mb

		private StreamedImage image;
		private IGuiManager guiManager;

		/// <summary>
		/// Shared by all instances: allowExifGui gates the EXIF button and panel,
		/// allowExifProcessing gates reading EXIF at all, and the next two remember the panel width
		/// and toggle across loads and controls.
		/// </summary>
		private static bool allowExifGui        = false;
		private static bool allowExifProcessing = true;

		private static int oldExifControlWidth = 0;
		private static bool  exifButtonOn      = false;
		private        bool isExifPresent      = false;

		private ExifControl exifControl;

		private Timer timerExifEffect;

		/// <summary>
		/// Linear interpolation state for the panel width animation. Because this is a mutable
		/// struct, Step must be called on the exifCtlContext field itself; a call on a copy would
		/// leave the field's step and value unchanged.
		/// </summary>
		private struct ExifControlEffectContext
		{
			public ExifControlEffectContext(int initialVal, int finalVal, int effectSteps)
			{
				this.initialVal = initialVal;
				this.finalVal   = finalVal;
				this.effectSteps= effectSteps;

				this.curStep    = 0;
				this.curVal     = 0;
				this.stepDelta  = 0; // be default

				// With zero steps stepDelta stays 0 and Step always returns false, so such an
				// animation stops on its first tick.
				if (effectSteps != 0)
					this.stepDelta = (finalVal - initialVal) / ((double) effectSteps);
			}

			public int Current { get { return this.curVal; } }

			public bool Step(EffectDirection dir)
			{
				int nextStep = curStep;

				if (dir == EffectDirection.Forward)
					nextStep += 1;
				else
					nextStep -= 1;

				// Advances one step and recomputes the value, never leaving 0..effectSteps.
				// Example: 0 to 95 in 10 steps gives stepDelta 9.5; step 1 yields (int)9.5 = 9,
				// step 10 yields exactly 95, and the next call returns false.
				if (this.effectSteps > 0 && nextStep >= 0 && nextStep <= effectSteps)
				{
					curStep    = nextStep;
					curVal     = initialVal + (int) (stepDelta*curStep); // No need to round it
                    return true;
				}

				return false;
			}

			public int initialVal;
			public int finalVal;
			public int effectSteps;

			private double stepDelta;
			private int curStep;

			private int curVal;
		}
				
		private enum EffectDirection
		{
			Forward,
			Backward
		}

		private ExifControlEffectContext exifCtlContext;

		/// <summary>
		/// Immutable
		/// </summary>
		public class StreamedImage : IDisposable
		{
			/// <summary>
			/// The image is decoded at once; the stream is kept with it and closed only in Dispose,
			/// since an image made by Image.FromStream needs its stream open for the image's
			/// lifetime.
			/// </summary>
			public StreamedImage(Stream stream)
			{
				this.stream_ = stream;
				this.image_  = Image.FromStream(stream_);
			}

			public Image Image  { get { return this.image_; } }
			public Stream Stream{ get { return this.stream_;} }

			#region IDisposable Members

			/// <summary>
			/// Disposes the image before closing the stream it came from; nulling both makes a
			/// second call do nothing.
			/// </summary>
			public void Dispose()
			{
				if (this.image_ != null)
				{
					this.image_.Dispose();
					this.image_ = null;
				}

				if (this.stream_ != null)
				{
					this.stream_.Close();
					this.stream_ = null;
				}
			}

			#endregion

			private Image image_;
			private Stream stream_;
		}
		
		/// <summary>
		/// Creates Instance of the ViewerControl class with default IGuiManager object
		/// <see cref="ViewersLib.Generic.IGuiManager"/> interface for more information
		/// </summary>
		public ImageViewControl() : this(new DefaultGuiManager())
		{}


		/// <summary>
		/// Creates Instance of the ViewerControl class
		/// </summary>
		/// <param name="guiManager"><see cref="ViewersLib.Generic.IGuiManager"/> interface for more information</param>
		public ImageViewControl(IGuiManager guiManager)
		{
			this.guiManager = guiManager;

			InitializeComponent();

			this.exifControl = new ExifControl();

			this.btnZoomIn = new ToolStripButton();
			this.btnZoomIn.Image = this.guiManager.GetImage("zoomin");
			this.btnZoomIn.Click += new System.EventHandler(this.ZoomIn_Click);

			this.btnZoomOut= new ToolStripButton();
			this.btnZoomOut.Image = this.guiManager.GetImage("zoomout");
			this.btnZoomOut.Click += new System.EventHandler(this.ZoomOut_Click);

			this.btnRotateCW = new ToolStripButton();
			this.btnRotateCW.Image = this.guiManager.GetImage("rotatecw");
			this.btnRotateCW.Click += new System.EventHandler(this.RotateCW_Click);

			this.btnRotateCCW = new ToolStripButton();
			this.btnRotateCCW.Image = this.guiManager.GetImage("rotateccw");
			this.btnRotateCCW.Click += new System.EventHandler(this.RotateCCW_Click);

			this.btnExifInfo = new ToolStripButton("EXIF");
			this.btnExifInfo.CheckOnClick = true;
			this.btnExifInfo.Click += new EventHandler(btnExifInfo_Click);
			// Hidden unless the static allowExifGui is set; ProcessExif decides visibility again
			// for each loaded image.
			this.btnExifInfo.Visible = allowExifGui;

			this.toolStripImageActions.Items.AddRange(new ToolStripButton[] {
				this.btnZoomIn, this.btnZoomOut,
				this.btnRotateCW, this.btnRotateCCW,
				this.btnExifInfo,
			});

			this.pictureBox.BorderStyle = BorderStyle.FixedSingle;

			this.menuItemActualSize = new ToolStripMenuItem(this.guiManager.GetString("ImageViewControl.menuItemActualSize"));
			this.menuItemActualSize.Click += new EventHandler(this.ToActualSize_Click);

			this.menuItemFitSize = new ToolStripMenuItem(this.guiManager.GetString("ImageViewControl.menuItemFitSize"));
			this.menuItemFitSize.Click += new EventHandler(this.FitSize_Click);

			this.menuItemFitWidth = new ToolStripMenuItem(this.guiManager.GetString("ImageViewControl.menuItemFitWidth"));
			this.menuItemFitWidth.Click += new EventHandler(this.FitWidth_Click);

			this.menuItemFitHeight = new ToolStripMenuItem(this.guiManager.GetString("ImageViewControl.menuItemFitHeignt"));
			this.menuItemFitHeight.Click += new EventHandler(this.FitHeight_Click);

			// Actual size is the initial fit mode; the four items act as one choice, kept
			// exclusive by UncheckMenuItems.
			this.menuItemActualSize.Checked = true;			

			this.contextMenu.Items.AddRange(new ToolStripItem[] {
				this.menuItemActualSize, this.menuItemFitSize, this.menuItemFitWidth, this.menuItemFitHeight});

			this.pictureBox.ContextMenuStrip = this.contextMenu;

			this.pictureBox.Location = new Point(0, 0);
			this.pictureBox.Dock = DockStyle.Fill;

			this.picturePanel.Controls.Add(this.pictureBox);

			this.exifControl.Visible = false;
            
			SuspendLayout();

			AutoScroll = false;
			this.picturePanel.AutoScroll = true;

			// Anything added earlier is removed so the toolbar, the scrolling picture panel and
			// the EXIF panel are the only children.
			Controls.Clear();
			Controls.Add(this.toolStripImageActions);
			Controls.Add(this.picturePanel);
			this.Controls.Add(this.exifControl);

			ResumeLayout();

			this.exifControl.Dock = DockStyle.Right;
            
			this.timerExifEffect = new Timer();
			this.timerExifEffect.Tick += new EventHandler(timerExifEffect_Tick);
		
		}


		#region overriden methods
		/// <summary>
		/// Parent must be set, because its size decides whether a large image is switched to
		/// fit-all. The old image stays on screen until the new one is built, and the finally block
		/// swaps them. Any exception raises LoadFileError and is rethrown, so LoadFileCompleted is
		/// raised only on success.
		/// </summary>
		public override void LoadFile(Stream input)
		{
			bool disposeOldImage = true;
			StreamedImage oldImage = image;

			RaiseLoadFileStarted(this); // Raise LoadFileStarted event
			try
			{
				// IMPORTANT: if system memory is running out
				// exception will be thrown here and image leaves
				// unchanged
				if (input.Length < MaxUnbufferedStream)
				{
					this.image = new StreamedImage(input);
				}
				else
				{
					this.image = new StreamedImage(new BufferedStream(input));
				}

				if (image.Image.Width > Parent.Width || image.Image.Height > Parent.Height)
				{
					FitSize_Click(null, null);
				}


				// EXIF is read from the same input stream after decoding; a null bag raises no
				// properties event.
				if (allowExifProcessing)
				{
					ExifReader exif = new ExifReader(input, this.guiManager);

					this.exifPropertiesBag = exif.GetPropertyBag();
					ProcessExif();

					if (this.exifPropertiesBag != null)
						RaiseLoadFileProperties(this, this.exifPropertiesBag, "EXIF");
				}				
			}
			catch (Exception ex)
			{
				RaiseLoadFileError(this, ex);
				throw;
			}
			finally
			{
				// Runs on success and failure alike. If the constructor threw, image is still the
				// old one and nothing changes; if a later step such as EXIF reading threw, the new
				// image is still shown and the old one disposed before the exception propagates.
				if (image != null && image != oldImage)
				{
					if (disposeOldImage)
					{
						ShowBitmap(image.Image);

						if (oldImage != null)
						{
							// Close only old image
							oldImage.Dispose();
						}
					}
				}				
			}

			RaiseLoadFileCompleted(this); // Raise LoadFileCompleted event
		}

		/// <summary>
		/// Starts the animated hide of the EXIF panel and detaches the picture from the viewer
		/// before disposing it, so the viewer is not left holding a disposed image.
		/// </summary>
		public override void CloseFile()
		{
			this.HideExifControl(false);
			// Memory scraping will be done before form closing
			this.pictureBox.Picture = null;
			
			if (image != null)
			{
				image.Dispose();
				image = null;
			}
		}
		#endregion
		
		/// <summary>
		/// Resets EXIF UI for each image: hides the panel at once, then, only when the GUI is
		/// allowed and a bag exists, shows the button and reopens the panel without animation if
		/// the toggle was left on.
		/// </summary>
		private void ProcessExif()
		{
			HideExifControl(true);
			this.isExifPresent = false;
			this.btnExifInfo.Visible = false;
			if(!allowExifGui)
				return;

			if (this.exifControl.ShowData(this.exifPropertiesBag))
			{
				this.isExifPresent = true;
				this.btnExifInfo.Visible = true;

				if (ImageViewControl.exifButtonOn)
				{
					this.btnExifInfo.Checked = true;
					ShowExifControl(true);
				}
			}
		}

		#region Exif Control Effects

		private void ShowExifControl(bool disableEffects)
		{
			this.exifControl.Visible = true;

			// A remembered width is reused only when above 30 and below 60% of this control's
			// width, otherwise a third of the width is used. Example: width 400 accepts 200 (limit
			// 240) but replaces 250 with 133.
			int finalWidth = (ImageViewControl.oldExifControlWidth > 30 &&
				ImageViewControl.oldExifControlWidth < this.Width*0.6) ?
				ImageViewControl.oldExifControlWidth : this.Width/3;

			// Animated: starts at width 0 and grows to finalWidth in 10 steps, one per 30 ms tick.
			if (!disableEffects)
			{
				exifControl.Width = 0;
				this.exifCtlContext = new ExifControlEffectContext(0, finalWidth, 10);			

				this.timerExifEffect.Interval = 30;
				this.timerExifEffect.Enabled = true;
			}
			else
			{
				exifControl.Width = finalWidth;
			}

			this.exifControl.BringToFront();
		}

		private void ShowExifControl()
		{
			this.ShowExifControl(false);
		}

		private void HideExifControl(bool disableEffects)
		{
			if (!disableEffects)
			{
				// Width is saved only when no animation is running, so a half-open width caught
				// mid-animation is not stored as the preferred width.
				if (!this.timerExifEffect.Enabled)
					ImageViewControl.oldExifControlWidth = this.exifControl.Width;

				// stepDelta is negative here, so the same forward stepping used for showing
				// shrinks the panel to 0.
				this.exifCtlContext = new ExifControlEffectContext(
					exifControl.Width,  
					0, // Final width
					10);			

				this.timerExifEffect.Interval = 30;
				this.timerExifEffect.Enabled = true;
			}
			else
			{
				exifControl.Width = 0;
				exifControl.Visible = false;
			}
		}

		private void HideExifControl()
		{
			this.HideExifControl(false);
		}


		/// <summary>
		/// When Step fails the timer stops and the last valid value is applied again. Example:
		/// opening to 120 gives widths 12, 24 … 120, then one tick that keeps 120 and stops.
		/// </summary>
		private void timerExifEffect_Tick(object sender, EventArgs e)
		{
			if (!this.exifCtlContext.Step(EffectDirection.Forward))
				this.timerExifEffect.Enabled = false;

			exifControl.Width = this.exifCtlContext.Current;
		}
		#endregion

		/// <summary>
		/// Places the picture panel just below the toolbar, sized to the rest of the control and
		/// anchored on all sides so it follows later resizes.
		/// </summary>
		private void ShowBitmap(Image image)
		{
			AutoScrollPosition = new Point(0, 0);

			pictureBox.Picture = image;

			picturePanel.Location = new Point(0, this.toolStripImageActions.Height);
			picturePanel.Width = this.Width;
			picturePanel.Height = this.Height - this.toolStripImageActions.Height;
			picturePanel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
		}

		#region Button Handlers

		/// <summary>
		/// Each fit handler sets the viewer's fit mode and makes its own menu item the only checked
		/// one; errors go to the GUI manager instead of propagating.
		/// </summary>
		private void ToActualSize_Click(object sender, EventArgs e)
		{
			try
			{
				pictureBox.Fit = FitType.Real;
				UncheckMenuItems();
				menuItemActualSize.Checked = true;
			}
			catch (Exception exc)
			{
				guiManager.ProcessException(exc);
			}
		}

		private void FitSize_Click(object sender, EventArgs e)
		{
			try
			{
				pictureBox.Fit = FitType.All;
				UncheckMenuItems();
				menuItemFitSize.Checked = true;
			}
			catch (Exception exc)
			{
				guiManager.ProcessException(exc);
			}
		}

		private void FitWidth_Click(object sender, EventArgs e)
		{
			try
			{
				pictureBox.Fit = FitType.Width;
				UncheckMenuItems();
				menuItemFitWidth.Checked = true;
			}
			catch (Exception exc)
			{
				guiManager.ProcessException(exc);
			}
		}

		private void FitHeight_Click(object sender, EventArgs e)
		{
			try
			{
				pictureBox.Fit = FitType.Height;
				UncheckMenuItems();
				menuItemFitHeight.Checked = true;
			}
			catch (Exception exc)
			{
				guiManager.ProcessException(exc);
			}
		}

		private void ZoomIn_Click(object sender, EventArgs e)
		{
			this.pictureBox.Zoom *= ZoomInMult;
		}

		private void ZoomOut_Click(object sender, EventArgs e)
		{
			this.pictureBox.Zoom *= ZoomOutMult;
		}

		private void RotateCW_Click(object sender, EventArgs e)
		{
			this.pictureBox.RotateCW();
		}

		private void RotateCCW_Click(object sender, EventArgs e)
		{
			this.pictureBox.RotateCCW();
		}

		/// <summary>
		/// Acts only when the EXIF GUI is allowed and the current image has EXIF data; exifButtonOn
		/// records the toggle so later loads reopen the panel.
		/// </summary>
		private void btnExifInfo_Click(object sender, EventArgs e)
		{
			if (allowExifGui && this.isExifPresent)
			{			
				if (this.btnExifInfo.Checked)
				{
					ImageViewControl.exifButtonOn = true;
					ShowExifControl();
				}
				else
				{
					ImageViewControl.exifButtonOn = false;
					HideExifControl();
				}
			}
		}
		#endregion

		private void UncheckMenuItems()
		{
			this.menuItemActualSize.Checked = false;
			this.menuItemFitWidth.Checked = false;
			this.menuItemFitSize.Checked = false;
			this.menuItemFitHeight.Checked = false;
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
			this.Name = "ImageViewControl";
			this.Size = new System.Drawing.Size(397, 267);
			this.Resize += new System.EventHandler(this.ImageViewControl_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Reassigning the current fit mode lets the viewer's setter run again for the new size;
		/// any exception from it is ignored.
		/// </summary>
		private void ImageViewControl_Resize(object sender, System.EventArgs e)
		{
			try
			{
				this.pictureBox.Fit = this.pictureBox.Fit;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Stops the animation and, when the toggle is on, saves the panel width to the shared
		/// static so the next control opens at that width.
		/// </summary>
		private void LocDispose()
		{
			timerExifEffect.Enabled = false;

			if (this.btnExifInfo.Checked)
				ImageViewControl.oldExifControlWidth = this.exifControl.Width;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				LocDispose();

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Newly created instances read this for the button's initial visibility, and ProcessExif
        /// checks it on every load.
        /// </summary>
        public static bool AllowExifGui
        {
            get { return ImageViewControl.allowExifGui;  }
            set { ImageViewControl.allowExifGui = value; }
        }
	}
}
