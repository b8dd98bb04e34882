/*
 * Tags node classes with one or more type strings, optionally with attached data. The static
 * helpers read those tags from a node instance's runtime type through reflection. They ask for
 * inherited attributes, but the attribute is declared with Inherited = false, so only tags placed
 * directly on the concrete class are found.
 */
using System;
using System.Collections.Generic;

namespace LanneTra.NodesLogic
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class NodeTypeAttribute : Attribute
    {
        public NodeTypeAttribute(string nodeType)
        {
            this.nodeType = nodeType;
        }

        private string nodeType;
        
        /// <summary>
        /// Optional value attached to a tag; it stays null unless set in the attribute usage.
        /// </summary>
        private object data;
        public object Data
        {
            get { return data; }
            set { data = value; }
        }

        public string NodeType
        {
            get
            {
                return nodeType;
            }
        }

        /// <summary>
        /// Keeps one entry per distinct tag string, even if the class repeats a tag.
        /// </summary>
        public static List<string> GetNodeTypes(INode node)
        {
            List<string> res = new List<string>();
            foreach (NodeTypeAttribute nodeType in node.GetType().GetCustomAttributes(typeof(NodeTypeAttribute), true))
            {
                if (!res.Contains(nodeType.NodeType))
                {
                    res.Add(nodeType.NodeType);
                }
            }
            return res;
        }

        /// <summary>
        /// Uses exact, case-sensitive string equality.
        /// </summary>
        public static bool ContainsNodeType(INode node, string nodeType)
        {
            foreach (NodeTypeAttribute typeAttribute in node.GetType().GetCustomAttributes(typeof(NodeTypeAttribute), true))
            {
                if (typeAttribute.NodeType == nodeType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True as soon as any tag is in the list; an empty list always gives false.
        /// </summary>
        public static bool ContainsNodeTypes(INode node, IList<string> nodeTypes)
        {
            foreach (NodeTypeAttribute typeAttribute in node.GetType().GetCustomAttributes(typeof(NodeTypeAttribute), true))
            {
                if (nodeTypes.Contains(typeAttribute.NodeType))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Returns the Data of the first matching tag. A null result means either no match or a
        /// match with no data set.
        /// </summary>
        public static object FindNodeTypeData(INode node, string nodeType)
        {
            foreach (NodeTypeAttribute typeAttribute in node.GetType().GetCustomAttributes(typeof(NodeTypeAttribute), true))
            {
                if (typeAttribute.NodeType == nodeType)
                {
                    return typeAttribute.Data;
                }
            }
            return null;
        }
    }
}
