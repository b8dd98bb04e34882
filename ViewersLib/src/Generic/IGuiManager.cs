using System;
using System.Drawing;

namespace ViewersLib.Generic
{
	/// <summary>
	/// Images, strings and error handling that the viewers take from the hosting application.
	/// </summary>
	public interface IGuiManager
	{
		Image GetImage(string name);

		string GetString(string name);

		void ProcessException(Exception ex);
	}
}
