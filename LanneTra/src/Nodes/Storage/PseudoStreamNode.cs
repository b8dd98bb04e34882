/*
 * Container with no reader that shows a fixed set of nodes under a name prefixed with "*". The
 * nodes are either the ones passed in or a copy of the parent's current children, and the parent's
 * property bag is reused.
 */
using System;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage
{
	public class PseudoStreamNode : BaseContainerNode
	{
		string name;

		public PseudoStreamNode(INode parent, string name)
			: this(parent, name, null)
		{
		}

		public PseudoStreamNode(INode parent, string name, INodeCollection childNodes)
			: base(parent)
		{
			// For example, name "data" gives "*data". With no childNodes the parent's list is
			// copied under its lock, so later changes to the parent are not seen.
			this.name = "*" + name;
			if (childNodes != null)
			{
				foreach (INode node in childNodes)
				{
					nodes.Add(node);
				}
			}
			else
			{
				lock (Parent.Nodes)
				{
					foreach (INode node in Parent.Nodes)
					{
						nodes.Add(node);
					}
				}
			}
		}

		protected override IReader CreateReader()
		{
			return null;
		}

		#region IDisposable Members

		/// <summary>
		/// Clears the list without disposing the nodes, since they also belong to the parent or to
		/// the caller.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			lock (nodes) nodes.Clear();
		}

		#endregion

		#region INode Members

		internal override void FreeResources()
		{
			return;
		}

		public override NodeCategory Category
		{
			get
            {
                return NodeCategory.Case;
            }
		}

		public override string IconName
		{
			get { return "stream"; }
		}

		public override UtilsLib.PropertyUtils.PropertyBag PropertyBag
		{
			get { return Parent.PropertyBag; }
		}

		public override string Name
		{
			get { return name; }
		}
		#endregion

		public override bool IsUsingChecks
		{
			get
			{
				return false;
			}
		}
	}
}
