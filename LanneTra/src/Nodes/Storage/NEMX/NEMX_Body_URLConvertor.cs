/*
 * Turns a body node into a URL on its message. It walks up the body, bodies and message nodes,
 * picks a page value from the body type, then rewrites both URL and node. A search parameter
 * targets the message itself. Any other parameter targets the message's parent and names the
 * message through item.
 */
using System;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.NEMX
{
    public class NEMX_Body_URLConvertor : IURLConvertor
    {

        #region IURLConvertor Members

        public Type[] NodeTypes
        {
            get { return new Type[] { typeof(NEMX_BodyNode) }; }
        }

        public void Convert(ref string URL, ref INode node, IURLConvertorParameter param)
        {
            NEMX_BodyNode bodyNode = (NEMX_BodyNode)node;
            NEMX_BodiesNode bodiesNode = (NEMX_BodiesNode)bodyNode.Parent;
            NEMX_MessageNode messageNode = (NEMX_MessageNode)bodiesNode.Parent;
            string bodyType = "text";


            // Only HTML and RTF change the page value; every other body type stays "text".
            if (bodyNode.BodyType == BodyType.HTML)
                bodyType = "rawhtml";
            else if (bodyNode.BodyType == BodyType.RTF)
                bodyType = "rtf";

            if (param is Search_URLParameter)
            {
                URL = string.Format("{0}?page={1}", messageNode.URL, bodyType);
                node = messageNode;
            }
            else
            {
                URL = string.Format("{0}?item={1}&page={2}", messageNode.Parent.URL, messageNode.URLName, bodyType);
                node = messageNode.Parent;
            }
        }

        #endregion
    }
}
