/*
 * Maps an attachment node to the URL of its message page with that attachment selected. The tree
 * must be attachment, then attachments node, then message. For a search parameter the URL is built
 * on the message and the node becomes the message. Otherwise it is built on the message's parent
 * with an item parameter, and the node becomes that parent.
 */
using System;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.NEMX
{
    internal class NEMX_Attachment_URLConvertor : IURLConvertor
    {
        #region IURLConvertor Members

        public Type[] NodeTypes
        {
            get
            {
                return new Type[] { typeof(NEMX_AttachmentNode) };
            }
        }
        public void Convert(ref string URL, ref INode node, IURLConvertorParameter param)
        {
            // Each cast throws InvalidCastException if the parent chain has a different shape.
            NEMX_AttachmentNode att = (NEMX_AttachmentNode)node;
            NEMX_AttachmentsNode atts = (NEMX_AttachmentsNode)att.Parent;
            NEMX_MessageNode msg = (NEMX_MessageNode)atts.Parent;
                
            if(param is Search_URLParameter)
            {
                URL = String.Format("{0}?page=attach&att={1}", msg.URL, att.URLName); 
                node = msg;
            }
            else
            {
            URL = String.Format("{0}?item={1}&page=attach&att={2}", msg.Parent.URL, msg.URLName, att.URLName);
            node = msg.Parent;
        }
        }
        #endregion
    }
}
