/*
 * Works as a central event hub that lets the explorer's views, trees and tools talk to each other
 * without direct references: a component calls one of the On... methods, and that method forwards
 * its arguments to whatever handlers are subscribed to the matching event. Nearly every raise
 * method checks for subscribers first, so raising an event that nobody listens to does nothing.
 * Handlers run on the caller's thread in subscription order, with one exception: OnAddThumbnail
 * queues each thumbnail handler separately. Some events are queries rather than notifications: the
 * caller passes an ObjectRef<T> (or, for SetPassiveMode, reads the return value) and the handler
 * writes the answer into it. The manager holds no state apart from the subscriber lists
 * themselves.
 */
using System;
using System.Collections.Generic;
using UtilsLib.Generic;
using WeifenLuo.WinFormsUI.Docking;
using LanneTra;
using LanneTra.Model;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.Views;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage.Chat;
using LanneTra.Tasks;
using LanneTra.Tasks.Helpers;
using static LanneTra.Tasks.Storage.IndexTask;
using LanneTra.Nodes.Storage;

namespace CommanderControlLib.Managers
{
    /// <summary>
    /// Because handlers are plain multicast delegates, an exception thrown by one handler stops any
    /// later handlers from running and surfaces in the code that called the On... method. The only
    /// exception to this is the thumbnail event, whose handlers are queued one by one.
    /// </summary>
    public class ExplorerManager
    {
        #region Events

