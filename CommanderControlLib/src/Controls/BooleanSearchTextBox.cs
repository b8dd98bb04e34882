using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using LanneTra.Tasks.Helpers;

namespace CommanderControlLib.Controls
{
	/// <summary>
	/// Custom control (search expression edit window with an explanation tooltip)
	/// </summary>
	public class BooleanSearchTextBox : TextBox
	{
		/// <summary>
		/// Null when the VXP library is not loaded or after the handle is destroyed.
		/// </summary>
		private VXPLibrary.VXPTooltip toolTip;
		private string explRowText = "";
		private SearchModesEnum searchMode = SearchModesEnum.BooleanSearch;

		#region Construction

		/// <summary>
		/// Constructor
		/// </summary>
		public BooleanSearchTextBox() {
			try {
				if(Common.LoadedVXPLib) {
					toolTip = new VXPLibrary.VXPTooltipClass();
					toolTip.Theme = VXPLibrary.VXPTooltipTheme.vttThemeNorton;
					toolTip.FadeHide = 0;
					toolTip.FadeShow = 0;
					toolTip.Autohide = false;
				}
				Common.SetCommonFormOptions(this);
			}
			catch(SystemException ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Search mode the text is read in
		/// </summary>
		public SearchModesEnum SearchMode {
			get { return searchMode; }
			set { searchMode = value; }
		}

		/// <summary>
		/// True when the text is a valid expression of the search mode
		/// </summary>
		public bool Valid {
			get {
				if(searchMode == SearchModesEnum.RegexSearch) {
					try {
						new Regex(Text);
						return true;
					}
					catch(ArgumentException) {
						return false;
					}
				}
				if(searchMode == SearchModesEnum.SimpleSearch)
					return true;
				int depth = 0;
				bool quoted = false;
				foreach(char c in Text) {
					if(c == '"')
						quoted = !quoted;
					else if(!quoted && c == '(')
						++depth;
					else if(!quoted && c == ')' && --depth < 0)
						return false;
				}
				return depth == 0 && !quoted;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Cuts the text into rows of at most <paramref name="size"/> characters
		/// </summary>
		public static string FixedSize(string text, int size) {
			if(size <= 0 || text.Length <= size)
				return text;
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < text.Length; i += size) {
				if(i > 0)
					sb.Append("<br>");
				sb.Append(text, i, Math.Min(size, text.Length - i));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Rebuilds the explanation of the expression
		/// </summary>
		public void UpdateExplanation() {
			explRowText = Text;
			if(searchMode == SearchModesEnum.BooleanSearch && !Valid)
				explRowText = Common.ResourceManager.GetMessage("SearchControl.ExpressionNotValid");
		}

		/// <summary>
		/// Shows the explanation tooltip under the control
		/// </summary>
		public void ShowToolTip() {
			try {
				if(toolTip != null && explRowText.Trim().Length > 0) {
					toolTip.html.SetSourceText(FixedSize(explRowText, Width / 7));
					toolTip.html.RecalculateLayout();
					Point point = Parent.PointToScreen(new Point(Location.X, Location.Y + Height));
					toolTip.ShowAt((short)point.X, (short)point.Y);
				}
			}
			catch(Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Hides the explanation tooltip
		/// </summary>
		public void HideToolTip() {
			if(toolTip != null)
				toolTip.Hide(true);
		}
		#endregion

		#region Event handling

		/// <summary>
		/// TextChanged event handler
		/// </summary>
		protected override void OnTextChanged(EventArgs e) {
			UpdateExplanation();
			if(Focused)
				ShowToolTip();
			base.OnTextChanged(e);
		}

		/// <summary>
		/// Leave event handler
		/// </summary>
		protected override void OnLeave(EventArgs e) {
			HideToolTip();
			base.OnLeave(e);
		}

		/// <summary>
		/// Handle destroyed
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e) {
			if(toolTip != null) {
				toolTip.Hide(true);
				toolTip.Destroy();
				toolTip = null;
			}
			base.OnHandleDestroyed(e);
		}
		#endregion
	}
}
