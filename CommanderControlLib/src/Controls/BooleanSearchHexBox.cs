using System;
using System.Drawing;
using System.Windows.Forms;

using TarpanNET.Controls.HexView;
using LanneTra.Parsers;

namespace CommanderControlLib.Controls
{
	/// <summary>
	/// Custom control (Hex search edit window)
	/// </summary>
	public class BooleanSearchHexBox : HexByteEdit
	{
		/// <summary>
		/// Null when the VXP library is not loaded or after the handle is destroyed, so every use
		/// checks for null.
		/// </summary>
		private VXPLibrary.VXPTooltip toolTip;
		private static string strHtmlTemplate;
		private DateTime lastDoubleClick;
		private int cursorPos;
		private int countDigits;

		/// <summary>
		/// Static constructor
		/// </summary>
		static BooleanSearchHexBox() {
			strHtmlTemplate = "";
			// Loaded once per type. "{0}" in the template is replaced with the row text.
			strHtmlTemplate = Common.ResourceManager.GetMessage("HexSearchExpressionHTML");
		}
		private string explRowText = "";
		#region Construction

		/// <summary>
		/// Constructor
		/// </summary>
		public BooleanSearchHexBox() {
			InitControls();
		}
		private void InitControls() {
			try {
				if(Common.LoadedVXPLib) {
					toolTip = new VXPLibrary.VXPTooltipClass();

					toolTip.Theme = VXPLibrary.VXPTooltipTheme.vttThemeNorton;
					toolTip.FadeHide = 0;     // Don't hide by fading
					toolTip.FadeShow = 0;     // Don't show by fading
					toolTip.Autohide = false;  // No automatic hiding
				}
				Common.SetCommonFormOptions(this);
				cursorPos = 0;
				countDigits = 2;
			}
			catch(SystemException ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		private void UpdateExplanation() {
			try {
				explRowText = "";
				byte[] buff = HexData;
				if(buff != null && buff.Length > 0) {
					for(int i = 0; i < buff.Length; ++i) {//Если запись содержит байты 0 (NULL) - они не отображаются в ListView (!?). Заменяю их на 32 (' ')
						if(buff[i] == 0)
							buff[i] = 32;
					}
					// Bytes above 127 decode as '?' under ASCII.
					explRowText = System.Text.Encoding.ASCII.GetString(buff);
				}
			}
			catch(Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		private void ShowToolTip() {
			try {
				// Whitespace-only text shows no tooltip.
				if(toolTip != null && explRowText.Trim().Length > 0) {
					// The width passed to FixedSize is the control width divided by 7, so 210
					// pixels gives 30.
					string str = BooleanSearchTextBox.FixedSize(explRowText, Width / 7);
					string strText = strHtmlTemplate.Replace("{0}", str);
					toolTip.html.SetSourceText(strText);
					toolTip.html.RecalculateLayout();
					Point point = Parent.PointToScreen(new Point(Location.X, Location.Y));
					// Screen coordinates are cast to short as ShowAt takes them.
					toolTip.ShowAt((short)point.X, (short)point.Y);
				}
			}
			catch(Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		public void HideToolTip() {
			if(toolTip != null)
				toolTip.Hide(true);
		}
		#endregion

		#region Event handling

		/// <summary>
		/// TextChanged event handler
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnTextChanged(EventArgs e) {
			UpdateExplanation();
			if(Focused)
				ShowToolTip();
			base.OnTextChanged(e);
		}

		/// <summary>
		/// MouseEnter event handler
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnMouseEnter(EventArgs e) {
			if(Enabled) {
				ShowToolTip();
			}
			base.OnMouseEnter(e);
		}

		/// <summary>
		/// MouseLeave event handler
		/// </summary>
		protected override void OnMouseLeave(EventArgs e) {
			if(toolTip != null)
				toolTip.Hide(true);
			base.OnMouseLeave(e);
		}
		/// <summary>
		/// OnLeave event handler
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnLeave(EventArgs e) {
			if(toolTip != null)
				toolTip.Hide(true);
			base.OnLeave(e);
		}
		/// <summary>
		/// LostFocus event handler
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnLostFocus(EventArgs e) {
			if(toolTip != null)
				toolTip.Hide(true);
			base.OnLostFocus(e);
		}

		/// <summary>
		/// Handle destroyed
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnHandleDestroyed(EventArgs e) {
			if(toolTip != null) {
				toolTip.Hide(true);
				// Destroyed together with the handle and nulled, so later hide or show calls skip
				// it.
				toolTip.Destroy();
				toolTip = null;
			}
			base.OnHandleDestroyed(e);
		}
		/// <summary>
		/// OnMouseClick handler
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnMouseClick(MouseEventArgs e) {
			try {
				// A click within the system double-click time after a double click counts as the
				// third click of a triple click.
				if((DateTime.Now - lastDoubleClick).TotalMilliseconds <= Convert.ToDouble(SystemInformation.DoubleClickTime))
					SelectAll();//This is the third click of a triple-click, select all
				// cursorPos is recorded only for a one-character selection; OnDoubleClick reads
				// it.
				if(SelectionLength == 1)//Let double-click to handle selection
					cursorPos = base.SelectionStart;
				base.OnMouseClick(e);
			}
			catch(Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		/// <summary>
		/// OnDoubleClick event handler
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnDoubleClick(EventArgs e) {
			try {
				// Selects one byte (countDigits characters). If the next character is a space, the
				// cursor is on the second digit, so the selection starts one earlier. In "4A 3F"
				// with the cursor at 1, it selects "4A" from 0. At the end of the text it also
				// steps back one.
				if(cursorPos + 1 < Text.Length) {
					if(Text[cursorPos + 1].Equals(' '))
						Select(cursorPos - 1, countDigits);
					else
						Select(cursorPos, countDigits);
				}
				else
					Select(cursorPos - 1, countDigits);

				// Timestamp used by OnMouseClick to spot a triple click.
				lastDoubleClick = DateTime.Now;
				base.OnDoubleClick(e);
			}
			catch(Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		#endregion
	}
}