        /// <summary>
        /// Raised by OnProcessException so that a single subscriber, such as the main form, can
        /// report errors that were caught anywhere in the explorer.
        /// </summary>
        public event ProcessExceptionDelegate ProcessException;
        public event OpenViewLockDelegate OpenViewLock;
        public event OpenViewDelegate OpenView;
        public event INodeDelegate ShowNodeView;      
        public event INodeDelegate NodeSelected;
        public event INodeDelegate NodeSoftSelected;
        public event INodeDelegate UpdateToolButtons;       
        public event INodeDelegate RemoveNodeSelection;
        public event INodeDelegate PopulateNode;
        public event NodeGroupDelegate NodeGroupSelected;
        public event ShowPropertiesDelegate ShowProperties;
        public event ShowStorageStreamsDelegate ShowStorageStreams;
        public event EventHandler Closing;
        public event NavigateToOtherCaseDelegate NavigateToOtherCase;
        public event OpenURLWithFlagDelegate OpenURL;
        public event OpenURLDelegate OpenSpecialURL;
        public event NodeNavigationFinishedDelegate NodeNavigationFinished;
        /// <summary>
        /// Uses the same delegate type as NodeNavigationFinished, so one method with the signature
        /// (sender, node, parameters) can serve either event. The two events still keep separate
        /// subscriber lists.
        /// </summary>
        public event NodeNavigationFinishedDelegate ProcessNodeParameters;
        public event GetNodeURLDelegate GetNodeURL;
        public event UpdateNavigateButtonsDelegate UpdateNavigateButtons;
        /// <summary>
        /// Handlers of this event are not called directly. OnAddThumbnail queues each one on its
        /// own, so a handler may run on a thread other than the one that raised the event.
        /// </summary>
        public event AddThumbnailDelegate AddThumbnail;
        public event OpenThumbnailsWithPagingDelegate OpenThumbnailsWithPaging;
        public event HideThumbnailsDelegate HideThumbnails;
        public event INodeDelegate ThumbnailClicked;
        public event INodeDelegate ThumbnailDoubleClicked;
        public event BranchTreeDelegate BranchTree;
        public event ShowMailContentDelegate ShowMailContent;
        public event ParseMailContentParametersDelegate ParseMailContentParameters;
        /// <summary>
        /// Uses the same delegate type as ParseMailContentParameters but is a separate event,
        /// raised only by OnParseMailContentParametersWithSelect.
        /// </summary>
        public event ParseMailContentParametersDelegate ParseMailContentParametersWithSelect;
        public event HideMailContentDelegate HideMailContent;
        /// <summary>
        /// A query event: the handler writes its answer into the ObjectRef&lt;bool&gt; passed by
        /// OnCanOpenSearch.
        /// </summary>
        public event INodeRefFlagDelegate CanOpenSearch;
        public event INodeDelegate OpenSearch;
        /// <summary>
        /// Raised by the INodeCollection overload of OnOpenSearch. The single-node overload raises
        /// OpenSearch instead.
        /// </summary>
        public event INodeCollectionDelegate OpenSearchMultiselect;
        public event INodeDelegate RunSearchWizard;
        public event EncodingListChangedDelegate EncodingListChanged;
        public event ShowHexViewerDelegate ShowHexViewer;
        public event ShowFileViewerDelegate ShowFileViewer;
        public event ShowChatRTFDelegate ShowChatRTF;
        public event HideTextRTFDelegate HideTextRTF;
        public event SelectChatMessageDelegate SelectChatMessage;
        public event ExportAllAttachmentsDelegate ExportAllAttachments;
        public event ExportDataDelegate ExportData;
        public event ProcessPipeArgumentsDelegate PipeProcessArguments;
        public event AddNewEvidenceDelegate AddNewEvidence;
        public event AddNewCaseDelegate AddNewCase;
        public event CheckCasePermissionsDelegate SaveCaseAs;
        public event ShowTextInBinaryDelegate ShowTextInBinary;
        public event OpenIndexReportDelegate OpenIndexReport;
        public event SetContentToFocusDelegate SetContentToFocus;
        public event EnableHotkeysDelegate EnableHotkeys;
        public event ShowRegistryHashViewer RegistryHashViewer;
        /// <summary>
        /// A query event: the subscriber writes into the ObjectRef&lt;bool&gt; whether empty
        /// folders should be hidden.
        /// </summary>
        public event CheckIsHideEmptyFoldersDelegate CheckIsHideEmptyFolders;
        /// <summary>
        /// These two scroll events use the same delegate type. Their raise methods skip the event
        /// entirely when the node is null.
        /// </summary>
        public event GridViewScrollBarValueChangedDelegate ThumbnailScrollBarChanged;
        public event GridViewScrollBarValueChangedDelegate GridControlScrollBarChanged;
        public event StartIndexingDelegate StartIndexing;
        public event ClearIndexingDelegate ClearIndexing;
        public event ShowSortedFilesDelegate ShowSortedFiles;
        public event TaskDelegate TaskSelected;
        public event ShowWetStonePropertiesDelegate ShowWetStoneProperties;
        public event RegisterSuccessDelegate RegisterSuccess;
        public event PropertiesSelectItemDelegate PropertiesSelectItem;
        public event DefaultEventDelegate PrintMessages;
        public event DefaultEventDelegate CreateListing;
        public event ExportSearchResultsDelegate ExportSearchResults;
        public event EnableExportDelegate EnableExport;
        public event PropertiesSelectItemByStreamNameDelegate PropertiesSelectItemByStreamName;
        public event PropertiesSelectExifItemDelegate PropertiesSelectExifItem;
        public event ReloadEvidenceDelegate ReloadEvidence;
        public event StartSearchDelegate StartSearch;
        public event CloseApplicationDelegate CloseApplication;
        /// <summary>
        /// The only event here whose delegate returns a value. OnSetPassiveMode passes that value
        /// back to its caller.
        /// </summary>
        public event SetPassiveModeDelegate SetPassiveMode;
        public event RecentCasesListChangedDelegate RecentCasesListChanged;
        public event FileAdvancedPropertiesDetectedDelegate FileAdvancedPropertiesDetected;

        /// <summary>
        /// Forwards the exception to subscribers. If there are none, the exception is silently
        /// dropped here rather than rethrown.
        /// </summary>
        public void OnProcessException(Exception ex)
        {
            if (ProcessException != null)
                ProcessException.Invoke(ex);
        }

        public void OnOpenViewLock(bool enable)
        {
            if (OpenViewLock != null)
            {
                OpenViewLock(enable);
            }
        }

        /// <summary>
        /// Opens the node in the existing window. The call goes through the bool overload, which
        /// raises OpenView with inNewWindow false and no node to select.
        /// </summary>
        public void OnOpenView(INode node)
        {
            OnOpenView(node, false);
        }

        public void OnShowNodeView(INode node)
        {
            if (ShowNodeView != null)
                ShowNodeView(node);
        }

