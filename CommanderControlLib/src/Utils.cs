using System.Windows.Forms;

namespace CommanderControlLib
{
	/// <summary>
	/// Helpers shared by the windows of the commander.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// Shows the separators of a menu whose items were chosen by a non-null Tag (Visible reads
		/// false while the menu is not yet shown): a separator is shown only between two chosen
		/// items, and only one separator in each such gap; all others are hidden.
		/// </summary>
		/// <param name="items">Menu items, the chosen ones with a non-null Tag.</param>
		public static void SetSeparatorsVisibilityWithTags(ToolStripItemCollection items)
		{
			bool chosenBefore = false;
			ToolStripSeparator pending = null;

			foreach (ToolStripItem item in items)
			{
				ToolStripSeparator separator = item as ToolStripSeparator;
				if (separator != null)
				{
					separator.Visible = false;
					if (chosenBefore && pending == null)
					{
						pending = separator;
					}
				}
				else if (item.Tag != null)
				{
					if (pending != null)
					{
						pending.Visible = true;
						pending = null;
					}
					chosenBefore = true;
				}
			}
		}
	}
}
