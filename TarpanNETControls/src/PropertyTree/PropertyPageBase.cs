using System.Windows.Forms;

namespace TarpanNET.Controls.PropertyTree
{
	/// <summary>
	/// A page of a property tree: a control named after its page, placed under its parent's path.
	/// </summary>
	public class PropertyPageBase : UserControl
	{
		private string parentPath;

		public PropertyPageBase()
		{
		}

		public PropertyPageBase(string Name)
		{
			this.Name = Name;
		}

		public PropertyPageBase(string Name, string ParentPath) : this(Name)
		{
			parentPath = ParentPath;
		}
	}
}
