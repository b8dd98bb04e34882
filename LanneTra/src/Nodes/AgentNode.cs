/*
 * A container node whose display name is fixed by its constructor. It appears under the Case
 * category with the agent icon. It creates no reader and exposes no property bag.
 */
using System.Xml.Serialization;
using dorlafen.Interfaces;
using UtilsLib;
using LanneTra.NodesLogic;


using SessionsWrapper;
using UtilsLib.PropertyUtils;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes
{
	public class AgentNode : BaseContainerNode
	{
        private string name;

		public AgentNode(INode parent, string name ) : base(parent)
		{
            this.name = name;
		}

        override protected IReader CreateReader()
		{
			return null;
		}

		public override NodeCategory Category
		{
			get { return  NodeCategory.Case; }
		}

		public override string IconName
		{
			get { return "agent"; }
		}

		public override string Name
		{
			get { return name; }
		}

        public override PropertyBag PropertyBag
        {
            get { return null; }
        }
	}
}
