/*
 * Contract for one search: it exposes its base node, provider, search settings, finished and
 * started flags, and result counts split by kind. It raises events as results are added, as it
 * pauses or resumes at a result limit, restarts, changes state or is disposed.
 */
namespace LanneTra.Tasks.Helpers
{
    using dorlafen.Interfaces.CaseDB;
    using LanneTra.NodesLogic;
    using System.Collections.Generic;

    public interface ISearchProcessor
    {
        event SearchUserMessageDelegate SearchUserMessage;
        event SearchProcessorDelegate PausedOnResultsLimit;
        event SearchProcessorDelegate ResumedOnResultsLimit;
        event SearchResultDelegate SearchResultsAdded;
        event SearchProcessorDelegate Restarted;
        event SearchProcessorFlagDelegate StateChanged;
        event SearchProcessorDelegate Disposed;
        INode BaseNode { get; }
        string NodeName { get; }
        ITasksProvider Provider { get; }
        int Count { get; }
        ulong HitsCount { get; }
        List<INode> NodesToSearchIn { get; }
        SearchInfo SearchInfo { get; set; }
        bool MaxResultsCounterReached { get; }
        int ChatMessages { get; }
        int IeMessages { get; }
        int EmailMessages { get; }
        int FilesCount { get; }
        int RegCount { get; }
        int Id { get; }
        bool IsFinished { get; }
        bool IsStarted { get; }
        ISearchStarter SearchStarter { get; }
        List<string> PathsToSearchIn { get; }

        /// <summary>
        /// Results go to the callback rather than being returned, bounded by maxCount and starting
        /// from last_Id.
        /// </summary>
        void GetResults(int last_Id, int maxCount, ResultDataDelegate del);
    }
}
