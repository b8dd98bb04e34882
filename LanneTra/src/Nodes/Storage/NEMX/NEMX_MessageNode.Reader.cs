/*
 * Sorts a message's child nodes into typed slots once the base reader has loaded them. Recipients,
 * header, bodies and attachments each go to a single field, while nested message nodes accumulate
 * in a collection. The properties hand these out unchanged to the owning message.
 */
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.NEMX
{
	partial class NEMX_MessageNode
	{
        internal class NEMX_MessageNodeReader : StorageNode.StorageNodeReader
        {
            NEMX_RecipientsNode recipients;
            NEMX_HeaderNode header;
            NEMX_BodiesNode bodies;
            NEMX_AttachmentsNode attachments;
            /// <summary>
            /// Filled only by ReadNodes and returned by reference, not copied, through
            /// AttachedMessages.
            /// </summary>
            INodeCollection attachedMessages = new INodeCollection();

            public NEMX_MessageNodeReader(StorageNode storageNode) : base(storageNode)
            { }

            protected override void ReadNodes()
            {
                base.ReadNodes();
                // The child list is locked while it is scanned. If two children share a type, the
                // later one replaces the earlier. Children of any other type are ignored, and a
                // slot stays null when no matching child exists.
                lock (node.Nodes)
                {
                    foreach (INode nd in node.Nodes)
                    {
                        if (nd is NEMX_RecipientsNode)
                            this.recipients = (NEMX_RecipientsNode)nd;
                        else if (nd is NEMX_HeaderNode)
                            this.header = (NEMX_HeaderNode)nd;
                        else if (nd is NEMX_BodiesNode)
                            this.bodies = (NEMX_BodiesNode)nd;
                        else if (nd is NEMX_AttachmentsNode)
                            this.attachments = (NEMX_AttachmentsNode)nd;
                        else if (nd is NEMX_MessageNode)
                            attachedMessages.Add(nd);
                    }
                }
            }

            public NEMX_RecipientsNode Recipients
            {
                get { return recipients; }
            }

            public NEMX_HeaderNode Header
            {
                get { return header; }
            }

            public NEMX_BodiesNode Bodies
            {
                get { return bodies; }
            }

            public NEMX_AttachmentsNode Attachments
            {
                get { return attachments; }
            }

            public INodeCollection AttachedMessages
            {
                get { return attachedMessages; }
            }
        }
	}
}
