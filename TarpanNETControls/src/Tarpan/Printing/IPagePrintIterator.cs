using System;
using System.Drawing.Printing;

namespace Tarpan.Printing
{
	/// <summary>
	/// One printable part that goes on the page after the part before it and may run over
	/// several pages.
	/// </summary>
	public interface IPagePrintIterator : IDisposable
	{
		/// <summary>
		/// Starts the part at pageOffset pixels below the top of the page's margin bounds.
		/// </summary>
		void Init(int pageOffset);

		/// <summary>
		/// Prints what fits on this page; true when the part has ended, pageOffset then telling
		/// where the next part may start on the same page.
		/// </summary>
		bool PrintPage(PrintPageEventArgs ev, out int pageOffset);
	}
}
