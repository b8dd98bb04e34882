using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace CommanderControlLib.Controls
{
    /// <summary>
	/// Helps close a docking window via double-clicking on a tab's text
	/// </summary>
	class DockDblClickCloser
	{
		DockContent m_Content;

		/// <summary>
		/// Double-click event
		/// </summary>
		protected virtual void TabStripControl_MouseDoubleClick(object sender, EventArgs e) {
			try {
				m_Content.Close();
			}
			catch(Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		private void HookEvents() {
			m_Content.DoubleClick += new EventHandler(TabStripControl_MouseDoubleClick);
			m_Content.FormClosed += new FormClosedEventHandler(m_Content_FormClosed);
		}
		private void UnhookEvents() {
			m_Content.DoubleClick -= new EventHandler(TabStripControl_MouseDoubleClick);
			m_Content.FormClosed -= new FormClosedEventHandler(m_Content_FormClosed);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="content">Form under the control</param>
		public DockDblClickCloser(DockContent content) {
			m_Content = content;
			HookEvents();
		}
		/// <summary>
		/// Clear resources
		/// </summary>
		private void m_Content_FormClosed(object sender, FormClosedEventArgs e) {
			try {
				// Dropping the handlers releases the content's references to this helper.
				UnhookEvents();
			}
			catch(Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
	}
}
