/*
 * Represents one Trillian chat contact as a chat storage node that is never indexed or cleaned but
 * can be viewed. The message count and thumbnail flag arrive as named streams during reading, and
 * the base node handles all other streams. The counter interface reports the stream-supplied count
 * as already read. Folder reading is handed to the base node's Read and StartRead.
 */
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using System.Drawing;
using Proj2 = LanneTra.Model.Model;
using LanneTra.CounterLogic;
using UtilsLib.Generic;
using System.Resources;

namespace LanneTra.Nodes.Storage.Chat.Trillian
{
    [NodeType("CHAT")]
    [NodeType("ContainsNoBinaryData")]
    public class Trillian_ContactNode : DetectingFileNode,
        IChatThumbnailNode,
        ICounterContainer
    {
        public class Trillian_ContactNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Trillian_ContactNode(parent, storage);
            }
        }

        /// <summary>
        /// messageCount is filled only by the ContactMessagesCounter stream. childFoldersCounter
        /// starts at -1, and SubFoldersReaded is true only when it equals zero.
        /// </summary>
        int messageCount = 0,
            childFoldersCounter = -1;
        private bool hasThumbnail;
        private string extention;

        public Trillian_ContactNode(INode parent, StorageWrapper storage):
            base(parent, storage)
        {
            // The extension is fixed. Contact thumbnails are reported to the chat thumbnail
            // interface as JPEG.
            extention = ".jpg";
        }

        #region IThumbnailNode Members

        public override bool CanBeIndexed
        {
            get {return false;}
        }

        public override bool CanView
        {
            get { return true; }
        }

        #endregion

        public override Color Color
        {
            get
            {
                // Contacts inside an index checkpoint take the configured indexed colour. All
                // others use the base colour.
                if (BelongsToIndexCheckpoint)
                {
                    return Proj2.MainModel.Config.IndexedItemColor;
                }
                return base.Color;
            }
        }

        protected override bool CanBeCleaned
        {
            get
            {
                return false;
            }
        }

        int subFoldersMessageCount = 0;

        public override string IconName
        {
            get
            {
                return "chat_contact";
            }
        }

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.Trillian.";
            }
        }

        /// <summary>
        /// Stream values are cast without checks: ContactMessagesCounter must box an int and
        /// HasThumbnail a bool, or the cast throws.
        /// </summary>
        protected override void ProcessStream(IStreamValue stream)
        {
            if (stream.Name == "ContactMessagesCounter")
            {
                messageCount = (int)stream.Value;
            }
            else if (stream.Name == "HasThumbnail")
            {
                hasThumbnail = (bool)stream.Value;
            }
            else
                base.ProcessStream(stream);
        }

        public override bool NeedExtensionCheck()
        {
            return false;
        }

        #region IChatThumbnailNode Members

        public bool HasThumbnail
        {
            get
            {
                return hasThumbnail;
            }
        }

        public string Extention
        {
            get
            {
                return extention;
            }
        }

        #endregion

        #region ICounterContainer Members

        [method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public event ICounterContainerDelegate CountUpdated;

        protected void OnCountUpdated()
        {
            if (CountUpdated != null)
            {
                CountUpdated(this);
            }
        }

        public int MessageCount
        {
            get { return messageCount; }
        }

        /// <summary>
        /// The count already came from ProcessStream, so MessagesReaded reports true and
        /// ReadMessageCount does no reading.
        /// </summary>
        public bool MessagesReaded
        {
            get { return true; } // Always true for Trillian
        }

        public void ReadMessageCount()
        {
            return;
        }

        public int SubFoldersMessageCount
        {
            get { return subFoldersMessageCount; }
        }

        public bool SubFoldersReaded
        {
            get { return childFoldersCounter == 0; }
        }

        public bool FoldersReaded
        {
            get
            {
                // The same lock as the base node's read state, so this returns a consistent
                // nodesReaded value while a read is running.
                lock (synchNodesReaded)
                {
                    return nodesReaded;
                }
            }
        }

        public void ReadFolders()
        {
            Read();
        }

        /// <summary>
        /// ReadFolders reads on the calling thread through Read. BeginReadFolders starts the base
        /// read through StartRead.
        /// </summary>
        public void BeginReadFolders()
        {
            base.StartRead();
        }

        public string ProcessedString
        {
            get
            {
                // Text shown as the progress label is the localized
                // ComputingTask.MessagesProcessed message.
                return Proj2.MainModel.ResourceManager.GetMessage("ComputingTask.MessagesProcessed");
            }
        }

        #endregion
    }
        
}
