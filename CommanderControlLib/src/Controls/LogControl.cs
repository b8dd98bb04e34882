/*
 * Shows log messages in a dockable window, with one text buffer per category. A category is picked
 * from a combo box, and the common category gathers every message. Writers call WriteCategory,
 * directly or through the nested LogControlTraceListener, and it may run on any thread.
 * WriteCategory only appends to the StringBuilders and records pending work in locked shared
 * fields. The UI-thread timer later moves new category names into the combo box and refreshes the
 * text box. StartUpdateTimer and StopUpdateTimer switch that refresh on and off.
 */
using System;
using System.Drawing;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using WeifenLuo.WinFormsUI.Docking;
using UtilsLib.Generic;
using LanneTra.Model;
using LanneTra.Parsers;
using CommanderControlLib.Forms;
using CommanderControlLib.Controls.Custom;

namespace CommanderControlLib.Controls
{
	public class LogControl : DockContent
	{
		private delegate void CategoryDelegate(string category);
		public readonly string commonCategory = "";
		/// <summary>
		/// Text buffer for each category name, always holding the common category. It also serves
		/// as the lock for every read or write of the buffers.
		/// </summary>
		private Dictionary<string, StringBuilder> categoryData = new Dictionary<string, StringBuilder>();
		/// <summary>
		/// Categories already created in categoryData but not yet shown in the combo box. The timer
		/// tick adds them to the combo box and then clears this list.
		/// </summary>
		private List<string> categoriesToAdd = new List<string>();
		private Object synTimer = new Object();
		/// <summary>
		/// Holds the most recently written category, or null when there is nothing to refresh. Only
		/// the last write between two ticks is remembered.
		/// </summary>
		ObjectRef<string> categoryToUpdate = new ObjectRef<string>(null);
		private IContainer components;
		private GradientPanel gradientPanelTop;
		private ComboBox comboBoxCategory;
		private TextBox textBoxLog;
		private Timer timerUpdate;
		/// <summary>
		/// Guarded by synTimer; the tick checks it so it does not restart after StopUpdateTimer.
		/// </summary>
		bool timerEnabled;
		private ContextMenuStrip contextMenuStrip;
		private ToolStripMenuItem cmiAddComment;
		private ToolStripMenuItem cmiCopy;
		LogControlTraceListener logControlTraceListener;

