/*
 * Rewrites the URL of an NEMX header node so that it points at its message. The header's parent
 * must be an NEMX_MessageNode, or the cast throws. For a search parameter the result is the
 * message's own URL with "?page=rfc", and the node becomes the message. Otherwise the URL
 * addresses the message's parent with item set to the message's URLName, and the node becomes that
 * parent.
 */
using System;
using LanneTra.PluginContexts;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.NEMX
{
    class NEMX_Header_URLConvertor : IURLConvertor
    {
        #region IURLConvertor Members

        public Type[] NodeTypes
        {
            get
            {
                return new Type[] {typeof(NEMX_HeaderNode)};
            }
        }

        public void Convert(ref string URL, ref LanneTra.NodesLogic.INode node, IURLConvertorParameter param)
        {
            NEMX_HeaderNode header = (NEMX_HeaderNode)node;
            NEMX_MessageNode message = (NEMX_MessageNode)header.Parent;
            if (param is Search_URLParameter)
            {
                // Example: a message URL "M" gives "M?page=rfc".
                URL = String.Format("{0}?page=rfc", message.URL);
                node = message;
            }
            else
            {
                // Example: parent URL "P" and URLName "n" give "P?item=n&page=rfc".
                URL = String.Format("{0}?item={1}&page=rfc", message.Parent.URL, message.URLName);
                node = message.Parent;
            }
        }

        #endregion
    }
}
