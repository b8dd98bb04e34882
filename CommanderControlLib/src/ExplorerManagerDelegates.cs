using System;
using System.Collections.Generic;
using WeifenLuo.WinFormsUI.Docking;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.Chat;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.NodesLogic;
using LanneTra.Tasks.Helpers;
using UtilsLib.Generic;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.Views;
using static LanneTra.Tasks.Storage.IndexTask;

namespace CommanderControlLib
{
    // The events of the explorer manager, through which views, menus and viewers ask each other
    // for work.

    public delegate void OpenViewLockDelegate(bool enable);
    public delegate void OpenViewDelegate(INode node, bool inNewWindow, INode nodeToSelect);
    public delegate void NodeGroupDelegate(IMultiSelectProvider nodes);
    public delegate void ShowPropertiesDelegate(object toShow);
    public delegate void ShowStorageStreamsDelegate(StorageWrapper storage, INode node);
    /// <summary>
    /// A handler that takes the navigation sets processed.Value to true.
    /// </summary>
    public delegate void NavigateToOtherCaseDelegate(string url, ObjectRef<bool> processed);
    public delegate void OpenURLDelegate(string url);
    public delegate void OpenURLWithFlagDelegate(string url, bool enableURLConversion);
    public delegate void NodeNavigationFinishedDelegate(object sender, INode node, Dictionary<string, string> parameters);
    public delegate void GetNodeURLDelegate(INode node, ObjectRef<string> url);
    public delegate void UpdateNavigateButtonsDelegate(DocumentContainer doc);
    public delegate void AddThumbnailDelegate(IDetectingNode detectingNode);
    public delegate void OpenThumbnailsWithPagingDelegate(IPartialDetectManager partialDetectManager);
    public delegate void HideThumbnailsDelegate();
    public delegate void BranchTreeDelegate(INode node, int branchId, int parentId);
    public delegate void ShowMailContentDelegate(object sender, NEMX_MessageNode messageNode);
    public delegate void ParseMailContentParametersDelegate(NEMX_MessageNode node, Dictionary<string, string> parameters);
    public delegate void HideMailContentDelegate(NEMX_MessageNode node);
    public delegate void INodeRefFlagDelegate(INode node, ObjectRef<bool> flag);
    public delegate void EncodingListChangedDelegate();
    public delegate void ShowHexViewerDelegate(INode node, long start, long len);
    public delegate void ShowFileViewerDelegate(INode node);
    public delegate void ShowChatRTFDelegate(INodeCollection nodes, INode parent);
    public delegate void HideTextRTFDelegate();
    public delegate void SelectChatMessageDelegate(IChatMessageNode chatNode, Dictionary<string, string> parameters);
    public delegate void ExportAllAttachmentsDelegate(INode parentNode);
    public delegate void ExportDataDelegate(INode parentNode, INodeCollection nodesToExport);
    public delegate void ProcessPipeArgumentsDelegate(string commandLine);
    public delegate void AddNewEvidenceDelegate();
    public delegate void AddNewCaseDelegate();
    public delegate void CheckCasePermissionsDelegate(ObjectRef<bool> result);
    public delegate void ShowTextInBinaryDelegate(INode node, string encoding, long start, long len);
    public delegate void OpenIndexReportDelegate();
    public delegate void SetContentToFocusDelegate(DockContent content);
    public delegate void EnableHotkeysDelegate(bool enable);
    public delegate void ShowRegistryHashViewer(INode node);
    public delegate void CheckIsHideEmptyFoldersDelegate(ObjectRef<bool> isHide);
    public delegate void GridViewScrollBarValueChangedDelegate(INode node);
    public delegate void StartIndexingDelegate(INodeCollection nodes, IndexingOptions options);
    public delegate void ClearIndexingDelegate(INodeCollection nodes);
    public delegate void ShowSortedFilesDelegate(INode node);
    public delegate void ShowWetStonePropertiesDelegate(INode wetStoneResult, INode navigatedNode);
    public delegate void RegisterSuccessDelegate();
    public delegate void PropertiesSelectItemDelegate(string name);
    public delegate void DefaultEventDelegate(object sender, EventArgs e);
    public delegate void ExportSearchResultsDelegate(IEnumerable<SearchResultData> nodes);
    public delegate void EnableExportDelegate(bool enable);
    public delegate void PropertiesSelectItemByStreamNameDelegate(string streamName);
    public delegate void PropertiesSelectExifItemDelegate(string category, string property);
    public delegate void ReloadEvidenceDelegate(string url);
    public delegate void StartSearchDelegate(INode node, SearchInfo info);
    public delegate void CloseApplicationDelegate();
    /// <summary>
    /// Returns what the handler did with the mode.
    /// </summary>
    public delegate bool SetPassiveModeDelegate(bool isPassiveMode);
    public delegate void RecentCasesListChangedDelegate();
    public delegate void FileAdvancedPropertiesDetectedDelegate(StorageFileNode associatedNode);
}
