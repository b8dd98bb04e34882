using System;
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Tasks.Helpers;

namespace LanneTra.Tasks.Storage
{
    /// <summary>
    /// Copies one stream of a storage node into a local file. A task rebuilt from the case opens
    /// the node again by URL and goes on from the position it had reached.
    /// </summary>
    public class StreamAcquiringTask : BaseStreamAcquiringTask
    {
        /// <summary>
        /// The task info with the node URL, the stream, the target file and the bytes copied.
        /// </summary>
        [Serializable]
        public class StreamAcquiringTaskSerializationInfo : TaskSerializationInfo
        {
            public string URL;
            public string StreamName;
            public string FilePath;
            public long Position;

            public StreamAcquiringTaskSerializationInfo() : base() { }

            public StreamAcquiringTaskSerializationInfo(StreamAcquiringTask task)
                : base(task)
            {
                URL = task.url;
                StreamName = task.streamName;
                FilePath = task.filePath;
                Position = task.position;
            }
        }

        /// <summary>
        /// Rebuilds a saved task.
        /// </summary>
        public class StreamAcquiringTaskCreator : ITaskCreator
        {
            public ITask Create(dorlafen.Interfaces.CaseDB.Task taskData)
            {
                StreamAcquiringTaskSerializationInfo info = dorlafen.Interfaces.Serializer<StreamAcquiringTaskSerializationInfo>.Deserialize(taskData.Value);
                return new StreamAcquiringTask(info);
            }
        }

        private static string strName = Model.Model.MainModel.ResourceManager.GetMessage("StreamAcquiringTask.Name");

        /// <summary>
        /// Null for a task rebuilt from the case.
        /// </summary>
        private StorageNode node;
        private string url;
        private string streamName;
        private string filePath;
        private long position;

        public StreamAcquiringTask(StorageNode node, string streamName, string filePath)
        {
            this.node = node;
            this.url = node.URL;
            this.streamName = streamName;
            this.filePath = filePath;
            taskState = TaskState.tsReady;
            taskInfo.Name = strName;
            taskInfo.Source = url;
            taskInfo.Destination = filePath;
        }

        internal StreamAcquiringTask(StreamAcquiringTaskSerializationInfo info)
            : base(info)
        {
            taskInfo = info.Info;
            url = info.URL;
            streamName = info.StreamName;
            filePath = info.FilePath;
            position = info.Position;
        }

        public override string TaskSerializationInfo
        {
            get { return dorlafen.Interfaces.Serializer<StreamAcquiringTaskSerializationInfo>.Serialize(new StreamAcquiringTaskSerializationInfo(this)); }
        }

        public override bool IsAgentTask
        {
            get { return false; }
        }

        public override string SessionId
        {
            get { return ""; }
        }

        protected override void WorkFunc()
        {
            List<IDisposable> objectsToDispose = null;
            StorageWrapper storage = null;
            try
            {
                storage = node != null ? node.Storage : URLNavigator.OpenStorageByURL(url, out objectsToDispose);
                if (AcquireStreamFromStorage(storage, streamName, ref filePath, position))
                {
                    WriteFileMD5(filePath);
                }
            }
            finally
            {
                if (node == null && storage != null)
                {
                    storage.Dispose();
                }
                URLNavigator.ClearObjectsToDispose(objectsToDispose);
            }
        }

        /// <summary>
        /// Keeps the position reached, so a saved task can go on from it.
        /// </summary>
        protected override void OnStreamAcquiringProgress(long filePos, long fileLength)
        {
            position = filePos;
            base.OnStreamAcquiringProgress(filePos, fileLength);
        }
    }
}