        /// <summary>
        /// Opens node in the current window and asks the view to select nodeToSelect inside it.
        /// Because bool cannot be null, a call such as OnOpenView(node, null) resolves to this
        /// overload.
        /// </summary>
        public void OnOpenView(INode node, INode nodeToSelect)
        {
            if (OpenView != null)
            {
                OpenView(node, false, nodeToSelect);
            }
        }

        /// <summary>
        /// When inNewWindow is true the handler may open a separate window. The node-to-select
        /// argument is always null on this path.
        /// </summary>
        public void OnOpenView(INode node, bool inNewWindow)
        {
            if (OpenView != null)
            {
                OpenView(node, inNewWindow, null);
            }
        }

        public void OnNodeSelected(INode node)
        {
            if (NodeSelected != null)
            {
                NodeSelected(node);
            }
        }

        public void OnNodeSoftSelected(INode node)
        {
            if (NodeSoftSelected != null)
            {
                NodeSoftSelected(node);
            }
        }

        public void OnUpdateToolButtons(INode node)
        {
            if (UpdateToolButtons != null)
            {
                UpdateToolButtons(node);
            }
        }

        public void OnNodeGroupSelected(IMultiSelectProvider nodes)
        {
            if (NodeGroupSelected != null)
            {
                NodeGroupSelected(nodes);
            }
        }

        public void OnRemoveNodeSelection(INode node)
        {
            if (RemoveNodeSelection != null)
            {
                RemoveNodeSelection(node);
            }
        }

        public void OnPopulateNode(INode node)
        {
            if (PopulateNode != null)
            {
                PopulateNode(node);
            }
        }

        public void OnShowProperties(object toShow)
        {
            if (ShowProperties != null)
            {
                ShowProperties(toShow);
            }
        }

        public void OnShowStorageStreams(StorageWrapper storage, INode node)
        {
            if (ShowStorageStreams != null)
            {
                ShowStorageStreams(storage, node);
            }
        }

        /// <summary>
        /// Raises Closing with a null sender and null EventArgs, so handlers must not dereference
        /// either argument.
        /// </summary>
        public void OnClosing()
        {
            if (Closing != null)
            {
                Closing(null, null);
            }
        }

        /// <summary>
        /// Sets processed.Value to false before raising the event. A caller therefore sees false
        /// whenever no subscriber exists or no handler claims the URL. For example, with no
        /// subscribers, processed.Value ends as false even if it was true on entry.
        /// </summary>
        public void OnNavigateToOtherCase(string url, ObjectRef<bool> processed)
        {
            processed.Value = false;

            if (NavigateToOtherCase != null)
            {
                this.NavigateToOtherCase(url, processed);
            }
        }

        /// <summary>
        /// Shorthand for OnOpenURL(url, true): URL conversion is enabled unless the two-argument
        /// overload is used.
        /// </summary>
        public void OnOpenURL(string url)
        {
            if (OpenURL != null)
            {
                OpenURL(url, true);
            }
        }

        public void OnOpenURL(string url, bool enableURLConversion)
        {
            if (OpenURL != null)
            {
                OpenURL(url, enableURLConversion);
            }
        }

        public void OnOpenSpecialURL(string url)
        {
            if (OpenSpecialURL != null)
            {
                OpenSpecialURL(url);
            }
        }

        public void OnNodeNavigationFinished(object sender, INode node, Dictionary<string, string> parameters)
        {
            if (this.NodeNavigationFinished != null)
            {
                this.NodeNavigationFinished(sender, node, parameters);
            }
        }

        public void OnProcessNodeParameters(object sender, INode node, Dictionary<string, string> parameters)
        {
            if (this.ProcessNodeParameters != null)
            {
                this.ProcessNodeParameters(sender, node, parameters);
            }
        }

        /// <summary>
        /// The handler is expected to fill url.Value with the node's URL. With no subscriber, url
        /// is left exactly as the caller set it, so callers should initialise it to a usable
        /// default.
        /// </summary>
        public void OnGetNodeURL(LanneTra.NodesLogic.INode node, ObjectRef<string> url)
        {
            if (this.GetNodeURL != null)
            {
                this.GetNodeURL(node, url);
            }
        }

