/*
 * Runs queued delegates one at a time on a single worker thread that the constructor starts, and
 * holds back producers when the queue is full. QueueTask appends a task and its byte-array payload
 * under the queue lock, then blocks the caller while the queue is over its count or byte limit.
 * The worker dequeues each task, runs it outside the lock and signals when the queue drains. Three
 * manual-reset events carry this state between threads: data available, queue empty and space
 * free. Stop and Dispose set all three so every waiter wakes, and Start brings the worker back
 * after a Stop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LanneTra.Resources;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using UtilsLib.Generic;

namespace LanneTra.Tasks
{
    public class TaskQueue : IDisposable
    {

        private class QueueElement
        {
            private TaskDelegate task;
            private object data;
            private uint size;
            public QueueElement(TaskDelegate task, object data)
            {
                this.task = task;
                this.data = data;
                // The payload must be a byte array or null because its length counts toward the
                // byte limit; any other type throws InvalidCastException.
                size = data != null ? (uint)((byte[])data).Length : 0;
            }

            public TaskDelegate Task
            {
                get { return task; }
            }
            public object Data
            {
                get { return data; }
            }
            public uint Size
            {
                get { return size; }
            }

            public void Clear()
            {
                task = null;
                data = null;
            }
        }

        public delegate void TaskDelegate(object obj);

        private Queue<QueueElement> queue = new Queue<QueueElement>();

        private ManualResetEvent hasDataEv = new ManualResetEvent(false);
        /// <summary>
        /// Starts set because a new queue is empty, so WaitForFinish returns at once until
        /// something is queued.
        /// </summary>
        private ManualResetEvent emptyQueueEv = new ManualResetEvent(true);
        private ManualResetEvent queueHasSpaceEv = new ManualResetEvent(true);

        private ObjectRef<bool> shouldWork = new ObjectRef<bool>(true);
        private UInt32 maxQueueCount = 100;
        private UInt32 maxObjectsSize = 10 * 1024 * 1024;
        private UInt32 objectsSize = 0;

        private ObjectRef<bool> disposed = new ObjectRef<bool>(false);

        private Thread workingThread;

        public TaskQueue()
            : this(100, 10 * 1024 * 1024) //10 Mbytes
        {
        }

        public TaskQueue(UInt32 maxQueue, UInt32 maxObjectsSize)
        {
            this.maxQueueCount = maxQueue;
            this.maxObjectsSize = maxObjectsSize;
            workingThread = new Thread(new ThreadStart(WorkFunc));
            workingThread.Start();
        }

        public void QueueTask(TaskDelegate task)
        {
            QueueTask(task, null);
        }
        /// <summary>
        /// Returns false once either limit is reached, e.g. at the 100th queued element or
        /// 10,485,760 queued bytes with the defaults.
        /// </summary>
        public bool CheckLimits()
        {
            if (queue.Count >= this.maxQueueCount)
                return false;
            if (objectsSize >= this.maxObjectsSize)
                return false;
            return true;
        }

        public void QueueTask(TaskDelegate task, Object data)
        {
            QueueElement qe;
            lock (disposed)
            {
                // After Dispose or Stop, new tasks are dropped without being queued.
                if (disposed.Value) return;
            }
            
            lock (shouldWork)
            {
                if (!shouldWork) return;
            }
            
            lock (queue)
            {
                qe = new QueueElement(task, data);
                queue.Enqueue(qe);
                objectsSize += qe.Size;
                hasDataEv.Set();
                emptyQueueEv.Reset();

                // Reaching a limit closes the gate: the element just added stays queued, and this
                // caller and later ones block below.
                if (!CheckLimits())
                {
                    queueHasSpaceEv.Reset();
                }
            }

            // The worker reopens the gate once the count falls under maxQueueCount / 2 + 1, e.g.
            // at 50 elements for a limit of 100; Stop also reopens it.
            queueHasSpaceEv.WaitOne(); //<== If queue reaches it limit we have to wait.
        }

        public void Start()
        {
            Thread oldThread = null;
            lock (shouldWork)
            {
                if (!shouldWork.Value)
                    oldThread = workingThread;
            }
            // Waits for a stopped worker to leave its loop before the events are reused, but never
            // joins its own thread, which would deadlock when a task calls Start.
            if (oldThread != null && oldThread != Thread.CurrentThread)
                oldThread.Join();
            // Resets the events to match what is actually queued, since Stop left all of them set.
            lock (queue)
            {
                if (queue.Count > 0)
                {
                    hasDataEv.Set();
                    emptyQueueEv.Reset();
                }
                else
                {
                    hasDataEv.Reset();
                    emptyQueueEv.Set();
                }
            }
            lock (shouldWork)
            {
                if (shouldWork.Value)
                    return;
                shouldWork.Value = true;
            }
            // When Start runs on the worker thread itself, that thread keeps looping, so no second
            // worker is made.
            if (workingThread != null && workingThread.IsAlive)
                return;
            workingThread = new Thread(new ThreadStart(WorkFunc));
            workingThread.Start();
        }

        public void Stop()
        {
            lock (shouldWork)
            {
                shouldWork.Value = false;
            }
            // Setting all three events wakes the worker, WaitForFinish callers and producers
            // blocked on the limit; queued elements stay where they are.
            hasDataEv.Set();
            emptyQueueEv.Set();

            queueHasSpaceEv.Set();
        }

        public void WaitForFinish()
        {
            emptyQueueEv.WaitOne();
        }

        #region Property

        public UInt32 MaxQueueCount
        {
            get { return maxQueueCount; }
            set { maxQueueCount = value; }
        }

        #endregion //Property

        private void WorkFunc()
        {
            while (shouldWork)
            {
                try
                {
                    hasDataEv.WaitOne();
                    // Stop wakes the worker through hasDataEv, so the worker must check the flag
                    // again before touching the queue.
                    if (!shouldWork) break;
                    QueueElement elem = null;
                    lock (queue)
                    {
                        // A wake-up with nothing queued goes back to waiting; continue still
                        // passes through the finally block.
                        if (queue.Count == 0)
                            continue;
                        elem = queue.Dequeue();
                        objectsSize -= elem.Size;
                        if (queue.Count < this.maxQueueCount / 2 + 1)
                        {
                            queueHasSpaceEv.Set();
                        }
                    }
                    if (elem != null)
                    {
                        // Tasks run outside the lock so producers can enqueue in the meantime; a
                        // task that throws is caught below and logged through the model, and the
                        // loop goes on.
                        if (elem.Task != null)
                            elem.Task(elem.Data);
                        elem.Clear();
                        elem = null;
                    }
                    lock (queue)
                    {
                        if (queue.Count == 0)
                        {
                            hasDataEv.Reset();
                            emptyQueueEv.Set();
                        }
                    }
                }
                catch (Exception ex)
                {
                    lock (queue)
                    {
                        if (queue.Count == 0)
                        {
                            hasDataEv.Reset();
                            emptyQueueEv.Set();
                        }
                    }
                    LanneTra.Model.Model.MainModel.OnProcessException(ex);
                }
                finally
                {
                    // After Dispose the worker drops whatever is still queued and resets the byte
                    // count.
                    if (disposed.Value)
                    {
                        lock(queue)
                        {
                            queue.Clear();
                            objectsSize = 0;
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            lock (disposed)
            {
                if (disposed.Value) return;
                disposed.Value = true;
            }

            Stop();
        }
    }
}