		protected override void Dispose(bool disposing) {
			// The components container owns the context menu and the update timer.
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.comboBoxCategory = new System.Windows.Forms.ComboBox();
			this.textBoxLog = new System.Windows.Forms.TextBox();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmiAddComment = new System.Windows.Forms.ToolStripMenuItem();
			this.timerUpdate = new System.Windows.Forms.Timer(this.components);
			this.cmiCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.gradientPanelTop = new CommanderControlLib.Controls.Custom.GradientPanel();
			this.contextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxCategory
			// 
			this.comboBoxCategory.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxCategory.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.comboBoxCategory.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.comboBoxCategory.FormattingEnabled = true;
			this.comboBoxCategory.Location = new System.Drawing.Point(95, 3);
			this.comboBoxCategory.Name = "comboBoxCategory";
			this.comboBoxCategory.Size = new System.Drawing.Size(822, 21);
			this.comboBoxCategory.TabIndex = 5;
			this.comboBoxCategory.SelectedIndexChanged += new System.EventHandler(this.comboBoxCategory_SelectedIndexChanged);
			// 
			// textBoxLog
			// 
			this.textBoxLog.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxLog.ContextMenuStrip = this.contextMenuStrip;
			this.textBoxLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxLog.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.textBoxLog.Location = new System.Drawing.Point(0, 27);
			this.textBoxLog.Multiline = true;
			this.textBoxLog.Name = "textBoxLog";
			this.textBoxLog.ReadOnly = true;
			this.textBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxLog.Size = new System.Drawing.Size(919, 106);
			this.textBoxLog.TabIndex = 6;
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmiAddComment,
            this.cmiCopy});
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.Size = new System.Drawing.Size(165, 70);
			this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
			// 
			// cmiAddComment
			// 
			this.cmiAddComment.Name = "cmiAddComment";
			this.cmiAddComment.Size = new System.Drawing.Size(164, 22);
			this.cmiAddComment.Text = "cmiAddComment";
			this.cmiAddComment.Click += new System.EventHandler(this.cmiAddComment_Click);
			// 
			// timerUpdate
			// 
			this.timerUpdate.Tick += new System.EventHandler(this.timerUpdate_Tick);
			// 
			// cmiCopy
			// 
			this.cmiCopy.Name = "cmiCopy";
			this.cmiCopy.Size = new System.Drawing.Size(164, 22);
			this.cmiCopy.Text = "cmiCopy";
			this.cmiCopy.Click += new System.EventHandler(this.cmiCopy_Click);
			// 
			// gradientPanelTop
			// 
			this.gradientPanelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.gradientPanelTop.Location = new System.Drawing.Point(0, 0);
			this.gradientPanelTop.Name = "gradientPanelTop";
			this.gradientPanelTop.Size = new System.Drawing.Size(919, 27);
			this.gradientPanelTop.TabIndex = 3;
			// 
			// LogControl
			// 
			this.ClientSize = new System.Drawing.Size(919, 133);
			this.CloseButton = false;
			this.Controls.Add(this.textBoxLog);
			this.Controls.Add(this.comboBoxCategory);
			this.Controls.Add(this.gradientPanelTop);
			this.Name = "LogControl";
			this.TabText = "Common Log";
			this.Text = "Common Log";
			this.contextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
            this.PerformLayout();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public LogControl() {
			InitializeComponent();

			// commonCategory is readonly, so it can only be set here; it replaces the empty
			// initializer with the localized name.
			Common.InitializeCtrlA(textBoxLog);

			TabText = Common.ResourceManager.GetHeader("CommonLog.Title");
			gradientPanelTop.Text = Common.ResourceManager.GetHeader("CommonLog.labelCategory");
			Icon = Common.ImageKeeper.GetIcon("log");
			//Toggle off document area
			DockAreas ^= DockAreas.Document;

			commonCategory = Common.ResourceManager.GetHeader("CommonLog.Category.Common");
			// The common buffer must exist before any WriteCategory call, because each message is
			// first written to it.
			categoryData.Add(commonCategory, new StringBuilder());
			comboBoxCategory.Items.Add(commonCategory);

			cmiAddComment.Text = Common.ResourceManager.GetHeader("CommonLog.cmiAddComment");
            cmiAddComment.Image = Common.ImageKeeper.GetImage("text");
			cmiCopy.Text = Common.ResourceManager.GetHeader("CommonLog.cmiCopy");
			cmiCopy.Image = Common.ImageKeeper.GetImage("copy");

			// Selecting index 0 raises SelectedIndexChanged, which shows the (still empty) common
			// buffer.
			comboBoxCategory.SelectedIndex = 0;
			timerUpdate.Interval = Common.Config.LogRefreshInterval;

			//Appearance options refresh
			Common.Config.ColorOptionsChanged += new ColorOptionsChangedDelegate(ColorOptions_Changed);
			Common.Config.FontSizeOptionsChanged += new FontSizeOptionsChangedDelegate(FontSizeOptions_Changed);
			// Unsubscribed again in OnClosed.
			Common.SetCommonFontSizeAndColorOptions(this);

			//Install trace listener
			logControlTraceListener = new LogControlTraceListener(this);

			// The listener is only created here; it is exposed through the TraceListener property.
			StartUpdateTimer();
		}
		#region Log Trace

