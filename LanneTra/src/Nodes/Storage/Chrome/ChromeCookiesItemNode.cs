/*
 * Wraps one storage item as a leaf node that shows plain text. ProcessStream keeps the "text_info"
 * stream as the node's text, which TextInfo returns, and hands every other stream to the base
 * node. The nested generator builds such a node for a given parent and storage, and the node
 * reports itself as neither a container nor indexable.
 */
namespace LanneTra.Nodes.Storage.Chrome
{
    using LanneTra.NativeWrappers;
    using LanneTra.NodesLogic;

    [NodeType("Chrome")]
    [NodeType("Item")]
    public class ChromeCookiesItemNode : StorageNode, ITextInfoNode
    {
        /// <summary>
        /// Starts empty, so TextInfo returns an empty string until a "text_info" stream is read.
        /// </summary>
        private string info = "";

        public ChromeCookiesItemNode(INode parent, StorageWrapper storage) : base(parent, storage)
        {
        }

        internal override string PropertyResourcePrefics
        {
            get { return "Properties.Chrome."; }
        }

        internal override string DefaultPropertyCategory
        {
            get { return BaseContainerNode.resourceManager.GetHeader("Properties.Category.ChromeCookies"); }
        }

        public override bool IsContainer
        {
            get { return false; }
        }

        public override string IconName
        {
            get { return "text"; }
        }

        public override bool CanBeIndexed
        {
            get { return false; }
        }

        protected override void ProcessStream(IStreamValue stream)
        {
            // The "text_info" stream is consumed here and never reaches the base handler, while
            // every other stream does.
            if (stream.Name == "text_info")
            {
                this.info = (string)stream.Value;
                return;
            }

            base.ProcessStream(stream);
        }

        public string TextInfo
        {
            get { return this.info; }
        }

        public class ChromeCookiesItemNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new ChromeCookiesItemNode(parent, storage);
            }
        }
    }
}
