namespace LanneTra.Nodes.Storage.Chrome
{
    using Model;
    using NativeWrappers;
    using NodesLogic;
    using UtilsLib.Generic;

    /// <summary>
    /// One saved browser login entry. It is a leaf node and is never indexed.
    /// </summary>
    [NodeType("Item")]
    [NodeType("Chrome")]
    public class ChromeLoginsItemNode : StorageNode, ITextInfoNode
    {
        public class ChromeLoginsItemNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(NodesLogic.INode parent, StorageWrapper storage)
            {
                return new ChromeLoginsItemNode(parent, storage);
            }
        }

        public ChromeLoginsItemNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        public override bool CanBeIndexed
        {
            get
            {
                return false;
            }
        }

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.Chrome.";
            }
        }

        internal override string DefaultPropertyCategory
        {
            get
            {
                return resourceManager.GetHeader("Properties.Category.ChromeLogins");
            }
        }

        public override bool IsContainer
        {
            get
            {
                return false;
            }
        }

        public override string IconName
        {
            get
            {
                return "text";
            }
        }

        protected override void ProcessStream(IStreamValue stream)
        {
            // The "text_info" stream supplies the text shown through TextInfo; every other stream
            // goes to the base handler.
            if (stream.Name == "text_info")
            {
                info = (string)stream.Value;
                return;
            }
            else
            {
                base.ProcessStream(stream);
            }
        }

        /// <summary>
        /// Starts as an empty string so TextInfo is never null before that stream arrives.
        /// </summary>
        private string info = "";
        #region ITextInfoNode Members

        public string TextInfo
        {
            get { return info; }
        }

        #endregion
    }
}
