using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Utils;

namespace CommanderControlLib.Controls
{
    /// <summary>
    /// Document that lists the log records kept in the active case: date, category and text.
    /// </summary>
    public class LogViewerControl : DockContent
    {
        private ListView listView = new ListView();

        public LogViewerControl()
        {
            Text = TabText = Common.ResourceManager.GetHeader("LogViewerControl.Title");
            DockAreas = DockAreas.Document;
            listView.Dock = DockStyle.Fill;
            listView.View = View.Details;
            listView.FullRowSelect = true;
            listView.Columns.Add(Common.ResourceManager.GetHeader("LogViewerControl.Date"), 140);
            listView.Columns.Add(Common.ResourceManager.GetHeader("LogViewerControl.Category"), 120);
            listView.Columns.Add(Common.ResourceManager.GetHeader("LogViewerControl.Text"), 600);
            Controls.Add(listView);
            if (Common.Model.ActiveCase != null)
            {
                Common.Model.ActiveCase.Provider.GetLogs(AddRecord);
            }
        }

        /// <summary>
        /// The text is kept encrypted in the case and is decrypted for the list.
        /// </summary>
        private void AddRecord(object result)
        {
            LogRecord record = (LogRecord)result;
            listView.Items.Add(new ListViewItem(new string[] {
                record.Date.ToString(Common.Config.DateTimeFormat), record.Category, LogCryptor.Decrypt(record.Text) }));
        }
    }
}