		/// <summary>
		/// Write log to text buffer
		/// </summary>
		/// <param name="message">Message</param>
		/// <param name="category">Category</param>
		public void WriteCategory(string message, string category) {
			try {
				// Holding categoryData while writing keeps the timer from reading a buffer in the
				// middle of an append.
				lock(categoryData) {
					string addInfo;

					addInfo = "";
					if(category != commonCategory)
						addInfo = string.Format("[{0}] ", category);
					// Messages of the "Native" category go only to their own buffer. Every other
					// non-common message is copied into the common buffer with a "[category] "
					// prefix.
					if(category != "Native")
						WriteToCategory(addInfo + message, commonCategory);

					// A new category gets its buffer at once, but its combo entry is only queued
					// because the combo box may be touched only on the UI thread.
					if(!categoryData.ContainsKey(category)) {
						categoryData.Add(category, new StringBuilder());
						lock(categoriesToAdd) {
							categoriesToAdd.Add(category);
						}                  
					}

					// Common-category messages were already written above, so they are not
					// appended twice.
					if(category != commonCategory)
						WriteToCategory(message, category);

					//Absence of ParentForm indicates that we are in ExplorerManager.Close(),
					//Idea is to try avoid memory leak while closing log window
					if(ParentForm != null) {
						lock(categoryToUpdate) {            
							categoryToUpdate.Value = category;
						}
					}
				}
			}
			catch(Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		void WriteToCategory(string message, string category) {
			StringBuilder text = categoryData[category];
			try {
				text.Append(message);

				// Trims the oldest text so only the last LogGuiLimitSize characters remain. For
				// example, with a limit of 1000 and a length of 1200, the first 200 characters are
				// removed.
				if(text.Length > Common.Config.LogGuiLimitSize) {
					text.Remove(0, text.Length - Common.Config.LogGuiLimitSize);
					GC.Collect();
					GC.WaitForPendingFinalizers();
					GC.Collect();
				}
			}
			catch(OutOfMemoryException) {
				// On OutOfMemoryException the whole buffer is dropped and only the new message is
				// kept. A warning with the old length goes to the first TextWriterTraceListener.
				int oldLen = text.Length;
				text.Remove(0, text.Length);
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
				text.Append(message);

				foreach(TraceListener ltr in Trace.Listeners) {
					if(ltr is TextWriterTraceListener) {
						ltr.WriteLine(string.Format("Cleared StringBuilder (len={0}) of category \"{1}\"", oldLen, category), "Warning");
						break;
					}
				}
			}
			catch(Exception ex) {
				// Other failures are reported only to the first TextWriterTraceListener found;
				// nothing is written back into this window.
				foreach(TraceListener ltr in Trace.Listeners) {
					if(ltr is TextWriterTraceListener) {
						ltr.WriteLine(ex);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Replaces the text box content with a snapshot of the buffer and scrolls to the end, so
		/// the newest lines are visible. Callers hold categoryData.
		/// </summary>
		void SetCategoryText(string category) {
			textBoxLog.Text = categoryData[category].ToString();
			textBoxLog.SelectionStart = textBoxLog.Text.Length;
			textBoxLog.ScrollToCaret();
		}

		/// <summary>
		/// Set text from common category
		/// </summary>
		public void SetCommonCategory() {
			SetCategoryText(commonCategory);
		}
		/// <summary>
		/// Starts the update timer
		/// </summary>
		public void StartUpdateTimer() {
			// timerEnabled and the timer state change together under synTimer so a running tick
			// sees a consistent value.
			lock(synTimer) {
				timerEnabled = true;
				timerUpdate.Start();
			}
		}
		/// <summary>
		/// Stops the update timer
		/// </summary>
		public void StopUpdateTimer() {
			lock(synTimer) {
				timerEnabled = false;
				timerUpdate.Stop();
			}
		}
		/// <summary>
		/// Gets listener for logging
		/// </summary>
		public LogControlTraceListener TraceListener {
			get { return logControlTraceListener; }
		}

		/// <summary>
		/// TRACE listener for LogControl
		/// </summary>
		public class LogControlTraceListener : TraceListener {
			LogControl logControl;
			public bool useExtendedLogs = true;

			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="logControl">Log window</param>
			public LogControlTraceListener(LogControl logControl) {
				this.logControl = logControl;
			}
			/// <summary>
			/// Write message with "common category"
			/// </summary>
			/// <param name="message">Message</param>
			public override void Write(string message) {         
				// Write adds no timestamp or line break; only the WriteLine overloads do.
				Write(message, logControl.commonCategory);
			}
			/// <summary>
			/// Write message with "common category"
			/// </summary>
			/// <param name="message">Message</param>
			public override void WriteLine(string message) {
				WriteLine(message, logControl.commonCategory);
			}
			/// <summary>
			/// Write message with specified category
			/// </summary>
			/// <param name="message">Message</param>
			/// <param name="category">Category</param>
			public override void Write(string message, string category) {
				logControl.WriteCategory(message, category);
			}	  			

			/// <summary>
			/// Write message with specified category
			/// </summary>
			/// <param name="message">Message</param>
			/// <param name="category">Category</param>
			public override void WriteLine(string message, string category) {
				// Prefixes the current time and ends the line with CRLF, giving lines like "time :
				// message".
				logControl.WriteCategory(String.Format("{0} : {1}\r\n", DateTime.Now.ToString(), message), category);            
			}

			public override void WriteLine(object o) {
				if(o == null)
					return;

				// Exceptions passed without a category go to the localized Error category instead
				// of the common one.
				if(o is Exception) {
					WriteLine(o, Common.ResourceManager.GetHeader("CommonLog.Category.Error"));
					return;
				}
				WriteLine(o.ToString());
			}
			public override void WriteLine(object o, string category) {
				if(o == null)
					return;

				Exception exception = o as Exception;
				if(exception != null) {
					string res = "";
					// With useExtendedLogs the full exception text is shown, indented by 5.
					// Otherwise only its Message is shown.
					if(useExtendedLogs)
						res = String.Format("Exception:\r\n{0}", ErrorMessage.IncreaseRowsIndent(exception.ToString(), 5));
					else
						res = String.Format("Exception:\r\n{0}", exception.Message);
					WriteLine(res, category);
				}
				else
					WriteLine(o.ToString(), category);
			}
		}
		#endregion

		#region Eventhandlers
		void timerUpdate_Tick(object sender, EventArgs e) {
			try {
				lock(synTimer) {
					// The timer is disabled for the whole tick so no further tick runs while this
					// one is busy, for example while the error MessageBox is open.
					timerUpdate.Enabled = false;
					if(!timerEnabled) {
						//Other thread stopped timer after beginning of current timer tick
						return;
					}
				}

				//Add categories for future view
				lock(categoriesToAdd) {
					if(categoriesToAdd.Count > 0) {
						foreach(string category in categoriesToAdd)
							comboBoxCategory.Items.Add(category);
						categoriesToAdd.Clear();
					}
				}

				//Update text of interesting category
				string text = null;
				// The pending category is taken and reset in one locked step, so a write arriving
				// afterwards will be seen by the next tick.
				lock(categoryToUpdate) {
					text = categoryToUpdate.Value;
					categoryToUpdate.Value = null;
				}
				if(text != null) {
					lock(categoryData) {
						// The text box is refreshed if it shows the written category, or if it
						// shows common, which receives a copy of most writes. Any other selection
						// is left unchanged.
						if(comboBoxCategory.Text == text)
							SetCategoryText(text);
						else if(comboBoxCategory.Text == commonCategory)
							SetCategoryText(commonCategory);
					}
				}
			}
			catch(Exception ex) {
				MessageBox.Show(null, ex.ToString(), Common.ResourceManager.GetHeader("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally {
				// Restarts only if StopUpdateTimer was not called during the tick.
				lock(synTimer) {
					if(timerEnabled)
						timerUpdate.Start();
				}
			}
		}
		#endregion
		private void comboBoxCategory_SelectedIndexChanged(object sender, EventArgs e) {
			try {
				// SelectedIndex is -1 when nothing is selected, and then there is no buffer to
				// show.
				if(comboBoxCategory.SelectedIndex != -1) {
					lock(categoryData) {
						SetCategoryText(comboBoxCategory.Text);
					}
				}
			}
			catch(Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void cmiAddComment_Click(object sender, EventArgs e) {
			try {
				EditForm editForm = new EditForm();
                editForm.Icon = Common.ImageKeeper.GetIcon("text");
				editForm.Text = Common.ResourceManager.GetHeader("CommonLog.AddCommentHeader");
				editForm.LabelMessage = Common.ResourceManager.GetHeader("CommonLog.cmiAddComment.Description");
				// Line breaks are replaced by spaces so the comment becomes a single log line in
				// the Comment category. It is sent through Trace, so it appears here only if this
				// control's listener is registered with Trace.
				if(editForm.ShowDialog(this) == DialogResult.OK)
					Trace.WriteLine(editForm.EditText.Replace("\r\n", " "), Common.ResourceManager.GetHeader("CommonLog.Category.Comment"));
			}
			catch(Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void cmiCopy_Click(object sender, EventArgs e) {
			try {
				Clipboard.SetDataObject(textBoxLog.SelectedText);
			}
			catch(Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			try {
				// Copy is enabled only when some text is selected.
				cmiCopy.Enabled = textBoxLog.SelectionLength > 0;
			}
			catch(Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Visual options refresh handler
		/// </summary>
		private void Inv_FontSizeOptions_Changed() {
			try {
				Common.SetCommonFontSizeOptions(this);
			}
			catch(Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		/// <summary>
		/// Visual options refresh handler
		/// </summary>
		private void Inv_ColorOptions_Changed() {
			try {
				Common.SetCommonColorOptions(this);
			}
			catch(Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		/// <summary>
		/// Visual options refresh handler
		/// </summary>
		void ColorOptions_Changed() {
			//Invoke if not GUI part
			if(InvokeRequired) {
				// Config events may fire on another thread, so the update is marshalled to the UI
				// thread with Invoke, which waits for it to finish.
				Invoke(new ColorOptionsChangedDelegate(Inv_ColorOptions_Changed));
				return;
			}
			Inv_ColorOptions_Changed();
		}
		/// <summary>
		/// Visual options refresh handler
		/// </summary>
		void FontSizeOptions_Changed() {
			//Invoke if not GUI part
			if(InvokeRequired) {
				Invoke(new FontSizeOptionsChangedDelegate(Inv_FontSizeOptions_Changed));
				return;
			}
			Inv_FontSizeOptions_Changed();
		}
		/// <summary>
		/// Unregister from options
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnClosed(EventArgs e) {
			// Removing a new delegate built on the same method and instance detaches the handler
			// added in the constructor.
			Common.Config.ColorOptionsChanged -= new ColorOptionsChangedDelegate(ColorOptions_Changed);
			Common.Config.FontSizeOptionsChanged -= new FontSizeOptionsChangedDelegate(FontSizeOptions_Changed);

			base.OnClosed(e);
		}
	}
}
