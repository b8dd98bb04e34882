/*
 * Groups the body parts of a message node and exposes up to four of them by format. The
 * constructor calls Read right away. The nested reader's ReadNodes first runs the base child
 * reading, then scans the node's children and stores each NEMX_BodyNode in the field that matches
 * its BodyType. The four properties return those fields, so a format with no matching child yields
 * null.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

using dorlafen.Interfaces;
using dorlafen.Interfaces.Email;

namespace LanneTra.Nodes.Storage.NEMX
{
    [NodeType("NEMX")]
    public class NEMX_BodiesNode : StorageNode, IBodies
    {
        public class NEMX_BodiesNodeGenerator : LanneTra.NodesLogic.IStorageNodeGenerator
        {
            #region IStorageNodeGenerator Members

            public LanneTra.NodesLogic.StorageNode CreateNode(LanneTra.NodesLogic.INode parent, StorageWrapper storage)
            {
                return new NEMX_BodiesNode(parent, storage);
            }
            #endregion
        }

        /// <summary>
        /// Set only by the reader's scan, and these stay null when no child of that type exists.
        /// </summary>
        private NEMX_BodyNode plainNode;
        private NEMX_BodyNode unicodeNode;
        private NEMX_BodyNode htmlNode;
        private NEMX_BodyNode rtfNode;

        public NEMX_BodiesNode( INode parent, StorageWrapper storage) : base( parent, storage)
        {
            Read();
        }

        protected override IReader CreateReader()
        {
            return new NEMX_BodiesNodeReader( this);
        }

        internal class NEMX_BodiesNodeReader : LanneTra.NodesLogic.StorageNode.StorageNodeReader
        {
            #region Construction

            public NEMX_BodiesNodeReader( LanneTra.NodesLogic.StorageNode storageNode) : base( storageNode)
            {
            }

            #endregion

            protected override void ReadNodes()
            {
                NEMX_BodiesNode bodiesNode = (NEMX_BodiesNode)(storageNode);
                
                // The scan below reads node.Nodes only after this call returns.
                base.ReadNodes();

                // Enumerates under a lock on the child collection, which only guards against other
                // code that locks the same object.
                lock (node.Nodes)
                {
                    foreach (INode inode in node.Nodes)
                    {
                        // Children of any other node type are skipped.
                        NEMX_BodyNode bodyNode = inode as NEMX_BodyNode;

                        if (bodyNode != null)
                        {
                            // When two children share a type, the later one in the list overwrites
                            // the earlier one. A BodyType outside these four is ignored.
                            if (bodyNode.BodyType == BodyType.Plain)
                            {
                                bodiesNode.plainNode = bodyNode;
                            }
                            else if (bodyNode.BodyType == BodyType.Unicode)
                            {
                                bodiesNode.unicodeNode = bodyNode;
                            }
                            else if (bodyNode.BodyType == BodyType.RTF)
                            {
                                bodiesNode.rtfNode = bodyNode;
                            }
                            else if (bodyNode.BodyType == BodyType.HTML)
                            {
                                bodiesNode.htmlNode = bodyNode;
                            }
                        }
                    }
                }
            }
        }

        public IBody Plain
        {
            get { return plainNode; }
        }

        public IBody Unicode
        {
            get { return unicodeNode; }
        }

        public IBody Html
        {
            get { return htmlNode; }
        }

        public IBody Rtf
        {
            get { return rtfNode; }
        }
    }
}
