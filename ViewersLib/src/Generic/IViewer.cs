using System;
using System.IO;

namespace ViewersLib.Generic
{
	/// <summary>
	/// A viewer that UniViewCtl hosts: it loads one file at a time and reports the progress of the
	/// load through its events.
	/// </summary>
	public interface IViewer : IDisposable
	{
		event IViewerLoadFileStartedDelegate LoadFileStarted;
		event IViewerLoadFileCompletedDelegate LoadFileCompleted;
		event IViewerLoadFileErrorDelegate LoadFileError;
		event IViewerLoadFilePropertiesDelegate LoadFileProperties;

		/// <summary>
		/// Loads the stream. callerContext is handed back in FilePropertiesEventArgs.Context.
		/// </summary>
		void LoadFile(Stream input, object callerContext);

		void CloseFile();

		/// <summary>
		/// Asks a running load to stop and returns without waiting for it.
		/// </summary>
		void AbortReadingAsync();
	}
}
