/*
 * Splits index result nodes that have thumbnails into numbered pages and prepares them on a
 * background thread. It reports them through DetectResultPart and ends with DetectResultFinished,
 * or with DetectFinished when DetectResultFinished has no subscriber. Each GetPage or
 * StartDetection stops any running thread, resets the detect data of the current page and starts a
 * new thread. A stored page is replayed in batches; a page number not yet stored makes the thread
 * build the next page from every result added since lastReaded. pages and baseNode.Nodes serve as
 * their own locks, and synAbort keeps an abort out of SetDetectData calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LanneTra.NodesLogic;
using LanneTra.Model;
using dorlafen.Interfaces;

namespace LanneTra.Nodes.Types
{
    public class IndexResultDetectManager : IPartialDetectManager
    {
        INode baseNode = null;

        IConfig config = Model.Model.MainModel.Config;

        Thread detectingThread = null;

        Page currentPage = null;
        List<Page> pages = new List<Page>();

        object synAbort = new object();

        /// <summary>
        /// Index in baseNode.Nodes of the first result not yet placed on a page. It grows as pages are
        /// built, so each new page takes the results added since the last one, and is wound back if a
        /// page is aborted before it is stored.
        /// </summary>
        int lastReaded = 0;
        /// <summary>
        /// Time of the last DetectResultPart call; CheckSending measures the batching interval from
        /// it.
        /// </summary>
        DateTime lastSendTime;

        #region Page
        /// <summary>
        /// A page holds its number and the nodes that had a thumbnail when it was built. Clear
        /// resets their detect data but keeps the list, so the page can be replayed.
        /// </summary>
        private class Page
        {
            public int PageNumber = 0;
            public List<IDetectingNode> Results = new List<IDetectingNode>();

            public void Clear()
            {
                foreach (IndexResultNode node in Results)
                {
                    node.ResetDetectData();
                }
            }
        }
        #endregion

        public IndexResultDetectManager(INode baseNode)
        {
            this.baseNode = baseNode;
        }

        #region IDetectManager Members

        public event DetectFinishedDelegate DetectFinished;

        public void StartDetection()
        {
            GetPage(0);
        }

        /// <summary>
        /// Ends the worker first, so resetting the current page's nodes cannot overlap it;
        /// currentPage itself is kept.
        /// </summary>
        public void StopDetection()
        {
            StopThread();

            if (currentPage != null)
            {
                currentPage.Clear();
            }
        }

        #endregion

        #region IPartialDetectManager Members

        public event DetectResultPartDelegate DetectResultPart;

        public event DetectResultFinishedDelegate DetectResultFinished;

        public void GetPage(int pageNumber)
        {
            StartThread(pageNumber);
        }

        public int CurrentPageCount
        {
            get
            {
                lock (pages)
                {
                    return pages.Count;
                }
            }
        }

        #endregion

        private void StartThread(object ob)
        {
            StopThread();

            if (currentPage != null)
            {
                currentPage.Clear();
                currentPage = null;
            }

            detectingThread = new Thread(new ParameterizedThreadStart(DetectThreadRun));
            detectingThread.Start(ob);
        }

        /// <summary>
        /// Abort is called while holding synAbort, so it cannot land while the worker is inside a
        /// SetDetectData block. Join waits for the thread to end, so the caller's next reset does
        /// not overlap the worker.
        /// </summary>
        private void StopThread()
        {
            if ((detectingThread != null) && detectingThread.IsAlive)
            {
                lock (synAbort)
                {
                    detectingThread.Abort();
                }
                detectingThread.Join();
            }
        }

        /// <summary>
        /// Returns true when a batch should go out: at ThumbnailsMaxCountToAdd nodes (for example,
        /// the 20th node with a limit of 20), or once more than ThumbnailsSendLimit milliseconds
        /// have passed since lastSendTime.
        /// </summary>
        private bool CheckSending(List<IDetectingNode> nodesToUpdate)
        {
            if (nodesToUpdate.Count >= config.ThumbnailsMaxCountToAdd)
            {
                return true;
            }

            DateTime now = DateTime.Now;
            if ((now - lastSendTime).TotalMilliseconds > config.ThumbnailsSendLimit)
            {
                return true;
            }
            return false;
        }

        private void DetectThreadRun(Object ob)
        {
            try
            {
                lastSendTime = DateTime.Now;

                Page page = null;

                // A number below pages.Count replays that stored page; any other number, or null,
                // builds a new page.
                if (ob != null)
                {
                    int pageNumber = (int)ob;
                    lock (pages)
                    {
                        if (pageNumber < pages.Count)
                        {
                            page = pages[pageNumber];
                        }
                    }
                }

                List<IDetectingNode> nodesToUpdate = new List<IDetectingNode>();

                if (page != null)
                {
                    // Replay: each node gets fresh detect data, and those with a thumbnail are
                    // sent in batches chosen by CheckSending; any leftovers go out after the
                    // branch.
                    foreach (IndexResultNode node in page.Results)
                    {
                        lock (synAbort)
                        {
                            node.SetDetectData(this, null, null, 0);
                        }
                        if (node.Thumbnail != null)
                        {
                            nodesToUpdate.Add(node);
                            if (CheckSending(nodesToUpdate))
                            {
                                if (DetectResultPart != null)
                                {
                                    DetectResultPart(page.PageNumber, nodesToUpdate);
                                }

                                lastSendTime = DateTime.Now;
                                nodesToUpdate.Clear();
                            }
                        }
                    }
                    currentPage = page;
                }
                else
                {
                    Page newPage = new Page();
                    // The new page is numbered by its position, not by the request: with 2 stored
                    // pages, GetPage(5) builds page 2.
                    newPage.PageNumber = pages.Count;

                    #region fill page
                    // firstReaded remembers where this page starts, so an abort can wind
                    // lastReaded back to it.
                    int firstReaded = lastReaded;
                    try
                    {
                    lock (baseNode.Nodes)
                    {
                        // Reads every result from lastReaded to the current end of the list, so
                        // one page holds all results that arrived since the previous page; entries
                        // that are not IndexResultNode are skipped but still counted.
                        while (lastReaded < baseNode.Nodes.Count)
                        {
                            IndexResultNode node = baseNode.Nodes[lastReaded] as IndexResultNode;
                            if (node != null)
                            {
                                lock (synAbort)
                                {
                                    node.SetDetectData(this, null, null, 0);
                                }
                                if (node.Thumbnail != null)
                                {
                                    newPage.Results.Add(node);
                                    nodesToUpdate.Add(node);
                                }
                            }
                            ++lastReaded;
                        }
                        // A new page is reported in one call, even when no node had a thumbnail;
                        // clearing the list afterwards keeps the later leftover send from
                        // repeating it.
                        if (DetectResultPart != null)
                        {
                            DetectResultPart(newPage.PageNumber, nodesToUpdate);
                        }
                        lastSendTime = DateTime.Now;
                        nodesToUpdate.Clear();
                    }
                    lock (pages)
                    {
                        pages.Add(newPage);
                    }
                    }
                    catch (ThreadAbortException)
                    {
                        // The page was not completed: undo its results and read them again later.
                        lock (baseNode.Nodes)
                        {
                            bool added;
                            lock (pages)
                            {
                                // An abort that lands after pages.Add keeps the finished page;
                                // only a page that was not stored is undone.
                                added = pages.Contains(newPage);
                            }
                            if (!added)
                            {
                                // Nodes from firstReaded through lastReaded, bounded by the list
                                // length, lose their detect data so the next build reads them
                                // again.
                                for (int i = firstReaded; (i <= lastReaded) && (i < baseNode.Nodes.Count); ++i)
                                {
                                    IndexResultNode node = baseNode.Nodes[i] as IndexResultNode;
                                    if (node != null)
                                    {
                                        node.ResetDetectData();
                                    }
                                }
                                lastReaded = firstReaded;
                            }
                        }
                        throw;
                    }
                    #endregion

                    currentPage = newPage;
                }

                if ((nodesToUpdate.Count > 0) && (DetectResultPart != null))
                {
                    DetectResultPart(currentPage.PageNumber, nodesToUpdate);
                }

                #region end indexing
                if (DetectResultFinished != null)
                {
                    // Passes true once every result has been placed on a page, for example
                    // lastReaded 40 with 40 nodes; a replay leaves lastReaded unchanged.
                    if (lastReaded >= baseNode.Nodes.Count)
                    {
                        DetectResultFinished(true);
                    }
                    else
                    {
                        DetectResultFinished(false);
                    }
                } else if(DetectFinished != null)
                {
                    DetectFinished();
                }
                #endregion
            }
            catch (ThreadAbortException)
            {
                //process is terminated
            }
            catch (Exception e)
            {
                // Any other failure is passed to the main model's exception handler.
                Model.Model.MainModel.OnProcessException(e);
            }
        }
    }
}
