using System;
using System.Threading;
using System.Collections.Generic;
using UtilsLib.Generic;
using LanneTra.Tasks;
using LanneTra.Nodes.Storage;
using LanneTra.CounterLogic;
using LanneTra.NodesLogic;
using LanneTra.PluginContexts;
using dorlafen.Interfaces.CaseDB;

namespace LanneTra.Model
{
    /// <summary>
    /// Handlers return the chosen name by setting outName, since a delegate used as an event has no
    /// single return value when several handlers are attached.
    /// </summary>
    public delegate void GetEvidenceNameDelegate(string name, ObjectRef<string> outName);

    /// <summary>
    /// A handler sets isReplace to report its decision; if no handler sets it, the caller sees
    /// whatever value it put in before raising.
    /// </summary>
    public delegate void ReplaceDefaultDatabaseDelegate(DatabaseType type, ObjectRef<bool> isReplace);

    /// <summary>
    /// The handler picks the re-search choice by writing it into selection.
    /// </summary>
    public delegate void NTFSLogFileChangedDelegate(ImageContext imageContext, INode node, ObjectRef<DeletedFileReSearching> selection);

    public delegate void HashesDatabaseChangedDelegate( bool update);

    public delegate void ManyResultSearchReachedDelegate(ITask task);

    public delegate void WetstoneDatabaseDelegate(bool isHashesExist);

    public delegate void MountPointCheckChangedDelegate();

    public delegate void Md5WasChangeDelegate();

    /// <summary>
    /// Receives the linking work as a ThreadStart, so the handler decides on which thread and when
    /// it runs.
    /// </summary>
    public delegate void LinkAttachedHashesDelegate(ThreadStart startLink);

    /// <summary>
    /// pluginNames lists the virtual folder plugins to use for the storage node being mounted.
    /// </summary>
    public delegate void MountVirtualFolderDelegate(IVirtualFolderMounter storageNode, List<string> pluginNames);

    public delegate void UpdateCountersDelegate(ICounterContainer counterContainer);

    public delegate void UpdateEvidenceSourceDelegate(MountPointNode node);

    /// <summary>
    /// Passes a caught exception on to the subscriber instead of throwing it back to the raiser.
    /// </summary>
    public delegate void ProcessExceptionDelegate(Exception ex);
}
