/*
 * Side panel that shows an image's metadata property bag in a PropertyGrid, with a thin label on
 * its left edge used as a drag handle. Dragging that handle with the left button moves the left
 * edge and keeps the right edge fixed, within limits tied to the parent width.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ViewersLib.Generic.Utils;

namespace ViewersLib.Controls
{
	public class ExifControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;

        private System.Windows.Forms.PropertyGrid propGrid;
        private System.Windows.Forms.Label labSplitterLeft;
        private int mouseOldX;

        protected override void Dispose( bool disposing )
        {
            if( disposing )
                if(components != null)
                    components.Dispose();
            base.Dispose( disposing );
        }

		#region Component Designer generated code

        private void InitializeComponent()
        {
            this.propGrid = new System.Windows.Forms.PropertyGrid();
            this.labSplitterLeft = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // propGrid
            // 
            this.propGrid.Dock = System.Windows.Forms.DockStyle.Right;
            this.propGrid.HelpVisible = false;
            this.propGrid.Location = new System.Drawing.Point(59, 0);
            this.propGrid.Name = "propGrid";
            this.propGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propGrid.Size = new System.Drawing.Size(130, 281);
            this.propGrid.TabIndex = 0;
            this.propGrid.ToolbarVisible = false;
            this.propGrid.ViewForeColor = System.Drawing.Color.Black;
            // 
            // labSplitterLeft
            // 
            this.labSplitterLeft.BackColor = System.Drawing.SystemColors.Window;
            this.labSplitterLeft.Cursor = System.Windows.Forms.Cursors.SizeWE;
            this.labSplitterLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.labSplitterLeft.Location = new System.Drawing.Point(0, 0);
            this.labSplitterLeft.Name = "labSplitterLeft";
            this.labSplitterLeft.Size = new System.Drawing.Size(5, 281);
            this.labSplitterLeft.TabIndex = 1;
            this.labSplitterLeft.MouseMove += new System.Windows.Forms.MouseEventHandler(this.labSplitterLeft_MouseMove);
            this.labSplitterLeft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.labSplitterLeft_MouseDown);
            // 
            // ExifControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labSplitterLeft);
            this.Controls.Add(this.propGrid);
            this.Name = "ExifControl";
            this.Size = new System.Drawing.Size(189, 281);
            this.Resize += new System.EventHandler(this.ExifControl_Resize);
            this.ResumeLayout(false);

        }
		#endregion

		public ExifControl()
		{
			InitializeComponent();
            this.propGrid.ViewForeColor = Color.FromArgb(1);
		}


        /// <summary>
        /// Returns whether a bag was shown; on null the grid gets a plain object, which clears the
        /// listed properties, and false tells the caller to hide EXIF UI.
        /// </summary>
        public bool ShowData(PropertyBag exifProps)
		{
			if(exifProps != null)
			{
				this.propGrid.SelectedObject = exifProps;
				return true;
			}
			else
			{
				this.propGrid.SelectedObject = new object();
				return false;
			}
		}

		private void labSplitterLeft_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
				this.mouseOldX = e.X;
		}

		private void labSplitterLeft_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// Moving left widens the control, refused past 60% of the parent width (parent
				// 500, width 280, delta -30 gives 310 > 300); moving right narrows it, refused
				// when Width < 4*delta (width 100, delta 30 gives 70 < 90).
				int delta = e.X - this.mouseOldX;
				if (delta < 0)
				{
					// check for right limit
					if (this.Parent.ClientSize.Width * 0.6 < (this.Width - delta))
						return;
				}

				if (delta > 0)
				{
					// check for left limit
					if (this.Width - delta < 3*delta)
						return;
				}

				this.Left += delta;
				this.Width -= delta;
			}
		}

        private void ExifControl_Resize(object sender, System.EventArgs e)
        {
            // Keeps the grid filling the space beside the 5-pixel handle after every resize.
            this.propGrid.Width = this.ClientSize.Width - this.labSplitterLeft.Width;
        }
	}


}
