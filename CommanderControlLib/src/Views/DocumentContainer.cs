/*
 * Hosts one navigable document tab: a URL combo box with a Go/Stop button, a panel that shows a
 * BaseView, and a status strip with progress. URLs go through OpenURL to a URLNavigator. Its
 * NavigationComplete callback either builds a view with MainFactory, installs it through OpenView
 * and updates the back/forward history, or shows an error panel with the last URL found. Navigator
 * and view events arrive on other threads, so each handler waits for Load, drops out once closed
 * is set, and marshals to the UI thread through DockPanel. Flags under their own locks stop
 * re-entrant combo box events and manager callbacks from starting new navigations. Views removed
 * by OpenView or the close methods are cleaned up on a background thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using CommanderControlLib.Controls;
using System.Threading;
using CommanderControlLib.NodeControls;
using LanneTra.NodesLogic;
using UtilsLib.Generic;

namespace CommanderControlLib.Views
{
    public partial class DocumentContainer : DockContent, CommanderControlLib.Controls.IDockView
    {
        #region Fields

        /// <summary>
        /// The hosted view. It is null before the first navigation, after CloseView or
        /// CloseDocument, and after a navigation that produced no view.
        /// </summary>
        private BaseView view = null;

        /// <summary>
        /// URL of the view on display. OpenURL skips any URL equal to it, so SafeOpenURL and the
        /// link handler set it to "" to force a reload of the same address.
        /// </summary>
        private string currentURL = null;

        /// <summary>
        /// Set once, in the Load handler. Every navigator and view event handler waits on it, so
        /// nothing is marshalled to the UI before the form has loaded.
        /// </summary>
        private ManualResetEvent waitToInitialize = new ManualResetEvent(false);
        /// <summary>
        /// OpenURL resets it when a navigation starts. Inv_view_Finished sets it again, which
        /// releases callers blocked in WaitToNavigate.
        /// </summary>
        private ManualResetEvent waitToNavigate = new ManualResetEvent(false);

        // foe navigation
        private URLNavigator navigator = new URLNavigator();
        /// <summary>
        /// True while the navigator or the view is loading. It decides whether the action button
        /// navigates or stops, and whether view progress values are shown. Guarded by syncLoading.
        /// </summary>
        private bool loading = false;
        /// <summary>
        /// Once true, OpenURL, SafeOpenURL and every marshalled event handler return without
        /// acting. Guarded by syncClosed.
        /// </summary>
        private bool closed = false;
        private object syncLoading = new object();
        private object syncClosed = new object();

        /// <summary>
        /// Raised while this class writes the combo box text itself, so an OpenURL reached from the
        /// resulting combo box events returns without navigating.
        /// </summary>
        private bool lockNavagivation = false;
        private object syncLockNavagivation = new object();

        /// <summary>
        /// Raised while ExplorerManager is told that a node navigation finished, so an OpenView
        /// re-entered during that call returns at once.
        /// </summary>
        private bool lockOpenView = false;
        private object syncLockOpenView = new object();

        /// <summary>
        /// Back/forward list of URLs. historyCounter is the index of the current entry and is -1
        /// while the list is empty; both are only read or changed under lock(history).
        /// </summary>
        private List<string> history = new List<string>();
        private int historyCounter = -1;

        /// <summary>
        /// Use for hadling this situation 
        /// 
        /// * get URL node with parameters foe example [root]/planning/kit/1?filter=dayAfter
        /// * after click on node navigator try to find next URL in cashe this URL but with diffrent parameters
        /// * [root]/planning/kit/1?filter=today
        /// * and find it successfull, but it is not that what we need
        /// * no intersting URL dioesn't have parameters - we try to find with diferent parameters.
        /// * We will open this view with empty parameters.
        /// 
        /// But navigation URL will be diferented from current URL. For this situation we will use this flag
        /// </summary>
        private bool navigateByHistory = false;

        /// <summary>
        /// if navigator.NavigationIsRunning then this field connetain URL which is navigate now
        /// </summary>
        private string navigatingURL = null;
        #endregion

        /// <summary>
        /// Created in the constructor with this document and kept for the form's lifetime.
        /// </summary>
        private CommanderControlLib.Controls.DockDblClickCloser closer = null;
        
        #region .ctor
        
        /// <summary>
        /// Builds the UI, fills the URL suggestions and wires the navigator and color-option
        /// events. No navigation starts until OpenURL, SafeOpenURL or OpenView is called.
        /// </summary>
        public DocumentContainer()
        {
            InitializeComponent();

            comboBoxURL.AutoCompleteCustomSource.Add("emx://");

            buttonAction.Image = Common.ImageKeeper.GetImage("gobrowser");
            buttonAction.Text = Common.ResourceManager.GetHeader("DocumentContainer.GoButton");
            urlPanel.Text = Common.ResourceManager.GetHeader("DocumentContainer.URL");

            labelError.Text = Common.ResourceManager.GetHeader("Error")+": " + Common.ResourceManager.GetMessage("CantNavigateToURL");
            labelLastFoundURL.Text = Common.ResourceManager.GetMessage("LastFoundURL");

            // Replaces the DockTop value set in InitializeComponent, so the container can dock
            // only as a document.
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
            // Takes panelError, which the designer placed inside panelView, off the panel. It is
            // added back only when a navigation yields no view.
            panelView.Controls.Clear();
            this.TabText = Common.ResourceManager.GetHeader("DocumentContainer.NewPage");

            panelError.Dock = DockStyle.Fill;
            
            //Add "emx://project ids" on url suggestion list
            comboBoxURL.AutoCompleteCustomSource.Add("emx://FENSATIX");
            try
            {
                string[] recentCases = CommanderControlLib.Common.Config.RecentCases;
                if (recentCases != null)
                {
                    int intPos;
                    string strTempProjectIds;
                    string strTempURL;

                    foreach (string strTempCaseFilePath in recentCases)
                    {
                        intPos = strTempCaseFilePath.LastIndexOf("\\");

                        // make sure we found a backslash and that we didn't find it at the last character of the string
                        if (intPos != -1 && (intPos < strTempCaseFilePath.Length - 1))
                        {
                            strTempProjectIds = strTempCaseFilePath.Substring(intPos + 1); // extract out the project ids
                            if (strTempProjectIds.ToLower().EndsWith(".cemx"))
                            { 
                                // Five is the length of ".cemx". A file named only ".cemx" leaves
                                // an empty id, which the next check skips.
                                strTempProjectIds = strTempProjectIds.Substring(0, strTempProjectIds.Length - 5);
                            }
                            if (strTempProjectIds != "")
                            {
                                strTempURL = "emx://" + strTempProjectIds; // put together the URL
                                // A suggestion is added only once, even when several recent paths
                                // share a file name.
                                if (!(comboBoxURL.AutoCompleteCustomSource.Contains(strTempURL)))
                                {
                                    comboBoxURL.AutoCompleteCustomSource.Add(strTempURL);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while reading the recent cases costs only the suggestions, and
                // construction goes on.
                CommanderControlLib.Common.ExplorerManager.OnProcessException(ex);
            }

            // The navigator may raise these on another thread. The handlers wait for Load and then
            // marshal to the form's thread.
            navigator.ReportProgress += new URLNavigator.ReportProgressDelegate(navigator_ReportProgress);
            navigator.NavigationComplete += new URLNavigator.NavigationCompleteDelegate(navigator_NavigationComplete);

            CommanderControlLib.Common.SetCommonFormOptions(this);

            this.Icon = CommanderControlLib.Common.ImageKeeper.GetIcon(ImageName);
            panelView.BackColor = CommanderControlLib.Common.Config.DefaultBackgroundColor;
            // Unsubscribed in OnClosed, so the shared config does not keep calling into a closed
            // form.
            CommanderControlLib.Common.Config.ColorOptionsChanged += ColorOptions_Changed;

            this.closer = new DockDblClickCloser(this);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Icon key of the hosted view, or null when there is none. The constructor reads it before
        /// any view exists.
        /// </summary>
        public string ImageName
        {
            get
            {
                if( view != null )
                    return view.ImageName;

                return null;
            }
        }

        public BaseView View
        {
            get
            {
                return view;
            }
        }

        public NodeCategory Category
        {
            get
            {
                if (view != null)
                    return view.Category;

                return NodeCategory.Unknown;
            }
        }

        /// <summary>
        /// Passed straight through from the navigator; public OpenView declines views while this is
        /// true.
        /// </summary>
        public bool NavigationIsRunning
        {
            get 
            {
                return navigator.NavigationIsRunning;
            }
        }

        /// <summary>
        /// Is document closed?
        /// </summary>
        public bool Closed
        {
            get 
            {
                lock (syncClosed)
                {
                    return closed;
                }
            }
        }

        /// <summary>
        /// if navigator.NavigationIsRunning then this property return URL which is navigate now, 
        /// else null
        /// </summary>
        public string NavigatingURL
        {
            // Holds the URL with its query removed; for example, ".../kit/1?filter=today" is held
            // as ".../kit/1". OpenView replaces it with the active node URL, and CloseDocument
            // clears it.
            get 
            {
                return navigatingURL;
            }
        }

        /// <summary>
        /// Write-only; it hides or shows the bottom status strip.
        /// </summary>
        public bool VisibleStatusBar
        {
            set 
            {
                this.toolStripBottom.Visible = value;
            }
        }
        #endregion

        #region Loading flag
        /// <summary>
        /// If false, then open view is loading.
        /// If true, mean that now we wating for answer from server, 
        /// and last Progress event can't be comlet operation.
        /// This case occured when we fill ActiveDirectoryTree.
        /// </summary>
        private void SetFinishedLoading(bool val)
        {
            // With true it restores the Go state and re-enables the button and combo box that
            // buttonAction_Click disabled while stopping. With false it switches to the Stop state
            // and shows the progress bar, and the combo box stays enabled.
            lock (syncLoading)
            {
                if (val)
                {
                    toolStripProgressBar.Visible = false;
                    buttonAction.Image = CommanderControlLib.Common.ImageKeeper.GetImage("gobrowser");
                    buttonAction.Text = Common.ResourceManager.GetHeader("DocumentContainer.GoButton");
                    buttonAction.Enabled = true;
                    comboBoxURL.Enabled = true;
                }
                else
                {
                    toolStripProgressBar.Visible = true;
                    buttonAction.Image = CommanderControlLib.Common.ImageKeeper.GetImage("stopbrowser");
                    buttonAction.Text = Common.ResourceManager.GetHeader("DocumentContainer.StopButton");
                }

                // loading is the inverse of the argument, so Inv_view_Progress only shows progress
                // values between a false call and the next true call.
                loading = !val;
            }
        }
        #endregion

        #region Navigation Buttons Helpers

        /// <summary>
        /// Чекаем кнопки (back и forward)
        /// </summary>
        /// <param name="backEnable"></param>
        /// <param name="forwardEnable"></param>
        public void ChechNavigateButtons(ref bool backEnable, ref bool forwardEnable, ref bool levelUpEnable)
        {
            // check level up
            if (view != null && view.ActiveNode != null && view.ActiveNode.Parent != null)
            {
                // This method only ever sets levelUpEnable to true, so in the other cases the
                // caller's value stays as it was.
                levelUpEnable = true;
            }
            
            // check back/forward
            lock (history)
            {
                // With three entries and counter 1 both buttons are enabled. With counter 2
                // forward is disabled; with counter 0 back is disabled.
                backEnable = historyCounter > 0;
                forwardEnable = historyCounter < history.Count - 1;
            }
        }

        public void NavigateBack()
        {
            lock (history)
            {
                if( historyCounter > 0 )
                {
                    historyCounter--;
                    // The counter is moved before the navigation runs. The flag tells
                    // Inv_navigator_NavigationComplete to overwrite the entry at the counter
                    // instead of appending a new one.
                    navigateByHistory = true;
                    OpenURL(history[historyCounter]);
                }
            }
        }

        public void NavigateForward()
        {
            lock (history)
            {
                if( historyCounter < history.Count - 1 )
                {
                    historyCounter++;
                    navigateByHistory = true;
                    OpenURL(history[historyCounter]);
                }
            }
        }

        public void LevelUp()
        {
            if (view != null && view.ActiveNode != null && view.ActiveNode.Parent != null)
            {
                // Navigates by the parent node's URL, so history records it like any typed URL.
                OpenURL(view.ActiveNode.Parent.URL);
            }
        }

        #endregion

        #region Hook/Unhook view
        
        /// <summary>
        /// Hook view for recive messages,
        /// отслеживаем
        /// 1 - прогресс,
        /// 2 - завершение инициализации,
        /// 3 - закрыть документ
        /// </summary>
        private void Hook(BaseView view)
        {
            view.Progress += new ProgressDelegate(view_Progress);
            view.Finished += new FinishedDelegate(view_Finished);
            view.Close += new FinishedDelegate(view_Close);
            view.EnableProgress += new EnableProgressDelegate(view_EnableProgress);
            view.ChangeDocumentURL += new ChangeDocumentURLDelegate(view_ChangeDocumentURL);

            // Gives the view a back-reference to this container; Unhook clears it.
            view.DocumentContainer = this;
        }

        /// <summary>
        /// Снимаем ставим "крюки" с объекта чтобы он не
        /// посылал нам сообщения
        /// </summary>
        /// <param name="view"></param>
        private void Unhook(BaseView view)
        {
            // Delegates made from the same method and instance compare equal, so each -= removes
            // the handler that Hook added.
            view.Progress -= new ProgressDelegate(view_Progress);
            view.Finished -= new FinishedDelegate(view_Finished);
            view.Close -= new FinishedDelegate(view_Close);
            view.EnableProgress -= new EnableProgressDelegate(view_EnableProgress);
            view.ChangeDocumentURL -= new ChangeDocumentURLDelegate(view_ChangeDocumentURL);

            view.DocumentContainer = null;
        }
        #endregion

        #region Sync wait functions
        public void WaitToInitialize()
        {
            // Blocks until the form's Load handler has run; the event handlers call this before
            // they marshal to the UI.
            waitToInitialize.WaitOne();
        }

        public void WaitToNavigate()
        {
            // Blocks until the view reports Finished, or until a Finished arrives after the
            // document is closed.
            waitToNavigate.WaitOne();
        }
        #endregion

        #region Navigation

        #region Open view (called from user)

        /// <summary>
        /// Открытие объекта, переданного открывателем
        /// Exceptions: None
        /// </summary>
        /// <param name="view"></param>
        public void OpenView(BaseView view)
        {
            // Ignored while the navigator runs, so an outside view cannot replace the one that
            // navigation will produce. An accepted view is recorded in history.
            if (!navigator.NavigationIsRunning)                
            {
                OpenView(view, true);
            }
        }

        /// <summary>
        /// Открытие объекта, переданного с помощью BFS
        /// Exceptions: None
        /// </summary>
        /// <param name="view"></param>
        private void OpenView(BaseView view, bool saveHistory)
        {
            // Returns at once while ExplorerManager is handling OnNodeNavigationFinished from
            // Inv_navigator_NavigationComplete.
            lock (syncLockOpenView) 
            {
                if (lockOpenView)
                    return;
            }

            // does not change doc content
            if (view != null && this.view != null && this.view.URL == view.URL)
            {
                // The URL matches the view already shown, so that view stays and reloads its
                // content. A different instance passed in is disposed and released instead of
                // being installed.
                SetFinishedLoading(true);

                // Get hudge load indicator and right hints
                toolStripLabelProgress.Text = CommanderControlLib.Common.ResourceManager.GetHeader("DocumentContainer.Finished");

                if (this.view != view)
                {
                    // The discarded view gets the same AddRef that an installed view gets before
                    // it is handed to FreeForCleaning.
                    view.Dispose_(false);
                    AddRef(view);
                    FreeForCleaning(view);
                }
                this.view.LoadContent();
                return;
            }

            try
            {
                // The old view is prepared for undocking, unhooked, disposed and released before
                // the new one is added. Layout is suspended, so the swap is laid out only once.
                if (this.view != null)
                    this.view.PrepareForUndock();


                panelView.SuspendLayout();
                panelView.Controls.Clear();

                if (this.view != null)
                {
                    Unhook(this.view);
                    this.view.Dispose();
                    FreeForCleaning(this.view);
                }
                this.view = view;

                if (this.view != null)
                {
                    this.view.Dock = DockStyle.Fill;
                    panelView.Controls.Add(this.view);
                }
            }
            finally
            {
                // In finally, so layout resumes even if disposing the old view throws.
                panelView.ResumeLayout();
            }

            // set new view
            if (this.view != null)
            {
                // Pairs with the FreeForCleaning call made when this view is later replaced or
                // closed.
                AddRef(this.view);

                this.Icon = CommanderControlLib.Common.ImageKeeper.GetIcon(ImageName);

                // set parameters
                if (this.view.ActiveNode != null)
                    navigatingURL = this.view.ActiveNode.URL;
                this.TabText = view.Title;
                currentURL = view.URL;
                // A new URL goes to the top of the drop-down and into the auto-complete list only
                // once.
                if( !comboBoxURL.Items.Contains(currentURL) )
                {
                    comboBoxURL.Items.Insert(0,currentURL);
                    comboBoxURL.AutoCompleteCustomSource.Add( currentURL ); 
                }
                comboBoxURL.Text = currentURL;
                
                // for ReportProgress
                Hook(this.view);

                // Get hudge load indicator and right hints
                toolStripLabelProgress.Text = CommanderControlLib.Common.ResourceManager.GetHeader("DocumentContainer.Loading");

                // Инициируем процесс инициализации
                // этот метод отрабатывает синхронно,
                // поэтому только в конце он выставляет флаг Finished
                // На данном этапе снова цепляемся и ждем сообщения
                // Finished, это означает, что мы можем продолюолжать навигацию.
                this.view.LoadContent();

                // save URL
                if( saveHistory )
                {
                    // Forward entries are dropped before appending. For example, [a,b,c] with
                    // counter 1 plus opening d gives [a,b,d] with counter 2. With counter -1 the
                    // list is cleared, and opening d gives [d] with counter 0.
                    lock( history )
                    {
                        // 1. truncate history with +1 level
                        if( historyCounter >= 0 && historyCounter < history.Count )
                        {
                            while( historyCounter < history.Count-1 )
                            {
                                history.RemoveAt(history.Count-1);
                            }
                        }
                        else
                        {
                            history.Clear();
                        }

                        // 2. append
                        history.Add(currentURL);

                        // 3. counter
                        historyCounter = history.Count-1;
                    }

                    // Чекаем кнопки (back and forward)
                    CommanderControlLib.Common.ExplorerManager.OnUpdateNavigateButtons(this);
                }
            }
            else
            {
                this.TabText = CommanderControlLib.Common.ResourceManager.GetHeader("DocumentContainer.NewPage");
            }
        }
       
        /// <summary>
        /// Only nodes that implement ICleanableNode are counted; other active nodes and null are
        /// ignored.
        /// </summary>
        private void AddRef(BaseView view)
        {
            ICleanableNode icn = view.ActiveNode as ICleanableNode;
            if (icn != null)
            {
                icn.AddRef();
            }
        }

        

        /// <summary>
        /// Treads how it is easy to call FreeForCleaning method for non leaf node
        /// and this method can take huge timeout when we open new node
        /// </summary>
        /// <param name="ob"></param>
        private void CleanThreadRun(object ob)
        {
            // Runs on the thread started by FreeForCleaning: first PostDisposedClean, then the
            // node release, then a full collection. Exceptions are reported rather than rethrown,
            // because an exception escaping a worker thread ends the process.
            try
            {
                BaseView view = ob as BaseView;
                if (view != null)
                {
                    ICleanableNode icn = view.ActiveNode as ICleanableNode;
                    view.PostDisposedClean();
                    if (icn != null)
                    {
                        icn.FreeForCleaning();
                    }
                    GC.Collect();
                } 
            }
            catch (ThreadAbortException)
            {
                // IT IS OK
            }
            catch (Exception ex)
            {
                CommanderControlLib.Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void FreeForCleaning(BaseView view)
        {
            // One new thread for each released view, so the UI thread does not wait on the
            // cleanup. New threads are foreground by default, so process exit waits for them.
            Thread thrdTemp = new Thread(CleanThreadRun);
            thrdTemp.Start(view);
        }
        #endregion

        #region Open URL

        public void SafeOpenURL(string URL)
        {
            //calls the same function with flag for URlconversion as true
            SafeOpenURL(URL, true);

        }
        /// <summary>
        /// Can be called from any thread, because BeginInvoke queues OpenURL on the form's thread.
        /// currentURL is cleared first, so the queued call navigates even to the URL already shown.
        /// </summary>
        public void SafeOpenURL(string URL, bool enableURLConversion)
        {
            lock (syncClosed)
            {
                if (closed)
                    return;

                currentURL = "";

                this.BeginInvoke(new OpenURLWithFlagDelegate( OpenURL   ), new object[] {URL, enableURLConversion} );
            }

        }
        
        private void OpenURL(string URL)
        {
            //Calls the same function with URLcoversion flag as true
            OpenURL(URL, true);
        }

        /// <summary>
        /// Starts navigation only when the document is open, lockNavagivation is down and the URL
        /// differs from currentURL. The result arrives later through navigator_NavigationComplete.
        /// </summary>
        private void OpenURL(string URL, bool enableURLConversion)
        {

            try
            {
                // ignore if whant close
                lock (syncClosed)
                {
                    if (closed)
                        return;
                }
                lock (syncLockNavagivation)
                {
                    if (lockNavagivation)
                        return;
                }
                // successfully open
                if ( URL != currentURL )
                {
                    // Switches the UI to the Stop state and blocks WaitToNavigate callers until
                    // the new view finishes loading.
                    SetFinishedLoading(false);
                    this.waitToNavigate.Reset();

                    navigatingURL = URL;
                    int index = navigatingURL.IndexOf("?");
                    if (index != -1)
                    {
                        navigatingURL = navigatingURL.Substring(0, index);
                    }

                    // Special URLs bypass the navigator, so no NavigationComplete follows from
                    // this call.
                    if (URL.StartsWith("emx://*"))
                    {
                        // OPEN SPECIAL URL
                        CommanderControlLib.Common.ExplorerManager.OnOpenSpecialURL(URL);
                    }
                    else
                    {
                        // The flag applies to this navigation only;
                        // Inv_navigator_NavigationComplete sets it back to true in its finally
                        // block.
                        navigator.EnableURLConversion = enableURLConversion;
                        navigator.OpenURL(URL);
                    }
                }
            }
            catch (Exception ex)
            {
                CommanderControlLib.Common.ExplorerManager.OnProcessException(ex);
            }
        }
        #endregion
        #endregion
        // Closing

        #region Close View

        public void CloseView()
        {
            // Stops the navigator and tears down the view but leaves the document open, the
            // navigator handlers attached and history unchanged.
            navigator.Close();
            if (view != null)
            {
                Unhook(view);
                view.Dispose();
                FreeForCleaning(view);
                view = null;
            }
        }        

        public void CloseDocument()
        {
            // closed is set first, so events that are already queued or arrive later are dropped
            // by their handlers.
            lock (syncClosed)
            {
                closed = true;
            }

            this.navigator.ReportProgress -= new URLNavigator.ReportProgressDelegate(navigator_ReportProgress);
            this.navigator.NavigationComplete -= new URLNavigator.NavigationCompleteDelegate(navigator_NavigationComplete);

            // The navigator handlers were detached just before, so stopping it raises nothing back
            // into this document.
            navigator.Close();
            navigatingURL = null;
            if (view != null)
            {
                Unhook(view);
                view.Dispose();
                FreeForCleaning(view);
                view = null;
            }
        }
        #endregion

        protected override void OnClosed(EventArgs e)
        {
            // Undoes the subscription made in the constructor.
            CommanderControlLib.Common.Config.ColorOptionsChanged -= ColorOptions_Changed;
            base.OnClosed(e);
        }
        #region Buttons actions
        private void buttonAction_Click(object sender, EventArgs e)
        {
            lock (syncLoading)
            {
                // When not loading, the button navigates to the typed text. When loading, it acts
                // as Stop and disables the controls until SetFinishedLoading(true). If
                // StopNavigationAsynch returns false, the view is asked to stop instead.
                if (!loading)
                {
                    OpenURL(comboBoxURL.Text);
                }
                else
                {
                    buttonAction.Enabled = false;
                    comboBoxURL.Enabled = false;
                    if (!navigator.StopNavigationAsynch())
                    {
                        if (view != null)
                            view.Stop();
                    }
                }
            }
        }

        #endregion
        #region Combobox with URL actions

        private void comboBoxURL_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Picking an entry navigates. OpenURL ignores it when the text equals currentURL or
            // while lockNavagivation is raised by code that sets the text.
            OpenURL(comboBoxURL.Text);
        }

        private void comboBoxURL_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                string URL = comboBoxURL.Text;
                if (URL.EndsWith("/") && URL.Length > 6)
                {
                    URL = URL.Substring(0, URL.Length - 1);
                }
                
                // edit combobox
                if (URL.Length > 0 && !comboBoxURL.Items.Contains(URL))
                {
                    comboBoxURL.Items.Insert(0, URL);
                    comboBoxURL.AutoCompleteCustomSource.Add(URL);
                }

                OpenURL(URL);
            }
        }

        private void linkLabelLastFoundURL_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Clearing currentURL makes OpenURL navigate even if the link equals the shown
                // URL.
                currentURL = "";
                OpenURL(linkLabelLastFoundURL.Text);
            }
            catch (Exception ex)
            {
                CommanderControlLib.Common.ExplorerManager.OnProcessException(ex);
            }
        }
        #endregion
        #region Form actions
        private void DocumentContainer_FormClosing(object sender, FormClosingEventArgs e)
        {
            // When the MDI parent is closing, CloseDocument is skipped here.
            if (e.CloseReason != System.Windows.Forms.CloseReason.MdiFormClosing)
            {
                CloseDocument();
            }
        }

        private void DocumentContainer_Load(object sender, EventArgs e)
        {
            // Releases every handler blocked in WaitToInitialize.
            this.waitToInitialize.Set();
        }

        #endregion
        #region Navigator action

        private void navigator_ReportProgress(URLNavigator navigator, int percent, string message)
        {
            // Called on the navigator's thread. Invoke blocks that thread until the UI has applied
            // the progress.
            WaitToInitialize();

            // invoke process in form's thread
            if (this.DockPanel != null)
            {
                lock (syncClosed)
                {
                    if (closed)
                        return;
                }

                this.DockPanel.Invoke(new URLNavigator.ReportProgressDelegate(Inv_navigator_ReportProgress), new object[] { navigator, percent, message });
            }
        }

        private void Inv_navigator_ReportProgress(URLNavigator navigator, int percent, string message)
        {
            try
            {
                // for loading progress
                lock (syncClosed)
                {
                    if (closed)
                        return;
                }
                // A percent outside Minimum..Maximum makes the Value setter throw, which the catch
                // below reports.
                toolStripProgressBar.Value = percent;
                if (message != null)
                    toolStripLabelProgress.Text = message;
            }
            catch (Exception ex)
            {
                CommanderControlLib.Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void navigator_NavigationComplete(URLNavigator navigator, INode node)
        {
            // Unlike progress, the result is posted with BeginInvoke, so the navigator thread does
            // not wait for the view to be built.
            WaitToInitialize();

            // invoke process in form's thread
            if (this.DockPanel != null)
            {
                lock (syncClosed)
                {
                    if (closed)
                        return;
                }

                this.DockPanel.BeginInvoke(new URLNavigator.NavigationCompleteDelegate(Inv_navigator_NavigationComplete), new object[] { navigator, node });
            }
        }

        private void Inv_navigator_NavigationComplete(URLNavigator navigator, INode node)
        {
            lock (syncClosed)
            {
                if (closed)
                    return;
            }

            // Stays true except when a new view is opened; in that case the view's Finished event
            // ends the loading state instead.
            bool stopLoading = true;
            try
            {
                // for loading progress
                BaseView newView = null;

                // A stopped navigation keeps the current view and only updates the status text;
                // finally still ends the loading state.
                if (this.navigator.NavigationAborted)
                {
                    toolStripLabelProgress.Text = CommanderControlLib.Common.ResourceManager.GetHeader("DocumentContainer.Stopped");
                    return;
                }

                // Passed by reference to ExplorerManager, which may set it when the URL belongs to
                // another case.
                ObjectRef<bool> needToClose = new ObjectRef<bool>(false);

                if (node != null)
                {
                    newView = MainFactory.CreateView(node);
                }
                else
                {
                    if (!this.navigator.FoundRootNode)
                        CommanderControlLib.Common.ExplorerManager.OnNavigateToOtherCase(this.navigator.NavigationURL, needToClose);
                }
                // The document marks itself closed and posts its own close; the finally block
                // still ends loading.
                if ((bool)needToClose)
                {
                    lock (syncClosed)
                    {
                        this.closed = true;
                        this.BeginInvoke(new FinishedDelegate(Inv_view_Close));
                    }
                    return;
                }

                // No view could be built: the error panel replaces the content, with a link to the
                // deepest URL the navigator found if there is one.
                if (newView == null)
                {
                    if (this.navigator.LastFoundNode != null)
                    {
                        labelLastFoundURL.Visible = true;
                        linkLabelLastFoundURL.Visible = true;
                        linkLabelLastFoundURL.Text = this.navigator.LastFoundNode.URL;
                    }
                    else
                    {
                        labelLastFoundURL.Visible = false;
                        linkLabelLastFoundURL.Visible = false;
                    }
                    // Clearing the panel removes the old view's control before the view itself is
                    // disposed below.
                    panelView.SuspendLayout();
                    panelView.Controls.Clear();
                    panelView.Controls.Add(panelError);
                    panelView.ResumeLayout();
                    

                    toolStripLabelProgress.Text = CommanderControlLib.Common.ResourceManager.GetHeader("DocumentContainer.Error");
                                        
                    // close old view
                    if (view != null)
                    {
                        try
                        {
                            Unhook(view);
                            view.Dispose();
                        }
                        finally
                        {
                            view = null;
                        }
                    }
                }
                else
                {
                    // The new view's Finished event will end loading, so finally must not end it
                    // early.
                    stopLoading = false;
                    
                    // Opening new view
                    OpenView(newView, false);

                    // save new URL
                    try
                    {
                        // Setting the combo box text may raise its events; the flag makes OpenURL
                        // ignore them.
                        lock (syncLockNavagivation)
                        {
                            lockNavagivation = true;
                        }

                        // The navigator's final URL can differ from the requested one, so history
                        // and the combo box take this value.
                        currentURL = this.navigator.NavigationURL;
                        if (!comboBoxURL.Items.Contains(currentURL))
                        {
                            comboBoxURL.Items.Insert(0, currentURL);
                            comboBoxURL.AutoCompleteCustomSource.Add(currentURL);
                        }
                        comboBoxURL.Text = currentURL;

                        //Добавляем все на историю у дерева (передвижения)
                        lock (history)
                        {
                            // Back or forward already moved the counter, so the entry there is
                            // reconciled instead of appended.
                            if (navigateByHistory)
                            {
                                navigateByHistory = false;

                                if (historyCounter >= 0 && historyCounter < history.Count)
                                {
                                    // Example: [a,b,c], back to counter 1, and the navigator lands
                                    // on b2 instead of b. The entry becomes b2 and c is dropped,
                                    // leaving [a,b2] with counter 1.
                                    if (history[historyCounter] != currentURL)
                                    {
                                        // 1. change current URL in history
                                        history[historyCounter] = currentURL;

                                        // 2. truncate history
                                        while (historyCounter < history.Count - 1)
                                        {
                                            history.RemoveAt(historyCounter + 1);
                                        }
                                    }
                                }
                                else
                                {
                                    // clear
                                    history.Clear();

                                    // make -- completed URL
                                    history.Add(currentURL);
                                    historyCounter = 0;
                                }


                                
                            }
                            else
                            {
                                // 1. truncate history with +1 level
                                if (historyCounter >= 0 && historyCounter < history.Count)
                                {
                                    // Same rule as in OpenView: entries after the counter are
                                    // dropped, then the URL is appended and becomes current.
                                    while (historyCounter < history.Count - 1)
                                    {
                                        history.RemoveAt(history.Count - 1);
                                    }
                                }
                                else
                                {
                                    history.Clear();
                                }

                                // 2. append
                                history.Add(currentURL);

                                // 3. counter
                                historyCounter = history.Count - 1;
                            }
                        }

                        // Чекаем кнопки (back and forward)
                        CommanderControlLib.Common.ExplorerManager.OnUpdateNavigateButtons(this);
                    }
                    finally
                    {
                        lock (syncLockNavagivation)
                        {
                            lockNavagivation = false;
                        }
                    }

                    // Если перешли на узел, то надо передать в менеджер
                    if (node != null && this.DockPanel.ActiveDocument == this)
                    {
                        try
                        {
                            // ExplorerManager is told only when this document is active. The flag
                            // keeps any OpenView it triggers from replacing the new view.
                            lock (syncLockOpenView)
                            {
                                lockOpenView = true;
                            }

                            CommanderControlLib.Common.ExplorerManager.OnNodeNavigationFinished(this, node, this.navigator.Parameters);
                        }
                        finally
                        {
                            lock (syncLockOpenView)
                            {
                                lockOpenView = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommanderControlLib.Common.ExplorerManager.OnProcessException(ex);
            }
            finally 
            { 
                // Runs on every path, including early returns and exceptions. It resets URL
                // conversion to the default for the next navigation.
                if (stopLoading)
                {
                    SetFinishedLoading(true);
                }
                navigator.EnableURLConversion = true; 
            } 
        }
        #endregion
        #region View action

        private void view_Progress(int pers)
        {
            // Posted with BeginInvoke, so the view is not blocked on the UI thread.
            WaitToInitialize();

            // invoke process in form's thread
            if (this.DockPanel != null)
            {
                lock (syncClosed)
                {
                    if (closed)
                        return;
                }

                this.DockPanel.BeginInvoke(new ProgressDelegate(Inv_view_Progress), new object[] { pers });
            }
        }

        private void Inv_view_Progress(int pers)
        {
            try
            {
                // for loading progress
                lock (syncClosed)
                {
                    if (closed)
                        return;
                }
                lock (syncLoading)
                {
                    if (loading)
                    {
                        // With the default range 0..100, a value of 0 or above 100 hides the bar,
                        // while 50 shows it at half.
                        if (pers > toolStripProgressBar.Minimum && pers <= toolStripProgressBar.Maximum)
                        {
                            toolStripProgressBar.Visible = true;
                            toolStripProgressBar.Value = pers;
                        }
                        else
                        {
                            toolStripProgressBar.Visible = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommanderControlLib.Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void view_Finished()
        {
            // Posted with BeginInvoke; the UI side ends loading and releases WaitToNavigate.
            WaitToInitialize();

            // invoke process in form's thread
            if (this.DockPanel != null)
            {
                lock (syncClosed)
                {
                    if (closed)
                        return;
                }

                this.DockPanel.BeginInvoke(new FinishedDelegate(Inv_view_Finished));
            }
        }

        private void Inv_view_Finished()
        {
            try
            {
                lock (syncClosed)
                {
                    // Even a closed document releases WaitToNavigate callers, so they do not block
                    // forever.
                    if (closed)
                    {
                        waitToNavigate.Set();
                        return;
                    }
                }
                if (view != null)
                {
                    CommanderControlLib.NodeControls.IStatusBarTextProvider statusTextProvider = null;
                    if (view.ActiveNode != null)
                    {
                        // A GUI factory for the active node may supply extra status text, which
                        // changes the format below.
                        statusTextProvider = MainFactory.GetGuiFactory(view.ActiveNode).GetStatusBarTextProvider(view.ActiveNode);
                    }

                    if (statusTextProvider != null)
                    {
                        StringBuilder txt = new StringBuilder();
                        txt.Append(view.FinishedText);
                        if (view.IsShowTotal)
                        {
                            // With a provider, FinishedText "Done", 12 items and provider text
                            // "X", the label reads "Done Total groups: 12 X".
                            txt.Append(" Total groups: ");
                            txt.Append(view.ItemCount);
                            txt.Append(" ");
                            txt.Append(statusTextProvider.GetStatusBarText());

                        }
                        toolStripLabelProgress.Text = txt.ToString();
                    }
                    else
                    {
                        StringBuilder txt = new StringBuilder();
                        txt.Append(view.FinishedText);
                        if (view.IsShowTotal)
                        {
                            txt.Append("\tTotal:\t");
                            txt.Append(view.ItemCount);
                        }
                        // Without a provider the tabs become four spaces. For example,
                        // "Done\tTotal:\t12" is shown as "Done    Total:    12".
                        toolStripLabelProgress.Text = txt.Replace("\t", "    ").ToString();
                    }

                }
                else
                {
                    toolStripLabelProgress.Text = "";
                }

                // Ends the Stop state that OpenURL started, then releases WaitToNavigate callers.
                SetFinishedLoading(true);
                waitToNavigate.Set();

            }
            catch (Exception ex)
            {
                CommanderControlLib.Common.ExplorerManager.OnProcessException(ex);
            }
        }
        

        private void view_EnableProgress(bool enable)
        {
            WaitToInitialize();

            // invoke process in form's thread
            if (this.DockPanel != null)
            {
                lock (syncClosed)
                {
                    if (closed)
                        return;
                }
                // Invoke blocks the view's thread until the loading flag and bar are updated.
                this.DockPanel.Invoke(new EnableProgressDelegate(Inv_view_EnableProgress), new object[] { enable });
            }
        }

        private void Inv_view_EnableProgress(bool enable)
        {
            try
            {
                // for loading progress
                lock (syncLoading)
                {
                    // The view itself switches loading on or off. Turning it on resets the bar to
                    // 0 before showing it.
                    loading = enable;
                    if (enable)
                    {
                        toolStripProgressBar.Value = 0;
                    }
                    toolStripProgressBar.Visible = enable;
                }
            }
            catch (Exception ex)
            {
                CommanderControlLib.Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void view_Close()
        {
            // The check and the set happen under one lock, so only the first close request posts
            // Inv_view_Close.
            lock (syncClosed)
            {
                if (closed)
                    return;

                closed = true;

                WaitToInitialize();

                // invoke process in form's thread
                if (this.DockPanel != null)
                {
                    this.DockPanel.BeginInvoke(new FinishedDelegate(Inv_view_Close));
                }
            }
        }

        private void Inv_view_Close()
        {
            try
            {
                // Under Mono a disabled form does not close, and a document is disabled while a
                // modal form is up, such as the waiting form of a closing case: it closes once it
                // is enabled again.
                if (!this.Enabled)
                {
                    this.EnabledChanged += new EventHandler(DocumentContainer_EnabledChanged);
                    return;
                }

                // Close raises FormClosing, whose handler runs CloseDocument unless the MDI parent
                // is closing.
                this.Close();
            }
            catch (Exception ex)
            {
                CommanderControlLib.Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void DocumentContainer_EnabledChanged(object sender, EventArgs e)
        {
            if (this.Enabled)
            {
                // The handler unsubscribes itself, so each deferred close is retried only once.
                // BeginInvoke runs it after the current event finishes.
                this.EnabledChanged -= new EventHandler(DocumentContainer_EnabledChanged);
                this.BeginInvoke(new FinishedDelegate(Inv_view_Close));
            }
        }

        private void view_ChangeDocumentURL(string url)
        {
            WaitToInitialize();

            // invoke process in form's thread
            if (this.DockPanel != null)
            {
                lock (syncClosed)
                {
                    if (closed)
                        return;
                }

                // Only the combo box text changes; currentURL and history stay as they were.
                this.DockPanel.Invoke(new ChangeDocumentURLDelegate(Inv_view_ChangeDocumentURL), new object[] { url });
            }
        }

        private void Inv_view_ChangeDocumentURL(string url)
        {
            try
            {
                lock (syncLockNavagivation)
                {
                    // Keeps the text change from reaching OpenURL as a new navigation.
                    lockNavagivation = true;
                }

                comboBoxURL.Text = url;
            }
            catch (Exception ex)
            {
                CommanderControlLib.Common.ExplorerManager.OnProcessException(ex);
            }
            finally
            {
                lock (syncLockNavagivation)
                {
                    lockNavagivation = false;
                }
            }
        }

        private void ColorOptions_Changed()
        {
            // The config event may fire on another thread; Invoke moves the update to the form's
            // thread.
            if (InvokeRequired)
            {
                Invoke(new LanneTra.Model.ColorOptionsChangedDelegate(Inv_ColorOptions_Changed));
                return;
            }


            Inv_ColorOptions_Changed();
        }

        private void Inv_ColorOptions_Changed()
        {
            try
            {
                // Applies the same default color that the constructor sets on panelView.
                panelView.BackColor = CommanderControlLib.Common.Config.DefaultBackgroundColor;
            }
            catch (Exception ex)
            {
                CommanderControlLib.Common.ExplorerManager.OnProcessException(ex);
            }
        }
        #endregion

    }
}
