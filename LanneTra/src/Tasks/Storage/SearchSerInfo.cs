/*
 * Holds a serializable snapshot of a search task: node name, URL, search settings, base node
 * types, result counters and the paths searched. The task constructor copies these from the task
 * and its search processor, and the parameterless constructor lets a serializer create an empty
 * instance and fill the public fields.
 */
using System;
using System.Collections.Generic;
using LanneTra;
using LanneTra.NodesLogic;
using LanneTra.Tasks.Helpers;
using LanneTra.Model;

namespace LanneTra.Tasks.Storage
{
    [Serializable]
    public class SearchSerInfo : TaskSerializationInfo
    {
        public string NodeName;
        public string URL;
        public SearchInfo SearchInfo;
        /// <summary>
        /// The task constructor leaves SearchResults empty and RegCount at zero.
        /// </summary>
        public List<SearchResultData> SearchResults = new List<SearchResultData>();
        public List<string> PathsToSearchIn = new List<string>();
        public List<string> BaseNodeTypes;
        public int ChatMessages;
        public int IeMessages;
        public int EmailMessages;
        public int FilesCount;
        public int RegCount;
        public int Count;
       

        public SearchSerInfo() { }

        public SearchSerInfo(SearchTask task)
            : base(task)
        {
            this.NodeName = task.NodeName;
            this.URL = task.URL;
            this.SearchInfo = task.SearchProcessor.SearchInfo;
            this.Count = task.SearchProcessor.Count;
            this.BaseNodeTypes = task.BaseNodeTypes;
            this.ChatMessages = task.SearchProcessor.ChatMessages;
            this.EmailMessages = task.SearchProcessor.EmailMessages;
            this.IeMessages = task.SearchProcessor.IeMessages;
            this.FilesCount = task.SearchProcessor.FilesCount;
            // When the processor holds no explicit paths, they are rebuilt from the NamePath of
            // each node it searches; otherwise its path list is copied as is.
            if (task.SearchProcessor.PathsToSearchIn.Count == 0)
            {
                foreach (INode node in task.SearchProcessor.NodesToSearchIn)
            {
                    PathsToSearchIn.Add(node.NamePath);
                }
            }
            else
            {
                PathsToSearchIn.AddRange(task.SearchProcessor.PathsToSearchIn);
            }   
        }      
    }
}