        public void OnUpdateNavigateButtons(DocumentContainer doc)
        {
            if (this.UpdateNavigateButtons != null)
            {
                this.UpdateNavigateButtons(doc);
            }
        }

        /// <summary>
        /// Unlike the other raise methods, this one returns without waiting for any thumbnail
        /// handler to finish.
        /// </summary>
        public void OnAddThumbnail(IDetectingNode detectingNode)
        {
            if ( AddThumbnail != null)
            {
                // Do thumbnails asynchonously
                foreach (AddThumbnailDelegate handler in AddThumbnail.GetInvocationList())
                {
                    // Calls each subscriber separately through the delegate's asynchronous
                    // BeginInvoke, because BeginInvoke on a multicast delegate with more than one
                    // target is not allowed. No callback or state is passed and EndInvoke is never
                    // called here, so any result or exception from a handler is not seen by this
                    // method. Handlers must also be able to run on a thread-pool thread.
                    handler.BeginInvoke(detectingNode, null, null);
                }
            }
        }

        public void OnOpenThumbnailsWithPaging(IPartialDetectManager partialDetectManager)
        {
            if (this.OpenThumbnailsWithPaging != null)
            {
                this.OpenThumbnailsWithPaging(partialDetectManager);
            }
        }

        public void OnHideThumbnails()
        {
            if (this.HideThumbnails != null)
            {
                this.HideThumbnails();
            }
        }

        public void OnThumbnailClicked(INode node)
        {
            if (ThumbnailClicked != null)
                ThumbnailClicked(node);
        }

        public void OnThumbnailDoubleClicked(INode node)
        {
            if (ThumbnailDoubleClicked != null)
                ThumbnailDoubleClicked(node);
        }

        public void OnBranchTree(INode node, int branchId, int parentId)
        {
            if (this.BranchTree != null)
            {
                this.BranchTree(node, branchId, parentId);
            }
        }

        public void OnShowMailContent(object sender, NEMX_MessageNode messageNode)
        {
            if (this.ShowMailContent != null)
            {
                this.ShowMailContent(sender, messageNode);
            }
        }

        public void OnParseMailContentParameters(NEMX_MessageNode node, Dictionary<string, string> parameters)
        {
            if (this.ParseMailContentParameters != null)
            {
                this.ParseMailContentParameters(node, parameters);
            }
        }

        public void OnParseMailContentParametersWithSelect(NEMX_MessageNode node, Dictionary<string, string> parameters)
        {
            if (this.ParseMailContentParametersWithSelect != null)
            {
                this.ParseMailContentParametersWithSelect(node, parameters);
            }
        }

        public void OnHideMailContent(NEMX_MessageNode node)
        {
            if (this.HideMailContent != null)
            {
                this.HideMailContent(node);
            }
        }

        public void OnOpenSearch(INode node)
        {
            if (this.OpenSearch != null)
            {
                this.OpenSearch(node);
            }
        }

        /// <summary>
        /// Overload for a multi-selection. It raises OpenSearchMultiselect, not OpenSearch, so a
        /// subscriber to OpenSearch alone will not see this call.
        /// </summary>
        public void OnOpenSearch(INodeCollection nodes)
        {
            if (this.OpenSearchMultiselect!= null)
            {
                this.OpenSearchMultiselect(nodes);
            }
        }

        public void OnStartSearch(INode node, SearchInfo info)
        {
            if (this.StartSearch != null)
            {
                this.StartSearch(node, info);
            }
        }

        public void OnOpenRegistryHashViewer(INode node)
        {
            if (this.RegistryHashViewer != null)
            {
                this.RegistryHashViewer(node);
            }
        }

        /// <summary>
        /// The handler sets flag.Value to say whether a search can be opened on node. This method
        /// does not reset the flag, so with no subscriber the caller's initial value is what it
        /// reads back.
        /// </summary>
        public void OnCanOpenSearch(INode node, ObjectRef<bool> flag)
        {
            if (this.CanOpenSearch != null)
            {
                this.CanOpenSearch(node, flag);
            }
        }

        public void OnEncodingListChanged()
        {
            if (this.EncodingListChanged != null)
            {
                this.EncodingListChanged();
            }
        }

