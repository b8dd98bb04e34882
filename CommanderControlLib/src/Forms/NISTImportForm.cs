/*
 * Runs a NIST import as a cancellable progress dialog. The constructor asks the user for a start
 * offset, and the worker function subscribes to the data provider manager's progress, error and
 * exception events, calls ImportFromNIST, then unsubscribes and closes the form. Progress
 * callbacks record the current offset, report the percentage and an estimate of the time left, and
 * stop the import once the shared canceled flag is set. Cancelling through the close button or by
 * closing the window sets that flag under a lock. DialogResult tells whether the import went
 * through.
 */
using System;
using System.Windows.Forms;
using LanneTra.Model;
using UtilsLib.Generic;
using System.Threading;

namespace CommanderControlLib.Forms
{
	public class NISTImportForm : ProgressForm
	{
		private dorlafen.Interfaces.CaseDB.IDataProvider provider;
		private string filePath;
		private long startOffset;
		private long lastOffset;
		private long rowsAdded;
		private bool cancelButtonClicked;
		private bool finishedNormaly;
		private bool processOk = true;
		private DateTime startTime = DateTime.Now;
		private ObjectRef<bool> canceled = new ObjectRef<bool>(false);
		/// <summary>
		/// Signalled in the worker's finally block so that OnClosing can block until the import
		/// call has returned.
		/// </summary>
		private ManualResetEvent waitTillEnd = new ManualResetEvent(false);


		public NISTImportForm(dorlafen.Interfaces.CaseDB.IDataProvider provider, string filePath)
			: base(null)
		{
			this.provider = provider;
			this.filePath = filePath;

			NumericForm dm = new NumericForm(NumericForm.FormType.SelectPos, 0);
			dm.ShowDialog();
			// The chosen position is passed to ImportFromNIST as the place in the file to start
			// from.
			startOffset = dm.Value;

			Common.SetCommonFormOptions(this);

			// The import runs through this delegate, not on the UI thread.
			workingFunc = new ThreadStart(ExportThreadFunc);
		}

		private void ExportThreadFunc()
		{
			try
			{
				LanneTra.Model.Model.MainModel.DataProviderManager.ProcessException += new dorlafen.Interfaces.CaseDB.ProcessExceptionDelegate(DataProvider_ProcessException);
				LanneTra.Model.Model.MainModel.DataProviderManager.NISTProgress += new dorlafen.Interfaces.CaseDB.NISTProgressDelegate(DataProvider_NISTProgress);
				LanneTra.Model.Model.MainModel.DataProviderManager.NISTError += DataProvider_NISTError;
				startTime = DateTime.Now;
				// The returned row count is kept so that OnClosing can warn when a completed
				// import added nothing.
				rowsAdded = provider.ImportFromNIST(filePath, startOffset, Common.Config.NISTProgressIntervalMs);
				finishedNormaly = true;
			}
			catch (ThreadAbortException)
			{

			}
			catch (Exception ex)
			{
				// Makes OnClosing set DialogResult to Abort.
				processOk = false;
				Common.ExplorerManager.OnProcessException(ex);
			}
			finally
			{
				// Set before SafeClose: on a failed import OnClosing takes the waiting branch, and
				// signalling first keeps that wait from blocking.
				waitTillEnd.Set();
				LanneTra.Model.Model.MainModel.DataProviderManager.ProcessException -= new dorlafen.Interfaces.CaseDB.ProcessExceptionDelegate(DataProvider_ProcessException);
				LanneTra.Model.Model.MainModel.DataProviderManager.NISTProgress -= new dorlafen.Interfaces.CaseDB.NISTProgressDelegate(DataProvider_NISTProgress);
				LanneTra.Model.Model.MainModel.DataProviderManager.NISTError -= DataProvider_NISTError;
				lock (sync)
				{
					SafeClose();
				}
			}
		}

		void DataProvider_NISTProgress(long pos, long fileSize, ref bool _continue)
		{
			lastOffset = pos;
			lock (canceled)
			{
				if (canceled.Value)
				{
					// Clears the ref flag so the importing caller can stop; the progress report is
					// skipped.
					_continue = false;
					return;
				}
			}

			if (fileSize > 0)
			{
				double percentage = (pos * 100.0) / fileSize;
				DateTime now = DateTime.Now;
				// Example: 25% reached after 10000 ms gives a speed of 0.0025 percent per ms, so
				// the remaining 75% takes 30000 ms (0d 0h 0m 30s).
				double speed = percentage / (now - startTime).TotalMilliseconds;
				double remaining = (100.0 - percentage) / speed;
				TimeSpan remTime = TimeSpan.FromMilliseconds(remaining);
				SafeProgress((int)percentage, string.Format(Common.ResourceManager.GetMessage("ProgressFormStatus"),
				pos, fileSize, (int)percentage,
				remTime.Days, remTime.Hours, remTime.Minutes, remTime.Seconds));
			}
		}

		private void DataProvider_NISTError(string errorMessage)
		{
			Common.ExplorerManager.OnProcessException(new Exception(errorMessage));
		}

		void DataProvider_ProcessException(Exception ex)
		{
			Common.ExplorerManager.OnProcessException(ex);
		}

		/// <summary>
		/// Asks for confirmation before cancelling, then shows the last offset reported by the
		/// importer.
		/// </summary>
		protected override void OnCloseButtonClick()
		{
			if (MessageBox.Show(this, Common.ResourceManager.GetMessage("StopExportConfirmation"), Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				this.cancelButtonClicked = true;
				lock (canceled)
				{
					canceled.Value = true;
				}
				this.Enabled = false;
				ShowFinishPosition();
			}
		}

		protected override void OnClosing(FormClosingEventArgs e)
		{
			// Covers a window closed while the import is still running: it cancels, waits for the
			// worker, and marks the run as not OK.
			if (!cancelButtonClicked && !finishedNormaly)
			{
				lock (canceled)
				{
					canceled.Value = true;
				}
				processOk = false;
				waitTillEnd.WaitOne();
				ShowFinishPosition();
			}
			else
			{
				if (finishedNormaly && rowsAdded == 0)
				{
					MessageBox.Show(Common.ResourceManager.GetMessage("NoDataExported"), Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}

			if (processOk)
			{
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				this.DialogResult = DialogResult.Abort;
			}
		}

		private void ShowFinishPosition()
		{
			NumericForm dm = new NumericForm(NumericForm.FormType.ShowResult, lastOffset);
			dm.ShowDialog();
		}
	}
}
