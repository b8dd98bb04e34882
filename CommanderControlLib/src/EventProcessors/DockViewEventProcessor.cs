/*
 * Connects the explorer manager's events to a dock panel. It opens document tabs for nodes, URLs
 * and searches, and fills the side viewers (properties, hex, text, file, slack, streams, registry,
 * email, chat, text info and thumbnails) when a node is selected. Almost every event has a pair of
 * methods: the outer handler moves the call onto the UI thread through parentForm.Invoke or
 * BeginInvoke, and the Inv_ method does the work inside a try/catch that passes any failure to
 * OnProcessException. Hook must run before any event arrives, and Unhook detaches the same set of
 * handlers. Shared fields carry state between events: lockOpenView blocks view opening while
 * another open or a tree populate is running, lastSelectedNode stops repeated selection work,
 * contentToFocus remembers which tab gets focus back after a panel is shown beside it, and the
 * thumbnail flags let a background add and a hide request coordinate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

using WeifenLuo.WinFormsUI.Docking;
using System.Windows.Forms;
using CommanderControlLib.Controls;
using CommanderControlLib.NodeControls;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.TreeControls;
using SelectProcessors = CommanderControlLib.NodeControls.SelectProcessors;
using LanneTra;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.Converted;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.Nodes.Storage.Registry;
using LanneTra.Nodes.Types;
using LanneTra.NodesLogic;
using LanneTra.Tasks.Helpers;
using System.Collections;
using LanneTra.Tasks.Storage;
using LanneTra.Model;
using CommanderControlLib.Views;
using SessionsWrapper;
using UtilsLib.Generic;
using dorlafen.Interfaces.Email;
using LanneTra.Nodes.Storage.Chat;
using System.Threading;
using System.Drawing;
using dorlafen.Interfaces;

using LanneTra.Nodes.Smart_Analyser;

namespace CommanderControlLib.EventProcessors
{
    /// <summary>
    /// Holds references to every dock control it drives and never creates them, except new
    /// DocumentContainer, SearchControl and view instances for tabs. Implements both processor
    /// interfaces through the public methods and properties below. Most work must run on the UI
    /// thread, which is why nearly every entry point checks InvokeRequired first.
    /// </summary>
    public class DockViewEventProcessor : IEventProcessor, INodeProcessor
    {
        /// <summary>
        /// Used only to marshal calls onto the UI thread through Invoke and BeginInvoke; it is
        /// never shown or changed here.
        /// </summary>
        private Form parentForm;
        /// <summary>
        /// Every viewer, document container, tree and search control is shown on or docked into
        /// this panel, and its Documents, Contents and ActiveDocument collections are scanned to
        /// find existing tabs.
        /// </summary>
        private DockPanel dockPanel;

        /// <summary>
        /// Set by SetCloseFlag. The converted-text navigation, which finishes on a background
        /// thread, reads it under its own lock and returns instead of posting work to the form once
        /// it is true. It is wrapped in ObjectRef so the same reference object can serve as the
        /// lock.
        /// </summary>
        private ObjectRef<Boolean> guiClosed = new ObjectRef<Boolean>(false);
        /// <summary>
        /// Serializes the two paths that read, use and clear contentToFocus: NodeNavigationFinished
        /// and Inv_Show_Thumbnail. SetContentToFocus also takes it, so a new target cannot be
        /// stored halfway through one of them.
        /// </summary>
        private Object contentToFocusLock = new Object();

        /// <summary>
        /// While true, OpenView, ShowNodeView and RegistryHashViewer return without doing anything.
        /// Inv_ExplorerManager_OpenView sets it for the length of its own work, and
        /// SelectChatMessage sets it while it populates trees, so view requests raised by those
        /// steps are dropped. Every read and write takes a lock on the wrapper itself, and the
        /// wrapper is exposed through LockOpenView so outside code can share the same flag.
        /// </summary>
        private ObjectRef<bool> lockOpenView = new ObjectRef<bool>(false);

        private Regex specUrl = new Regex(@"^emx://\*search&id=(\d+)&page=(\d+)&items=(\d+)$");

        /// <summary>
        /// When true, Inv_ExplorerManager_PopulateNode skips all tree work. It is read under
        /// synLockPopulate and set from outside through LockPopulate.
        /// </summary>
        private bool lockPopulate = false;
        private Object synLockPopulate = new Object();

        /// <summary>
        /// The node whose viewers were last filled, or that was last soft-selected. A selection of
        /// the same node returns early, so viewers are not rebuilt for a repeated event. Null means
        /// nothing is selected.
        /// </summary>
        private INode lastSelectedNode;
        /// <summary>
        /// Set when a multi-selection arrives and cleared on any single selection, so at most one
        /// of this and lastSelectedNode is non-null after either event.
        /// </summary>
        private IMultiSelectProvider lastSelectedNodeGroup;
        /// <summary>
        /// The viewer tab that ProcessLastSelectedViewer brings forward after a selection. It is
        /// set from outside through LastSelectedViewer.
        /// </summary>
        private IDockViewer lastSelectedViewer;

        /// <summary>
        /// Turned off while Inv_ExplorerManager_NodeSelected rebuilds viewers and back on in its
        /// finally block, so ProcessLastSelectedViewer does nothing during the rebuild.
        /// </summary>
        private bool enableSelectedViewer = true;

        /// <summary>
        /// Toolbar state: which viewers the user has toggled on. Several methods also switch Hex or
        /// Text on themselves before showing a selection in that viewer.
        /// </summary>
        private IToolButtonValues toolButtonValues;

        /// <summary>
        /// Each of these flags starts true. The matching Show method then docks its control as a
        /// tab in viewBaseContent's pane the first time, and docks it at the bottom of the panel
        /// afterwards. The second-style Show methods set some of them back to true.
        /// </summary>
        private bool showHexViewFirstTime = true;
        private bool showFileViewFirstTime = true;
        private bool showStreamsViewFirstTime = true;
        private bool showThumbnailsFirstTime = true;
        private bool showEmailContentFirstTime = true;
        private bool showTextViewFirstTime = true;
        private bool showChatRTFFirstTime = true;

        /// <summary>
        /// True once the thumbnails panel has been made ready for adds. AddThumbnail locks on it
        /// while deciding whether to show the panel, and Inv_ExplorerManager_HideThumbnails clears
        /// it.
        /// </summary>
        private ObjectRef<Boolean> thumbnailsVisible = new ObjectRef<Boolean>(false);
        /// <summary>
        /// Records a hide request that arrived while an add was running. The next
        /// Inv_Show_Thumbnail consumes it and skips showing, so the pending add is dropped instead
        /// of reopening the panel.
        /// </summary>
        private ObjectRef<Boolean> thumbnailsClosingFlag = new ObjectRef<Boolean>(false);
        /// <summary>
        /// True while AddThumbnail or OpenThumbnailsWithPaging is in progress. HideThumbnails
        /// checks it to decide between hiding now and only recording thumbnailsClosingFlag.
        /// </summary>
        private ObjectRef<Boolean> thumbnailsWaitingForAdd = new ObjectRef<Boolean>(false);

        /// <summary>
        /// The tab that should get focus back after another panel is shown in the background. It is
        /// filled from outside or from the active content, and it is cleared after use or when its
        /// handle is gone or it has been disposed.
        /// </summary>
        private ObjectRef<DockContent> contentToFocus = new ObjectRef<DockContent>(null);

        /// <summary>
        /// User switch for the thumbnails panel. When false, Inv_Show_Thumbnail marks thumbnails as
        /// visible but does not show the control, and the property setter hides it.
        /// </summary>
        private Boolean visibleThubnails = true;
        /// <summary>
        /// Backing value for VisibleFileViewer; the setter shows or hides the file viewer as soon
        /// as it is changed.
        /// </summary>
        private Boolean visibleFileViewer = true;

        /// <summary>
        /// The dock content whose pane is the preferred first home for viewers. Its IsHidden state
        /// decides between tabbing into that pane and docking at the bottom.
        /// </summary>
        private DockContent viewBaseContent;
        private ExplorerTreeViewControl treeViewExplorer;
        private PropertiesControl properties;
        private HexViewerControl hexViewer;
        private TextViewerControl textViewer;
        private HexViewerControl hexViewerFileSlack;
        private TextViewerControl textViewerFileSlack;
        private TextInfoControl textInfoControl;
        private FileViewerControl fileViewer;
        private StreamsViewControl streamsView;
        private CommanderControlLib.Controls.Registry.RegSecurityViewer regSecurityView;
        private CommanderControlLib.Controls.Registry.RegValueViewer regValueViewer;
        private ThumbnailsControl thumbnails;
        private EmailContentControl emailContent;
        private ChatRTFControl chatRtf;

        /// <summary>
        /// Only viewManager.Encoding is read here, to decide whether ShowTextInBinary must reload
        /// the viewers; viewManagerFileSlack is stored but not read in this class.
        /// </summary>
        private TarpanViewManager.ViewManager viewManager;
        private TarpanViewManager.ViewManager viewManagerFileSlack;

        /// <summary>
        /// Builds the ISearchProcessor for one node or a node collection when a search tab is
        /// opened.
        /// </summary>
        private LanneTra.Tasks.Helpers.ISearchCreator searchCreator;

        /// <summary>
        /// Only stores the references given to it. Nothing is subscribed or shown until Hook is
        /// called.
        /// </summary>
        public DockViewEventProcessor(Form parentForm, DockPanel dockPanel, IToolButtonValues toolButtonValues, DockContent viewBaseContent, ExplorerTreeViewControl treeViewExplorer, PropertiesControl properties, HexViewerControl hexViewer, TextViewerControl textViewer, HexViewerControl hexViewerFileSlack, TextViewerControl textViewerFileSlack, TextInfoControl textInfoControl, FileViewerControl fileViewer, StreamsViewControl streamsView, CommanderControlLib.Controls.Registry.RegSecurityViewer regSecurityView, CommanderControlLib.Controls.Registry.RegValueViewer regValueViewer, ThumbnailsControl thumbnails, EmailContentControl emailContent, ChatRTFControl chatRtf, TarpanViewManager.ViewManager viewManager, TarpanViewManager.ViewManager viewManagerFileSlack, LanneTra.Tasks.Helpers.ISearchCreator searchCreator)
        {
            this.parentForm = parentForm;
            this.dockPanel = dockPanel;
            this.toolButtonValues = toolButtonValues;
            this.viewBaseContent = viewBaseContent;
            this.treeViewExplorer = treeViewExplorer;
            this.properties = properties;
            this.hexViewer = hexViewer;
            this.textViewer = textViewer;
            this.hexViewerFileSlack = hexViewerFileSlack;
            this.textViewerFileSlack = textViewerFileSlack;
            this.textInfoControl = textInfoControl;
            this.fileViewer = fileViewer;
            this.streamsView = streamsView;
            this.regSecurityView = regSecurityView;
            this.regValueViewer = regValueViewer;
            this.thumbnails = thumbnails;
            this.emailContent = emailContent;
            this.chatRtf = chatRtf;
            this.viewManager = viewManager;
            this.viewManagerFileSlack = viewManagerFileSlack;
            this.searchCreator = searchCreator;
        }

        /// <summary>
        /// Subscribes one handler to each explorer manager event. Each call adds another
        /// subscription, so a second Hook without Unhook would run every handler twice; Unhook
        /// removes exactly this set, because a delegate built from the same instance method
        /// compares equal on removal.
        /// </summary>
        public void Hook()
        {
            Common.ExplorerManager.ShowSortedFiles += new ShowSortedFilesDelegate(ExplorerManager_ShowSortedFiles);

            Common.ExplorerManager.OpenViewLock += new OpenViewLockDelegate(ExplorerManager_OpenViewLock);
            Common.ExplorerManager.OpenView += new OpenViewDelegate(ExplorerManager_OpenView);
            
            Common.ExplorerManager.ShowNodeView += new INodeDelegate(ExplorerManager_ShowNodeView);
            
            Common.ExplorerManager.RegistryHashViewer += new ShowRegistryHashViewer(ExplorerManager_RegistryHashViewer);

            Common.ExplorerManager.OpenURL += new OpenURLWithFlagDelegate(ExplorerManager_OpenURL);
            Common.ExplorerManager.GetNodeURL += new GetNodeURLDelegate(ExplorerManager_GetNodeURL);

            Common.ExplorerManager.NodeSelected += new INodeDelegate(ExplorerManager_NodeSelected);
            Common.ExplorerManager.NodeSoftSelected += new INodeDelegate(ExplorerManager_NodeSoftSelected);
            Common.ExplorerManager.NodeGroupSelected += new NodeGroupDelegate(ExplorerManager_NodeGroupSelected);
            Common.ExplorerManager.RemoveNodeSelection += new INodeDelegate(ExplorerManager_RemoveNodeSelection);
            Common.ExplorerManager.PopulateNode += new INodeDelegate(ExplorerManager_PopulateNode);

            Common.ExplorerManager.NodeNavigationFinished += new NodeNavigationFinishedDelegate(ExplorerManager_NodeNavigationFinished);
            Common.ExplorerManager.ProcessNodeParameters += new NodeNavigationFinishedDelegate(ExplorerManager_ProcessNodeParameters);

            Common.ExplorerManager.AddThumbnail += new AddThumbnailDelegate(ExplorerManager_AddThumbnail);
            Common.ExplorerManager.OpenThumbnailsWithPaging += new OpenThumbnailsWithPagingDelegate(ExplorerManager_OpenThumbnailsWithPaging);
            Common.ExplorerManager.HideThumbnails += new HideThumbnailsDelegate(ExplorerManager_HideThumbnails);
            Common.ExplorerManager.ThumbnailDoubleClicked += new INodeDelegate(ExplorerManager_ThumbnailDoubleClicked);

            Common.ExplorerManager.ShowMailContent += new ShowMailContentDelegate(ExplorerManager_ShowMailContent);
            Common.ExplorerManager.ParseMailContentParameters += new ParseMailContentParametersDelegate(ExplorerManager_ParseMailContentParameters);
            Common.ExplorerManager.ParseMailContentParametersWithSelect += new ParseMailContentParametersDelegate(ExplorerManager_ParseMailContentParametersWithSelect);
            Common.ExplorerManager.HideMailContent += new HideMailContentDelegate(ExplorerManager_HideMailContent);
            
            Common.ExplorerManager.ShowProperties += new ShowPropertiesDelegate(ExplorerManager_ShowProperties);
            Common.ExplorerManager.ShowStorageStreams += new ShowStorageStreamsDelegate(ExplorerManager_ShowStorageStreams);
            Common.ExplorerManager.ShowHexViewer += new ShowHexViewerDelegate(ExplorerManager_ShowHexViewer);
            Common.ExplorerManager.ShowFileViewer += new ShowFileViewerDelegate(ExplorerManager_ShowFileViewer);
            Common.ExplorerManager.ShowChatRTF += new ShowChatRTFDelegate(ExplorerManager_ShowChatRTF);
            Common.ExplorerManager.HideTextRTF += new HideTextRTFDelegate(ExplorerManager_HideTextRTF);
            Common.ExplorerManager.SelectChatMessage += new SelectChatMessageDelegate(ExplorerManager_SelectChatMessage);
            Common.ExplorerManager.ShowTextInBinary += new ShowTextInBinaryDelegate(ExplorerManager_ShowTextInBinary);

            Common.ExplorerManager.SetContentToFocus += new SetContentToFocusDelegate(ExplorerManager_SetContentToFocus);
            
            Common.ExplorerManager.OpenSearch += new INodeDelegate(ExplorerManager_OpenSearch);
            Common.ExplorerManager.OpenSearchMultiselect += new INodeCollectionDelegate(ExplorerManager_OpenSearchMultiselect);
            Common.ExplorerManager.CanOpenSearch += new INodeRefFlagDelegate(CanOpenSearch);
            Common.ExplorerManager.StartSearch += new StartSearchDelegate(ExplorerManager_StartSearch);

            Common.ExplorerManager.OpenSpecialURL += new OpenURLDelegate(ExplorerManager_OpenSpecialUrl);

            Common.ExplorerManager.ReloadEvidence += new ReloadEvidenceDelegate(ExplorerManager_ReloadEvidence);
        }

        /// <summary>
        /// Marshals only when the form's handle exists; before that it runs the work on the calling
        /// thread.
        /// </summary>
        void ExplorerManager_ThumbnailDoubleClicked(INode node)
        {
            if (parentForm.InvokeRequired && parentForm.IsHandleCreated)
            {
                parentForm.Invoke(new INodeDelegate(Inv_ExplorerManager_ThumbnailDoubleClicked), node);
            }
            else
            {
                Inv_ExplorerManager_ThumbnailDoubleClicked(node);
            }
        }

        /// <summary>
        /// Whatever node was double-clicked, this shows the file viewer next to an open hex or text
        /// viewer, or to the right of the base content.
        /// </summary>
        void Inv_ExplorerManager_ThumbnailDoubleClicked(INode node)
        {
            try
            {
                ShowFileViewer2();
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Mirrors Hook event by event. Any handler left attached would keep this object reachable
        /// from Common.ExplorerManager and keep receiving events.
        /// </summary>
        public void Unhook()
        {
            Common.ExplorerManager.ShowSortedFiles -= new ShowSortedFilesDelegate(ExplorerManager_ShowSortedFiles);

            Common.ExplorerManager.OpenViewLock -= new OpenViewLockDelegate(ExplorerManager_OpenViewLock);
            Common.ExplorerManager.OpenView -= new OpenViewDelegate(ExplorerManager_OpenView);

            Common.ExplorerManager.ShowNodeView -= new INodeDelegate(ExplorerManager_ShowNodeView);

            Common.ExplorerManager.RegistryHashViewer -= new ShowRegistryHashViewer(ExplorerManager_RegistryHashViewer);

            Common.ExplorerManager.OpenURL -= new OpenURLWithFlagDelegate(ExplorerManager_OpenURL);
            Common.ExplorerManager.GetNodeURL -= new GetNodeURLDelegate(ExplorerManager_GetNodeURL);

            Common.ExplorerManager.NodeSelected -= new INodeDelegate(ExplorerManager_NodeSelected);
            Common.ExplorerManager.NodeSoftSelected -= new INodeDelegate(ExplorerManager_NodeSoftSelected);
            Common.ExplorerManager.NodeGroupSelected -= new NodeGroupDelegate(ExplorerManager_NodeGroupSelected);
            Common.ExplorerManager.RemoveNodeSelection -= new INodeDelegate(ExplorerManager_RemoveNodeSelection);
            Common.ExplorerManager.PopulateNode -= new INodeDelegate(ExplorerManager_PopulateNode);

            Common.ExplorerManager.NodeNavigationFinished -= new NodeNavigationFinishedDelegate(ExplorerManager_NodeNavigationFinished);
            Common.ExplorerManager.ProcessNodeParameters -= new NodeNavigationFinishedDelegate(ExplorerManager_ProcessNodeParameters);

            Common.ExplorerManager.AddThumbnail -= new AddThumbnailDelegate(ExplorerManager_AddThumbnail);
            Common.ExplorerManager.OpenThumbnailsWithPaging -= new OpenThumbnailsWithPagingDelegate(ExplorerManager_OpenThumbnailsWithPaging);
            Common.ExplorerManager.HideThumbnails -= new HideThumbnailsDelegate(ExplorerManager_HideThumbnails);
            Common.ExplorerManager.ThumbnailDoubleClicked -= new INodeDelegate(ExplorerManager_ThumbnailDoubleClicked);

            Common.ExplorerManager.ShowMailContent -= new ShowMailContentDelegate(ExplorerManager_ShowMailContent);
            Common.ExplorerManager.ParseMailContentParameters -= new ParseMailContentParametersDelegate(ExplorerManager_ParseMailContentParameters);
            Common.ExplorerManager.ParseMailContentParametersWithSelect -= new ParseMailContentParametersDelegate(ExplorerManager_ParseMailContentParametersWithSelect);
            Common.ExplorerManager.HideMailContent -= new HideMailContentDelegate(ExplorerManager_HideMailContent);

            Common.ExplorerManager.ShowProperties -= new ShowPropertiesDelegate(ExplorerManager_ShowProperties);
            Common.ExplorerManager.ShowStorageStreams -= new ShowStorageStreamsDelegate(ExplorerManager_ShowStorageStreams);
            Common.ExplorerManager.ShowHexViewer -= new ShowHexViewerDelegate(ExplorerManager_ShowHexViewer);
            Common.ExplorerManager.ShowFileViewer -= new ShowFileViewerDelegate(ExplorerManager_ShowFileViewer);
            Common.ExplorerManager.ShowChatRTF -= new ShowChatRTFDelegate(ExplorerManager_ShowChatRTF);
            Common.ExplorerManager.HideTextRTF -= new HideTextRTFDelegate(ExplorerManager_HideTextRTF);
            Common.ExplorerManager.SelectChatMessage -= new SelectChatMessageDelegate(ExplorerManager_SelectChatMessage);
            Common.ExplorerManager.ShowTextInBinary -= new ShowTextInBinaryDelegate(ExplorerManager_ShowTextInBinary);
            
            Common.ExplorerManager.SetContentToFocus -= new SetContentToFocusDelegate(ExplorerManager_SetContentToFocus);
            
            Common.ExplorerManager.OpenSearch -= new INodeDelegate(ExplorerManager_OpenSearch);
            Common.ExplorerManager.OpenSearchMultiselect -= new INodeCollectionDelegate(ExplorerManager_OpenSearchMultiselect);
            Common.ExplorerManager.CanOpenSearch -= new INodeRefFlagDelegate(CanOpenSearch);
            Common.ExplorerManager.StartSearch -= new StartSearchDelegate(ExplorerManager_StartSearch);

            Common.ExplorerManager.OpenSpecialURL -= new OpenURLDelegate(ExplorerManager_OpenSpecialUrl);

            Common.ExplorerManager.ReloadEvidence -= new ReloadEvidenceDelegate(ExplorerManager_ReloadEvidence);
        }

        /// <summary>
        /// Uses a synchronous Invoke, so the caller waits until the tab is shown or reused.
        /// </summary>
        private void ExplorerManager_ShowSortedFiles(INode node)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new INodeDelegate(Inv_ExplorerManager_ShowSortedFiles), node);
            }
            else
            {
                Inv_ExplorerManager_ShowSortedFiles(node);
            }
        }

        /// <summary>
        /// First looks for an open DocumentContainer whose TypesGroupNodeView already shows this
        /// node and brings that tab forward. Otherwise it opens a new container. The cast to
        /// StorageNode throws for other node types, and the catch below reports that.
        /// WaitToInitialize runs before OpenView because the view is placed into a container that
        /// has just been shown.
        /// </summary>
        private void Inv_ExplorerManager_ShowSortedFiles(INode node)
        {
            try
            {
                DocumentContainer docCont = null;

                TypesGroupNodeView view = null;
                foreach (IDockContent content in dockPanel.Documents)
                {
                    docCont = content as DocumentContainer;
                    if (docCont != null)
                    {
                        view = docCont.View as TypesGroupNodeView;
                        if (view != null && view.ActiveNode == node)
                        {
                            docCont.Show(dockPanel);
                            return;
                        }
                    }
                }
                
                view = new TypesGroupNodeView((StorageNode)node);
                docCont = new DocumentContainer();
                docCont.Show(dockPanel);
                docCont.WaitToInitialize();
                docCont.OpenView(view);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Lets other code block or unblock view opening directly. It takes the same lock as every
        /// reader of the flag.
        /// </summary>
        private void ExplorerManager_OpenViewLock(bool enable)
        {
            lock (lockOpenView)
            {
                lockOpenView.Value = enable;
            }
        }

        /// <summary>
        /// Checks the flag on the calling thread so blocked requests are not queued at all.
        /// BeginInvoke then posts the work without waiting, even on the UI thread, so the view
        /// opens after the current message finishes. Because the flag can change between queueing
        /// and running, Inv_ExplorerManager_OpenView checks it again.
        /// </summary>
        private void ExplorerManager_OpenView(INode node, bool inNewWindow, INode nodeToSelect)
        {
            lock (lockOpenView)
            {
                if (lockOpenView.Value)
                {
                    return;
                }
            }
            parentForm.BeginInvoke(new OpenViewDelegate(Inv_ExplorerManager_OpenView), node, inNewWindow, nodeToSelect);
        }

        /// <summary>
        /// Claims lockOpenView for the whole operation and releases it in the inner finally,
        /// including on early returns inside the inner try. When another open already holds it, the
        /// method returns at once without touching the flag. The steps, in order: reuse the active
        /// tab if it already shows the node's URL; reuse a compatible container from
        /// FindViewContainer if it shows this node; otherwise build a view through MainFactory and
        /// place it either in that container or in a new one.
        /// </summary>
        private void Inv_ExplorerManager_OpenView(INode node, bool inNewWindow, INode nodeToSelect)
        {
            try
            {
                BaseView view;
                DocumentContainer docCont;

                lock (lockOpenView)
                {
                    if (lockOpenView.Value)
                    {
                        return;
                    }
                    lockOpenView.Value = true;
                }

                view = null;
                try
                {
                    lock (lockOpenView)
                    {
                        lockOpenView.Value = true;
                    }

                    DocumentContainer toUse = null;

                    if (!inNewWindow)
                    {
                        toUse = dockPanel.ActiveDocument as DocumentContainer;
                        if (toUse != null)
                        {
                            // If the active tab is already at node.URL, its view is only
                            // refreshed, for example after a second click on the same tree node.
                            // The return still passes through the finally, which releases the lock
                            // and applies nodeToSelect.
                            if (toUse.NavigatingURL == node.URL && toUse.View != null)
                            {
                                toUse.View.Update();
                                return;
                            }
                            else
                            {
                                toUse = null;
                            }
                        }
                    }

                    DocumentContainer nodeContainer = FindViewContainer(node);
                    // A container that reports Closed is closed through its DockHandler so it
                    // leaves the panel. It is then treated as absent and cannot be reused.
                    if (nodeContainer != null && nodeContainer.Closed)
                    {
                        if (nodeContainer.DockHandler != null)
                        {
                            nodeContainer.DockHandler.Close();
                        }
                        nodeContainer = null;
                    }

                    if (!inNewWindow)
                    {
                        toUse = nodeContainer;

                        // Reused only when the container's view already has this node active. If
                        // the container is compatible but shows another node, toUse keeps it, and
                        // the new view is opened in that same tab further down.
                        if (toUse != null && toUse.View != null && toUse.View.ActiveNode == node)
                        {
                            view = toUse.View;

                            DocumentContainer activDoc = dockPanel.ActiveDocument as DocumentContainer;
                            // While the active document is still navigating, the matching tab is
                            // not brought forward; its view is only updated. The tab the user is
                            // waiting on therefore stays in front.
                            if (activDoc == null || !activDoc.NavigationIsRunning)
                            {
                                toUse.Show(dockPanel);
                            }
                            else
                            {
                                view.Update();
                            }
                            return;
                        }
                    }

                    view = MainFactory.CreateView(node);
                    // A null view means the factory has no view for this node. Nothing is opened,
                    // and the finally block skips selection because view is null.
                    if (view == null)
                    {
                        return;
                    }

                    if (toUse == null)
                    {
                        toUse = new DocumentContainer();
                    }

                    // A new-window request that found a compatible container opens its new tab in
                    // that container's pane. Every other case docks it by the panel's default.
                    if (inNewWindow && toUse != nodeContainer && nodeContainer != null)
                    {
                        toUse.Show(nodeContainer.Pane, null);
                    }
                    else
                    {
                        toUse.Show(dockPanel);
                    }
                    
                    toUse.WaitToInitialize();
                    toUse.OpenView(view);
                }
                catch
                {
                    // Clearing view stops the finally block from selecting nodeToSelect in a view
                    // that failed to open. The exception is rethrown to the outer catch, which
                    // reports it.
                    view = null;
                    throw;
                }
                finally
                {
                    // nodeToSelect is applied after the view has opened, and also after an
                    // in-place update or the reuse of an existing tab.
                    if (view != null && nodeToSelect != null)
                    {
                        view.SelectedNode = nodeToSelect;
                    }

                    lock (lockOpenView)
                    {
                        lockOpenView.Value = false;
                    }
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Synchronous marshal: the caller waits until the node's tab is focused or the open
        /// request has been raised.
        /// </summary>
        private void ExplorerManager_ShowNodeView(INode node)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new INodeDelegate(Inv_ExplorerManager_ShowNodeView), node);
            }
            else
            {
                Inv_ExplorerManager_ShowNodeView(node);
            }
        }

        /// <summary>
        /// Returns when a view open is already running. Only a document that is both the active
        /// document and shows this node counts as a match, so a background tab showing the node
        /// does not stop a new open. Otherwise the request goes through the manager's OnOpenView
        /// instead of opening a tab directly.
        /// </summary>
        private void Inv_ExplorerManager_ShowNodeView(INode node)
        {
            try
            {
                DocumentContainer docCont;

                lock (lockOpenView)
                {
                    if (lockOpenView.Value)
                    {
                        return;
                    }
                }

                foreach (IDockContent content in dockPanel.Documents)
                {
                    docCont = content as DocumentContainer;
                    if (docCont != null && docCont.View != null && docCont.View.ActiveNode == node &&
                        docCont == dockPanel.ActiveDocument)
                    {
                        docCont.Show(dockPanel);
                        return;
                    }
                }

                Common.ExplorerManager.OnOpenView(node);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Checks the lock before marshalling so a blocked request never waits on the UI thread.
        /// The Inv_ method checks it again, because the flag may change during the wait.
        /// </summary>
        private void ExplorerManager_RegistryHashViewer(INode node)
        {
            lock (lockOpenView)
            {
                if (lockOpenView.Value)
                {
                    return;
                }
            }
            
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ShowRegistryHashViewer(Inv_ExplorerManager_RegistryHashViewer), node);
            }
            else
            {
                Inv_ExplorerManager_RegistryHashViewer(node);
            }
        }

        /// <summary>
        /// The cast throws for anything other than a RegistryKeyNode, and the catch below reports
        /// it. IsHashView is set to true on the node before the view is built. A later normal
        /// selection of a registry key sets it back to false. The method does not take lockOpenView
        /// itself.
        /// </summary>
        private void Inv_ExplorerManager_RegistryHashViewer(INode node)
        {
            try
            {
                RegistryKeyNode regNode = (RegistryKeyNode)node;
                regNode.IsHashView = true;

                GridView view;

                lock (lockOpenView)
                {
                    if (lockOpenView.Value)
                    {
                        return;
                    }
                }

                view = null;
                try
                {
                    // toUse always starts null here, so a hash view always gets a new container.
                    // An existing compatible container only decides which pane the new tab goes
                    // into.
                    DocumentContainer toUse = null;

                    DocumentContainer nodeContainer = FindViewContainer(node);
                    if (nodeContainer != null && nodeContainer.Closed)
                    {
                        if (nodeContainer.DockHandler != null)
                        {
                            nodeContainer.DockHandler.Close();
                        }
                        nodeContainer = null;
                    }

                    // The title is a localized label, then ": ", then the key name. A key named
                    // Run gives a title ending in ": Run".
                    string header = Common.ResourceManager.GetHeader("Properties.Registry.Security.HashRecords") + ": " + node.Name;
                    view = new GridView(node, header);
                    if (view == null)
                    {
                        return;
                    }

                    if (toUse == null)
                    {
                        toUse = new DocumentContainer();
                    }

                    if (toUse != nodeContainer && nodeContainer != null)
                    {
                        toUse.Show(nodeContainer.Pane, null);
                    }
                    else
                    {
                        toUse.Show(dockPanel);
                    }
                    
                    toUse.WaitToInitialize();
                    toUse.OpenView(view);
                }
                catch
                {
                    view = null;
                    throw;
                }
                finally
                {
                    // The registry key itself is selected in the grid. If opening failed, view was
                    // cleared, so nothing is selected.
                    if (view != null && node != null)
                    {
                        view.SelectedNode = node;
                    }
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Synchronous marshal. URL conversion is passed through untouched to SafeOpenURL.
        /// </summary>
        private void ExplorerManager_OpenURL(String url, bool enableURLConversion)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new OpenURLWithFlagDelegate(Inv_ExplorerManager_OpenURL), url, enableURLConversion);
            }
            else
            {
                Inv_ExplorerManager_OpenURL(url, enableURLConversion);
            }
        }

        private void Inv_ExplorerManager_OpenURL(String url, bool enableURLConversion)
        {
            try
            {
                if (url.StartsWith(@"emx://*"))
                {
                    OpenSpecialUrl(url);
                }
                else
                {
                    DocumentContainer docCont = new DocumentContainer();
                    docCont.Show(dockPanel);
                    docCont.WaitToInitialize();
                    docCont.SafeOpenURL(url, enableURLConversion);
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Calls OpenSpecialUrl on whatever thread raised the event. It does not marshal, so it
        /// relies on the event being raised on the UI thread.
        /// </summary>
        private void ExplorerManager_OpenSpecialUrl(string url)
        {
            OpenSpecialUrl(url);
        }

        private void ExplorerManager_ReloadEvidence(string url)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new OpenURLDelegate(Inv_ExplorerManager_ReloadEvidence), url);
            }
            else
            {
                Inv_ExplorerManager_ReloadEvidence(url);
            }
        }

        /// <summary>
        /// Collects the matching tabs first and closes them afterwards, because closing removes
        /// them from dockPanel.Contents and the collection cannot change while it is being
        /// enumerated. Matching uses Contains, so every document tab whose NavigatingURL includes
        /// url anywhere is closed and disposed. It scans Contents rather than Documents.
        /// </summary>
        private void Inv_ExplorerManager_ReloadEvidence(String url)
        {
            try
            {
                List<DocumentContainer> tabs = new List<DocumentContainer>();
                foreach (IDockContent content in dockPanel.Contents)
                {
                    DocumentContainer docCont = content as DocumentContainer;
                    if ((docCont != null) && (docCont.NavigatingURL.Contains(url)))
                    {                        
                        tabs.Add(docCont);
                    }
                }

                foreach (DocumentContainer docCont in tabs)
                {                    
                    docCont.CloseDocument();
                    docCont.Dispose();                    
                }
                
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// The result is written into the ObjectRef. Because Invoke waits, url is filled when this
        /// call returns, whichever thread made it.
        /// </summary>
        private void ExplorerManager_GetNodeURL(INode node, ObjectRef<string> url)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new GetNodeURLDelegate(Inv_ExplorerManager_GetNodeURL), node, url);
            }
            else
            {
                Inv_ExplorerManager_GetNodeURL(node, url);
            }
        }

        /// <summary>
        /// Three cases, tried in order. A converted-text node takes its parent's URL plus
        /// "?stream=converted_text". An index result turns its stored path into a query on the last
        /// segment; "x/y/z" becomes "x/y?item=z", and a path with no slash is used unchanged. Any
        /// other node uses its own URL, replaced by the active view's URLToSelectedNode when that
        /// activated view has this node selected and returns non-null.
        /// </summary>
        private void Inv_ExplorerManager_GetNodeURL(INode node, ObjectRef<string> url)
        {
            try
            {
                ConvertedTextFileNode convertedTextFileNode = node as ConvertedTextFileNode;
                if (convertedTextFileNode != null)
                {
                    url.Value = string.Format(@"{0}?stream=converted_text", convertedTextFileNode.Parent.URL);
                    return;
                }

                IndexResultNode foundSmthNode = node as IndexResultNode;
                if (foundSmthNode != null)
                {
                    string addr = foundSmthNode.URLfromDB;
                    int index = addr.LastIndexOf(@"/");
                    if (index != -1)
                    {
                        addr = string.Format("{0}?item={1}", addr.Substring(0, index), addr.Substring(index + 1));
                    }
                    
                    url.Value = addr;
                    return;
                }

                url.Value = node.URL;

                DocumentContainer document = dockPanel.ActiveDocument as DocumentContainer;
                if (document != null && document.View != null && document.View.SelectedNode == node && document.IsActivated)
                {
                    string query = document.View.URLToSelectedNode;
                    if (query != null)
                    {
                        url.Value = query;
                    }
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Marshals only once the form's handle exists. Before that it runs on the calling thread.
        /// </summary>
        private void ExplorerManager_NodeSelected(INode node)
        {
            if (parentForm.InvokeRequired && parentForm.IsHandleCreated)
            {
                parentForm.Invoke(new INodeDelegate(Inv_ExplorerManager_NodeSelected), node);
            }
            else
            {
                Inv_ExplorerManager_NodeSelected(node);
            }
        }

        /// <summary>
        /// Fills or hides every side viewer for one selected node, guided by the list of
        /// SelectViewer kinds that the node's select processor returns. A repeat of the last
        /// selected node returns at once without refreshing. A disposed node is treated as null,
        /// and null clears and hides every viewer in the final branch. Errors while filling go to
        /// Common.Model.OnProcessException. The finally block still records the node, updates the
        /// tool buttons and re-shows the last chosen viewer, even after such an error.
        /// </summary>
        private void Inv_ExplorerManager_NodeSelected(INode node)
        {
            try
            {
                lastSelectedNodeGroup = null;

                if (node == lastSelectedNode)
                {
                    return;
                }

                if (node != null && node.IsDisposed)
                {
                    node = null;
                }

                try
                {
                    enableSelectedViewer = false;
                    lock (this)
                    {
                        // The manager is notified before any viewer changes. For a null node it
                        // gets null as well.
                        Common.ExplorerManager.OnShowWetStoneProperties(node, null);
                        if (node != null)
                        {
                            // Nodes that implement ISelectActionNode run their own select action
                            // before the viewers are filled.
                            ISelectActionNode selectActionNode = node as ISelectActionNode;
                            if (selectActionNode != null)
                            {
                                selectActionNode.DoSelect();
                            }

                            List<SelectProcessors.SelectViewer> viewers = MainFactory.GetSelectProcessor(node).GetSelectViewers(node);

                            if (viewers.Contains(SelectProcessors.SelectViewer.Properties))
                            {
                                properties.SetData(node);
                            }
                            else
                            {
                                properties.SetData(null);
                            }

                            // The security panel opens only for actual registry key nodes; other
                            // nodes that list Registry leave it as it was. IsHashView is cleared
                            // first, so a key previously shown in the hash grid goes back to
                            // normal display.
                            if (viewers.Contains(SelectProcessors.SelectViewer.Registry))
                            {
                                RegistryKeyNode regKeyNode = node as RegistryKeyNode;
                                if (regKeyNode != null)
                                {
                                    regKeyNode.IsHashView = false;
                                    regSecurityView.Show(dockPanel, node);
                                }
                            }
                            else if (!regSecurityView.IsHidden)
                            {
                                regSecurityView.Hide();
                            }

                            // The security panel is rebuilt only when it is open after the step
                            // above. A hidden panel is never built.
                            if (!regSecurityView.IsHidden && viewers.Contains(SelectProcessors.SelectViewer.RegSecurity))
                            {
                                regSecurityView.BuildGUI(node);
                            }

                            if (viewers.Contains(SelectProcessors.SelectViewer.RegValue))
                            {
                                regValueViewer.Show(dockPanel, node);
                            }
                            else if (!regValueViewer.IsHidden)
                            {
                                regValueViewer.Hide();
                            }

                            // The file viewer is decided in its own method, which asks the select
                            // processor for the viewer list again.
                            ShowFileView(node);

                            // The hex view is cleared only when Hex is not listed, because a
                            // listed Hex is refilled by ViewNode below. The text view is always
                            // cleared.
                            if (viewers.Contains(SelectProcessors.SelectViewer.Hex) == false)
                            {
                                hexViewer.ClearView();
                            }
                            textViewer.ClearView();
                            if (viewers.Contains(SelectProcessors.SelectViewer.Hex) ||
                                viewers.Contains(SelectProcessors.SelectViewer.Text))
                            {
                                // The cast throws for a node that lists Hex or Text but is not a
                                // file stream node; the outer catch in this method handles that.
                                // One stream is opened and shared by both viewers.
                                IFileStreamNode fileStreamNode = (IFileStreamNode)node;
                                IStream fileStream = fileStreamNode.GetFileStream();
                                if (viewers.Contains(SelectProcessors.SelectViewer.Hex) && toolButtonValues.HexChecked)
                                {
                                    // A hidden viewer is shown before it is filled. For email
                                    // nodes the second-style Show docks it next to an open file or
                                    // text viewer; other nodes use the first-time or bottom
                                    // placement.
                                    if (hexViewer.IsHidden)
                                    {
                                        if (viewers.Contains(SelectProcessors.SelectViewer.Email))
                                        {
                                            ShowHexView2();
                                        }
                                        else
                                        {
                                            ShowHexView();
                                        }
                                    }
                                    hexViewer.ViewNode(fileStreamNode, fileStream);
                                }
                                else
                                {
                                    hexViewer.Hide();
                                }

                                if (viewers.Contains(SelectProcessors.SelectViewer.Text) && toolButtonValues.TextChecked)
                                {
                                    if (textViewer.IsHidden)
                                    {
                                        if (viewers.Contains(SelectProcessors.SelectViewer.Email))
                                        {
                                            ShowTextView2();
                                        }
                                        else
                                        {
                                            ShowTextView();
                                        }
                                    }
                                    textViewer.CheckFileType(fileStreamNode);
                                    textViewer.ViewNode(fileStreamNode, fileStream);
                                }
                                else
                                {
                                    textViewer.Hide();
                                }
                            }
                            else
                            {
                                hexViewer.Hide();
                                textViewer.Hide();
                            }

                            hexViewerFileSlack.ClearView();
                            textViewerFileSlack.ClearView();
                            // Slack data comes from a separate stream named "file_slack". A node
                            // that lists slack viewers but has no such stream, or does not support
                            // it, raises NotFoundException or NotSupportedNativeException. Both
                            // simply hide the slack viewers instead of reporting an error.
                            if (viewers.Contains(SelectProcessors.SelectViewer.HexFileSlack) ||
                                viewers.Contains(SelectProcessors.SelectViewer.TextFileSlack))
                            {
                                IFileStreamNode fileStreamNode = (IFileStreamNode)node;
                                try
                                {
                                    IStream fileStream = fileStreamNode.GetFileStream("file_slack");
                                    if (viewers.Contains(SelectProcessors.SelectViewer.HexFileSlack) && toolButtonValues.HexChecked)
                                    {
                                        if (hexViewerFileSlack.IsHidden)
                                        {
                                            ShowHexViewFileSlack();
                                        }
                                        hexViewerFileSlack.ViewNode(fileStreamNode, fileStream);
                                    }
                                    else
                                    {
                                        hexViewerFileSlack.Hide();
                                    }

                                    if (viewers.Contains(SelectProcessors.SelectViewer.TextFileSlack) && toolButtonValues.TextChecked)
                                    {
                                        if (textViewerFileSlack.IsHidden)
                                        {
                                            ShowTextViewFileSlack();
                                        }
                                        textViewerFileSlack.CheckFileType(fileStreamNode);
                                        textViewerFileSlack.ViewNode(fileStreamNode, fileStream);
                                    }
                                    else
                                    {
                                        textViewerFileSlack.Hide();
                                    }
                                }
                                catch (NotFoundException)
                                {
                                    hexViewerFileSlack.Hide();
                                    textViewerFileSlack.Hide();
                                }
                                catch (NotSupportedNativeException)
                                {
                                    hexViewerFileSlack.Hide();
                                    textViewerFileSlack.Hide();
                                }
                            }
                            else
                            {
                                hexViewerFileSlack.Hide();
                                textViewerFileSlack.Hide();
                            }

                            if (viewers.Contains(SelectProcessors.SelectViewer.Email))
                            {
                                // When the node is not itself a message, the message is taken two
                                // levels up, at node.Parent.Parent. That cast can give null, and a
                                // null is passed on to ShowEmail.
                                IEmailMessage messageNode = node as IEmailMessage;

                                if (messageNode == null)
                                {
                                    messageNode = node.Parent.Parent as IEmailMessage;
                                }

                                if (emailContent.IsHidden)
                                {
                                    ShowEmailContent();
                                }
                                emailContent.ShowEmail(messageNode);
                            }
                            else if (lastSelectedNode != null && lastSelectedNode.Parent != null)
                            {
                                if (node.Name != lastSelectedNode.Parent.Name || !(lastSelectedNode is IEmailMessage))
                                {
                                    emailContent.Hide();                            
                                    emailContent.ShowEmail(null);
                                }
                            }
                            else
                            {                            
                                emailContent.Hide();
                                emailContent.ShowEmail(null);
                            }

                            // The text info panel is filled and tabbed into the base content's
                            // pane only for ITextInfoNode nodes. Other nodes leave it as it was;
                            // only a null selection or HideTextRTF hides it.
                            if (viewers.Contains(SelectProcessors.SelectViewer.TextInfo))
                            {
                                ITextInfoNode node_tmp = node as ITextInfoNode;
                                if (node_tmp != null)
                                {
                                    textInfoControl.SetText(node_tmp.TextInfo);
                                    textInfoControl.Show(viewBaseContent.Pane, null);
                                }
                            }
                        }
                        else
                        {
                            // Null path: every side viewer is emptied and hidden. The chat and
                            // thumbnails panels are left as they are.
                            properties.SetData(null);
                            streamsView.View(null, null);

                            hexViewer.ClearView();
                            textViewer.ClearView();

                            hexViewerFileSlack.ClearView();
                            textViewerFileSlack.ClearView();

                            fileViewer.View(null);

                            streamsView.Hide();

                            regSecurityView.Hide();

                            hexViewer.Hide();
                            textViewer.Hide();

                            hexViewerFileSlack.Hide();
                            textViewerFileSlack.Hide();

                            fileViewer.Hide();

                            emailContent.Hide();

                            textInfoControl.Hide();

                            regValueViewer.Hide();
                        }
                    }
                }
                catch (Exception exc)
                {
                    Common.Model.OnProcessException(exc);
                }
                finally
                {
                    // Runs even if filling failed, so lastSelectedNode always ends up as the node
                    // that was requested. A later identical selection is therefore skipped even
                    // when this one threw.
                    enableSelectedViewer = true;
                    lastSelectedNode = node;
                    Common.ExplorerManager.OnUpdateToolButtons(node);
                    ProcessLastSelectedViewer();
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

		/// <summary>
		/// Shows the file viewer only when the node lists File, the toolbar button is on, no
		/// detected type of the node is in the forbidden map, the node has no skip flag, and
		/// fileViewer.View accepts it. If any condition fails, the viewer is hidden and emptied.
		/// </summary>
		private void ShowFileView(INode node)
		{
            List<SelectProcessors.SelectViewer> viewers = MainFactory.GetSelectProcessor(node).GetSelectViewers(node);

			Boolean fileViewerFlag = viewers.Contains(SelectProcessors.SelectViewer.File) && toolButtonValues.FileViewerChecked;

			if (fileViewerFlag)
			{
				IFileStreamNode fileStreamNode = (IFileStreamNode)node;

				IDetectingNode detectingNode = node as IDetectingNode;
				// A detectable node that has not been detected yet is detected here: its
				// random-access stream goes through the connection's stream detector, and the
				// resulting type list is stored on the node. On failure a warning is traced and
				// the node stays undetected, so the type check below is skipped. The using block
				// disposes the stream either way.
				if ((detectingNode != null) && (!detectingNode.IsDetected))
				{
					using (RandomStreamWrapper fileStream = fileStreamNode.GetFileRandomStream())
					{
						try
						{
							int[] type = ((StorageNode)node).Connection.StreamDetectorManager.DetectStream(fileStream);
							detectingNode.SetDetectData(null, type, null, fileStream.Size);
						}
						catch (Exception)
						{
							System.Diagnostics.Trace.WriteLine("Detecting node with URL: " + fileStreamNode.URL + " failed", "Warning");
						}
					}
				}

				if ((detectingNode != null) && detectingNode.IsDetected)
				{
					// A node with several detected types is refused as soon as any one of them is
					// in the forbidden map.
					foreach (int type in detectingNode.Types)
					{
						if (P2CTypes.FileTypes.FobbidenTypesMap.ContainsKey(type))
						{
							fileViewerFlag = false;
							break;
						}
					}
				}

				if (fileViewerFlag)
				{
					// View runs only when the node has no skip flag, and its return value decides
					// whether the viewer is shown. False falls through to hiding and emptying
					// below.
					fileViewerFlag = (!node.HasSkipFlag) && fileViewer.View(fileStreamNode);
					if (fileViewerFlag && fileViewer.IsHidden)
					{
						// Email nodes dock the viewer beside open hex or text viewers; other nodes
						// use the first-time or bottom placement.
						if (viewers.Contains(SelectProcessors.SelectViewer.Email))
						{
							ShowFileViewer2();
						}
						else
						{
							ShowFileViewer();
						}
					}
				}
			}

			if (fileViewerFlag == false)
			{
				fileViewer.Hide();
				fileViewer.View(null);
			}
		}

    	/// <summary>
    	/// Brings lastSelectedViewer forward after a selection. It does nothing while a selection
    	/// is being processed, when no viewer is set, when its tab is hidden, or when it is already
    	/// the active tab in its pane.
    	/// </summary>
    	public void ProcessLastSelectedViewer()
        {
    		if (enableSelectedViewer)
    		{
    			if (lastSelectedViewer != null && lastSelectedViewer.DockHandler != null)
    			{
    				if (lastSelectedViewer.DockHandler.IsHidden == false) // tab visible
    				{
    					DockContent content;

    					content = lastSelectedViewer as DockContent;
    					if (content != null && content.Pane.ActiveContent == content) // focus on this tab
    					{
    						return;
    					}
    					lastSelectedViewer.DockHandler.Show(dockPanel);
    				}
    			}
    		}
    	}

        private void ExplorerManager_NodeSoftSelected(INode node)
        {
            if (parentForm.InvokeRequired && parentForm.IsHandleCreated)
            {
                parentForm.Invoke(new INodeDelegate(Inv_ExplorerManager_NodeSoftSelected), node);
            }
            else
            {
                Inv_ExplorerManager_NodeSoftSelected(node);
            }
        }

        /// <summary>
        /// Only records the node as last selected, without touching any viewer. A NodeSelected for
        /// the same node afterwards returns early, so the viewers keep showing the earlier node
        /// until another node is selected.
        /// </summary>
        private void Inv_ExplorerManager_NodeSoftSelected(INode node)
        {
            try
            {
                lastSelectedNodeGroup = null;

                if (node == lastSelectedNode)
                {
                    return;
                }

                if (node != null && node.IsDisposed)
                {
                    node = null;
                }

                lastSelectedNode = node;
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void ExplorerManager_NodeGroupSelected(IMultiSelectProvider nodes)
        {
            if (parentForm.InvokeRequired && parentForm.IsHandleCreated)
            {
                parentForm.Invoke(new NodeGroupDelegate(Inv_ExplorerManager_NodeGroupSelected), nodes);
            }
            else
            {
                Inv_ExplorerManager_NodeGroupSelected(nodes);
            }
        }

        /// <summary>
        /// Forgets the single selection, so the next single select always rebuilds the viewers.
        /// Tool buttons follow the parent of the first selected node, or the node itself when it
        /// has no parent. An empty or null group only changes the stored state.
        /// </summary>
        private void Inv_ExplorerManager_NodeGroupSelected(IMultiSelectProvider nodes)
        {
            try
            {
                lastSelectedNode = null;
                lastSelectedNodeGroup = nodes;

                if (nodes != null  && nodes.SelectedNodes.Count > 0)
                {
                    INode node = nodes.SelectedNodes[0];
                    if (node.Parent != null)
                    {
                        node = node.Parent;
                    }
                    Common.ExplorerManager.OnUpdateToolButtons(node);
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void ExplorerManager_RemoveNodeSelection(INode node)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new INodeDelegate(Inv_ExplorerManager_RemoveNodeSelection), node);
            }
            else
            {
                Inv_ExplorerManager_RemoveNodeSelection(node);
            }
        }

        /// <summary>
        /// Runs a null selection, which empties and hides all viewers, when the node being removed
        /// is the last selected one or is the message the visible email panel shows.
        /// </summary>
        private void Inv_ExplorerManager_RemoveNodeSelection(INode node)
        {
            try
            {
                if (lastSelectedNode == node || (emailContent.Visible && emailContent.MessageNode == node))
                {
                    Inv_ExplorerManager_NodeSelected(null);
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void ExplorerManager_ShowStorageStreams(StorageWrapper storage, INode node)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ShowStorageStreamsDelegate(Inv_ExplorerManager_ShowStorageStreams), storage, node);
            }
            else
            {
                Inv_ExplorerManager_ShowStorageStreams(storage, node);
            }
        }

        /// <summary>
        /// A non-null storage opens the streams panel and null hides it. View is called in both
        /// cases, so the panel's content always matches the request.
        /// </summary>
        private void Inv_ExplorerManager_ShowStorageStreams(StorageWrapper storage, INode node)
        {
            try
            {
                if (storage != null)
                {
                    ShowStorageStreams();
                }
                else
                {
                    streamsView.Hide();
                }
                streamsView.View(storage, node);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void ExplorerManager_ShowProperties(object toShow)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ShowPropertiesDelegate(Inv_ExplorerManager_ShowProperties), toShow);
            }
            else
            {
                Inv_ExplorerManager_ShowProperties(toShow);
            }
        }

        /// <summary>
        /// Passes any object to the properties grid, including objects that are not nodes, and
        /// null.
        /// </summary>
        private void Inv_ExplorerManager_ShowProperties(object toShow)
        {
            try
            {
                properties.SetData(toShow);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Marshals with lockProcessing set to false, so tree reveal and show steps run without the
        /// extra LockProcessing wrapper around Show.
        /// </summary>
        private void ExplorerManager_PopulateNode(INode node)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new INodeFlagDelegate(Inv_ExplorerManager_PopulateNode), node, false);
            }
            else
            {
                Inv_ExplorerManager_PopulateNode(node, false);
            }
        }

        /// <summary>
        /// Reveals the node in every tree control that can restore it, then brings those trees
        /// forward. All of this happens under synLockPopulate, and nothing happens while
        /// lockPopulate is true. The first loop selects and scrolls to the node inside each tree's
        /// locked access. The second loop decides which of the populated trees to show.
        /// </summary>
        private void Inv_ExplorerManager_PopulateNode(INode node, bool lockProcessing)
        {
            try
            {
                lock (synLockPopulate)
                {
                    if (lockPopulate == false)
                    {
                        ArrayList populatedTrees = new ArrayList();
                        foreach (IDockContent content in dockPanel.Contents)
                        {
                            BaseTreeViewControl treeControl = content as BaseTreeViewControl;
                            if (treeControl != null)
                            {
                                treeControl.TreeNodeLockedAccess(() =>
                                                                     {
                                                                         // RestoreTreeNode returns the tree's node for this
                                                                         // explorer node. A result that is null or not
                                                                         // attached to a TreeView means this tree cannot show
                                                                         // the node, and the tree is left out.
                                                                         BaseTreeNode treeNode = treeControl.RestoreTreeNode(node);
                                                                         if (treeNode != null && treeNode.TreeView != null)
                                                                         {
                                                                             treeControl.LockProcessing(() =>
                                                                                                            {
                                                                                                                treeNode.EnsureVisible();
                                                                                                                treeNode.Selected = true;
                                                                                                                treeNode.TreeView.ShowNode(treeNode);
                                                                                                            });
                                                                             populatedTrees.Add(treeControl);
                                                                         }
                                                                     });
                            }
                        }

                        foreach (BaseTreeViewControl treeControl in populatedTrees)
                        {
                            // Hidden trees are never shown. A tree that is already the active tab
                            // in its pane is re-shown.
                            if (!treeControl.IsHidden)
                            {
                                if (treeControl.Pane.ActiveContent == treeControl)
                                {
                                    if (lockProcessing)
                                    {
                                        treeControl.LockProcessing(() => treeControl.Show(dockPanel));
                                    }
                                    else
                                    {
                                        treeControl.Show(dockPanel);
                                    }
                                }
                                else
                                {
                                    // A populated tree that is not active is shown only when no
                                    // other populated explorer or branched tree shares its pane.
                                    // For example, when the explorer tree is active and a branched
                                    // tree in the same pane is also populated, only the explorer
                                    // tree is shown, so the pane does not switch tabs.
                                    Boolean skip = false;
                                    foreach (IDockContent content in treeControl.Pane.Contents)
                                    {
                                        if ((content is ExplorerTreeViewControl) || (content is BranchedTreeViewControl))
                                        {
                                            if ((content != treeControl) && (populatedTrees.Contains(content)))
                                            {
                                                skip = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (!skip)
                                    {
                                        if (lockProcessing)
                                        {
                                            treeControl.LockProcessing(() => treeControl.Show(dockPanel));
                                        }
                                        else
                                        {
                                            treeControl.Show(dockPanel);
                                        }
                                    }
                                }
                            }
                        }

                        populatedTrees.Clear();
                    }
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void ExplorerManager_NodeNavigationFinished(object sender, INode node, Dictionary<string, string> parameters)
        {
            if (parentForm.InvokeRequired && parentForm.IsHandleCreated)
            {
                parentForm.Invoke(new NodeNavigationFinishedDelegate(Inv_ExplorerManager_NodeNavigationFinished), sender, node, parameters);
            }
            else
            {
                Inv_ExplorerManager_NodeNavigationFinished(sender, node, parameters);
            }
        }

        /// <summary>
        /// Runs under contentToFocusLock, so a thumbnail show cannot use or clear the focus target
        /// in the middle. The order is: reveal the node in the trees, select it, apply URL
        /// parameters, then return focus. contentToFocus is cleared in the finally whatever
        /// happens.
        /// </summary>
        private void Inv_ExplorerManager_NodeNavigationFinished(object sender, INode node, Dictionary<string, string> parameters)
        {
            lock (contentToFocusLock)
            {
                try
                {
                    Inv_ExplorerManager_PopulateNode(node, true);

                    Boolean runOnSelect = true;
                    String stream;
                    // After navigation to "?stream=converted_text", the selection is skipped when
                    // the converted-text child of this node is already selected. Otherwise the
                    // parent would replace the text view that is being navigated to.
                    if (parameters != null && parameters.TryGetValue("stream", out stream))
                    {
                        if (stream == "converted_text")
                        {
                            ConvertedTextFileNode conNode = lastSelectedNode as ConvertedTextFileNode;
                            if ((conNode != null) && (conNode.Parent == node))
                            {
                                runOnSelect = false;
                            }
                        }
                    }

                    if (runOnSelect)
                    {
                        Inv_ExplorerManager_NodeSelected(node);
                    }

                    if (parameters != null)
                    {
                        DocumentContainer docCont = sender as DocumentContainer;
                        // Item parameters (item or item0) are handled by the document's own view.
                        // All other parameters go to ProcessParameters, which drives the side
                        // viewers.
                        if ((parameters.ContainsKey(@"item") || parameters.ContainsKey(@"item0")) && (docCont != null && docCont.View != null))
                        {
                            docCont.View.ProcessParameters(node, parameters);
                        }
                        else
                        {
                            ProcessParameters(node, parameters);
                        }
                    }

                    if (contentToFocus.Value != null)
                    {
                        // The stored target gets focus back only if it still has a handle and is
                        // not disposed. A document container focuses its view; any other content
                        // is re-shown.
                        if (!contentToFocus.Value.IsDisposed && contentToFocus.Value.IsHandleCreated)
                        {
                            DocumentContainer container = contentToFocus.Value as DocumentContainer;
                            if (container != null && container.View != null)
                            {
                                container.View.Focus();
                            }
                            else
                            {
                                contentToFocus.Value.Show(dockPanel);
                            }
                        }
                        contentToFocus.Value = null;
                    }
                }
                catch (Exception exc)
                {
                    Common.ExplorerManager.OnProcessException(exc);
                }
                finally
                {
                    contentToFocus.Value = null;
                }
            }
        }

        /// <summary>
        /// Does nothing when the viewer is hidden, so URL parameters never open a hex viewer the
        /// user has closed. Both "first" and "last" must be present; &amp;&amp; stops before
        /// reading "last" when "first" is missing. Values that are not numbers, or first above
        /// last, raise ArgumentException. For example, first=16 and last=31 selects 16 bytes, both
        /// ends included.
        /// </summary>
        private void ProcessParametersHexViewer(HexViewerControl control, Dictionary<string, string> parameters)
        {
            if (control.IsHidden)
            {
                return;
            }

            control.Show(dockPanel);

            string start;
            string last;
            if (
                parameters.TryGetValue("first", out start) &&
                parameters.TryGetValue("last", out last))
            {
                Int64 firstOffset;
                try
                {
                    firstOffset = Int64.Parse(start);
                }
                catch
                {
                    throw new ArgumentException("Wrong parameter type : first");
                }

                Int64 lastOffset;
                try
                {
                    lastOffset = Int64.Parse(last);
                }
                catch
                {
                    throw new ArgumentException("Wrong parameter type : last");
                }

                if (firstOffset > lastOffset)
                {
                    throw new ArgumentException("Wrong parameters values : should first <= last");
                }

                control.SelectText(firstOffset, lastOffset);
            }
        }

        /// <summary>
        /// Does nothing when the registry value viewer is hidden. The single &amp; runs all four
        /// lookups, so each out variable is assigned before it is used, and the block runs only
        /// when all four keys are present. "type" is passed through unparsed. UInt32.Parse rejects
        /// negative values, and these are reported as a wrong parameter type.
        /// </summary>
        private void ProcessParametersRegistryViewer(CommanderControlLib.Controls.Registry.RegValueViewer control,INode node, Dictionary<string, string> parameters)
        {
            if (control.IsHidden)
            {
                return;
            }

            string start;
            string len;
            string type;
            string swapEndian;
            if ((parameters.TryGetValue("selstart", out start)) &
                (parameters.TryGetValue("length", out len)) &
                (parameters.TryGetValue("type", out type)) &
                (parameters.TryGetValue("swapendian", out swapEndian)))
            {
                // selstart = 124044 & length = 2 & type = reg_sz & swapendian = False
                UInt32 startVal;
                try
                {
                    startVal = UInt32.Parse(start);
                }
                catch (Exception)
                {
                    throw new ArgumentException("Wrong parameter type: \"selstart\"");
                }

                UInt32 lenVal;
                try
                {
                    lenVal = UInt32.Parse(len);
                }
                catch (Exception)
                {
                    throw new ArgumentException("Wrong parameter type: \"length\"");
                }

                Boolean swapEndianVal;
                try
                {
                    swapEndianVal = Boolean.Parse(swapEndian);
                }
                catch (Exception)
                {
                    throw new ArgumentException("Wrong parameter type: \"swapendian\"");
                }

                control.SpecialShow(dockPanel, node, startVal, lenVal, type, swapEndianVal);
            }

        }

        /// <summary>
        /// Does nothing when the viewer is hidden; otherwise it brings the viewer forward. The
        /// single &amp; runs all three lookups, so the selection happens only when first, last and
        /// enc are all present. The encoding name is passed unchanged to SelectText.
        /// </summary>
        private void ProcessParametersTextViewer(TextViewerControl control, Dictionary<string, string> parameters)
        {
            if (control.IsHidden)
            {
                return;
            }

            control.Show(dockPanel);

            string start;
            string last;
            string encoding;
            if ((parameters.TryGetValue("first", out start)) &
                (parameters.TryGetValue("last", out last)) &
                (parameters.TryGetValue("enc", out encoding)))
            {
                Int64 firstOffset;
                try
                {
                    firstOffset = Int64.Parse(start);
                }
                catch
                {
                    throw new ArgumentException("Wrong parameter type : first");
                }

                Int64 lastOffset;
                try
                {
                    lastOffset = Int64.Parse(last);
                }
                catch
                {
                    throw new ArgumentException("Wrong parameter type : last");
                }

                if (firstOffset > lastOffset)
                {
                    throw new ArgumentException("Wrong parameters values : should first <= last");
                }

                control.SelectText(encoding, firstOffset, lastOffset);
            }
        }

        /// <summary>
        /// Dispatches URL parameters in a fixed order: "target" names a viewer, otherwise "stream"
        /// names a stream to select in, otherwise "thumbnail" and "image" are checked, and both of
        /// those may apply. For example, target=hex&amp;first=0&amp;last=15 selects the first 16
        /// bytes in the main hex viewer. An unknown target or stream value does nothing.
        /// </summary>
        private void ProcessParameters(INode node, Dictionary<string, string> parameters)
        {
            string value;
            if (parameters.TryGetValue("target", out value))
            {
                switch (value)
                {
                    case "hex":
                        ProcessParametersHexViewer(hexViewer, parameters);
                        break;
                    case "text":
                        ProcessParametersTextViewer(textViewer, parameters);
                        break;
                    case "slackhex":
                        ProcessParametersHexViewer(hexViewerFileSlack, parameters);
                        break;
                    case "slacktext":
                        ProcessParametersTextViewer(textViewerFileSlack, parameters);
                        break;
                    case "property":
                        // The properties and streams panels are used only when already open. The
                        // name selects a row; for streams the optional "property" is passed as
                        // null when it is missing.
                        if (!properties.IsHidden)
                        {
                            properties.Show(dockPanel);
                            String name;
                            if (parameters.TryGetValue("name", out name))
                            {
                                properties.SelectItemName(name);
                            }
                        }
                        break;
                    case "streams":
                        if (!streamsView.IsHidden)
                        {
                            streamsView.Show(dockPanel);
                            String name;
                            if (parameters.TryGetValue("name", out name))
                            {
                                String property;
                                parameters.TryGetValue("property", out property);
                                streamsView.SelectStream(name, property);
                            }
                        }
                        break;
                    case "regvalue":
                        ProcessParametersRegistryViewer(regValueViewer, node, parameters);
                        break;
                }
            }
            else if(parameters.TryGetValue("stream", out value))
            {
                switch (value)
                {
                    case "binary_file":
                        {
                            ProcessStream(parameters, textViewer, hexViewer);
                        }

                        break;
                    case "file_slack":
                        {
                            ProcessStream(parameters, textViewerFileSlack, hexViewerFileSlack);
                        }

                        break;
                    case "converted_text":
                        {
                            // Applies only to storage file nodes. When converted text already
                            // exists, selection finishes right away. Otherwise the stream viewers
                            // are hidden, and conversion runs asynchronously through the
                            // delegate's BeginInvoke; the result is posted back to the UI thread
                            // by NavigateToConvertedTextNode.
                            StorageFileNode storageFileNode = node as StorageFileNode;
                            if (storageFileNode!= null)
                            {
                                if (storageFileNode.HasAlreadyConvertedTextNode)
                                {
                                    NavigateToConvertedTextNode_Finish(storageFileNode.ConvertedTextNode, parameters);
                                }
                                else
                                {
                                    textViewer.Hide();
                                    hexViewer.Hide();
                                    hexViewerFileSlack.Hide();
                                    textViewerFileSlack.Hide();

                                    new NavigateToConvertedTextNodeDelegate(NavigateToConvertedTextNode).BeginInvoke(storageFileNode, parameters, null, null);
                                }
                            }
                        }

                        break;
                }
            }
            else
            {
                if (parameters.TryGetValue("thumbnail", out value))
                {
                    thumbnails.SelectNode(value);
                }

                if (parameters.TryGetValue("image", out value))
                {
                    ShowFileViewer2();
                }
            }
        }

        /// <summary>
        /// Runs off the UI thread. Reading ConvertedTextNode may do the conversion; a native
        /// failure is rewrapped with a localized message and reported. A disposed source node gives
        /// no text node, and nothing happens. guiClosed is checked before posting, so no work is
        /// sent to a form that is closing.
        /// </summary>
        private void NavigateToConvertedTextNode(StorageFileNode storageFileNode, Dictionary<string, string> parameters)
        {
            try
            {
                StorageNode textNode = null;
                
                try
                {
                    if (!storageFileNode.IsDisposed)
                    {
                        textNode = storageFileNode.ConvertedTextNode;
                    }
                }
                catch (BaseNativeException err)
                {
                    throw new Exception(Common.ResourceManager.GetMessage("FailConvertToText"), err);
                }

                if (textNode != null)
                {
                    lock (guiClosed)
                    {
                        if (guiClosed.Value)
                        {
                            return;
                        }
                    }
                    parentForm.BeginInvoke(new NavigateToConvertedTextNode_FinishDelegate(NavigateToConvertedTextNode_Finish), textNode, parameters);
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Back on the UI thread. The text node and the close flag are checked again, because
        /// either may have changed while the call waited in the queue. The Text toolbar button is
        /// switched on before selecting, so selection opens the text viewer. If the viewer is still
        /// hidden after selection, no range is applied.
        /// </summary>
        private void NavigateToConvertedTextNode_Finish(StorageNode textNode, Dictionary<string, string> parameters)
        {
            try
            {                
                if (textNode.IsDisposed)
                {
                    return;
                }
                
                lock (guiClosed)
                {
                    if (guiClosed.Value)
                    {
                        return;
                    }
                }

                if (!toolButtonValues.TextChecked)
                {
                    toolButtonValues.TextChecked = true;
                }

                Inv_ExplorerManager_NodeSelected(textNode);

                if (textViewer.IsHidden)
                {
                    return;
                }

                textViewer.Show(dockPanel);

                string start;
                string len;

                string first;
                string last;
                string enc;

                // Two forms of range are accepted. start plus len selects in UTF-16LE from start
                // through start+len-1; for example, start=10 and len=4 selects offsets 10 to 13.
                // Otherwise first, last and enc give the inclusive range and the encoding
                // directly. Negative start or len, or first above last, raise ArgumentException,
                // which the catch reports.
                if ((parameters.TryGetValue("start", out start)) && (parameters.TryGetValue("len", out len)))
                {
                    Int64 startVal;
                    try
                    {
                        startVal = Int64.Parse(start);
                    }
                    catch
                    {
                        throw new ArgumentException(@"Wrong parameter type : start");
                    }

                    Int64 lenVal;
                    try
                    {
                        lenVal = Int64.Parse(len);
                    }
                    catch
                    {
                        throw new ArgumentException(@"Wrong parameter type : len");
                    }

                    if ((startVal < 0) || (lenVal < 0L))
                    {
                        throw new ArgumentException(
                            String.Format("Wrong parameters values start={0} or len={1}", startVal, lenVal));
                    }

                    textViewer.SelectText(@"UTF-16LE", startVal, startVal + lenVal - 1L);
                }
                else if ((parameters.TryGetValue("first", out first)) && (parameters.TryGetValue("last", out last)) &&
                         (parameters.TryGetValue("enc", out enc)))
                {
                    Int64 firstOffset;
                    try
                    {
                        firstOffset = Int64.Parse(first);
                    }
                    catch
                    {
                        throw new ArgumentException(@"Wrong parameter type : first");
                    }

                    Int64 lastOffset;
                    try
                    {
                        lastOffset = Int64.Parse(last);
                    }
                    catch
                    {
                        throw new ArgumentException(@"Wrong parameter type : last");
                    }

                    if (firstOffset > lastOffset)
                    {
                        throw new ArgumentException(@"Wrong parameters values : should first <= last");
                    }

                    textViewer.SelectText(enc, firstOffset, lastOffset);
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Here textViewer and hexViewer are the parameters and hide the fields, so the main pair
        /// or the slack pair can be passed in. Both start and len must be present; start must be
        /// zero or more and len at least one. With enc the text viewer is turned on, shown, and
        /// given the selection; without it the hex viewer is. For example, start=100 and len=8
        /// selects 100 to 107.
        /// </summary>
        private void ProcessStream(Dictionary<string, string> parameters, TextViewerControl textViewer, HexViewerControl hexViewer)
        {
            string start;
            string len;

            if ((parameters.TryGetValue("start", out start)) && (parameters.TryGetValue("len", out len)))
            {
                Int64 startVal;
                try
                {
                    startVal = Int64.Parse(start);
                }
                catch
                {
                    throw new ArgumentException("Wrong parameter type : start");
                }

                Int64 lenVal;
                try
                {
                    lenVal = Int64.Parse(len);
                }
                catch
                {
                    throw new ArgumentException("Wrong parameter type : len");
                }

                if (startVal < 0)
                {
                    throw new ArgumentException(@"Wrong parameters values : start = " + start);
                }

                if (lenVal < 1)
                {
                    throw new ArgumentException(@"Wrong parameters values : len = " + len);
                }

                string enc;
                if (parameters.TryGetValue("enc", out enc))
                {
                    if (!toolButtonValues.TextChecked)
                    {
                        toolButtonValues.TextChecked = true;
                    }
                    textViewer.Show(dockPanel);
                    textViewer.SelectText(enc, startVal, startVal + lenVal - 1L);
                }
                else
                {
                    if (!toolButtonValues.HexChecked)
                    {
                        toolButtonValues.HexChecked = true;
                    }
                    hexViewer.Show(dockPanel);
                    hexViewer.SelectText(startVal, startVal + lenVal - 1L);
                }
            }
        }

        private void ExplorerManager_ProcessNodeParameters(object sender, INode node, Dictionary<string, string> parameters)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new NodeNavigationFinishedDelegate(Inv_ExplorerManager_ProcessNodeParameters), sender, node, parameters);
            }
            else
            {
                Inv_ExplorerManager_ProcessNodeParameters(sender, node, parameters);
            }
        }

        /// <summary>
        /// Applies URL parameters to the side viewers without re-selecting the node or populating
        /// trees, unlike the navigation-finished path.
        /// </summary>
        private void Inv_ExplorerManager_ProcessNodeParameters(object sender, INode node, Dictionary<string, string> parameters)
        {
            try
            {
                ProcessParameters(node, parameters);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void ExplorerManager_ShowMailContent(object sender, NEMX_MessageNode messageNode)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ShowMailContentDelegate(Inv_ExplorerManager_ShowMailContent), sender, messageNode);
            }
            else
            {
                Inv_ExplorerManager_ShowMailContent(sender, messageNode);
            }
        }

        /// <summary>
        /// Selection runs first and fills every viewer for the message. The email panel then opens
        /// only if the Email toolbar button is on, because that check is inside ShowEmailContent. A
        /// null message hides the panel and clears it.
        /// </summary>
        private void Inv_ExplorerManager_ShowMailContent(object sender, NEMX_MessageNode messageNode)
        {
            try
            {
                Inv_ExplorerManager_NodeSelected(messageNode);

                if (messageNode != null)
                {
                    ShowEmailContent();
                }
                else
                {
                    emailContent.Hide();
                }

                emailContent.ShowEmail(messageNode);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void ExplorerManager_ParseMailContentParameters(NEMX_MessageNode node, Dictionary<string, string> parameters)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ParseMailContentParametersDelegate(Inv_ExplorerManager_ParseMailContentParameters), node, parameters);
            }
            else
            {
                Inv_ExplorerManager_ParseMailContentParameters(node, parameters);
            }
        }

        /// <summary>
        /// Opens the email panel (still subject to the Email toolbar button), loads the message and
        /// applies the parameters. It neither selects the node nor touches the trees.
        /// </summary>
        private void Inv_ExplorerManager_ParseMailContentParameters(NEMX_MessageNode messageNode, Dictionary<string, string> parameters)
        {
            try
            {
                ShowEmailContent();
                emailContent.ShowEmail(messageNode);
                emailContent.ParseParameters(messageNode, parameters);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void ExplorerManager_ParseMailContentParametersWithSelect(NEMX_MessageNode node, Dictionary<string, string> parameters)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ParseMailContentParametersDelegate(Inv_ExplorerManager_ParseMailContentParametersWithSelect), node, parameters);
            }
            else
            {
                Inv_ExplorerManager_ParseMailContentParametersWithSelect(node, parameters);
            }
        }

        /// <summary>
        /// Selects the message and reveals it in the trees, then shows the email panel directly
        /// with Show. This bypasses the Email toolbar check that ShowEmailContent applies.
        /// </summary>
        private void Inv_ExplorerManager_ParseMailContentParametersWithSelect(NEMX_MessageNode messageNode, Dictionary<string, string> parameters)
        {
            try
            {
                Inv_ExplorerManager_NodeSelected(messageNode);
                Inv_ExplorerManager_PopulateNode(messageNode, false);

                emailContent.Show(dockPanel);
                emailContent.ShowEmail(messageNode);
                emailContent.ParseParameters(messageNode, parameters);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void ExplorerManager_HideMailContent(NEMX_MessageNode messageNode)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new HideMailContentDelegate(Inv_ExplorerManager_HideMailContent), messageNode);
            }
            else
            {
                Inv_ExplorerManager_HideMailContent(messageNode);
            }
        }

        /// <summary>
        /// Hides the panel only when it shows nothing or shows this very message. A hide request
        /// for another message leaves the current one visible.
        /// </summary>
        private void Inv_ExplorerManager_HideMailContent(NEMX_MessageNode messageNode)
        {
            try
            {
               
                if (emailContent.MessageNode == null || emailContent.MessageNode == messageNode)
                {
                    emailContent.Hide();
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void ExplorerManager_ShowHexViewer(INode node, long start, long len)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ShowHexViewerDelegate(Inv_ExplorerManager_ShowHexViewer), node, start, len);
            }
            else
            {
                Inv_ExplorerManager_ShowHexViewer(node, start, len);
            }
        }

        /// <summary>
        /// Reloads the hex viewer only when it holds another node, and turns the Hex toolbar button
        /// on in that case. The selection is inclusive; start=0 and len=1 selects byte 0 alone. The
        /// cast throws for nodes that are not file stream nodes, and the catch reports it.
        /// </summary>
        private void Inv_ExplorerManager_ShowHexViewer(INode node, long start, long len)
        {
            try
            {
                ShowHexView2();
                if (hexViewer.CurrentNode != node)
                {
                    hexViewer.ClearView();
                    toolButtonValues.HexChecked = true;

                    IFileStreamNode fileStreamNode = (IFileStreamNode)node;
                    IStream fileStream = fileStreamNode.GetFileStream();
                    hexViewer.ViewNode(fileStreamNode, fileStream);
                }
                hexViewer.SelectText(start, start + len - 1);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void ExplorerManager_ShowFileViewer(INode node)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ShowFileViewerDelegate(Inv_ExplorerManager_ShowFileViewer), node);
            }
            else
            {
                Inv_ExplorerManager_ShowFileViewer(node);
            }
        }

        /// <summary>
        /// Shows and fills the file viewer for any node. Unlike ShowFileView, this path does not
        /// check the toolbar button, the forbidden types or the skip flag.
        /// </summary>
        private void Inv_ExplorerManager_ShowFileViewer(INode node)
        {
            try
            {
                ShowFileViewer2();
                fileViewer.View(node);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void ExplorerManager_ShowChatRTF(INodeCollection nodes, INode parent)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ShowChatRTFDelegate(Inv_ExplorerManager_ShowChatRTF), nodes, parent);
            }
            else
            {
                Inv_ExplorerManager_ShowChatRTF(nodes, parent);
            }
        }

        /// <summary>
        /// A null or empty collection hides the chat panel. Otherwise the panel is shown if hidden
        /// and given every node along with their parent.
        /// </summary>
        private void Inv_ExplorerManager_ShowChatRTF(INodeCollection nodes, INode parent)
        {
            try
            {
                if ((nodes != null) && (nodes.Count > 0))
                {
                    if (chatRtf.IsHidden)
                    {
                        ShowChatRTF();
                    }
                    chatRtf.ShowRTF(nodes, parent);
                } 
                else
                {
                    chatRtf.Hide();
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void ExplorerManager_HideTextRTF()
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new HideTextRTFDelegate(Inv_ExplorerManager_HideTextRTF));
            }
            else
            {
                Inv_ExplorerManager_HideTextRTF();
            }
        }

        /// <summary>
        /// Hides the text info panel, not the chat panel.
        /// </summary>
        private void Inv_ExplorerManager_HideTextRTF()
        {
            try
            {                
                textInfoControl.Hide();
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void ExplorerManager_SelectChatMessage(IChatMessageNode chatNode, Dictionary<string, string> parameters)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new SelectChatMessageDelegate(Inv_ExplorerManager_SelectChatMessage), chatNode, parameters);
            }
            else
            {
                Inv_ExplorerManager_SelectChatMessage(chatNode, parameters);
            }
        }

        /// <summary>
        /// Opens the chat panel, and reloads it only when the message belongs to another chat than
        /// the one on display. The parent is revealed in the trees while lockOpenView is held, so
        /// any view open requested during that populate is dropped. The finally block always
        /// releases the lock. The whole parent's child list is then rendered, and the message is
        /// selected last.
        /// </summary>
        private void Inv_ExplorerManager_SelectChatMessage(IChatMessageNode chatNode, Dictionary<string, string> parameters)
        {
            try
            {
                if (chatRtf.IsHidden)
                {
                    ShowChatRTF();
                }
                chatRtf.Show(dockPanel);

                if (chatNode != chatRtf.LastViewChatNode)
                {
                    try
                    {
                        lock (lockOpenView)
                        {
                            lockOpenView.Value = true;
                        }

                        Inv_ExplorerManager_PopulateNode(chatNode.Parent, true);
                    }
                    finally
                    {
                        lock (lockOpenView)
                        {
                            lockOpenView.Value = false;
                        }
                    }

                    chatRtf.ShowRTF(chatNode.Parent.Nodes, chatNode.Parent);
                }
                chatRtf.SelectChatMessage(chatNode, parameters);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void ExplorerManager_ShowTextInBinary(INode node, string encoding, long start, long len)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ShowTextInBinaryDelegate(Inv_ExplorerManager_ShowTextInBinary), node, encoding, start, len);
            }
            else
            {
                Inv_ExplorerManager_ShowTextInBinary(node, encoding, start, len);
            }
        }

        /// <summary>
        /// Opens both hex and text viewers. It reloads both from one stream when either holds
        /// another node or the view manager's encoding differs from the one requested, and switches
        /// both toolbar buttons on in that case. The selection is made in the text viewer only,
        /// from start through start+len-1.
        /// </summary>
        private void Inv_ExplorerManager_ShowTextInBinary(INode node, string encoding, long start, long len)
        {
            try
            {
                ShowHexView2();
                ShowTextView2();
                if ((hexViewer.CurrentNode != node) || (textViewer.CurrentNode != node) || (viewManager.Encoding != encoding))
                {
                    hexViewer.ClearView();
                    textViewer.ClearView();
                    toolButtonValues.HexChecked = true;
                    toolButtonValues.TextChecked = true;

                    IFileStreamNode fileStreamNode = (IFileStreamNode)node;
                    IStream fileStream = fileStreamNode.GetFileStream();
                    hexViewer.ViewNode(fileStreamNode, fileStream);
                    textViewer.CheckFileType(fileStreamNode);
                    textViewer.ViewNode(fileStreamNode, fileStream);
                }
                textViewer.SelectText(encoding, start, start + len - 1);
                textViewer.Show(dockPanel);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Called off the UI thread. thumbnailsWaitingForAdd is set for the whole call, so a
        /// concurrent HideThumbnails only records a pending close and does not hide mid-add. When
        /// thumbnails are not yet visible, the panel is prepared on the UI thread; showFlag then
        /// reports whether that worked, and it fails when a pending close was consumed. The add
        /// itself runs on the caller's thread, outside the visibility lock.
        /// </summary>
        private void ExplorerManager_AddThumbnail(IDetectingNode detectingNode)
        {
			try
            {
				lock (thumbnailsWaitingForAdd)
				{
					thumbnailsWaitingForAdd.Value = true;
				}

                bool showFlag = true;
                lock (thumbnailsVisible)
                {
                    if (thumbnailsVisible.Value == false)
                    {
                        if (parentForm.InvokeRequired)
                        {
                            parentForm.Invoke(new ThreadStart(Inv_Show_Thumbnail));
                        }
                        else
                        {
                            Inv_Show_Thumbnail();
                        }
                        showFlag = thumbnailsVisible.Value;
                    }
                }
                if (showFlag)
                {
                    thumbnails.AddThumbnail(detectingNode);
                }
            }
            finally
            {
				lock (thumbnailsWaitingForAdd)
				{
					thumbnailsWaitingForAdd.Value = false;
				}
            }
        }

        /// <summary>
        /// Runs under contentToFocusLock. A pending close request is consumed here and the method
        /// returns, so thumbnailsVisible stays false and the calling add is dropped. Otherwise the
        /// toolbar shows the thumbnails button. If the panel is hidden and the button is on, the
        /// current active tab is remembered, the panel is shown when visibleThubnails allows, and
        /// focus goes back to the remembered tab.
        /// </summary>
        private void Inv_Show_Thumbnail()
        {
            DocumentContainer container;

            lock (contentToFocusLock)
            {
                try
                {
                    lock (thumbnailsClosingFlag)
                    {
                        if (thumbnailsClosingFlag.Value)
                        {
                            thumbnailsClosingFlag.Value = false;
                            return;
                        }
                    }

                    toolButtonValues.ThumbnailsVisible = true;

                    if (thumbnails.IsHidden && toolButtonValues.ThumbnailsChecked)
                    {
                        if (contentToFocus.Value != null)
                        {
                            if (!contentToFocus.Value.IsHandleCreated || contentToFocus.Value.IsDisposed)
                            {
                                contentToFocus.Value = null;
                            }
                        }

                        if (contentToFocus.Value == null)
                        {
                            contentToFocus.Value = dockPanel.ActiveContent as DockContent;
                        }

                        if (visibleThubnails)
                        {
                            ShowThumbnails();
                        }

                        if (contentToFocus.Value != null)
                        {
                            container = contentToFocus.Value as DocumentContainer;
                            if (container != null && container.View != null)
                            {
                                container.View.Focus();
                            }
                            else
                            {
                                contentToFocus.Value.Show(dockPanel);
                            }
                            contentToFocus.Value = null;
                        }
                    }

                    // Marked visible even when the panel stayed hidden because the button was off.
                    // Later adds then go straight into the control without trying to show it
                    // again.
                    thumbnailsVisible.Value = true;
                }
                catch (Exception exc)
                {
                    Common.ExplorerManager.OnProcessException(exc);
                }
            }
        }

        private void ExplorerManager_OpenThumbnailsWithPaging(IPartialDetectManager partialDetectManager)
        {
            try
            {
                lock (thumbnailsWaitingForAdd)
				{
					thumbnailsWaitingForAdd.Value = true;
				}

                if (parentForm.InvokeRequired)
                {
                    parentForm.Invoke(new OpenThumbnailsWithPagingDelegate(Inv_ExplorerManager_OpenThumbnailsWithPaging), partialDetectManager);
                }
                else
                {
                    Inv_ExplorerManager_OpenThumbnailsWithPaging(partialDetectManager);
                }
            }
            finally
            {
				lock (thumbnailsWaitingForAdd)
				{
					thumbnailsWaitingForAdd.Value = false;
				}
            }
        }

        /// <summary>
        /// Docks the paging panel with the same first-time or bottom placement as ShowThumbnails,
        /// but ignores visibleThubnails and does not set thumbnailsVisible. The detect manager is
        /// attached even when the panel stays hidden.
        /// </summary>
        private void Inv_ExplorerManager_OpenThumbnailsWithPaging(IPartialDetectManager partialDetectManager)
        {
            try
            {
                toolButtonValues.ThumbnailsVisible = true;

                if (toolButtonValues.ThumbnailsChecked && thumbnails.IsHidden)
                {
                    if (showThumbnailsFirstTime && !viewBaseContent.IsHidden)
                    {
                        thumbnails.Show(viewBaseContent.Pane, null);
                        showThumbnailsFirstTime = false;
                    }
                    else
                    {
                        thumbnails.Show(dockPanel, DockState.DockBottom);
                    }
                }
                thumbnails.SetDetectManager(partialDetectManager);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// When an add is running, only a pending close is recorded, and the next
        /// Inv_Show_Thumbnail consumes it. Otherwise the panel is hidden on the UI thread. Off that
        /// thread, the call holds the thumbnailsVisible lock, so it cannot interleave with an add's
        /// visibility check.
        /// </summary>
        private void ExplorerManager_HideThumbnails()
        {
			lock (thumbnailsWaitingForAdd)
			{
				if (thumbnailsWaitingForAdd.Value)
				{
					lock (thumbnailsClosingFlag)
					{
						thumbnailsClosingFlag.Value = true;
					}
					return;
				}
			}

            if (parentForm.InvokeRequired)
            {
                lock (thumbnailsVisible)
                {
                    if (parentForm.InvokeRequired)
                    {
                        parentForm.Invoke(new HideThumbnailsDelegate(Inv_ExplorerManager_HideThumbnails));
                    }
                    else
                    {
                        Inv_ExplorerManager_HideThumbnails();
                    }
                }
            }
            else
            {
                Inv_ExplorerManager_HideThumbnails();
            }
        }

        /// <summary>
        /// Clears and hides the panel and resets thumbnailsVisible, so the next AddThumbnail
        /// prepares the panel again.
        /// </summary>
        private void Inv_ExplorerManager_HideThumbnails()
        {
            try
            {
                toolButtonValues.ThumbnailsVisible = false;

                thumbnails.ClearThumbnails();
                thumbnails.Hide();
                
                thumbnailsVisible.Value = false;
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// The stored content is used once and then cleared by whichever comes next: the end of a
        /// navigation, a thumbnail show, or ShowContentInBackground.
        /// </summary>
        private void ExplorerManager_SetContentToFocus(DockContent content)
        {
            lock (contentToFocusLock)
            {
                contentToFocus.Value = content;
            }
        }

        /// <summary>
        /// Call before the form closes. From then on, the background converted-text navigation
        /// returns instead of posting to the form.
        /// </summary>
        public void SetCloseFlag()
        {
            lock (guiClosed)
            {
                guiClosed.Value = true;
            }
        }

        private void OpenSpecialUrl(String url)
        {
            Match match = specUrl.Match(url);

            if (!match.Success)
            {
                throw new ArgumentException(@"Incorrect URL");
            }

            Int32 id = Convert.ToInt32(match.Groups[1].Value);
            Int32 page = Convert.ToInt32(match.Groups[2].Value);
            Int32 items = Convert.ToInt32(match.Groups[3].Value);

            SearchTask search = Model.MainModel.TaskPool.FindTaskByID(id) as SearchTask;
            if (search == null)
            {
                throw new ArgumentException(@"Incorrect search result ID");
            }

            SearchControl searchControl = null;

            foreach (IDockContent content in dockPanel.Documents)
            {
                searchControl = content as SearchControl;
                if (searchControl != null)
                {
                    break;
                }
            }

            if (searchControl == null)
            {
                searchControl = new SearchControl();
            }

            searchControl.Show(dockPanel);
            searchControl.SetActiveSearch(search.SearchProcessor, true);

            searchControl.ItemsOnPage = items;
            searchControl.ShowSearchResultsPage(page);
        }

        /// <summary>
        /// A document fits a node when it has no category yet or has the node's category, and it is
        /// not in the middle of navigating.
        /// </summary>
        private bool CheckDoc(DocumentContainer doc, INode node)
        {
            return ((doc.Category == NodeCategory.Unknown) || (doc.Category == node.Category)) && !doc.NavigationIsRunning;
        }

        /// <summary>
        /// Prefers the active document when it fits. Otherwise it walks the Documents list from the
        /// end back to the start and returns the first fitting container, or null. The list is
        /// copied first, so the scan works on a fixed snapshot.
        /// </summary>
        public DocumentContainer FindViewContainer(INode node)
        {
            DocumentContainer activeDoc = dockPanel.ActiveDocument as DocumentContainer;
            if (activeDoc != null && CheckDoc(activeDoc, node))
            {
                return activeDoc;
            }

            List<IDockContent> documents = new List<IDockContent>(dockPanel.Documents);
            for (int i = documents.Count - 1; i >= 0; --i)
            {
                IDockContent doc = documents[i];
                DocumentContainer container = doc as DocumentContainer;
                if (container != null && CheckDoc(container, node))
                {
                    return container;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the full selection on the caller's thread, without marshalling, so it must be
        /// called from the UI thread.
        /// </summary>
        public void OnNodeSelected(INode node)
        {
            Inv_ExplorerManager_NodeSelected(node);
        }

        /// <summary>
        /// The first time, while the base content is visible, the panel opens as a tab in the base
        /// pane and the flag is cleared. Every later call, or any call while the base content is
        /// hidden, docks it at the bottom of the panel.
        /// </summary>
        public void ShowStorageStreams()
        {
            if (showStreamsViewFirstTime && !viewBaseContent.IsHidden)
            {
                streamsView.Show(viewBaseContent.Pane, null);
                showStreamsViewFirstTime = false;
            }
            else
            {
                streamsView.Show(dockPanel, DockState.DockBottom);
            }
        }

        /// <summary>
        /// Same first-time rule as the streams panel, but the first show goes through
        /// ShowContentInBackground, so the tab that was active keeps focus.
        /// </summary>
        public void ShowTextView()
        {
            if (showTextViewFirstTime && !viewBaseContent.IsHidden)
            {
                ShowContentInBackground(textViewer, viewBaseContent.Pane);
                showTextViewFirstTime = false;
            }
            else
            {
                textViewer.Show(dockPanel, DockState.DockBottom);
            }
        }

        /// <summary>
        /// Places the text viewer beside whatever viewer is open: as a tab next to the file viewer,
        /// else next to the hex viewer, else in a right-hand half of the base pane, else at the
        /// bottom. The first three branches set showTextViewFirstTime back to true, so a later
        /// ShowTextView tabs into the base pane again.
        /// </summary>
        public void ShowTextView2()
        {
            if (!fileViewer.IsHidden)
            {
                ShowContentInBackground(textViewer, fileViewer.Pane);
                showTextViewFirstTime = true;
            }
            else if (!hexViewer.IsHidden)
            {
                ShowContentInBackground(textViewer, hexViewer.Pane);
                showTextViewFirstTime = true;
            }
            else if (!viewBaseContent.IsHidden)
            {
                textViewer.Show(viewBaseContent.Pane, DockAlignment.Right, 0.5);
                showTextViewFirstTime = true;
            }
            else
            {
                textViewer.Show(dockPanel, DockState.DockBottom);
            }
        }

        /// <summary>
        /// There is no first-time flag: while the base content is visible the slack text viewer
        /// always tabs into its pane in the background.
        /// </summary>
        public void ShowTextViewFileSlack()
        {
            if (!viewBaseContent.IsHidden)
            {
                ShowContentInBackground(textViewerFileSlack, viewBaseContent.Pane);
            }
            else
            {
                textViewerFileSlack.Show(dockPanel, DockState.DockBottom);
            }
        }

        /// <summary>
        /// First-time rule for the hex viewer; the first show keeps the active tab focused through
        /// ShowContentInBackground.
        /// </summary>
        public void ShowHexView()
        {
            if (showHexViewFirstTime && !viewBaseContent.IsHidden)
            {
                ShowContentInBackground(hexViewer, viewBaseContent.Pane);
                showHexViewFirstTime = false;
            }
            else
            {
                hexViewer.Show(dockPanel, DockState.DockBottom);
            }
        }

        /// <summary>
        /// Same placement chain as ShowTextView2, but it checks the text viewer first and the file
        /// viewer second. The flag is reset the same way.
        /// </summary>
        public void ShowHexView2()
        {
            if (!textViewer.IsHidden)
            {
                ShowContentInBackground(hexViewer, textViewer.Pane);
                showHexViewFirstTime = true;
            }
            else if (!fileViewer.IsHidden)
            {
                ShowContentInBackground(hexViewer, fileViewer.Pane);
                showHexViewFirstTime = true;
            }
            else if (!viewBaseContent.IsHidden)
            {
                hexViewer.Show(viewBaseContent.Pane, DockAlignment.Right, 0.5);
                showHexViewFirstTime = true;
            }
            else
            {
                hexViewer.Show(dockPanel, DockState.DockBottom);
            }
        }

        /// <summary>
        /// Like the slack text viewer: always tabbed into the visible base pane in the background,
        /// otherwise docked at the bottom.
        /// </summary>
        public void ShowHexViewFileSlack()
        {
            if (!viewBaseContent.IsHidden)
            {
                ShowContentInBackground(hexViewerFileSlack, viewBaseContent.Pane);
            }
            else
            {
                hexViewerFileSlack.Show(dockPanel, DockState.DockBottom);
            }
        }

        /// <summary>
        /// First-time rule for the file viewer. VisibleFileViewer also calls it, whatever node is
        /// selected.
        /// </summary>
        public void ShowFileViewer()
        {
            if (showFileViewFirstTime && !viewBaseContent.IsHidden)
            {
                ShowContentInBackground(fileViewer, viewBaseContent.Pane);
                showFileViewFirstTime = false;
            }
            else
            {
                fileViewer.Show(dockPanel, DockState.DockBottom);
            }
        }

        /// <summary>
        /// Placement chain for the file viewer: beside hex, else beside text, else the right half
        /// of the base pane, else the bottom. The flag is reset in the first three branches.
        /// </summary>
        public void ShowFileViewer2()
        {
            if (!hexViewer.IsHidden)
            {
                ShowContentInBackground(fileViewer, hexViewer.Pane);
                showFileViewFirstTime = true;
            }
            else if (!textViewer.IsHidden)
            {
                ShowContentInBackground(fileViewer, textViewer.Pane);
                showFileViewFirstTime = true;
            }
            else if (!viewBaseContent.IsHidden)
            {
                fileViewer.Show(viewBaseContent.Pane, DockAlignment.Right, 0.5);
                showFileViewFirstTime = true;
            }
            else
            {
                fileViewer.Show(dockPanel, DockState.DockBottom);
            }
        }

        /// <summary>
        /// Same first-time rule as the streams panel; it does not go through
        /// ShowContentInBackground, so the chat tab takes focus.
        /// </summary>
        public void ShowChatRTF()
        {
            if (showChatRTFFirstTime && !viewBaseContent.IsHidden)
            {
                chatRtf.Show(viewBaseContent.Pane, null);
                showChatRTFFirstTime = false;
            }
            else
            {
                chatRtf.Show(dockPanel, DockState.DockBottom);
            }
        }

        /// <summary>
        /// Does nothing unless the Email toolbar button is on. Callers that always need the panel,
        /// such as the select-with-parameters path, call Show directly instead.
        /// </summary>
        public void ShowEmailContent()
        {
            if (toolButtonValues.EmailChecked)
            {
                if (showEmailContentFirstTime && !viewBaseContent.IsHidden)
                {
                    emailContent.Show(viewBaseContent.Pane, null);
                    showEmailContentFirstTime = false;
                }
                else
                {
                    emailContent.Show(dockPanel, DockState.DockBottom);
                }
            }
        }

        /// <summary>
        /// Same first-time rule, shared with the paging path through showThumbnailsFirstTime, so
        /// whichever runs first uses the base pane.
        /// </summary>
        private void ShowThumbnails()
        {
            if (showThumbnailsFirstTime && !viewBaseContent.IsHidden)
            {
                thumbnails.Show(viewBaseContent.Pane, null);
                showThumbnailsFirstTime = false;
            }
            else
            {
                thumbnails.Show(dockPanel, DockState.DockBottom);
            }
        }

        /// <summary>
        /// Responds to the Text toolbar button for the last selected node. When on, it shows the
        /// text viewer if the node lists Text, reloading only when the viewer holds another node,
        /// and it shows slack text when that stream exists. When off, it hides both. A missing,
        /// disposed or non-stream node changes nothing.
        /// </summary>
        public void OnViewTextClick()
        {
            if (lastSelectedNode != null && !lastSelectedNode.IsDisposed)
            {
                if (toolButtonValues.TextChecked)
                {
                    List<SelectProcessors.SelectViewer> viewers = MainFactory.GetSelectProcessor(lastSelectedNode).GetSelectViewers(lastSelectedNode);
                    IFileStreamNode fileStreamNode = lastSelectedNode as IFileStreamNode;
                    if (fileStreamNode == null)
                    {
                        return;
                    }

                    if (viewers.Contains(SelectProcessors.SelectViewer.Text))
                    {
                        ShowTextView2();
                        if (textViewer.CurrentNode != lastSelectedNode)
                        {
                            textViewer.ClearView();

                            IStream fileStream = fileStreamNode.GetFileStream();

                            textViewer.CheckFileType(fileStreamNode);
                            textViewer.ViewNode(fileStreamNode, fileStream);
                        }
                    }

                    if (viewers.Contains(SelectProcessors.SelectViewer.TextFileSlack))
                    {
                        try
                        {
                            IStream fileStream = fileStreamNode.GetFileStream("file_slack");
                            if (textViewerFileSlack.IsHidden)
                            {
                                ShowTextViewFileSlack();
                            }
                            textViewerFileSlack.CheckFileType(fileStreamNode);
                            textViewerFileSlack.ViewNode(fileStreamNode, fileStream);
                        }
                        catch (NotFoundException)
                        {
                            textViewerFileSlack.Hide();
                        }
                        catch (NotSupportedNativeException)
                        {
                            textViewerFileSlack.Hide();
                        }
                    }
                }
                else
                {
                    textViewer.Hide();
                    textViewerFileSlack.Hide();
                }
            }
        }

        /// <summary>
        /// Hex counterpart of OnViewTextClick. The main viewer reloads only for a different node,
        /// and the slack viewer hides when the node has no slack stream or does not support one.
        /// </summary>
        public void OnViewHexClick()
        {
            if (lastSelectedNode != null && !lastSelectedNode.IsDisposed)
            {
                if (toolButtonValues.HexChecked)
                {
                    List<SelectProcessors.SelectViewer> viewers = MainFactory.GetSelectProcessor(lastSelectedNode).GetSelectViewers(lastSelectedNode);
                    IFileStreamNode fileStreamNode = lastSelectedNode as IFileStreamNode;
                    if (fileStreamNode == null)
                    {
                        return;
                    }

                    if (viewers.Contains(SelectProcessors.SelectViewer.Hex))
                    {
                        ShowHexView2();
                        if (hexViewer.CurrentNode != lastSelectedNode)
                        {
                            hexViewer.ClearView();

                            if (fileStreamNode != null)
                            {
                                IStream fileStream = fileStreamNode.GetFileStream();
                                hexViewer.ViewNode(fileStreamNode, fileStream);
                            }
                        }
                    }

                    if (viewers.Contains(SelectProcessors.SelectViewer.HexFileSlack))
                    {
                        try
                        {
                            IStream fileStream = fileStreamNode.GetFileStream("file_slack");
                            if (hexViewerFileSlack.IsHidden)
                            {
                                ShowHexViewFileSlack();
                            }
                            hexViewerFileSlack.ViewNode(fileStreamNode, fileStream);
                        }
                        catch (NotFoundException)
                        {
                            hexViewerFileSlack.Hide();
                        }
                        catch (NotSupportedNativeException)
                        {
                            hexViewerFileSlack.Hide();
                        }
                    }
                }
                else
                {
                    hexViewer.Hide();
                    hexViewerFileSlack.Hide();
                }
            }
        }

        /// <summary>
        /// Runs the same checks as a normal selection for the file viewer, so turning the button
        /// off hides it through ShowFileView.
        /// </summary>
        public void OnViewFileViewerClick()
        {
            if (lastSelectedNode != null && !lastSelectedNode.IsDisposed)
            {
                ShowFileView(lastSelectedNode);
            }
        }

        private void ExplorerManager_OpenSearch(INode node)
        {
            if (parentForm.InvokeRequired &&  parentForm.IsHandleCreated)
            {
                parentForm.Invoke(new INodeDelegate(Inv_ExplorerManager_OpenSearch), node);
            }
            else
            {
                Inv_ExplorerManager_OpenSearch(node);
            }
        }

        /// <summary>
        /// A mounted mount point is replaced by its storage child before the search is built, so
        /// the search covers the mounted content. The new tab does not load the search into the
        /// form and does not start it.
        /// </summary>
        private void Inv_ExplorerManager_OpenSearch(INode node)
        {
            try
            {
                MountPointNode mountPointNode = node as MountPointNode;
                if ((mountPointNode != null) && mountPointNode.Mounted)
                {
                    node = LanneTra.Utils.NodeUtils.GetStorageChild(mountPointNode);
                }

                OpenSearch(searchCreator.Create(node), false, false);
            }
            catch (Exception err)
            {
                Common.ExplorerManager.OnProcessException(err);
            }
        }

        private void ExplorerManager_OpenSearchMultiselect(INodeCollection nodes)
        {
            if (parentForm.InvokeRequired && parentForm.IsHandleCreated)
            {
                parentForm.Invoke(new INodeCollectionDelegate(Inv_ExplorerManager_OpenSearchMultiselect), nodes);
            }
            else
            {
                Inv_ExplorerManager_OpenSearchMultiselect(nodes);
            }
        }

        private void Inv_ExplorerManager_OpenSearchMultiselect(INodeCollection nodes)
        {
            try
            {
                OpenSearch(searchCreator.Create(nodes), false, false);
            }
            catch (Exception err)
            {
                Common.ExplorerManager.OnProcessException(err);
            }
        }

        /// <summary>
        /// Always opens a new search tab. loadSearchIntoGui is passed to SetActiveSearch, and
        /// autoStart starts the search at once.
        /// </summary>
        public void OpenSearch(ISearchProcessor searchProcessor, bool loadSearchIntoGui, bool autoStart)
        {
            SearchControl searchControl = new SearchControl();
            searchControl.Show(dockPanel);
            searchControl.SetActiveSearch(searchProcessor, loadSearchIntoGui);
            if (autoStart)
            {
                searchControl.StartSearch();
            }
        }

        private void ExplorerManager_StartSearch(INode node, LanneTra.Tasks.Helpers.SearchInfo info)
        {
            if (parentForm.InvokeRequired && parentForm.IsHandleCreated)
            {
                parentForm.Invoke(new StartSearchDelegate(Inv_ExplorerManager_StartSearch), node, info);
            }
            else
            {
                Inv_ExplorerManager_StartSearch(node, info);
            }
        }
        
        /// <summary>
        /// Applies the given search settings to a new processor for the node, then loads them into
        /// the form and starts the search.
        /// </summary>
        private void Inv_ExplorerManager_StartSearch(INode node, LanneTra.Tasks.Helpers.SearchInfo info)
        {
            try
            {
                LanneTra.Tasks.Helpers.ISearchProcessor searchProcessor = searchCreator.Create(node);
                searchProcessor.SearchInfo = info;
                OpenSearch(searchProcessor, true, true);
            }
            catch (Exception err)
            {
                Common.ExplorerManager.OnProcessException(err);
            }
        }

        /// <summary>
        /// Answers through the ObjectRef: true for StorageNode, SACategoryNode and SARootNode,
        /// false for anything else, including null. It is not marshalled and touches no controls.
        /// </summary>
        public void CanOpenSearch(INode node, ObjectRef<bool> flag)
        {
            if (node is StorageNode)
            {
                flag.Value = true;
            }
            else if (node is SACategoryNode)
            {
                flag.Value = true;
            }
            else if (node is SARootNode)
            {
                flag.Value = true;
            }
            else
            {
                flag.Value = false;
            }
        }

        /// <summary>
        /// Shows a panel as a tab in the given pane, which makes it the active tab, then hands
        /// focus back. The target is the stored contentToFocus if it is still usable, otherwise the
        /// content that was active before the show. A document container gets focus on its view,
        /// other content is re-shown, and the stored target is cleared after use.
        /// </summary>
        private void ShowContentInBackground(DockContent content, DockPane pane)
        {
            if (contentToFocus.Value != null)
            {
                if (!contentToFocus.Value.IsHandleCreated || contentToFocus.Value.IsDisposed)
                {
                    contentToFocus.Value = null;
                }
            }

            if (contentToFocus.Value == null)
            {
                contentToFocus.Value = dockPanel.ActiveContent as DockContent;
            }

            content.Show(pane, null);

            if (contentToFocus.Value != null)
            {
                DocumentContainer container = contentToFocus.Value as DocumentContainer;
                if (container != null && container.View != null)
                {
                    container.View.Focus();
                }
                else
                {
                    contentToFocus.Value.Show(dockPanel);
                }
                contentToFocus.Value = null;
            }
        }

        /// <summary>
        /// The same wrapper object is locked for every read and write, so outside code that locks
        /// it shares one flag with this class.
        /// </summary>
        public ObjectRef<bool> LockOpenView
        {
            get { return lockOpenView; }
        }

        public INode LastSelectedNode
        {
            get { return lastSelectedNode; }
        }

        public IMultiSelectProvider LastSelectedNodeGroup
        {
            get { return lastSelectedNodeGroup; }
        }

        public ObjectRef<DockContent> ContentToFocus
        {
            get { return contentToFocus; }
        }

        /// <summary>
        /// The setter takes no lock. Populate reads the flag under synLockPopulate, which is
        /// exposed through SynLockPopulate so callers can hold it while they change the flag.
        /// </summary>
        public bool LockPopulate
        {
            get { return lockPopulate; }
            set { lockPopulate = value; }
        }

        public object SynLockPopulate
        {
            get { return synLockPopulate; }
        }

        /// <summary>
        /// The tab that ProcessLastSelectedViewer brings forward after each selection; null turns
        /// that off.
        /// </summary>
        public IDockViewer LastSelectedViewer
        {
            get { return lastSelectedViewer; }
            set { lastSelectedViewer = value; }
        }

        /// <summary>
        /// Outside code can set this to hold back ProcessLastSelectedViewer. Every full selection
        /// sets it back to true when it finishes.
        /// </summary>
        public bool EnableSelectedViewer
        {
            get { return enableSelectedViewer; }
            set { enableSelectedViewer = value; }
        }

        /// <summary>
        /// Turning it on shows the panel only when it already holds thumbnails; turning it off
        /// hides the panel but keeps its thumbnails.
        /// </summary>
        public bool VisibleThubnails
        {
            get { return visibleThubnails; }
            set
            {
                visibleThubnails = value;
                if (visibleThubnails)
                {
                    if (thumbnails.HasThumbnails)
                    {
                        ShowThumbnails();
                    }
                }
                else
                {
                    thumbnails.Hide();
                }
            }
        }

        /// <summary>
        /// Setting true shows the file viewer with first-time or bottom placement even when no node
        /// is selected; false hides it and leaves its content.
        /// </summary>
        public bool VisibleFileViewer
        {
            get { return visibleFileViewer; }
            set
            {
                visibleFileViewer = value;
                if (visibleFileViewer)
                {
                    ShowFileViewer();
                }
                else
                {
                    fileViewer.Hide();
                }
            }
        }

        /// <summary>
        /// These delegate types exist for the asynchronous conversion call and for posting its
        /// result back through parentForm.BeginInvoke.
        /// </summary>
        private delegate void NavigateToConvertedTextNodeDelegate(StorageFileNode storageFileNode, Dictionary<string, string> parameters);
        private delegate void NavigateToConvertedTextNode_FinishDelegate(StorageNode textNode, Dictionary<string, string> parameters);
    }
}
