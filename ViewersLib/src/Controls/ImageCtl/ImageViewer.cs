/*
 * Shows one image scaled by a zoom factor and centered in the control, with wheel zoom, fit modes,
 * quarter-turn rotation and left-drag panning. Panning works along any axis where the scaled image
 * is larger than the control. The offsets shift the image from its centered position and are
 * clamped to half of the overflow, so an edge never moves inside the control; along an axis where
 * the image fits, they are forced to zero. Changing the picture, zoom or size re-clamps the
 * offsets, updates the cursor and repaints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ViewersLib.Controls.ImageCtl {
	public partial class ImageViewer : UserControl {
		public ImageViewer () {
			InitializeComponent();
			DoubleBuffered = true;
		}

		#region Constants
		private const float ZoomWheelSpeed = 0.001f;

		private const float ZoomMax = 100f;
		private const float ZoomMin = 0.1f;
		#endregion

		#region Properties
		public FitType Fit {
			get {
				return fit_;
			}
			set {
				fit_ = value;
				DoFit(fit_);
			}
		}

		public void RotateCW() {
			if (picture_ == null)
				return;
			picture_.RotateFlip(RotateFlipType.Rotate90FlipNone);
			UpdateOffsets();
			UpdateCursor();
			Refresh();
		}
		public void RotateCCW() {
			if (picture_ == null)
				return;
			picture_.RotateFlip(RotateFlipType.Rotate270FlipNone);
			UpdateOffsets();
			UpdateCursor();
			Refresh();
		}

		public Image Picture {
			get {
				return picture_;
			}
			set {
				// Zoom and offsets are reset before the fit is applied, so a new image never
				// inherits the previous view.
				zoom_ = 1f;
				offset_x_ = offset_y_ = 0;
				picture_ = value;
				DoFit(fit_);
				UpdateOffsets();
				UpdateCursor();
				Refresh();
			}
		}

		public float Zoom {
			get {
				return zoom_;
			}
			set {
				if (picture_ != null) {
					float oldZoom = zoom_;
					// Zoom is clamped to 0.1..100. The offsets are scaled by the zoom ratio to
					// keep roughly the same point in view; for example, offset 40 going from zoom
					// 1 to 2 becomes 80 before clamping.
					zoom_ = value;
					if (zoom_ < ZoomMin)
						zoom_ = ZoomMin;
					if (zoom_ > ZoomMax)
						zoom_ = ZoomMax;

					// save more or less coordinates when zooming
					if (IsPictureFitW())
						offset_x_ = 0;
					else
						offset_x_ = AdjustOffsetW((int)(offset_x_ * (zoom_ / oldZoom)));

					if (IsPictureFitH())
						offset_y_ = 0;
					else
						offset_y_ = AdjustOffsetH((int)(offset_y_ * (zoom_ / oldZoom)));

					UpdateCursor();
					Refresh();
				}
			}
		}
		#endregion

		#region Override Methods
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);

			if (picture_ != null) {
				//double center, the first one - picture_.Width / 2, other one - this.Width / 2
				float xx = 0.5f * (this.Width - picture_.Width * zoom_);
				float yy = 0.5f * (this.Height - picture_.Height * zoom_);

				if (!IsPictureFitW())
					xx += offset_x_;
				if (!IsPictureFitH())
					yy += offset_y_;

				e.Graphics.DrawImage(picture_, xx, yy, picture_.Width * zoom_, picture_.Height * zoom_);
			}
		}

		protected override void OnMouseEnter(EventArgs e) {
			base.OnMouseEnter(e);

			UpdateCursor();
		}
		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);

			this.Cursor = Cursors.Default;
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);

			if (picture_ != null) {
				if (e.Button == MouseButtons.Left && !IsPictureFitW())
					pan_x_ = true;
				if (e.Button == MouseButtons.Left && !IsPictureFitH())
					pan_y_ = true;
				pos_ = e.Location;
			}
		}
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);

			pan_x_ = false;
			pan_y_ = false;
		}
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);

			if (pan_x_) {
				// Dragging right by 10 pixels adds 10 to the offset, so the image moves with the
				// mouse.
				offset_x_ = AdjustOffsetW(offset_x_ - (pos_.X - e.Location.X));
				Refresh();
			}

			if (pan_y_) {
				offset_y_ = AdjustOffsetH(offset_y_ - (pos_.Y - e.Location.Y));
				Refresh();
			}

			pos_ = e.Location;
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);

			if (picture_ != null) {
				UpdateOffsets();
				UpdateCursor();
				Refresh();
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e) {
			base.OnMouseWheel(e);

			if (picture_ != null) {
				// One wheel notch of delta 120 multiplies the zoom by 1.12, and the Zoom setter
				// clamps the result.
				Zoom *= 1 + e.Delta * ZoomWheelSpeed;
				Refresh();
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Zoom is set through the property, so clamping and offset adjustment apply. For example,
		/// Width fit with a control 400 wide and an image 1000 wide gives zoom 0.4. Unknown fit
		/// values leave the zoom unchanged.
		/// </summary>
		private void DoFit(FitType fit) {
			if (picture_ != null) {
				switch (fit) {
					case FitType.Real:
						Zoom = 1;
						break;

					case FitType.Width:
						Zoom = (float)Width / (float)picture_.Width;
						break;

					case FitType.Height:
						Zoom = (float)Height / (float)picture_.Height;
						break;

					case FitType.All:
						Zoom = Math.Min((float)Width / (float)picture_.Width, (float)Height / (float)picture_.Height);
						break;

					default:
						break;
				}
			}
		}

		private int AdjustOffsetW(int offset) {
			// The bound is half of the overflow: an image 1000 wide at zoom 1 in a control 400
			// wide gives 300, so the offset stays within -300..300.
			float xMax = 0.5f * (zoom_ * picture_.Width - Width);
			if (offset < -xMax)
				return -(int)(xMax);
			else if (offset > xMax)
				return (int)(xMax);
			else
				return offset;
		}
		private int AdjustOffsetH(int offset) {
			float yMax = 0.5f * (zoom_ * picture_.Height - Height);
			if (offset < -yMax)
				return -(int)yMax;
			else if (offset > yMax)
				return (int)(yMax);
			else
				return offset;
		}

		private bool IsPictureFitW() {
			// True when the scaled width does not exceed the control width.
			return picture_.Width * zoom_ - Width < float.Epsilon;
		}
		private bool IsPictureFitH() {
			return picture_.Height * zoom_ - Height < float.Epsilon;
		}

		private void UpdateCursor() {
			if (picture_ != null) {
				bool wFit = !IsPictureFitW();
				bool hFit = !IsPictureFitH();

				if (wFit && hFit)
					this.Cursor = Cursors.SizeAll;
				else if (wFit || hFit) {
					if (wFit)
						this.Cursor = Cursors.SizeWE;
					else if (hFit)
						this.Cursor = Cursors.SizeNS;
				}
				else {
					this.Cursor = Cursors.Default;
				}
			}
		}

		private void UpdateOffsets() {
			if (picture_ != null) {
				if (IsPictureFitW())
					offset_x_ = 0;
				else
					offset_x_ = AdjustOffsetW(offset_x_);

				if (IsPictureFitH())
					offset_y_ = 0;
				else
					offset_y_ = AdjustOffsetH(offset_y_);
			}
		}
		#endregion

		#region Variables
		private float zoom_ = 1;

		private Image picture_;
		private FitType fit_;

		private int offset_x_, offset_y_;
		private bool pan_x_, pan_y_;
		private Point pos_;
		#endregion
	}
}