        public void OnShowHexViewer(INode node, long start, long len)
        {
            if (this.ShowHexViewer != null)
            {
                this.ShowHexViewer(node, start, len);
            }
        }

        public void OnShowFileViewer(INode node)
        {
            if (this.ShowFileViewer != null)
            {
                this.ShowFileViewer(node);
            }
        }

        public void OnShowChatRTF(INodeCollection nodes, INode parent)
        {
            if (this.ShowChatRTF != null)
            {
                this.ShowChatRTF(nodes, parent);
            }
        }

        public void OnHideTextRTF()
        {
            if (this.HideTextRTF != null)
            {
                this.HideTextRTF();
            }
        }

        public void OnSelectChatMessage(IChatMessageNode chatNode, Dictionary<string, string> parameters)
        {
            if (this.SelectChatMessage != null)
            {
                this.SelectChatMessage(chatNode, parameters);
            }
        }

        /// <summary>
        /// Convenience overload for exporting one node: it wraps the node in a new INodeCollection
        /// and passes the same node as the parent.
        /// </summary>
        public void OnExportData(INode node)
        {
            if (this.ExportData != null)
            {
                this.ExportData(node, new INodeCollection(node));
            }
        }

        public void OnExportData(INode parentNode, INodeCollection nodesToExport)
        {
            if (this.ExportData != null)
            {
                this.ExportData(parentNode, nodesToExport);
            }
        }

        public void OnExportAllAttachments(INode parentNode)
        {
            if (this.ExportAllAttachments != null)
            {
                this.ExportAllAttachments(parentNode);
            }
        }

        public void OnPipeArguments(string commandLine)
        {
            if (this.PipeProcessArguments != null)
            {
                this.PipeProcessArguments(commandLine);
            }
        }

        public void OnAddNewEvidence()
        {
            if (this.AddNewEvidence != null)
            {
                this.AddNewEvidence();
            }
        }

        public void OnAddNewCase()
        {
            if (this.AddNewCase != null)
            {
                this.AddNewCase();
            }
        }

        /// <summary>
        /// Subscribers report the outcome of "save case as" through result.Value. The value is not
        /// reset first, so with no subscriber it keeps whatever the caller stored.
        /// </summary>
        public void OnSaveCaseAs(ObjectRef<bool> result)
        {
            if (this.SaveCaseAs != null)
            {
                this.SaveCaseAs(result);
            }
        }

        public void OnShowTextInBinary(INode node, string encoding, long start, long len)
        {
            if (this.ShowTextInBinary != null)
            {
                this.ShowTextInBinary(node, encoding, start, len);
            }
        }

        public void OnOpenIndexReport()
        {
            if (this.OpenIndexReport != null)
            {
                this.OpenIndexReport();
            }
        }

        public void OnSetContentToFocus(DockContent content)
        {
            if (this.SetContentToFocus != null)
            {
                this.SetContentToFocus(content);
            }
        }

        public void OnEnableHotkeys(bool fEnable)
        {
            if (this.EnableHotkeys != null)
            {
                this.EnableHotkeys(fEnable);
            }
        }

        /// <summary>
        /// The answer comes back through isHide.Value. The caller's initial value is kept when no
        /// handler is attached.
        /// </summary>
        public void OnCheckIsHideEmptyFolders(ObjectRef<bool> isHide)
        {
            if (this.CheckIsHideEmptyFolders != null)
            {
                this.CheckIsHideEmptyFolders(isHide);
            }
        }

        /// <summary>
        /// A null node ends the call before any subscriber check, so handlers of
        /// GridControlScrollBarChanged never receive null.
        /// </summary>
        public void OnGridControlScrollBarValueChanged(INode node)
        {
            if (node == null)
                return;
            if (this.GridControlScrollBarChanged != null)
            {
                this.GridControlScrollBarChanged(node);
            }
        }

        /// <summary>
        /// Same null guard as the grid version: ThumbnailScrollBarChanged handlers never receive a
        /// null node.
        /// </summary>
        public void OnThumbnailScrolBarValueChanged(INode node)
        {
            if (node == null)
                return;
            if (this.ThumbnailScrollBarChanged != null)
            {
                this.ThumbnailScrollBarChanged(node);
            }
        }

