/*
 * An image panel that draws a picture centred, zoomed and optionally panned. The Fit mode, mouse
 * wheel and rotation all change the zoom through the Zoom setter, which limits it to 0.1..100. Any
 * axis where the scaled picture is larger than the control can be dragged with the left button.
 * The offsets are kept within half the overflow on that axis and reset to zero when the picture
 * fits. After every change, UpdateOffsets and UpdateCursor bring the pan limits and the cursor
 * shape up to date.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CommanderControlLib.Controls
{
    public class ImageViewer : UserControl
    {
    	private const float ZoomWheelSpeed = 0.001F;
		private const float ZoomMax = 100F;
		private const float ZoomMin = 0.1F;

	    private Image picture_;
        private FitType fit_;
        private float zoom_ = 1;
        /// <summary>
        /// Pan offsets in pixels from the centred position, each limited to plus or minus half of
        /// that axis's overflow.
        /// </summary>
        private int offset_x_;
        private int offset_y_;
        private bool pan_x_;
        private bool pan_y_;
		private Point pos_;

        public ImageViewer()
        {
            InitializeComponent();
			DoubleBuffered = true;
			Common.SetCommonFormOptions(this);
        }

        public FitType Fit
        {
            get
            {
                return fit_;
            }

            set
            {
                fit_ = value;
                DoFit(fit_);
            }
        }

        /// <summary>
        /// RotateFlip changes the Image object itself, so the caller's image is rotated too. Without
        /// a picture nothing is done.
        /// </summary>
        public void RotateCW()
        {
            if (picture_ == null)
                return;
            picture_.RotateFlip(RotateFlipType.Rotate90FlipNone);
            UpdateOffsets();
            UpdateCursor();
            this.Refresh();
        }

        
        /// <summary>
        /// Same as RotateCW but turns the picture 270 degrees, which is a quarter turn
        /// counter-clockwise.
        /// </summary>
        public void RotateCCW()
        {
            if (picture_ == null)
                return;
            picture_.RotateFlip(RotateFlipType.Rotate270FlipNone);
            UpdateOffsets();
            UpdateCursor();
            this.Refresh();
        }
        public Image Picture
        {
            get
            {
                return picture_;
            }

            set
            {
                // A new picture starts at zoom 1 with no pan before the current Fit mode is
                // applied.
                zoom_ = 1;
                offset_x_ = offset_y_ = 0;
                picture_ = value;
                DoFit(fit_);
                UpdateOffsets();
                UpdateCursor();
                this.Refresh();
            }
        }

        public float Zoom
        {
			get
			{
				return zoom_;
			}
        	set
			{
				// Without a picture the zoom is left unchanged.
				if (picture_ == null)
					return;
            	float prev = zoom_;
                zoom_ = value;

				if (zoom_ < ZoomMin)
					zoom_ = ZoomMin;

				if (zoom_ > ZoomMax)
					zoom_ = ZoomMax;

				// Offsets are scaled by the zoom ratio so the same image point stays near the
				// centre. For example, offset 40 at a zoom change from 1 to 2 becomes 80 and is
				// then clamped.
				if (IsPictureFitW())
					offset_x_ = 0;
				else
					offset_x_ = AdjustOffsetW((int)(offset_x_ * (zoom_/prev)));

				if (IsPictureFitH())
					offset_y_ = 0;
				else
					offset_y_ = AdjustOffsetH((int)(offset_y_ * (zoom_ / prev)));

				UpdateCursor();
				this.Refresh();
			}
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (picture_ != null)
            {
                // Centres the scaled image. A negative value means it overflows the control, and
                // the pan offset is added only on such an axis.
                float _x = 0.5f * (this.Width - picture_.Width * zoom_);
                float _y = 0.5f * (this.Height - picture_.Height * zoom_);

                if(!IsPictureFitW())
                    _x += offset_x_;

                if (!IsPictureFitH())
                    _y += offset_y_;

                e.Graphics.DrawImage(picture_, _x, _y, picture_.Width * zoom_, picture_.Height * zoom_);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            UpdateCursor();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.Cursor = Cursors.Default;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

			if (picture_ == null)
				return;

			// Panning starts only for the left button and only on axes that overflow.
			if(e.Button == MouseButtons.Left && !IsPictureFitW())
				pan_x_ = true;
				
			if(e.Button == MouseButtons.Left && !IsPictureFitH())
				pan_y_ = true;

			pos_ = e.Location;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
			pan_x_ = false;
			pan_y_ = false;
		}

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
			if(pan_x_)
			{
				// The offset follows the mouse delta since the last move, and pos_ is updated
				// below on every move.
				offset_x_ = AdjustOffsetW(offset_x_ - (pos_.X - e.Location.X));
				this.Refresh();
			}

			if(pan_y_)
			{
				offset_y_ = AdjustOffsetH(offset_y_ - (pos_.Y - e.Location.Y));
				this.Refresh();
            }

			pos_ = e.Location;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

			if (picture_ != null)
			{
				UpdateOffsets();
				UpdateCursor();
				this.Refresh();
			}
		}

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
			if (picture_ != null)
			{
				// Each wheel unit scales the zoom by 0.1%. One notch of 120 multiplies it by 1.12,
				// and a negative delta shrinks it.
				Zoom = zoom_*(1F + e.Delta*ZoomWheelSpeed);
				this.Refresh();
			}
		}

        private void DoFit(FitType fit)
        {
            if (picture_ == null)
                return;

            // Goes through the Zoom setter so the 0.1..100 limit and offset clamping apply. Any
            // other FitType value leaves the zoom as it is.
            switch(fit)
            {
                case FitType.Real: Zoom = 1; break;
                case FitType.Width: Zoom = (float)this.Width / (float)picture_.Width; break;
                case FitType.Height: Zoom = (float)this.Height / (float)picture_.Height; break;
                case FitType.All: Zoom = Math.Min((float)this.Width / (float)picture_.Width, (float)this.Height / (float)picture_.Height); break;
            }
        }

		private int AdjustOffsetW(int offset)
		{
			// max is half the overflow. A 400-pixel-wide picture at zoom 2 in a 600-pixel-wide
			// control overflows by 200, so offsets are kept within -100..100.
			float max = 0.5f * (zoom_ * picture_.Width - this.Width);
			if (offset < -max)
				return -(int)max;

			if (offset > max)
				return (int)max;

			return offset;
		}

		private int AdjustOffsetH(int offset)
		{
			float max = 0.5f * (zoom_ * picture_.Height - this.Height);
			if (offset < -max)
				return -(int)max;

			if (offset > max)
				return (int)max;

			return offset;
		}

		private bool IsPictureFitW()
		{
			// True when the scaled width does not exceed the control width, which means there is
			// nothing to pan.
			return picture_.Width * zoom_ - this.Width < float.Epsilon;
		}

		private bool IsPictureFitH()
		{
			return picture_.Height * zoom_ - this.Height < float.Epsilon;
		}

		private void UpdateCursor()
		{
			if (picture_ == null)
				return;

			bool pan_h = !IsPictureFitW();
			bool pan_v = !IsPictureFitH();
			if (pan_h && pan_v)
				this.Cursor = Cursors.SizeAll;
			else
				if (pan_h || pan_v)
					if (pan_h)
						this.Cursor = Cursors.SizeWE;
					else this.Cursor = Cursors.SizeNS;
				else this.Cursor = Cursors.Default;
		}

		private void UpdateOffsets()
		{
			if (picture_ == null)
				return;

			if (IsPictureFitW())
				offset_x_ = 0;
			else
				offset_x_ = AdjustOffsetW(offset_x_);

			if (IsPictureFitH())
				offset_y_ = 0;
			else
				offset_y_ = AdjustOffsetH(offset_y_);
		}

        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private System.ComponentModel.IContainer components;
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}
