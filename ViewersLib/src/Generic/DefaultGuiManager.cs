using System;
using System.Drawing;
using System.Windows.Forms;

namespace ViewersLib.Generic
{
	/// <summary>
	/// Used when the host gives no IGuiManager: blank images, the name itself as the string, and
	/// exceptions shown in a message box.
	/// </summary>
	public class DefaultGuiManager : IGuiManager
	{
		public Image GetImage(string name)
		{
			return new Bitmap(16, 16);
		}

		public string GetString(string name)
		{
			return name;
		}

		public void ProcessException(Exception ex)
		{
			MessageBox.Show(ex.Message);
		}
	}
}
