using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ViewersLib.Generic.Utils;

namespace ViewersLib.Generic
{
	/// <summary>
	/// Base of the viewer controls. It keeps the caller's context of the current load, raises the
	/// IViewer events for its subclasses and holds the worker thread of an asynchronous load.
	/// </summary>
	public abstract class ViewerBase : UserControl, IViewer
	{
		/// <summary>
		/// The worker of an asynchronous load, or null.
		/// </summary>
		protected Thread parsingThread = null;

		private object callerContext = null;

		public event IViewerLoadFileStartedDelegate LoadFileStarted;
		public event IViewerLoadFileCompletedDelegate LoadFileCompleted;
		public event IViewerLoadFileErrorDelegate LoadFileError;
		public event IViewerLoadFilePropertiesDelegate LoadFileProperties;

		#region IViewer Members
		public void LoadFile(Stream input, object callerContext)
		{
			this.callerContext = callerContext;
			LoadFile(input);
		}

		public abstract void LoadFile(Stream input);

		public abstract void CloseFile();

		/// <summary>
		/// Viewers that load synchronously have nothing to stop.
		/// </summary>
		public virtual void AbortReadingAsync()
		{
		}
		#endregion

		/// <summary>
		/// Blocks until the worker of the last load has ended.
		/// </summary>
		protected void WaitParsingThread()
		{
			Thread t = this.parsingThread;

			if (t != null)
			{
				t.Join();
				this.parsingThread = null;
			}
		}

		public void OnRaiseLoadFileError(Exception e)
		{
			RaiseLoadFileError(this, e);
		}

		protected void RaiseLoadFileStarted(IViewer sender)
		{
			if (LoadFileStarted != null)
				LoadFileStarted(sender);
		}

		protected void RaiseLoadFileCompleted(IViewer sender)
		{
			if (LoadFileCompleted != null)
				LoadFileCompleted(sender);
		}

		protected void RaiseLoadFileError(IViewer sender, Exception e)
		{
			if (LoadFileError != null)
				LoadFileError(sender, e);
		}

		protected void RaiseLoadFileProperties(IViewer sender, PropertyBag fileProperties, string propertiesName)
		{
			if (LoadFileProperties != null)
				LoadFileProperties(sender, new FilePropertiesEventArgs(this.callerContext, fileProperties, propertiesName));
		}
	}
}