        public void OnStartIndexing(INodeCollection nodes, IndexingOptions options)
        {
            if (this.StartIndexing != null)
            {
                this.StartIndexing(nodes, options);
            }
        }

        public void OnClearIndexing(INodeCollection nodes)
        {
            if (this.ClearIndexing != null)
            {
                this.ClearIndexing(nodes);
            }
        }

        public void OnShowSortedFiles(INode node)
        {
            if (this.ShowSortedFiles != null)
            {
                this.ShowSortedFiles(node);
            }
        }

        public void OnTaskSelected(ITask task)
        {
            if (this.TaskSelected != null)
            {
                this.TaskSelected(task);
            }
        }

        public void OnShowWetStoneProperties(INode wetStoneResult, INode navigatedNode)
        {
            if (this.ShowWetStoneProperties != null)
            {
                this.ShowWetStoneProperties(wetStoneResult, navigatedNode);
            }
        }

        public void OnRegisterSuccess()
        {
            if (this.RegisterSuccess != null)
            {
                this.RegisterSuccess();
            }
        }

        public void OnReloadEvidence(string url)
        {
            if (this.ReloadEvidence != null)
            {
                this.ReloadEvidence(url);
            }
        }

        public void OnPropertiesSelectItem(string name)
        {
            if (this.PropertiesSelectItem != null)
            {
                this.PropertiesSelectItem(name);
            }
        }

        /// <summary>
        /// Raises the PrintMessages event, passing through the sender and EventArgs exactly as
        /// received. This makes the method usable directly as a standard EventHandler, for example
        /// on a menu item.
        /// </summary>
        public void OnPrint(object sender, EventArgs e)
        {
            if (PrintMessages != null)
                PrintMessages(sender, e);                    
        }

        /// <summary>
        /// Has the same EventHandler-compatible signature as OnPrint, so it can be hooked straight
        /// to a UI event to raise CreateListing.
        /// </summary>
        public void OnCreateListing(object sender, EventArgs e)
        {
            if (CreateListing != null)
                CreateListing(sender, e);
        }

        public void OnExportSearchResults(IEnumerable<SearchResultData> nodes)
        {
            if (ExportSearchResults != null)
                ExportSearchResults(nodes);
        }

        public void OnEnableExport(bool enable)
        {
            if (EnableExport != null)
                EnableExport(enable);
        }

        public void OnPropertiesSelectItemByStreamName(string streamName)
        {
            if (PropertiesSelectItemByStreamName != null)
                PropertiesSelectItemByStreamName(streamName);
        }

        public void OnPropertiesSelectExifItem(string category, string property)
        {
            if (PropertiesSelectExifItem != null)
                PropertiesSelectExifItem(category, property);
        }

        public void OnCloseApplication()
        {
            if (CloseApplication != null)
                CloseApplication();
        }

        /// <summary>
        /// Returns false when nobody is subscribed. Otherwise it returns what the handler returns,
        /// so false can mean either "no handler" or "handler refused".
        /// </summary>
        public bool OnSetPassiveMode(bool isPassiveMode)
        {
            if (SetPassiveMode != null)
            {
                // With several subscribers, a multicast delegate returns only the last handler's
                // result. For example, if handlers answer true and then false, this method returns
                // false, even though every handler still runs.
                return this.SetPassiveMode(isPassiveMode);
            }
            return false;
        }

        public void OnSearchWizard(INode node)
        {
            if (this.RunSearchWizard != null)
            {
                this.RunSearchWizard(node);
            }
        }

        public void OnRecentCasesChanged()
        {
            if (this.RecentCasesListChanged != null)
            {
                this.RecentCasesListChanged();
            }
        }

        /// <summary>
        /// Forwards the storage file node whose advanced properties were detected. The node is
        /// handed to handlers unchanged, so they see the same instance the caller holds.
        /// </summary>
        public void OnFileAdvancedPropertiesDetected(StorageFileNode associatedNode)
        {
            if (FileAdvancedPropertiesDetected != null)
            {
                FileAdvancedPropertiesDetected(associatedNode);
            }
        }


        #endregion
    }
}
