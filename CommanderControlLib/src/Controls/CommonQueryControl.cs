/*
 * A Windows Forms user control that runs a query supplied by the caller on a background thread and
 * shows its results page by page. The Run button asks getQuery for a parameter and a run delegate,
 * and StartQuery resets the UI and starts DoQuery. DoQuery buffers each result and turns every
 * itemsOnPage results into a PageKeeper page, then pauses at the next result until the user
 * presses Continue. Finished pages reach the UI thread through BeginInvoke into Inv_AddPage, and
 * the remainder goes to Inv_QueryFinished. The ObjectRef fields closed, queryRunning and status
 * are shared flags between the two threads and also serve as their lock objects, and subclasses
 * render pages by overriding the empty virtual hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using dorlafen.Interfaces.CaseDB;
using UtilsLib.Generic;
using UtilsLib.Utills;
using SynGuard = UtilsLib.Utills.SynGuard;

namespace CommanderControlLib.Controls
{
    public class CommonQueryControl : UserControl
    {
        /// <summary>
        /// Localized texts, fetched once per type when the class is first used.
        /// </summary>
        protected static string strDoneResults = Common.ResourceManager.GetHeader("IndexReportControl.DoneResults");
        protected static string strDone = Common.ResourceManager.GetHeader("IndexReportControl.Done");
        protected static string strStopped = Common.ResourceManager.GetHeader("IndexReportControl.Stopped");
        protected static string strReady = Common.ResourceManager.GetHeader("IndexReportControl.Ready");
        protected static string strNavigatingToFile = Common.ResourceManager.GetHeader("IndexReportControl.NavigatingToFile");

        protected static string strRunningQuery = Common.ResourceManager.GetHeader("IndexReportControl.RunningQuery");
        protected static string strPreparingPage = Common.ResourceManager.GetHeader("IndexReportControl.PreparingPage");
        protected static string strQueryPaused = Common.ResourceManager.GetHeader("IndexReportControl.QueryPaused");
        /// <summary>
        /// Format string that receives the one-based page number, the one-based first item and the
        /// last item of the current page.
        /// </summary>
        protected static string strPageInfo =
            Common.ResourceManager.GetHeader("IndexReportControl.PageInfo");

        /// <summary>
        /// Next has two faces: strNext for ordinary paging, and strContinue when the newest page is
        /// shown while the query still runs.
        /// </summary>
        protected static string strNext = Common.ResourceManager.GetHeader("IndexReportControl.toolStripButtonNext");
        protected static string strContinue = Common.ResourceManager.GetHeader("IndexReportControl.toolStripButtonContinue");

        /// <summary>
        /// Besides labelling the query button, strRunQuery is the state test in
        /// toolStripButtonQuery_Click: a button showing this text starts a query, and any other
        /// text stops one.
        /// </summary>
        protected static string strRunQuery = Common.Model.ResourceManager.GetHeader("IndexReportControl.toolStripButtonQuery");
        protected static string strStopQuery = Common.Model.ResourceManager.GetHeader("IndexReportControl.toolStripButtonStop");

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripButton toolStripButtonFirst;
        private System.Windows.Forms.ToolStripButton toolStripButtonPrev;
        private System.Windows.Forms.ToolStripButton toolStripButtonNext;
        private System.Windows.Forms.ToolStripButton toolStripButtonLast;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripLabel toolStripLabelProgress;
        private System.Windows.Forms.ToolStripButton toolStripButtonQuery;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripLabel toolStripLabelItemsOnPage;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;

        /// <summary>
        /// Backing delegate of the EnableControls event; it is invoked with false just before a
        /// query starts and with true when it finishes.
        /// </summary>
        private EnableControlsDelegate enableControls;

        /// <summary>
        /// Set by OnClose and read under its own lock by the worker and by every invoked callback,
        /// so none of them touch the control after closing.
        /// </summary>
        protected ObjectRef<bool> closed = new ObjectRef<bool>(false);

        protected Thread queryThread;
        /// <summary>
        /// The worker enters this object through SynGuard for the whole queryRun call and exits it
        /// only while paused; the four-argument constructor lets several controls share one, and
        /// the three-argument one gives each control its own.
        /// </summary>
        private object synObject;

        /// <summary>
        /// Page size, -1 until StartQuery copies the spinner value in before the worker starts.
        /// </summary>
        protected int itemsOnPage = -1;
        protected PageKeeper pageKeeper;
        /// <summary>
        /// Text appended after the page info in the progress label; guarded by its own lock because
        /// both threads reach it.
        /// </summary>
        protected ObjectRef<string> status = new ObjectRef<string>("");
        /// <summary>
        /// Final status text: DoQuery resets it to strDone and switches it to strStopped when the
        /// thread is aborted.
        /// </summary>
        protected string finishedString = strDone;
        /// <summary>
        /// Page shown in panelShow; StartQuery sets it to null so the paging buttons stay disabled
        /// until the first page arrives.
        /// </summary>
        protected PageKeeper.Page currentPage = null;
        protected bool beforeAddPage;
        protected System.Windows.Forms.Panel panelShow;
        protected System.Windows.Forms.ToolStrip toolStripBottom;
        /// <summary>
        /// Signaled means the worker may keep taking results; DoQuery resets it after each full
        /// page, and a Continue click sets it again.
        /// </summary>
        protected ManualResetEvent waitQueryRun = new ManualResetEvent(true);
        /// <summary>
        /// Unsignaled only while the worker clears pageKeeper, so StopQuery and OnClose wait on it
        /// and an abort cannot land while pages are being disposed.
        /// </summary>
        protected ManualResetEvent waitQueryStop = new ManualResetEvent(true);
        /// <summary>
        /// True from the worker's start until Inv_QueryFinished; also the lock that UpdatePageInfo
        /// and the Next handler hold.
        /// </summary>
        protected ObjectRef<bool> queryRunning = new ObjectRef<bool>(false);
        protected System.Windows.Forms.ToolStripButton toolStripButtonStopNavigation;
        protected System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;

        /// <summary>
        /// Icons for Next in its ordinary form and in its Continue form.
        /// </summary>
        protected int buttonNextIndex = Common.ImageKeeper.GetIconIndex("button_next");
        protected int buttonNext2Index = Common.ImageKeeper.GetIconIndex("button_next2");
        /// <summary>
        /// Page-size spinner, inserted into the bottom tool strip by the constructor.
        /// </summary>
        protected ToolStripNumericUpDown toolStripNumericUpDown = new ToolStripNumericUpDown();
        /// <summary>
        /// Set when Next is used as Continue; AddPage then makes the next arriving page current if
        /// the user has not moved away.
        /// </summary>
        protected bool continueClicked = false;
        protected GetQueryDelegate getQuery;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommonQueryControl));
            this.toolStripBottom = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonQuery = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelItemsOnPage = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonFirst = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPrev = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonNext = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonLast = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelProgress = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButtonStopNavigation = new System.Windows.Forms.ToolStripButton();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.panelShow = new System.Windows.Forms.Panel();
            this.toolStripBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripBottom
            // 
            this.toolStripBottom.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripBottom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonQuery,
            this.toolStripSeparator3,
            this.toolStripLabelItemsOnPage,
            this.toolStripSeparator2,
            this.toolStripButtonFirst,
            this.toolStripButtonPrev,
            this.toolStripButtonNext,
            this.toolStripButtonLast,
            this.toolStripSeparator1,
            this.toolStripLabelProgress,
            this.toolStripButtonStopNavigation,
            this.toolStripProgressBar});
            this.toolStripBottom.Location = new System.Drawing.Point(0, 0);
            this.toolStripBottom.Name = "toolStripBottom";
            this.toolStripBottom.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripBottom.Size = new System.Drawing.Size(911, 25);
            this.toolStripBottom.TabIndex = 6;
            this.toolStripBottom.Text = "toolStripProgress";
            this.toolStripBottom.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripBottom_ItemClicked);
            // 
            // toolStripButtonQuery
            // 
            this.toolStripButtonQuery.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonQuery.Image")));
            this.toolStripButtonQuery.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonQuery.Name = "toolStripButtonQuery";
            this.toolStripButtonQuery.Size = new System.Drawing.Size(129, 22);
            this.toolStripButtonQuery.Text = "toolStripButtonQuery";
            this.toolStripButtonQuery.Click += new System.EventHandler(this.toolStripButtonQuery_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabelItemsOnPage
            // 
            this.toolStripLabelItemsOnPage.Name = "toolStripLabelItemsOnPage";
            this.toolStripLabelItemsOnPage.Size = new System.Drawing.Size(137, 22);
            this.toolStripLabelItemsOnPage.Text = "toolStripLabelItemsOnPage";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonFirst
            // 
            this.toolStripButtonFirst.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonFirst.Enabled = false;
            this.toolStripButtonFirst.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonFirst.Image")));
            this.toolStripButtonFirst.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonFirst.Name = "toolStripButtonFirst";
            this.toolStripButtonFirst.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonFirst.Text = "toolStripButtonFirst";
            // 
            // toolStripButtonPrev
            // 
            this.toolStripButtonPrev.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPrev.Enabled = false;
            this.toolStripButtonPrev.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPrev.Image")));
            this.toolStripButtonPrev.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonPrev.Name = "toolStripButtonPrev";
            this.toolStripButtonPrev.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonPrev.Text = "toolStripButton2";
            // 
            // toolStripButtonNext
            // 
            this.toolStripButtonNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonNext.Enabled = false;
            this.toolStripButtonNext.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonNext.Image")));
            this.toolStripButtonNext.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonNext.Name = "toolStripButtonNext";
            this.toolStripButtonNext.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonNext.Text = "toolStripButton3";
            // 
            // toolStripButtonLast
            // 
            this.toolStripButtonLast.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonLast.Enabled = false;
            this.toolStripButtonLast.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonLast.Image")));
            this.toolStripButtonLast.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonLast.Name = "toolStripButtonLast";
            this.toolStripButtonLast.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonLast.Text = "toolStripButton4";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabelProgress
            // 
            this.toolStripLabelProgress.Name = "toolStripLabelProgress";
            this.toolStripLabelProgress.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolStripLabelProgress.Size = new System.Drawing.Size(114, 22);
            this.toolStripLabelProgress.Text = "toolStripLabelProgress";
            // 
            // toolStripButtonStopNavigation
            // 
            this.toolStripButtonStopNavigation.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButtonStopNavigation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonStopNavigation.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonStopNavigation.Image")));
            this.toolStripButtonStopNavigation.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonStopNavigation.Name = "toolStripButtonStopNavigation";
            this.toolStripButtonStopNavigation.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonStopNavigation.Text = "toolStripButton1";
            this.toolStripButtonStopNavigation.Visible = false;
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripProgressBar.AutoSize = false;
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolStripProgressBar.Size = new System.Drawing.Size(150, 16);
            this.toolStripProgressBar.Visible = false;
            // 
            // panelShow
            // 
            this.panelShow.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelShow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelShow.Location = new System.Drawing.Point(0, 25);
            this.panelShow.Name = "panelShow";
            this.panelShow.Size = new System.Drawing.Size(911, 282);
            this.panelShow.TabIndex = 7;
            // 
            // CommonQueryControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelShow);
            this.Controls.Add(this.toolStripBottom);
            this.Name = "CommonQueryControl";
            this.Size = new System.Drawing.Size(911, 307);
            this.toolStripBottom.ResumeLayout(false);
            this.toolStripBottom.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// The synchronized accessors lock the instance while the delegate chain is changed, so
        /// adds and removes from different threads do not lose handlers.
        /// </summary>
        public event EnableControlsDelegate EnableControls
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                enableControls += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                enableControls -= value;
            }
        }

        /// <summary>
        /// Gives the control a private synchronization object, so its worker never waits for
        /// another control's query.
        /// </summary>
        public CommonQueryControl(IDataProvider provider, GetQueryDelegate getQuery, IPageDataCreator pageDataCreator)
            : this(provider, getQuery, pageDataCreator, new object())
        {
        }

        /// <summary>
        /// The PageKeeper is built before InitializeComponent; the tool strip is then changed and
        /// localized.
        /// </summary>
        public CommonQueryControl(IDataProvider provider, GetQueryDelegate getQuery, IPageDataCreator pageDataCreator, object synObject)
        {
            pageKeeper = new PageKeeper(provider, pageDataCreator);
            this.getQuery = getQuery;
            this.synObject = synObject;
            InitializeComponent();

            // изменяем структуру панели "toolStripBottom"
            toolStripBottom.Items.Insert(3, toolStripNumericUpDown);
            // Value must fall inside this range, so Minimum and Maximum are set before the saved
            // page size is applied; a minimum of 1 keeps the page-size test in DoQuery meaningful.
            toolStripNumericUpDown.NumericUpDownControl.Minimum = 1;
            toolStripNumericUpDown.NumericUpDownControl.Maximum = 1000000000;
            toolStripNumericUpDown.NumericUpDownControl.Value = Common.Config.IndexReportItemsOnPage;

            toolStripLabelProgress.Text = strReady;
            // The image list is attached first, because the ImageIndex values below index into it.
            toolStripBottom.ImageList = Common.ImageKeeper.SmallIconsList;
            toolStripButtonFirst.ImageIndex = Common.ImageKeeper.GetIconIndex("button_first");
            toolStripButtonPrev.ImageIndex = Common.ImageKeeper.GetIconIndex("button_prev");
            toolStripButtonNext.ImageIndex = buttonNextIndex;
            toolStripButtonLast.ImageIndex = Common.ImageKeeper.GetIconIndex("button_last");
            toolStripButtonStopNavigation.ImageIndex = Common.ImageKeeper.GetIconIndex("exit");
            toolStripLabelItemsOnPage.Text = Common.Model.ResourceManager.GetHeader("IndexReportControl.toolStripLabelItemsOnPage");

            toolStripButtonQuery.Text = strRunQuery;
            toolStripButtonQuery.ImageIndex = Common.ImageKeeper.GetIconIndex("gobrowser");
            toolStripButtonFirst.Text = Common.Model.ResourceManager.GetHeader("IndexReportControl.toolStripButtonFirst");
            toolStripButtonPrev.Text = Common.Model.ResourceManager.GetHeader("IndexReportControl.toolStripButtonPrev");
            toolStripButtonNext.Text = Common.Model.ResourceManager.GetHeader("IndexReportControl.toolStripButtonNext");
            toolStripButtonLast.Text = Common.Model.ResourceManager.GetHeader("IndexReportControl.toolStripButtonLast");
            toolStripButtonStopNavigation.Text = Common.Model.ResourceManager.GetHeader("IndexReportControl.toolStripButtonStopNavigation");

            Common.SetCommonFormOptions(this);
        }

        public IDataProvider Provider
        {
            get { return pageKeeper.Provider; }
        }

        /// <summary>
        /// Acts like a click on the query button: it starts a query or stops the running one,
        /// depending on the button text.
        /// </summary>
        public void QueryClick()
        {
            toolStripButtonQuery_Click(null, null);
        }

        /// <summary>
        /// Order matters: closed is set first so the worker and pending callbacks bail out, then
        /// the thread is aborted once no Clear is in progress, and only after that are the subclass
        /// hook, the saved page size and page disposal handled.
        /// </summary>
        public void OnClose()
        {
            lock (closed)
            {
                closed.Value = true;
            }
            if (queryThread != null && queryThread.IsAlive)
            {
                waitQueryStop.WaitOne();
                queryThread.Abort();
            }
            try
            {
                ClosingWork();
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }

            // The spinner's current value is saved as the page size for the next control.
            NumericUpDown cntrl = toolStripNumericUpDown.NumericUpDownControl;
            if (cntrl != null)
            {
                Common.Config.IndexReportItemsOnPage = (int)cntrl.Value;
            }

            pageKeeper.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// Sets the paging buttons and progress label from currentPage, the page count and the
        /// query state; it runs on the UI thread. With three pages and currentPage.Number 2, for
        /// example, the page is last but not first: First and Prev are enabled, Last is disabled,
        /// and Next is enabled only while the query runs and the worker is paused.
        /// </summary>
        protected void UpdatePageInfo()
        {
            lock (queryRunning)
            {
                if (currentPage != null)
                {
                    bool firstPage = currentPage.Number == 0;
                    // The >= treats any page at or beyond the last index as last.
                    bool lastPage = currentPage.Number >= pageKeeper.Pages.Count - 1;
                    toolStripButtonNext.Text = strNext;
                    toolStripButtonNext.ImageIndex = buttonNextIndex;
                    if (firstPage && lastPage)
                    {
                        toolStripButtonFirst.Enabled = false;
                        toolStripButtonPrev.Enabled = false;
                        // With a single page, Next is offered as Continue whenever the query is
                        // still running.
                        toolStripButtonNext.Enabled = queryRunning.Value;
                        if (queryRunning.Value)
                        {
                            toolStripButtonNext.Text = strContinue;
                            toolStripButtonNext.ImageIndex = buttonNext2Index;
                        }
                        toolStripButtonLast.Enabled = false;
                    }
                    else if (firstPage)
                    {
                        toolStripButtonFirst.Enabled = false;
                        toolStripButtonPrev.Enabled = false;
                        toolStripButtonNext.Enabled = true;
                        toolStripButtonLast.Enabled = true;
                    }
                    else if (lastPage)
                    {
                        toolStripButtonFirst.Enabled = true;
                        toolStripButtonPrev.Enabled = true;
                        // WaitOne with a zero timeout only polls: an unsignaled event means the
                        // worker is paused after a full page, so Continue is offered only then.
                        toolStripButtonNext.Enabled = queryRunning.Value && !waitQueryRun.WaitOne(0, false);
                        if (queryRunning.Value)
                        {
                            toolStripButtonNext.Text = strContinue;
                            toolStripButtonNext.ImageIndex = buttonNext2Index;
                        }
                        toolStripButtonLast.Enabled = false;
                    }
                    else
                    {
                        toolStripButtonFirst.Enabled = true;
                        toolStripButtonPrev.Enabled = true;
                        toolStripButtonNext.Enabled = true;
                        toolStripButtonLast.Enabled = true;
                    }

                    lock (status)
                    {
                        // For example, Number 1, StartItem 50 and Count 50 yield page 2 and items
                        // 51 to 100, followed by the status text.
                        toolStripLabelProgress.Text = string.Format(strPageInfo, currentPage.Number + 1,
                        currentPage.StartItem + 1, currentPage.StartItem + currentPage.Count) + status.Value;
                    }
                }
                else
                {
                    toolStripButtonFirst.Enabled = false;
                    toolStripButtonPrev.Enabled = false;
                    toolStripButtonNext.Enabled = false;
                    toolStripButtonLast.Enabled = false;
                    lock (status)
                    {
                        toolStripLabelProgress.Text = status.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Hook run on the UI thread by StartQuery before the panel is cleared and the worker
        /// starts.
        /// </summary>
        protected virtual void PrepareToQuery()
        {
        }

        /// <summary>
        /// Hook for the stop-navigation button.
        /// </summary>
        protected virtual void StopNavigation()
        {
        }

        /// <summary>
        /// Hook that must render the given page into panelShow; it is called whenever a page
        /// becomes current.
        /// </summary>
        protected virtual void ShowPage(PageKeeper.Page page)
        {
        }

        /// <summary>
        /// Hook run by OnClose after the worker is stopped; its exceptions are reported, not
        /// thrown.
        /// </summary>
        protected virtual void ClosingWork()
        {
        }

        /// <summary>
        /// Runs on the UI thread: it switches the button to Stop, locks the spinner, clears the
        /// view and then starts the worker. itemsOnPage is stored before the thread starts because
        /// the worker's callback reads it.
        /// </summary>
        private void StartQuery(int itemsOnPage, object param, QueryRunDelegate queryRun)
        {
            toolStripProgressBar.Visible = false;
            toolStripButtonStopNavigation.Visible = false;
            status.Value = strRunningQuery;
            toolStripButtonQuery.Text = strStopQuery;
            toolStripButtonQuery.ImageIndex = Common.ImageKeeper.GetIconIndex("stopbrowser");
            toolStripNumericUpDown.Enabled = false;

            currentPage = null;

            this.itemsOnPage = itemsOnPage;
            UpdatePageInfo();
            PrepareToQuery();
            try
            {
                // The panel is emptied with layout suspended, and the finally block always resumes
                // layout.
                panelShow.SuspendLayout();
                panelShow.Controls.Clear();
            }
            finally
            {
                panelShow.ResumeLayout();
            }


            queryThread = new Thread(DoQuery);
            // ParameterizedThreadStart takes one object, so the parameter and the run delegate
            // travel packed in an array.
            queryThread.Start(new object[] { param, queryRun });
        }

        /// <summary>
        /// Returns true only if a live worker was aborted; the abort makes DoQuery record
        /// strStopped and post Inv_QueryFinished, which restores the button.
        /// </summary>
        private bool StopQuery()
        {
            if (queryThread != null && queryThread.IsAlive)
            {
                waitQueryStop.WaitOne();
                queryThread.Abort();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Worker thread body: it resets the page store, runs queryRun and cuts the result stream
        /// into pages. It pauses after each full page until Continue is pressed, and on any exit it
        /// posts the leftover results as a final page.
        /// </summary>
        private void DoQuery(object obj)
        {
            finishedString = strDone;
            ArrayList results = new ArrayList();
            try
            {
                object[] param = (object[])obj;
                object queryParam = param[0];
                QueryRunDelegate queryRun = (QueryRunDelegate)param[1];
                lock (queryRunning)
                {
                    queryRunning.Value = true;
                    // continueClicked is reset under the same lock that the Next handler holds
                    // while it sets the flag.
                    continueClicked = false;
                }
                // The event is signaled up front, so results before the first full page never
                // wait.
                waitQueryRun.Set();
                try
                {
                    waitQueryStop.Reset();
                    pageKeeper.Clear();
                }
                finally
                {
                    waitQueryStop.Set();
                }

                using (SynGuard guard = new SynGuard(synObject))
                {
                    // The query button was disabled at start; the first result re-enables it on
                    // the UI thread, so Stop becomes available only once results flow.
                    bool firstCallback = false;
                    guard.Enter();
                    queryRun(queryParam, delegate(object result)
                    {
                        if (!firstCallback)
                        {
                            BeginInvoke(new ThreadStart(Inv_MakeStopButtonEnabled));
                            firstCallback = true;
                        }

                        // A zero-timeout poll; if a full page has reset the event, the guard is
                        // released while the thread blocks until Continue, then entered again
                        // before work resumes.
                        if (!waitQueryRun.WaitOne(0, false))
                        {
                            guard.Exit();
                            waitQueryRun.WaitOne();
                            guard.Enter();
                        }

                        results.Add(result);
                        // With itemsOnPage 50, the 50th result turns items 0–49 into a page and
                        // empties the buffer, and results 51–100 start the next one.
                        if (results.Count >= itemsOnPage)
                        {
                            PageKeeper.Page page = pageKeeper.AddPage(results);
                            lock (closed)
                            {
                                if (closed.Value)
                                {
                                    // After closing, nothing more is posted to the control.
                                    return;
                                }
                            }

                            // The event is reset before the page is posted, so the very next
                            // result pauses the worker.
                            waitQueryRun.Reset();
                            BeginInvoke(new AddPageDelegate(Inv_AddPage), new object[] { page });
                            results.Clear();
                        }
                    });
                }
            }
            catch (ThreadAbortException)
            {
                finishedString = strStopped;
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
            finally
            {
                // Leftover results form a last, shorter page: 120 results with page size 50 give
                // two full pages here, plus a final page of 20. An empty buffer posts null, so
                // only the finishing step runs.
                lock (closed)
                {
                    if (!closed.Value)
                    {
                        PageKeeper.Page page = null;
                        if (results.Count > 0)
                        {
                            page = pageKeeper.AddPage(results);
                        }

                        BeginInvoke(new AddPageDelegate(Inv_QueryFinished), new object[] { page });
                    }
                }

            }

        }

        private delegate void AddPageDelegate(PageKeeper.Page page);

        /// <summary>
        /// Runs on the UI thread and decides whether a new page becomes current: the first page
        /// always does, and a later one only if Continue was pressed and the user still views the
        /// page just before it. With pages 0 and 1 shown on 1, page 2 makes Count 3, and since 1 ==
        /// 3 - 2 it is displayed.
        /// </summary>
        private void AddPage(PageKeeper.Page page)
        {
            lock (pageKeeper.Pages)
            {
                bool firstPage = page.Number == 0;
                if (!firstPage && continueClicked)
                {
                    if (currentPage.Number == pageKeeper.Pages.Count - 2)
                    {
                        firstPage = true;
                    }
                    continueClicked = false;
                }

                if (firstPage)
                {
                    ShowPage(page);
                    currentPage = page;
                }

                UpdatePageInfo();
            }
        }

        /// <summary>
        /// BeginInvoke target for each full page; a page that arrives after closing is dropped.
        /// </summary>
        private void Inv_AddPage(PageKeeper.Page page)
        {
            try
            {
                lock (closed)
                {
                    if (closed.Value)
                    {
                        return;
                    }
                }

                lock (status)
                {
                    status.Value = strPreparingPage;
                    beforeAddPage = true;
                }

                AddPage(page);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// BeginInvoke target fired by the worker's first result.
        /// </summary>
        private void Inv_MakeStopButtonEnabled()
        {
            try
            {
                toolStripButtonQuery.Enabled = true;
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// BeginInvoke target that ends a query: queryRunning is cleared before the last page and
        /// UpdatePageInfo are handled, so Next stops offering Continue. Then the Run button, the
        /// spinner and the listeners' controls are restored.
        /// </summary>
        private void Inv_QueryFinished(PageKeeper.Page page)
        {
            try
            {
                lock (closed)
                {
                    if (closed.Value)
                    {
                        return;
                    }
                }

                lock (queryRunning)
                {
                    queryRunning.Value = false;
                }
                lock (status)
                {
                    status.Value = finishedString;
                    beforeAddPage = true;
                }
                if (page != null)
                {
                    AddPage(page);
                }
                UpdatePageInfo();
                toolStripButtonQuery.Enabled = true;
                toolStripButtonQuery.Text = strRunQuery;
                toolStripButtonQuery.ImageIndex = Common.ImageKeeper.GetIconIndex("gobrowser");
                toolStripNumericUpDown.Enabled = true;

                if (enableControls != null)
                {
                    enableControls(true);
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Moves currentPage for First, Prev, Next and Last under the page-list lock, then shows
        /// the page and refreshes the buttons; other items change nothing.
        /// </summary>
        private void toolStripBottom_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            try
            {
                if (e.ClickedItem == toolStripButtonStopNavigation)
                {
                    StopNavigation();
                }
                else
                {
                    bool update = true;
                    lock (pageKeeper.Pages)
                    {
                        if (e.ClickedItem == toolStripButtonFirst)
                        {
                            currentPage = pageKeeper.Pages[0];
                        }
                        else if (e.ClickedItem == toolStripButtonPrev)
                        {
                            // Prev relies on page numbers matching list indexes, which
                            // PageKeeper.AddPage gives.
                            currentPage = pageKeeper.Pages[currentPage.Number - 1];
                        }
                        else if (e.ClickedItem == toolStripButtonNext)
                        {
                            lock (queryRunning)
                            {
                                // Next on the newest page of a running query is Continue: it flags
                                // the request, releases the paused worker and disables Next until
                                // the next page arrives, without changing currentPage.
                                if (queryRunning.Value && currentPage.Number == pageKeeper.Pages.Count - 1)
                                {
                                    continueClicked = true;
                                    status.Value = strRunningQuery;
                                    UpdatePageInfo();
                                    toolStripButtonNext.Enabled = false;
                                    waitQueryRun.Set();
                                    return;
                                }
                                currentPage = pageKeeper.Pages[currentPage.Number + 1];

                            }
                        }
                        else if (e.ClickedItem == toolStripButtonLast)
                        {
                            currentPage = pageKeeper.Pages[pageKeeper.Pages.Count - 1];
                        }
                        else
                        {
                            update = false;
                        }
                    }

                    if (update)
                    {
                        ShowPage(currentPage);
                        UpdatePageInfo();
                    }
                };
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Starts or stops a query depending on the button text; after either action the button
        /// stays disabled until the first result or the end of the query re-enables it.
        /// </summary>
        private void toolStripButtonQuery_Click(object sender, EventArgs e)
        {
            try
            {
                if (getQuery != null)
                {
                    if (toolStripButtonQuery.Text == strRunQuery)
                    {
                        object queryParam = null;
                        QueryRunDelegate queryRun = null;
                        // getQuery fills both values; a null queryRun means nothing runs and the
                        // UI is left unchanged.
                        getQuery(ref queryParam, ref queryRun);
                        if (queryRun != null)
                        {
                            if (enableControls != null)
                            {
                                enableControls(false);
                            }
                            StartQuery((int)toolStripNumericUpDown.NumericUpDownControl.Value, queryParam, queryRun);
                            toolStripButtonQuery.Enabled = false;
                        }
                    }
                    else if (StopQuery())
                    {
                        toolStripButtonQuery.Enabled = false;
                    }
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        public delegate void EnableControlsDelegate(bool enable);

        /// <summary>
        /// The callee sets queryParam and queryRun through the refs; a null queryRun cancels the
        /// start.
        /// </summary>
        public delegate void GetQueryDelegate(ref object queryParam, ref QueryRunDelegate queryRun);

        /// <summary>
        /// Runs on the worker thread and reports each result through resultsCallback; the callback
        /// may block to pause the query.
        /// </summary>
        public delegate void QueryRunDelegate(object param, ResultDataDelegate resultsCallback);

        /// <summary>
        /// Builds the disposable payload of one page from its batch of results; it is called on the
        /// worker thread while the page list is locked.
        /// </summary>
        public interface IPageDataCreator
        {
            IDisposable CreatePageData(ArrayList results, PageKeeper pageKeeper);
        }


        /// <summary>
        /// Holds the pages of the current query in order, together with a running item total; every
        /// change locks the pages list, which the UI thread also locks while navigating.
        /// </summary>
        public class PageKeeper : IDisposable
        {
            private IDataProvider provider;
            private int total;
            private IPageDataCreator pageDataCreator;

            public PageKeeper(IDataProvider provider, IPageDataCreator pageDataCreator)
            {
                this.provider = provider;
                this.pageDataCreator = pageDataCreator;
            }

            private List<Page> pages = new List<Page>();
            public List<Page> Pages
            {
                get { return pages; }
            }
            public int Total
            {
                get { return total; }
            }

            /// <summary>
            /// One page: its zero-based number, the index of its first item in the whole result,
            /// its item count, and the payload that it owns and disposes.
            /// </summary>
            public class Page : IDisposable
            {
                IDisposable data;

                public Page(int number, int startItem, int count, IDisposable data)
                {
                    this.number = number;
                    this.count = count;
                    this.startItem = startItem;
                    this.data = data;
                }
                private int number;
                public int Number
                {
                    get { return number; }
                }
                private int count;
                public int Count
                {
                    get { return count; }
                }
                private int startItem;
                public int StartItem
                {
                    get { return startItem; }
                }
                public IDisposable Data
                {
                    get { return data; }
                }

                public void Dispose()
                {
                    data.Dispose();
                    data = null;
                }
            }

            public IDataProvider Provider
            {
                get { return provider; }
            }

            /// <summary>
            /// Disposes every page and then resets the list and the total, so numbering starts
            /// again at 0.
            /// </summary>
            public void Clear()
            {
                lock (pages)
                {
                    foreach (Page page in pages)
                    {
                        page.Dispose();
                    }
                    pages.Clear();
                    total = 0;
                }
            }

            /// <summary>
            /// The page number is the current count and the start item is the total before adding.
            /// With total 100 and 30 results, the page is Number 2 (if two pages exist) with
            /// StartItem 100, and the total becomes 130.
            /// </summary>
            public Page AddPage(ArrayList results)
            {
                Page page = null;
                lock (pages)
                {
                    page = new Page(pages.Count, total, results.Count, pageDataCreator.CreatePageData(results, this));
                    pages.Add(page);
                    total += results.Count;
                }
                return page;
            }

            /// <summary>
            /// Disposing the keeper only clears it; the list stays usable afterwards.
            /// </summary>
            public void Dispose()
            {
                Clear();
            }
        }


    }
}
