/*
 * Turns a recipient node into a URL on its message. The parent chain is cast as recipients node,
 * recipients node, then message, so any other shape throws InvalidCastException. The nearer
 * recipients node's URLName becomes rectype and the recipient's URLName becomes recid.
 */
using System;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.NEMX
{
    class NEMX_Recipient_URLConvertor : IURLConvertor
    {

        #region IURLConvertor Members

        public Type[] NodeTypes
        {
            get { return new Type[] { typeof(NEMX_RecipientNode) }; }
        }

        public void Convert(ref string URL, ref INode node, IURLConvertorParameter param)
        {
            NEMX_RecipientNode rectNode = (NEMX_RecipientNode)node;
            NEMX_RecipientsNode recsNode = (NEMX_RecipientsNode)rectNode.Parent;
            NEMX_RecipientsNode rectsNode = (NEMX_RecipientsNode)recsNode.Parent;
            NEMX_MessageNode msgNode = (NEMX_MessageNode)rectsNode.Parent;

            // As with bodies, a search parameter points at the message itself; otherwise the
            // message's parent gets an item query that names the message.
            if (param is Search_URLParameter)
            {
                URL = string.Format("{0}?rectype={1}&recid={2}", msgNode.URL, recsNode.URLName, rectNode.URLName);
                node = msgNode;
            }
            else
            {
                URL = string.Format("{0}?item={1}&rectype={2}&recid={3}", msgNode.Parent.URL, msgNode.URLName, recsNode.URLName, rectNode.URLName);
                node = msgNode.Parent;
            }
        }

        #endregion
    }
}
