/*
 * Runs and tracks one search task. Start resets the counters and starts a thread that resolves the
 * nodes to search, collects their storage nodes and calls the caller's start delegate. Progress
 * packets arrive through OnProgress, which only queues them under the dataQueue lock.
 * ProcessProgressQueue drains that queue, updates per-executor counters, stores each result record
 * through the task provider and raises events. The second constructor rebuilds a finished task
 * from saved state; its base node and search nodes are reopened by URL when the thread runs, and
 * Dispose releases the objects opened that way.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;

using LanneTra.Model;
using LanneTra.Tasks;
using LanneTra.Tasks.Helpers;
using LanneTra.Tasks.Storage;
using LanneTra.Sessions;
using LanneTra.Utils;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using LanneTra.PluginContexts;

using UtilsLib.Utills;
using dorlafen.Interfaces.CaseDB;

namespace LanneTra.Tasks.Helpers
{
  public class SearchHelper : BaseTaskHelper, ISearchProcessor
  {
    /// <summary>
    /// These texts are read from the main model's resource manager once, when the class is first
    /// initialized.
    /// </summary>
    public static string strName = Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.Name");
    public static string strItemsFound = Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.ItemsFound");
    public static string strChatMessages = Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.ChatMessages");
    public static string strEmailMessages = Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.EmailMessages");
    public static string strFilesCount = Model.Model.MainModel.ResourceManager.GetMessage("SearchTask.FilesCount");
    public static string strCategorySearch = Model.Model.MainModel.ResourceManager.GetMessage("Search");

    private INode baseNode;
    private string nodeName;
    /// <summary>
    /// Read from config on each Start; once reached, ManySearchResult fires and the value is raised
    /// to Int64.MaxValue, so it fires at most once per search.
    /// </summary>
    private ulong maxSearchHitCounts;
    private List<INode> nodesToSearchIn = new List<INode>();
    public event SearchUserMessageDelegate SearchUserMessage;

    private int chatMessages;
    private int ieMessages;
    private int emailMessages;
    private int filesCount;
    private int regCount;
    private int count;
    /// <summary>
    /// Total match positions across all results, distinct from count, which is the number of result
    /// records.
    /// </summary>
    private ulong hitsCount;

    public event SearchProcessorDelegate PausedOnResultsLimit;
    public event SearchProcessorDelegate ResumedOnResultsLimit; 
    public event SearchResultDelegate SearchResultsAdded;
    public event SearchProcessorDelegate Restarted;
    public event SearchProcessorFlagDelegate StateChanged;
    public event SearchProcessorDelegate Disposed;
    public event ManySearchResultDelegate ManySearchResult;

    private ITasksProvider provider;
    /// <summary>
    /// Set from the trailing flag of a progress packet; cleared by OnResume and by Start.
    /// </summary>
    private bool maxResultsCounterReached;

    /// <summary>
    /// Task id under which results are stored in the provider; it is -1 until assigned.
    /// </summary>
    private int id = -1;
    private Thread searchThread;
    private SearchInfo searchInfo = new SearchInfo();

    private bool isFinished;

    private bool isStarted;

    private ISearchStarter searchStarter;

    private string baseNodeURL;

    private Queue<byte[]> dataQueue = new Queue<byte[]>();
    private List<string> pathsToSearchIn = new List<string>();
    /// <summary>
    /// Nodes and storages opened by URL while restoring are kept here so that Dispose can release
    /// them.
    /// </summary>
    private List<IDisposable> objectsToDispose = new List<IDisposable>();

    /// <summary>
    /// Starts with no nodes to search; if nodesToSearchIn is still empty when the thread runs, the
    /// stored paths are reopened instead.
    /// </summary>
    public SearchHelper(ISearchStarter searchStarter, INode node, ITasksProvider provider)
    {
        baseNode = node;
        this.provider = provider;
        this.searchStarter = searchStarter;

        nodeName = baseNode.Name;
    }

    /// <summary>
    /// Rebuilds a task from saved state and marks it both started and finished; baseNode stays
    /// null, so the thread reopens it from the saved URL.
    /// </summary>
    public SearchHelper(SearchTask task, SearchSerInfo serInfo,  Case _case)
    {
        searchStarter = task;

        searchInfo = serInfo.SearchInfo;

        count = serInfo.Count;
        provider = _case.Provider;
        id = task.Id;
        nodeName = serInfo.NodeName;

        pathsToSearchIn.AddRange(serInfo.PathsToSearchIn);

        // Saved results are copied back into the provider and their positions are summed into
        // hitsCount, and count becomes their number. Without saved results, count and hits come
        // from records the provider already holds for the task.
        if (serInfo.SearchResults.Count > 0)    
        {
          for (int i = 0; i < serInfo.SearchResults.Count; i++)
          {
            for (int j = 0; j < serInfo.SearchResults[i].SubUrls.Count; j++)
              hitsCount += (uint)serInfo.SearchResults[i].SubUrls[j].Positions.Count;

            provider.AddTaskData(task.Id, serInfo.SearchResults[i].Serialize());
          }
          count = serInfo.SearchResults.Count;
        }
        else
        {
          count = provider.GetTaskDataCount(task.Id);
          provider.GetTaskData(task.Id, GetHitsCountFromTask);
        }
        chatMessages = serInfo.ChatMessages;
        emailMessages = serInfo.EmailMessages;
        filesCount = serInfo.FilesCount;
        ieMessages = serInfo.IeMessages;
        regCount = serInfo.RegCount;
        isFinished = true;
        isStarted = true;
        baseNodeURL = serInfo.URL;
    }

    /// <summary>
    /// Callback for provider.GetTaskData: each stored record is deserialized and its positions are
    /// added to hitsCount; arguments that are not TaskData are ignored.
    /// </summary>
    private void GetHitsCountFromTask(object o)
    {
      TaskData data = o as TaskData;
      if (data != null)
      {
        using (MemoryStream ms = new MemoryStream(data.Data))
        {
          using (BinaryReader buff = new BinaryReader(ms, Encoding.ASCII))
          {
            SearchResultData d = new SearchResultData(buff);

            for (int j = 0; j < d.SubUrls.Count; j++)
              hitsCount += (uint)d.SubUrls[j].Positions.Count;

            d.Clear();
          }
        }
      }
    }

    public INode BaseNode
    {
      get { return baseNode; }
    }

    public string NodeName
    {
      get { return nodeName; }
    }

    public ITasksProvider Provider
    {
      get { return provider; }
      set { provider = value; }
    }


    public int Count
    {
      get { return count; }
    }

    public ulong HitsCount
    {
      get { return hitsCount; }
    }

    public List<INode> NodesToSearchIn
    {
      get { return nodesToSearchIn; }
    }

    public SearchInfo SearchInfo
    {
      get { return searchInfo; }
      set { searchInfo = value; }
    }

    public bool MaxResultsCounterReached
    {
      get { return maxResultsCounterReached; }
    }

    public int ChatMessages
    {
      get { return chatMessages; }
    }

    public int IeMessages
    {
      get { return ieMessages; }
    }

    public int EmailMessages
    {
      get { return emailMessages; }
    }

    public int FilesCount
    {
      get { return filesCount; }
    }

    public int RegCount
    {
      get { return regCount; }
    }

    public bool IsFinished
    {
      get { return isFinished; }
    }

    public bool IsStarted
    {
      get { return isStarted; }
    }

    public ISearchStarter SearchStarter
    {
      get { return searchStarter; }
    }

    /// <summary>
    /// Reads every stored record of the given task from the active case's provider and returns the
    /// list the callback filled.
    /// </summary>
    public static IEnumerable<SearchResultData> GetAllResults(int taskId)
    {
      List<SearchResultData> results = new List<SearchResultData>();

      Model.Model.MainModel.ActiveCase.Provider.GetTaskData(taskId,
        delegate(Object arg)
        {
          TaskData data = (TaskData)arg;
          SearchResultData srd = SearchResultData.Deserialize(data.Data);
          results.Add(srd);
        }
      );

      return results;
    }

    #region Search

    /// <summary>
    /// Filled from the search nodes' paths on the first read while empty; once it has entries,
    /// later changes to nodesToSearchIn are not reflected.
    /// </summary>
    public List<string> PathsToSearchIn
    {
      get 
      {
        if (pathsToSearchIn.Count == 0)
          foreach (INode child in nodesToSearchIn)
            pathsToSearchIn.Add(child.Path);

        return pathsToSearchIn; 
      }
    }

    public int Id
    {
      get { return id; }
      set { id = value; }
    }

    /// <summary>
    /// Resets all counters and the results-limit flag, then starts a new thread. While the
    /// previous thread still prepares the search, a call does nothing, so a search starts once.
    /// </summary>
    public void Start(SearchStartDelegate actionDelegate)
    {
      // A second Start while the thread is still preparing is ignored, so counters are not reset
      // under a running preparation.
      if (searchThread != null && searchThread.IsAlive)
        return;

      maxSearchHitCounts = Model.Model.MainModel.Config.SearchMaxHitResults;
      chatMessages = 0;
      emailMessages = 0;
      filesCount = 0;
      ieMessages = 0;
      regCount = 0;
      count = 0;
      hitsCount = 0;

      BuildProgressStr();

      maxResultsCounterReached = false;

      searchThread = new Thread(SearchThreadRun);
      searchThread.Start(actionDelegate);
    }

    /// <summary>
    /// Aborts and waits for the preparing thread; SearchThreadRun swallows the abort, so OnError is
    /// not raised.
    /// </summary>
    public void StopPrepareToRun()
    {
      if (searchThread != null && searchThread.IsAlive)
      {
        searchThread.Abort();
        searchThread.Join();
      }
    }

    /// <summary>
    /// Resolves nodes, then storages, then calls the start delegate; any failure other than an
    /// abort goes to OnError.
    /// </summary>
    private void SearchThreadRun(object obj)
    {
      try
      {
        if(baseNode == null)
        {
          baseNode = NodeUtils.OpenNodeByURL(baseNodeURL, objectsToDispose);
          if(baseNode == null)
            throw new Exception("Unable to restart saved task");
        }

        if(nodesToSearchIn.Count == 0)
        {
           foreach (string path in pathsToSearchIn)
           {
              try
              {
                 INode restoredNode = NodeUtils.OpenNodeByURL("emx://" + path, objectsToDispose);
                 if (restoredNode != null)
                   nodesToSearchIn.Add(restoredNode);
              }
              catch (Exception)
              {
                 Trace.WriteLine("Unable to restore node with next path: " + path);
              }
           }
           if (nodesToSearchIn.Count == 0)
              throw new Exception("Source is empty");
        }
        if (baseNode.IsDisposed)
          throw new Exception("Source already destroyed");

          SearchStartDelegate startDel = (SearchStartDelegate)obj;
          {
            {
              // Drops progress left over from an earlier run before new packets can arrive.
              lock (dataQueue)
                dataQueue.Clear();

              List<StorageNode> baseStorages = new List<StorageNode>();
              foreach (INode source in nodesToSearchIn)
              {
                List<StorageNode> storages = new List<StorageNode>();
                FindStorages(source, storages);
                baseStorages.AddRange(storages);
              }

              List<StorageWrapper> storagesArray = new List<StorageWrapper>();
              List<UserContext> ucArray = new List<UserContext>();

              foreach (StorageNode storage in baseStorages)
              {
                // A disposed storage node is reopened by its URL, and the objects opened along the
                // way are kept for disposal.
                if (storage.IsDisposed)
                {
                  List<IDisposable> objsToDispose = null;
                  storagesArray.Add(URLNavigator.OpenStorageByURL(storage.URL, out objsToDispose));
                  if(objsToDispose != null)
                    objectsToDispose.AddRange(objsToDispose.ToArray());
                }
                else
                  storagesArray.Add(storage.Storage);

                // ucArray stays index-aligned with storagesArray: entry i of each belongs to
                // baseStorages[i].
                ucArray.Add(storage.UserContext);
              }

              // With no storages found, the thread ends without calling the delegate and without
              // reporting an error.
              if (baseStorages.Count == 0)
                return;

              // The first storage's connection is used for the whole search.
              startDel(baseStorages[0].Connection, storagesArray, ucArray, searchInfo.CreateBuffer(baseStorages));        
            }
          }
      }
      catch (ThreadAbortException)
      { }
      catch (Exception ex)
      {
        OnError(ex);
      }
    }

    /// <summary>
    /// Walks depth-first: a storage node is added without descending into it, and any other node is
    /// read if needed before its children are visited. A folder holding storages A and B adds A,
    /// then B.
    /// </summary>
    private void FindStorages(INode source, List<StorageNode> dest)
    {
      if (source is StorageNode)
      {
        dest.Add((StorageNode)source);
        return;
      }

      if (!source.NodesReaded)
        source.Read();

      foreach (INode child in source.Nodes)
        FindStorages(child, dest);
    }

    /// <summary>
    /// Hit and record counts always appear; the file, email and chat parts are added only when
    /// non-zero. The IE and registry counts are not shown. With 12 hits, 3 records and 2 files, the
    /// result is the items-found text followed by ", " and the files text.
    /// </summary>
    public string BuildProgressStr()
    {
      StringBuilder message = new StringBuilder();

      message.Append(String.Format(strItemsFound, UtilsLib.Utills.NumberWithSeparator.Convert(hitsCount), UtilsLib.Utills.NumberWithSeparator.Convert(count)));
      if (filesCount > 0)
      {
        message.Append(", ");
        message.Append(String.Format(strFilesCount, UtilsLib.Utills.NumberWithSeparator.Convert(filesCount)));
      }
      if (emailMessages > 0)
      {
        message.Append(", ");			
        message.Append(String.Format(strEmailMessages, UtilsLib.Utills.NumberWithSeparator.Convert(emailMessages)));
      }
      if (chatMessages > 0)
      {
        message.Append(", ");
        message.Append(String.Format(strChatMessages, UtilsLib.Utills.NumberWithSeparator.Convert(chatMessages)));
      }
      return message.ToString();
    }

    /// <summary>
    /// Packet layout: an int32 entry count, then for each entry int32 values for executor id, last
    /// flag, hit delta (added to hitsCount), the executor's total result count (replacing its
    /// counter) and a results count, then an optional record. A boolean results-limit flag ends the
    /// packet. Returns true if any entry had last &gt; 0 or any record was stored.
    /// </summary>
    private bool ParseProgressData(byte[] data)
    {
      bool ret = false;
      try
        {
          List<SearchResultData> resultArr = new List<SearchResultData>();
          using (MemoryStream ms = new MemoryStream(data))
          {
            using (BinaryReader buff = new BinaryReader(ms, Encoding.ASCII))
            {
              // This local count shadows the field; the record total is updated through
              // this.count.
              int count = buff.ReadInt32();
              for (int i = 0; i < count; i++)
              {
                int executorId = buff.ReadInt32();
                int last = buff.ReadInt32();
                if (last > 0)
                  ret = true;

                hitsCount += (ulong)buff.ReadInt32();
                int resCount = buff.ReadInt32();
                switch ((ExecutorIds)executorId)
                {
                  case ExecutorIds.exIdNEMX: emailMessages = resCount; break;
                  case ExecutorIds.exIdChat: chatMessages = resCount; break;
                  case ExecutorIds.exIdFS: filesCount = resCount; break;
                  case ExecutorIds.exIdIE: ieMessages = resCount; break;
                  case ExecutorIds.exIdReg: regCount = resCount; break;
                  // The exception goes to the catch below, so records stored earlier in this
                  // packet stay in the provider but SearchResultsAdded is not raised for them.
                  default: throw new Exception("Unknown search executor ID");
                }

                int resultsCount = buff.ReadInt32();
                if (resultsCount > 0)
                {
                  long pos = ms.Position;
                  // A record is read only while at least two bytes remain in the packet.
                  if (buff.BaseStream.Position < buff.BaseStream.Length - 1)
                  {
                    SearchResultData data2 = new SearchResultData(buff);
                    long dataSize = (long)(ms.Position - pos);
                    byte[] buff2 = new byte[dataSize];
                    // The record's exact serialized bytes are cut out of the packet by position
                    // and stored, and the provider's returned id is kept on the parsed record.
                    Array.Copy(data, pos, buff2, 0, dataSize);
                    data2.Id = provider.AddTaskData(id, buff2);
                    this.count++;
                    resultArr.Add(data2);
                  }
                }
              }

              // PausedOnResultsLimit is raised only when a handler is subscribed.
              if (buff.ReadBoolean())
              {
                maxResultsCounterReached = true;
                if (PausedOnResultsLimit != null)
                  PausedOnResultsLimit(this);
              }
            }
          }

          if(resultArr.Count > 0)
          {
            if (SearchResultsAdded != null)
              SearchResultsAdded(resultArr);
            ret = true;
          }
        }
        catch (Exception ex)
        {
          OnError(ex);
        }

        return ret; 
    }

    public void OnProgress(byte[] data)
    {
      lock (dataQueue)
        dataQueue.Enqueue(data);
    }

    /// <summary>
    /// Drains all queued packets while holding the queue lock, so OnProgress callers wait during
    /// parsing. With a limit of 1000, a packet that brings hits to 1005 and returns true raises
    /// ManySearchResult once.
    /// </summary>
    public bool ProcessProgressQueue()
    {
      bool ret = false;
      try
      {
        byte[] data;
        lock (dataQueue)
        {
          while (dataQueue.Count > 0)
          {
            data = dataQueue.Dequeue();
            ret |= ParseProgressData(data);
          }
        }
        if (ret && hitsCount >= maxSearchHitCounts)
        {
          OnManySearchResult();
          maxSearchHitCounts = (ulong)Int64.MaxValue;
        }
      }
      catch (Exception ex)
      {
        OnError(ex);
      }
      return ret;
    }

    /// <summary>
    /// Only clears the flag and raises ResumedOnResultsLimit if the limit had actually paused the
    /// search.
    /// </summary>
    public void OnResume()
    {
      if (maxResultsCounterReached)
      {
        maxResultsCounterReached = false;
        if (ResumedOnResultsLimit != null)
          ResumedOnResultsLimit(this);
      }
    }

    /// <summary>
    /// Marks the task as running again, not finished, before notifying Restarted handlers.
    /// </summary>
    public void OnRestarted()
    {
      isStarted = true;
      isFinished = false;

      if (Restarted != null)
        Restarted(this);
    }

    public void OnStateChanged(bool finished) 
    {
      isFinished = finished;

      if (StateChanged != null)
        StateChanged(this, finished);
    }

    /// <summary>
    /// Reads up to maxCount stored records after last_Id. A thread abort is rethrown; other errors
    /// are only traced, and the call returns normally.
    /// </summary>
    public void GetResults(int last_Id, int maxCount, ResultDataDelegate del)
    {
      try
      {      
        provider.GetTaskData(id, last_Id, maxCount, del);      
      }
      catch (ThreadAbortException)
      {
        throw;
      }
      catch(Exception ex)
      {
        try
        {          
          Trace.WriteLine(ex);
        }
        catch (Exception)
        {
        }
      }
    }

    public void OnSearchUserMessage(string message)
    {
      if (SearchUserMessage != null)
        SearchUserMessage(message);
    }
    #endregion

    #region IDisposable Members

    /// <summary>
    /// Releases objects opened by URL during restoring, then raises Disposed.
    /// </summary>
    public override void Dispose()
    {
      URLNavigator.ClearObjectsToDispose(objectsToDispose);
      if(Disposed != null)
        Disposed(this);
    }

    #endregion

    private void OnManySearchResult()
    {
      if (ManySearchResult != null)
        ManySearchResult();
    }
  }
}
